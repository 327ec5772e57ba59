// Stand-in for the Unity engine (UnityEngine): EngineHost, the side of the engine that a host program
// (the example, or a test) drives instead of Unity's player. Not part of Unity's API.
//
// Host API:
//   EngineHost.RegisterScene(string sceneName, params Type[] rootComponents)
//       The scene holds one root GameObject per type, named after the type, holding that component.
//   EngineHost.RegisterScene(string sceneName, Action<Scene> builder)
//       The builder makes the scene's objects (e.g. with CreateSceneObject); they land in the scene.
//       Scenes get build indices in the order they are registered.
//   EngineHost.LoadScene(string sceneName)  - loads at once (no frame needed), same as SceneManager.LoadScene + Step(0).
//   EngineHost.Step(float deltaTime)        - one frame: pending scene loads, Start, FixedUpdate at the fixed step,
//                                             Update, Invoke, coroutines, LateUpdate, async operations,
//                                             end-of-frame coroutines, destroys.
//   EngineHost.Run(float seconds, float deltaTime) - frames of deltaTime until seconds of real (unscaled) time pass.
//   EngineHost.Reset()                      - destroys the whole world (objects, scenes, registered scenes,
//                                             coroutines, time, Input state, scene events) between tests.
//   EngineHost.CreateSceneObject<T>(string name) / CreateSceneObject(Type type, string name)
//       A new root GameObject holding T, its null serialized fields filled as scene data would fill them,
//       then Awake/OnEnable sent (Start comes with the next Step).
//   Input state: EngineHost.SetKey(KeyCode key, bool down), SetMouseButton(int button, bool down),
//       SetMousePosition(Vector3 position), SetTouches(params Touch[] touches), SetAxis(string axisName, float value).
//       Down/up edges (GetKeyDown, GetMouseButtonUp...) hold for the next frame only.
//
// Field filling (scene data stand-in): a null field, public or [SerializeField], of the game's own components
// (and of the game's ScriptableObjects) gets, by its type:
//   GameObject                -> a child GameObject named after the field
//   Transform / RectTransform -> such a child's transform
//   a concrete Component type -> a child GameObject named after the field holding that component (filled too)
//   a concrete asset type     -> a blank asset (Sprite, Texture2D, Material, AudioClip, TextAsset ...)
// A field whose name contains "prefab" gets a prefab instead: an object tree outside every scene that gets no
// messages and is only there to be Instantiated. Null arrays and lists become empty ones, a null [Serializable]
// class field a new instance (as Unity's deserializer leaves them); abstract types stay null.
// Children use RectTransforms when their parent has one. Messages are held until the whole tree is filled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly List<string> s_SceneNames = new List<string>();
        static readonly Dictionary<string, Action<Scene>> s_Builders = new Dictionary<string, Action<Scene>>();

        public static void RegisterScene(string sceneName, params Type[] rootComponents)
        {
            Type[] types = (Type[])rootComponents.Clone();
            RegisterScene(sceneName, scene =>
            {
                foreach (Type t in types)
                {
                    CreateSceneObject(t, t.Name);
                }
            });
        }

        public static void RegisterScene(string sceneName, Action<Scene> builder)
        {
            if (!s_Builders.ContainsKey(sceneName))
            {
                s_SceneNames.Add(sceneName);
            }
            s_Builders[sceneName] = builder;
        }

        internal static bool HasScene(string sceneName)
        {
            return s_Builders.ContainsKey(sceneName);
        }

        internal static int BuildIndexOf(string sceneName)
        {
            return s_SceneNames.IndexOf(sceneName);
        }

        internal static string SceneNameAt(int index)
        {
            return index >= 0 && index < s_SceneNames.Count ? s_SceneNames[index] : null;
        }

        // Builds the scene's objects with messages held; the loader sends Awake/OnEnable afterwards.
        internal static List<GameObject> BuildScene(Scene scene)
        {
            Engine.s_Suspended++;
            try
            {
                s_Builders[scene.name](scene);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Engine.s_Suspended--;
            }
            return new List<GameObject>(scene.GetRootGameObjects());
        }

        public static void LoadScene(string sceneName)
        {
            SceneManager.LoadScene(sceneName, LoadSceneMode.Single);
            SceneManager.RunPendingLoads();
        }

        public static void Step(float deltaTime)
        {
            Engine.Step(deltaTime);
            Input.EndFrame();
        }

        public static void Run(float seconds, float deltaTime)
        {
            if (deltaTime <= 0f)
            {
                throw new ArgumentOutOfRangeException("deltaTime");
            }
            float end = Time.unscaledTime + seconds - deltaTime * 0.5f;
            while (Time.unscaledTime < end)
            {
                Step(deltaTime);
            }
        }

        public static void Reset()
        {
            foreach (GameObject go in new List<GameObject>(Engine.AllGameObjects()))
            {
                if (go.transform.parent == null && !go.m_Destroyed)
                {
                    Engine.DestroyNow(go);
                }
            }
            Engine.Reset();
            SceneManager.ClearEvents();
            SceneManager.Reset();
            s_SceneNames.Clear();
            s_Builders.Clear();
            Time.Reset();
            Input.Reset();
        }

        // ---- objects as scene data makes them ----

        public static T CreateSceneObject<T>(string name) where T : Component
        {
            return (T)CreateSceneObject(typeof(T), name);
        }

        public static Component CreateSceneObject(Type type, string name)
        {
            GameObject go;
            Component c;
            Engine.s_Suspended++;
            try
            {
                go = new GameObject(name);
                c = go.AddComponent(type);
                Fill(c, 0, new HashSet<Type>());
            }
            finally
            {
                Engine.s_Suspended--;
            }
            Engine.SendActivation(go);
            return c;
        }

        // The game's types and the stand-ins' own components (UI, TextMeshPro, the packages) hold scene data;
        // the engine's core types don't.
        static bool IsGameType(Type t)
        {
            return t.Assembly != typeof(Object).Assembly || t.Namespace != "UnityEngine";
        }

        // A field of an abstract component type holds one of its concrete kinds in a scene.
        static Type ConcreteType(Type ft)
        {
            if (!ft.IsAbstract)
            {
                return ft;
            }
            foreach (Type t in ft.Assembly.GetTypes())
            {
                if (!t.IsAbstract && !t.ContainsGenericParameters && ft.IsAssignableFrom(t))
                {
                    return t;
                }
            }
            return null;
        }

        static void Fill(Object owner, int depth, HashSet<Type> path)
        {
            Type type = owner.GetType();
            if (!IsGameType(type) || depth > 8 || !path.Add(type))
            {
                return;
            }
            try
            {
                for (Type t = type; t != null && IsGameType(t); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        {
                            continue;
                        }
                        if ((object)f.GetValue(owner) != null || f.FieldType.IsInterface
                            || (f.FieldType.IsAbstract && !typeof(Component).IsAssignableFrom(f.FieldType)))
                        {
                            continue;
                        }
                        if (!typeof(Object).IsAssignableFrom(f.FieldType))
                        {
                            object plain = MakePlainValue(f.FieldType);
                            if (plain != null)
                            {
                                f.SetValue(owner, plain);
                            }
                            continue;
                        }
                        Object value = MakeFieldValue(owner, f, depth, path);
                        if ((object)value != null)
                        {
                            f.SetValue(owner, value);
                        }
                    }
                }
            }
            finally
            {
                path.Remove(type);
            }
        }

        // What Unity's deserializer leaves in a serialized field that is not an engine object: an empty array or
        // list, or a new instance of a [Serializable] class (AnimationCurve, Gradient, the game's own data classes).
        static object MakePlainValue(Type ft)
        {
            if (ft.IsArray && ft.GetArrayRank() == 1)
            {
                return Array.CreateInstance(ft.GetElementType(), 0);
            }
            if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(ft);
            }
            if (ft.IsClass && ft != typeof(string) && ft.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(ft) && !ft.IsGenericTypeDefinition
                && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                try
                {
                    return Activator.CreateInstance(ft, true);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
            return null;
        }

        static Object MakeFieldValue(Object owner, FieldInfo f, int depth, HashSet<Type> path)
        {
            Type ft = ConcreteType(f.FieldType);
            if (ft != null && (typeof(Component).IsAssignableFrom(ft) || ft == typeof(GameObject)))
            {
                if (path.Contains(ft))
                {
                    return null;
                }
                bool prefab = f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
                Transform parent = owner is Component ? ((Component)owner).transform : null;
                GameObject go;
                if (prefab)
                {
                    Engine.s_MakingPrefab++;
                }
                try
                {
                    go = new GameObject(f.Name);
                    if (ft == typeof(RectTransform) || (parent is RectTransform))
                    {
                        go.EnsureRectTransform();
                    }
                    if (!prefab && parent != null)
                    {
                        go.transform.SetParent(parent, false);
                    }
                    if (ft == typeof(GameObject))
                    {
                        return go;
                    }
                    Component c = go.AddComponent(ft);
                    if (c is UI.Selectable && go.GetComponent<UI.Graphic>() == null)
                    {
                        go.AddComponent<UI.Image>();
                    }
                    Fill(c, depth + 1, path);
                    return c;
                }
                finally
                {
                    if (prefab)
                    {
                        Engine.s_MakingPrefab--;
                    }
                }
            }
            if (ft == null || ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
            {
                return null;
            }
            Object asset = (Object)Activator.CreateInstance(ft, true);
            asset.name = f.Name;
            Fill(asset, depth + 1, path);
            return asset;
        }

        // ---- input ----

        public static void SetKey(KeyCode key, bool down)
        {
            Input.SetKey(key, down);
        }

        public static void SetMouseButton(int button, bool down)
        {
            Input.SetMouseButton(button, down);
        }

        public static void SetMousePosition(Vector3 position)
        {
            Input.s_MousePosition = position;
        }

        public static void SetTouches(params Touch[] touches)
        {
            Input.s_Touches = touches ?? new Touch[0];
        }

        public static void SetAxis(string axisName, float value)
        {
            Input.s_Axes[axisName] = value;
        }
    }
}
