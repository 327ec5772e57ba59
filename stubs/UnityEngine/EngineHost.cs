// Stand-in for the Unity engine (UnityEngine): EngineHost, the side of the engine that a host program
// (the example, or a test) drives instead of Unity's player. Not part of Unity's API.
//
// Host API:
//   EngineHost.RegisterScene(string sceneName, params Type[] rootComponents)
//       The scene holds one root GameObject per type, named after the type, holding that component.
//   EngineHost.RegisterScene(string sceneName, Action<Scene> builder)
//       The builder makes the scene's objects (e.g. with CreateSceneObject); they land in the scene.
//   EngineHost.LoadScene(string sceneName)  - loads at once (no frame needed), same as SceneManager.LoadScene + Step(0).
//   EngineHost.Step(float deltaTime)        - one frame: pending scene loads, Start, FixedUpdate at the fixed step,
//                                             Update, coroutines, LateUpdate, async operations,
//                                             end-of-frame coroutines, destroys.
//   EngineHost.Run(float seconds, float deltaTime) - frames of deltaTime until seconds of real (unscaled) time pass.
//   EngineHost.RegisterPrefab(string path, params Type[] components)
//       A prefab that Resources.Load finds at that path: one object holding those components, filled.
//   EngineHost.RegisterPrefab(string path, Action<GameObject> builder, params Type[] components)
//       The same; the builder then adds what the prefab holds beyond its filled fields.
//   EngineHost.CreatePrefab(string name, params Type[] components) - such a prefab for a scene's field to point at.
//   EngineHost.Reset()                      - destroys the whole world (objects, scenes, registered scenes,
//                                             coroutines, time, Input state, scene events, the data path:
//                                             $GAME_DATA_PATH is read again; Random is seeded with 0) between tests.
//   EngineHost.CreateSceneObject<T>(string name) / CreateSceneObject(Type type, string name)
//       A new root GameObject holding T, its null serialized fields filled as scene data would fill them,
//       then Awake/OnEnable sent (Start comes with the next Step).
//   EngineHost.CreateSceneObject(string name, params Type[] types) - the same, one root GameObject holding them all.
//   Input state: EngineHost.SetKey(KeyCode key, bool down), SetMouseButton(int button, bool down),
//       SetMousePosition(Vector3 position), SetTouches(params Touch[] touches), SetAxis(string axisName, float value).
//       Down/up edges (GetKeyDown, GetMouseButtonUp...) hold for the next frame only.
//
// Field filling (scene data stand-in): a null field, public or [SerializeField], of the game's own components
// (and of the game's ScriptableObjects) gets, by its type:
//   GameObject                -> a child GameObject named after the field
//   Transform / RectTransform -> such a child's transform
//   a concrete Component type -> a child GameObject named after the field holding that component (filled too),
//                                or the owner's own object when one of the two takes the other with GetComponent
//   a concrete asset type     -> a blank asset (Sprite, Texture2D, Material, AudioClip, TextAsset ...)
// A field whose name contains "prefab" gets a prefab instead: an object tree outside every scene that gets no
// messages and is only there to be Instantiated. Null arrays and lists become empty ones, a null [Serializable]
// class field a new instance (as Unity's deserializer leaves them); abstract types stay null.
// Children use RectTransforms when their parent has one or when they hold a UI part (a canvas group, a UI or
// TextMeshPro component). Messages are held until the whole tree is filled.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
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
            s_Builders[sceneName] = builder;
        }

        static readonly Dictionary<string, Type[]> s_Prefabs = new Dictionary<string, Type[]>();
        static readonly Dictionary<string, GameObject> s_MadePrefabs = new Dictionary<string, GameObject>();

        // A prefab that the game loads from Resources by path: one object holding these components, filled as
        // scene data would be, made on first load; it gets no messages and is only there to be Instantiated.
        public static void RegisterPrefab(string path, params Type[] components)
        {
            s_Prefabs[path] = (Type[])components.Clone();
            s_PrefabBuilders.Remove(path);
        }

        // The same, and the builder adds what the prefab holds beyond its filled fields (its lists' items ...).
        public static void RegisterPrefab(string path, Action<GameObject> builder, params Type[] components)
        {
            RegisterPrefab(path, components);
            s_PrefabBuilders[path] = builder;
        }

        static readonly Dictionary<string, Action<GameObject>> s_PrefabBuilders = new Dictionary<string, Action<GameObject>>();

        internal static GameObject LoadPrefab(string path)
        {
            GameObject go;
            if (s_MadePrefabs.TryGetValue(path, out go) || !s_Prefabs.ContainsKey(path))
            {
                return go;
            }
            go = CreatePrefab(System.IO.Path.GetFileName(path), s_Prefabs[path]);
            Action<GameObject> builder;
            if (s_PrefabBuilders.TryGetValue(path, out builder))
            {
                Engine.s_MakingPrefab++;
                Engine.s_Suspended++;
                try
                {
                    builder(go);
                }
                finally
                {
                    Engine.s_Suspended--;
                    Engine.s_MakingPrefab--;
                }
            }
            s_MadePrefabs[path] = go;
            return go;
        }

        // A prefab that scene data points at (not loaded by path): one object holding these components, filled.
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            GameObject go;
            Engine.s_MakingPrefab++;
            Engine.s_Suspended++;
            try
            {
                go = new GameObject(name);
                List<Component> added = new List<Component>();
                foreach (Type t in components)
                {
                    added.Add(go.GetComponent(t) ?? go.AddComponent(t));
                }
                foreach (Component c in added)
                {
                    Fill(c, 0, new HashSet<Type>());
                }
            }
            finally
            {
                Engine.s_Suspended--;
                Engine.s_MakingPrefab--;
            }
            return go;
        }

        internal static bool HasScene(string sceneName)
        {
            return s_Builders.ContainsKey(sceneName);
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
            s_Builders.Clear();
            s_Prefabs.Clear();
            s_MadePrefabs.Clear();
            s_PrefabBuilders.Clear();
            Time.Reset();
            Input.Reset();
            Random.InitState(0);   // each reset world draws the same numbers
            Application.ResetPaths();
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

        // A new root GameObject holding several components (RequireComponent honoured), each filled as above.
        public static GameObject CreateSceneObject(string name, params Type[] types)
        {
            GameObject go;
            Engine.s_Suspended++;
            try
            {
                go = new GameObject(name);
                List<Component> added = new List<Component>();
                foreach (Type t in types)
                {
                    added.Add(go.GetComponent(t) ?? go.AddComponent(t));
                }
                foreach (Component c in added)
                {
                    Fill(c, 0, new HashSet<Type>());
                }
            }
            finally
            {
                Engine.s_Suspended--;
            }
            Engine.SendActivation(go);
            return go;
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
            Fill(owner, owner as Component, depth, path);
        }

        // owner: a component, an asset, or a [Serializable] class held in one (host: the component holding it).
        static void Fill(object owner, Component host, int depth, HashSet<Type> path)
        {
            Type type = owner.GetType();
            if (IsGameType(type) && depth > 8)
            {
                // below the depth that parts are made to, Unity's deserializer still leaves no array or list null
                foreach (FieldInfo f in SerializedFields(type))
                {
                    if (f.GetValue(owner) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType))
                    {
                        f.SetValue(owner, MakePlainValue(f.FieldType));
                    }
                }
                return;
            }
            if (!IsGameType(type) || !path.Add(type))
            {
                return;
            }
            try
            {
                // A scene's root component points at the scene's managers and screens; they are made first, so
                // that the fields deeper down that name them find them (see FindInScene).
                if (host != null && owner == host)
                {
                    AddOwnParts(host, depth, path);
                }
                List<Component> made = new List<Component>();
                if (host != null && owner == host && host.transform.parent == null && Engine.s_MakingPrefab == 0)
                {
                    foreach (FieldInfo f in SerializedFields(type))
                    {
                        Type ft = ConcreteType(f.FieldType);
                        if ((object)f.GetValue(owner) != null || ft == null || !typeof(Component).IsAssignableFrom(ft)
                            || IsPrefabField(f) || path.Contains(ft))
                        {
                            continue;
                        }
                        Component c = FindInScene(owner, host, f) ?? MakeChild(host, f, ft, made);
                        f.SetValue(owner, c);
                    }
                }
                foreach (Component c in made)
                {
                    Fill(c, depth + 1, path);
                }
                foreach (FieldInfo f in SerializedFields(type))
                {
                    object current = f.GetValue(owner);
                    if (current != null)
                    {
                        // Unity's deserializer fills the fields of a [Serializable] class that the code made.
                        if (!(current is Object) && IsSerializableClass(current.GetType()))
                        {
                            Fill(current, host, depth + 1, path);
                        }
                        continue;
                    }
                    if (f.FieldType.IsInterface || (f.FieldType.IsAbstract && !typeof(Component).IsAssignableFrom(f.FieldType)))
                    {
                        continue;
                    }
                    if (!typeof(Object).IsAssignableFrom(f.FieldType))
                    {
                        object plain = MakePlainValue(f.FieldType);
                        if (plain != null)
                        {
                            f.SetValue(owner, plain);
                            if (IsSerializableClass(plain.GetType()))
                            {
                                Fill(plain, host, depth + 1, path);
                            }
                        }
                        continue;
                    }
                    Object value = MakeFieldValue(owner, host, f, depth, path);
                    if ((object)value != null)
                    {
                        f.SetValue(owner, value);
                    }
                }
            }
            finally
            {
                path.Remove(type);
            }
        }

        // A game component that takes a part from its own object (this.GetComponent<CanvasGroup>() ...) sits, in a
        // scene, on an object that holds that part: the filler adds what the object lacks (a part of the game's own
        // only when the scene holds none elsewhere), filled in turn. One that takes its RectTransform is a UI object.
        static void AddOwnParts(Component c, int depth, HashSet<Type> path)
        {
            GameObject go = c.gameObject;
            foreach (Type part in OwnParts(c.GetType()))
            {
                if (go.GetComponent(part) != null || (typeof(UI.Graphic).IsAssignableFrom(part) && go.GetComponent<UI.Graphic>() != null))
                {
                    continue;
                }
                bool gamePart = part.Assembly != typeof(Object).Assembly;
                if (gamePart && (go.m_IsPrefab ? false : SceneLevel(go.scene).Exists(o => o.GetComponent(part) != null)))
                {
                    continue;
                }
                Component added = go.AddComponent(part);
                GiveSprite(go);
                if (gamePart)
                {
                    Fill(added, depth + 1, path);
                }
            }
        }

        // The scene's root objects and their children, where its managers and screens sit.
        static List<GameObject> SceneLevel(SceneManagement.Scene scene)
        {
            List<GameObject> objects = new List<GameObject>();
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                objects.Add(root);
                foreach (Transform child in root.transform)
                {
                    objects.Add(child.gameObject);
                }
            }
            return objects;
        }

        static readonly Dictionary<Type, List<Type>> s_OwnParts = new Dictionary<Type, List<Type>>();
        static OpCode[] s_OneByte, s_TwoByte;

        // The components T of the calls this.GetComponent<T>() in the type's own methods (read from their IL).
        static List<Type> OwnParts(Type type)
        {
            List<Type> parts;
            if (s_OwnParts.TryGetValue(type, out parts))
            {
                return parts;
            }
            parts = new List<Type>();
            if (s_OneByte == null)
            {
                s_OneByte = new OpCode[256];
                s_TwoByte = new OpCode[256];
                foreach (FieldInfo fi in typeof(OpCodes).GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    OpCode op = (OpCode)fi.GetValue(null);
                    if (op.Size == 1)
                    {
                        s_OneByte[(ushort)op.Value] = op;
                    }
                    else
                    {
                        s_TwoByte[(ushort)op.Value & 0xff] = op;
                    }
                }
            }
            for (Type t = type; t != null && IsGameType(t) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    MethodBody body = m.GetMethodBody();
                    byte[] il = body == null ? null : body.GetILAsByteArray();
                    if (il == null || m.ContainsGenericParameters)
                    {
                        continue;
                    }
                    bool afterThis = false;
                    for (int i = 0; i < il.Length;)
                    {
                        OpCode op = il[i] == 0xFE && i + 1 < il.Length ? s_TwoByte[il[i + 1]] : s_OneByte[il[i]];
                        i += op.Size;
                        if ((op == OpCodes.Call || op == OpCodes.Callvirt) && afterThis)
                        {
                            MethodBase callee = null;
                            try
                            {
                                callee = t.Module.ResolveMethod(BitConverter.ToInt32(il, i));
                            }
                            catch (ArgumentException)
                            {
                            }
                            if (callee != null && callee.Name == "GetComponent" && callee.IsGenericMethod && callee.DeclaringType == typeof(Component))
                            {
                                Type part = callee.GetGenericArguments()[0];
                                if (typeof(Component).IsAssignableFrom(part) && !part.IsAbstract
                                    && part != typeof(Transform) && !parts.Contains(part))
                                {
                                    parts.Add(part);
                                }
                            }
                        }
                        afterThis = op == OpCodes.Ldarg_0;
                        switch (op.OperandType)
                        {
                            case OperandType.InlineNone: break;
                            case OperandType.ShortInlineBrTarget:
                            case OperandType.ShortInlineI:
                            case OperandType.ShortInlineVar: i += 1; break;
                            case OperandType.InlineVar: i += 2; break;
                            case OperandType.InlineI8:
                            case OperandType.InlineR: i += 8; break;
                            case OperandType.InlineSwitch: i += 4 + 4 * BitConverter.ToInt32(il, i); break;
                            default: i += 4; break;
                        }
                    }
                }
            }
            s_OwnParts[type] = parts;
            return parts;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && IsGameType(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsStatic && !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                    {
                        yield return f;
                    }
                }
            }
        }

        static bool IsSerializableClass(Type t)
        {
            return t.IsClass && t != typeof(string) && !t.IsArray && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Delegate).IsAssignableFrom(t);
        }

        static bool IsPrefabField(FieldInfo f)
        {
            return f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        // A field naming a behaviour of the game or of a package (not a UI element) points, in a scene, at the one
        // the scene holds, when there is exactly one and the owner has no second field of that type (nor is one: a
        // field naming its own kind, like a parent style, is a chain, not a manager; nor is it a part of another
        // object of the owner's kind, like another screen's own part for a screen).
        static Component FindInScene(object owner, Component host, FieldInfo f)
        {
            Type ft = f.FieldType;
            string ns = ft.Namespace ?? string.Empty;
            if (host == null || Engine.s_MakingPrefab > 0 || host.gameObject.m_IsPrefab || !typeof(MonoBehaviour).IsAssignableFrom(ft)
                || ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal) || ns == "TMPro"
                || ft.IsAssignableFrom(owner.GetType()))
            {
                return null;
            }
            int sameType = 0;
            foreach (FieldInfo g in SerializedFields(owner.GetType()))
            {
                if (g.FieldType == ft)
                {
                    sameType++;
                }
            }
            if (sameType > 1)
            {
                return null;
            }
            // the owner's kind: its type, or the game's base class of its type (the screens' base ...)
            Type kind = owner.GetType();
            while (kind.BaseType != typeof(MonoBehaviour) && kind.BaseType != null && kind.BaseType.Assembly != typeof(Object).Assembly)
            {
                kind = kind.BaseType;
            }
            List<Component> inScene = new List<Component>();
            foreach (GameObject root in host.gameObject.scene.GetRootGameObjects())
            {
                root.CollectComponents(ft, false, true, inScene);
            }
            Component found = null;
            foreach (Component c in inScene)
            {
                Component kin = c.gameObject.GetComponentInParent(kind, true);
                if (owner is Component && (object)kin != null && kin != owner)
                {
                    continue;
                }
                if ((object)found != null && found != c)
                {
                    return null;
                }
                found = c;
            }
            return found;
        }

        // A child GameObject named after the field, holding the field's component (not yet filled); a component
        // that fetches one made before, or is fetched by it, with GetComponent joins that one's object.
        static Component MakeChild(Component host, FieldInfo f, Type ft, List<Component> made)
        {
            foreach (Component m in made)
            {
                if (OwnParts(m.GetType()).Contains(ft) || OwnParts(ft).Contains(m.GetType()))
                {
                    Component joined = m.gameObject.GetComponent(ft);
                    if (joined == null)
                    {
                        joined = m.gameObject.AddComponent(ft);
                        made.Add(joined);
                    }
                    return joined;
                }
            }
            GameObject go = new GameObject(f.Name);
            Transform parent = host.transform;
            if (ft == typeof(RectTransform) || parent is RectTransform || IsUIPart(ft))
            {
                go.EnsureRectTransform();
            }
            go.transform.SetParent(parent, false);
            Component c = go.AddComponent(ft);
            if (c is UI.Selectable && go.GetComponent<UI.Graphic>() == null)
            {
                go.AddComponent<UI.Image>();
            }
            GiveSprite(go);
            made.Add(c);
            return c;
        }


        // A UI part (a canvas group, a UI or TextMeshPro component) sits on a UI object, which has a RectTransform.
        static bool IsUIPart(Type ft)
        {
            return ft == typeof(CanvasGroup) || ft.Namespace == "UnityEngine.UI" || ft.Namespace == "TMPro";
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

        // A scene's sprite renderer or image shows a sprite: missing art is a blank placeholder, named after its object.
        static void GiveSprite(GameObject go)
        {
            SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
            if (sr != null && sr.sprite == null)
            {
                sr.sprite = new Sprite { name = go.name };
            }
            UI.Image image = go.GetComponent<UI.Image>();
            if (image != null && image.sprite == null)
            {
                image.sprite = new Sprite { name = go.name };
            }
            // likewise a scene's Animation holds its clip (a blank one, of length 0)
            Animation anim = go.GetComponent<Animation>();
            if (anim != null && anim.clip == null)
            {
                anim.clip = new AnimationClip { name = go.name };
                anim.AddClip(anim.clip, anim.clip.name);
            }
        }

        static Object MakeFieldValue(object owner, Component host, FieldInfo f, int depth, HashSet<Type> path)
        {
            Type ft = ConcreteType(f.FieldType);
            if (ft != null && (typeof(Component).IsAssignableFrom(ft) || ft == typeof(GameObject)))
            {
                bool prefab = IsPrefabField(f);
                if (!prefab && ft != typeof(GameObject))
                {
                    Component shared = FindInScene(owner, host, f);
                    if ((object)shared != null)
                    {
                        return shared;
                    }
                }
                if (path.Contains(ft))
                {
                    return null;
                }
                // A component that takes the owner from its own object with GetComponent (or that the owner takes
                // so) sits on the owner's object.
                if (!prefab && ft != typeof(GameObject) && host != null && owner == host
                    && (OwnParts(ft).Contains(host.GetType()) || OwnParts(host.GetType()).Contains(ft)))
                {
                    Component joined = host.gameObject.GetComponent(ft);
                    if (joined == null)
                    {
                        joined = host.gameObject.AddComponent(ft);
                        Fill(joined, depth + 1, path);
                    }
                    return joined;
                }
                Transform parent = host != null ? host.transform : null;
                GameObject go;
                if (prefab)
                {
                    Engine.s_MakingPrefab++;
                }
                try
                {
                    go = new GameObject(f.Name);
                    if (ft == typeof(RectTransform) || (parent is RectTransform) || IsUIPart(ft))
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
                    GiveSprite(go);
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
