// The host's part, as the engine's player would do it: registers each scene that the game loads with the
// root components that scene holds, loads the first scene ("Title Scene", which holds Top) and runs the
// engine stand-in's frame loop with a fixed time step.
//
// Scene files also wire buttons to public handler methods; that wiring is scene data that isn't written, so
// the host delivers a click as the engine would. Commands, one a line on standard input:
//   click <object name>                 a pointer click on the active object of that name (a Button's onClick)
//   call <Component>.<Method> [args]    the public handler a scene's button calls, on the active component
//   wait <game seconds>                 runs the frame loop
// Input is read after the first second of frames; with no input, the program runs DefaultSeconds of game time.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 1f / 30f;
    const float DefaultSeconds = 10f;
    const float FirstFrames = 1f;   // the first scene's start-up frames, before any input

    static readonly string[] ArtScenes =
    {
        "Level_Up_1", "Level_Up_2", "Level_Up_3", "Level_Down", "Home_Location",
        "Home_Location_BG_1", "Home_Location_BG_2", "Home_Location_BG_3", "Home_Location_BG_4",
        "Library_POI", "Shopping_Mall_POI", "Salon_POI", "Auditorium_POI", "Nightclub_POI", "Cinema_POI",
        "Cemetery_POI", "Fairground_POI", "Park_POI", "Museum_POI", "Gallery_POI", "Laboratory_POI", "Beach_POI",
        "Woods_POI", "Gym_POI", "Restaurant_POI", "Business_Centre_POI", "Farm_POI", "Craft_Centre_POI",
        "University_POI", "Wellness_Centre_POI", "Casino_Hotel_POI", "Animal_Sanctuary_POI", "Town_Hall_POI",
        "Hospital_POI", "Pub_POI", "Cafe_POI", "Bar_POI", "Abandoned_Mansion_POI", "Lake_POI", "Sports_Field_POI",
        "Race_Track_POI", "Transport_Hub_POI", "Workshop_POI", "Broadcasting_POI", "Recruitment_Centre_POI",
    };

    public static int Main(string[] args)
    {
        RegisterScenes();
        EngineHost.LoadScene("Title Scene");
        Wait(FirstFrames);

        List<string> lines = Console.IsInputRedirected ? ReadLines() : new List<string>();
        if (lines.Count == 0)
        {
            lines.Add("wait " + DefaultSeconds.ToString(CultureInfo.InvariantCulture));
        }
        foreach (string line in lines)
        {
            Console.WriteLine("> " + line);
            Run(line.Trim());
        }
        return 0;
    }

    public static void RegisterScenes()
    {
        EngineHost.RegisterScene("Title Scene", scene =>
        {
            Top top = EngineHost.CreateSceneObject<Top>("Top");
            top.gameObject.AddComponent<TopOnline>();
            GameObject pointer = new GameObject("Mouse Pointer");
            pointer.transform.SetParent(top.transform, false);
            pointer.AddComponent<UIMousePointer>();
            // The kitty message's glitzy frame goes back to the message it sits in when it is detached.
            KittyMessageGlitzyBubble glitzy = top.GetComponentInChildren<KittyMessageGlitzyBubble>(true);
            glitzy.originalParent = glitzy.transform.parent.gameObject.AddComponent<RectTransform>();
            AddVocalTools(EngineHost.CreateSceneObject<TitleSceneRoot>("Title Scene Root"));
            EngineHost.CreateSceneObject<EventSystem>("EventSystem");
        });
        EngineHost.RegisterScene("Kittyville", scene =>
        {
            // The town's camera, whose parts the scene's fields point at (KittyvilleInput, the road builder, the
            // clock), and the root, whose object also runs the simulation and the tutorials.
            EngineHost.CreateSceneObject("Main Camera", typeof(SceneInput), typeof(DragCamera), typeof(ZoomCamera), typeof(CameraEffectController));
            GameObject root = EngineHost.CreateSceneObject(typeof(KittyvilleSceneRoot).Name, typeof(KittyvilleSceneRoot), typeof(GameSimulationController), typeof(KittyvilleSceneTutorials));
            AddVocalTools(root.transform);
            // The road art: one blank tile template; road tiles show a sprite and keep their template.
            KittyvilleRoadBuilder roads = root.GetComponentInChildren<KittyvilleRoadBuilder>(true);
            roads.tileSprites = new[] { new TileSprite { sprite = new Sprite { name = "road" } } };
            foreach (Component road in new Component[] { roads.roadPrefab, roads.ghostRoadPrefab })
            {
                road.gameObject.AddComponent<SpriteRenderer>();
                road.gameObject.AddComponent<RoadTile>();
            }
            // One building prefab per house and place key, as the build area's list holds them.
            KittyvilleBuildArea area = root.GetComponentInChildren<KittyvilleBuildArea>(true);
            area.buildingPrefabPairs = new[] { "houses", "places" }
                .SelectMany(table => SpreadsheetDatabase.Instance.GetTable(table).arrayData.Skip(1))
                .Select(row => new KittyvilleBuildingPrefabPair { key = row[0], prefab = EngineHost.CreatePrefab(row[0],
                    typeof(KittyvilleBuilding), typeof(SceneButton)).GetComponent<KittyvilleBuilding>() }).ToArray();
            // The clock's seven day pips, each sized by a layout element and coloured by its first child's image.
            UIGameClockWeekPips weekPips = root.GetComponentInChildren<UIGameClockWeekPips>(true);
            weekPips.pips = Enumerable.Range(1, 7).Select(day => Child(weekPips.gameObject, "Pip " + day, typeof(LayoutElement))).ToArray();
            foreach (GameObject pip in weekPips.pips)
            {
                Child(pip, "Inner", typeof(Image));
            }
            // The map's location indicators scale with the overlay camera.
            root.GetComponentInChildren<KittyvilleMapOverlay>(true).uiLocationIndicatorPrefab.gameObject.AddComponent<ScaleWithCamera>();
            EngineHost.CreateSceneObject<EventSystem>("EventSystem");
        });
        RegisterRoot<OfficeSceneRoot>("Office");
        RegisterRoot<LocationSceneRoot>("Location");
        RegisterRoot<WeeklyUpdateSceneRoot>("Weekly Update");
        RegisterRoot<CharacterResultsSceneRoot>("Character Results");
        RegisterRoot<CreditsSceneRoot>("Credits");
        RegisterRoot<SalonSceneRoot>("Salon");
        RegisterRoot<MiniGamesTestingScene>("MiniGamesTesting");
        RegisterRoot<AchievementsTestingScene>("AchievementsTesting");
        EngineHost.RegisterScene("Empty", scene => { });
        foreach (string name in ArtScenes)
        {
            EngineHost.RegisterScene(name, typeof(LoadedSceneRoot));
        }

        // The prefabs that the game loads from Resources, with the component that their callers take.
        foreach (KeyValuePair<string, Type> prefab in Prefabs)
        {
            EngineHost.RegisterPrefab(prefab.Key, prefab.Value);
        }
        for (int level = 1; level <= 20; level++)
        {
            EngineHost.RegisterPrefab("KittyTowers Level " + level, typeof(KittyvilleBuilding), typeof(SceneButton));
        }
        for (int house = 1; house <= 4; house++)
        {
            EngineHost.RegisterPrefab("House" + house + "_SpriteCollection", typeof(SpriteCollection));
        }
    }

    static readonly Dictionary<string, Type> Prefabs = new Dictionary<string, Type>
    {
        { "Attempts Bar Horizontal", typeof(AttemptBar) }, { "Attempts Bar Vertical", typeof(AttemptBar) },
        { "Blackjack Game", typeof(BlackjackGame) }, { "Customer Feedback Game", typeof(CustomerFeedbackGame) },
        { "Dreams Game", typeof(DreamsGame) }, { "Game Rounds UI", typeof(UIGameRounds) }, { "Gift Reveal", typeof(GiftReveal) },
        { "Hidden Insects Game", typeof(HiddenInsectsGame) }, { "ID The Type Game", typeof(IDTheTypeGame) },
        { "Jar Opener Game", typeof(JarOpener) }, { "Locate the Item Game", typeof(LocateTheItemGame) },
        { "Mastermind Game", typeof(Mastermind) }, { "Pachinko Machine", typeof(PachinkoGame) }, { "Phone", typeof(Phone) },
        { "Photofit Game", typeof(PhotofitGame) }, { "Pinball Machine", typeof(PinballMachine) },
        { "Pipe Problems Game", typeof(PipeProblems) }, { "Rotate'n'Fix Game", typeof(RotateNFix) },
        { "Smoothie Maker Game", typeof(SmoothieMaker) }, { "Thin Ice Game", typeof(ThinIceGame) },
        { "Town Inspection Objects", typeof(TownInspectionObjects) }, { "Treasure Hunt Game", typeof(TreasureHunt) },
        { "Wedding Vows Game", typeof(WeddingVowsGame) }, { "Wedding Scene Layout", typeof(LocationLevelUpLayout) },
        { "True Love Scene Layout", typeof(LocationLevelUpLayout) }, { "Audio/House Ambient Audio 1", typeof(AudioSource) },
    };

    // Every scene root holds the scene's voices (SceneRoot.VocalTools looks for them among its children).
    static void AddVocalTools(Component root)
    {
        if (root is SceneRoot || root.GetComponent<SceneRoot>() != null)
        {
            EngineHost.CreateSceneObject<VocalTools>("VocalTools").transform.SetParent(root.transform, false);
        }
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static void RegisterRoot<T>(string sceneName) where T : Component
    {
        EngineHost.RegisterScene(sceneName, scene =>
        {
            AddVocalTools(EngineHost.CreateSceneObject<T>(typeof(T).Name));
            EngineHost.CreateSceneObject<EventSystem>("EventSystem");
        });
    }

    static List<string> ReadLines()
    {
        List<string> lines = new List<string>();
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            if (line.Trim().Length > 0)
            {
                lines.Add(line);
            }
        }
        return lines;
    }

    public static void Run(string line)
    {
        string[] words = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = words.Length > 1 ? words[1].Trim() : string.Empty;
        switch (words[0])
        {
            case "wait":
                Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                break;
            case "click":
                Click(rest);
                break;
            case "call":
                Call(rest);
                break;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
    }

    public static void Wait(float gameSeconds)
    {
        float end = Time.time + gameSeconds;
        int frames = (int)(gameSeconds / FrameTime) * 100 + 100;
        while (Time.time < end && frames-- > 0)
        {
            EngineHost.Step(FrameTime);
        }
    }

    public static void Click(string objectName)
    {
        GameObject go = GameObject.Find(objectName);
        if (go == null)
        {
            Console.WriteLine("No active object named " + objectName);
            return;
        }
        PointerEventData data = new PointerEventData(EventSystem.current);
        foreach (IPointerClickHandler handler in go.GetComponents<IPointerClickHandler>())
        {
            handler.OnPointerClick(data);
        }
        EngineHost.Step(FrameTime);
    }

    public static void Call(string text)
    {
        string[] words = text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        int dot = words[0].LastIndexOf('.');
        string typeName = words[0].Substring(0, dot);
        string methodName = words[0].Substring(dot + 1);
        Type type = typeof(Top).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
        Component target = type == null ? null : (Component)UnityEngine.Object.FindObjectOfType(type);
        if (target == null)
        {
            Console.WriteLine("No active component " + typeName);
            return;
        }
        string[] args = words.Skip(1).ToArray();
        MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == args.Length);
        if (method == null)
        {
            Console.WriteLine("No public method " + typeName + "." + methodName + " with " + args.Length + " arguments");
            return;
        }
        ParameterInfo[] parameters = method.GetParameters();
        object[] values = new object[args.Length];
        for (int i = 0; i < args.Length; i++)
        {
            Type pt = parameters[i].ParameterType;
            values[i] = pt.IsEnum ? Enum.Parse(pt, args[i]) : Convert.ChangeType(args[i], pt, CultureInfo.InvariantCulture);
        }
        try
        {
            method.Invoke(target, values);
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);   // the engine logs an exception from a button's handler
        }
        EngineHost.Step(FrameTime);
    }
}
