// Stand-in for the Unity engine (UnityEngine.SceneManagement): Scene, SceneManager, LoadSceneMode.
// No scene files: a scene's contents come from the builder that the host registered for its name
// (EngineHost.RegisterScene). Single loads destroy every object not kept by DontDestroyOnLoad; Additive adds.
// LoadScene takes effect at the start of the next frame; LoadSceneAsync completes over the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        SceneManager.SceneData Data
        {
            get { return SceneManager.GetData(m_Handle); }
        }

        public string name
        {
            get { return Data != null ? Data.name : null; }
        }

        public bool isLoaded
        {
            get { return Data != null && Data.loaded; }
        }

        public bool IsValid()
        {
            return Data != null;
        }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Engine.AllGameObjects())
            {
                if (go.transform.parent == null && go.m_Scene.m_Handle == m_Handle)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }

        public bool Equals(Scene other)
        {
            return m_Handle == other.m_Handle;
        }

        public override bool Equals(object other)
        {
            return other is Scene && ((Scene)other).m_Handle == m_Handle;
        }

        public override int GetHashCode()
        {
            return m_Handle;
        }
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            public int handle;
            public string name;
            public bool loaded;
        }

        static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        static readonly List<KeyValuePair<string, LoadSceneMode>> s_PendingLoads = new List<KeyValuePair<string, LoadSceneMode>>();
        static int s_NextHandle;
        static int s_ActiveHandle;
        static int s_DontDestroyHandle;

        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager()
        {
            Reset();
        }

        internal static void Reset()
        {
            s_Scenes.Clear();
            s_PendingLoads.Clear();
            s_NextHandle = 0;
            // the scene that objects made before any load belong to
            s_ActiveHandle = NewScene("Untitled").handle;
            s_DontDestroyHandle = NewScene("DontDestroyOnLoad").handle;
        }

        internal static void ClearEvents()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
            activeSceneChanged = null;
        }

        static SceneData NewScene(string name)
        {
            SceneData d = new SceneData();
            d.handle = ++s_NextHandle;
            d.name = name;
            d.loaded = true;
            s_Scenes[d.handle] = d;
            return d;
        }

        internal static SceneData GetData(int handle)
        {
            SceneData d;
            return s_Scenes.TryGetValue(handle, out d) ? d : null;
        }

        internal static Scene DontDestroyOnLoadScene
        {
            get { return new Scene(s_DontDestroyHandle); }
        }

        public static int sceneCount
        {
            get
            {
                int n = 0;
                foreach (SceneData d in s_Scenes.Values)
                {
                    if (d.loaded && d.handle != s_DontDestroyHandle)
                    {
                        n++;
                    }
                }
                return n;
            }
        }

        public static Scene GetActiveScene()
        {
            return new Scene(s_ActiveHandle);
        }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded)
            {
                return false;
            }
            Scene old = GetActiveScene();
            s_ActiveHandle = scene.m_Handle;
            if (activeSceneChanged != null)
            {
                activeSceneChanged(old, scene);
            }
            return true;
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData d in s_Scenes.Values)
            {
                if (d.loaded && d.name == name && d.handle != s_DontDestroyHandle)
                {
                    return new Scene(d.handle);
                }
            }
            return new Scene(0);
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!EngineHost.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            s_PendingLoads.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!EngineHost.HasScene(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            op.m_OnActivate = () => Load(sceneName, mode);
            op.m_Progress = 0.9f;
            Engine.s_PendingOperations.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // This stub will also unload the only loaded scene, which Unity refuses to do: there
            // it reports that unloading the last loaded scene is not supported and returns null.
            if (!scene.isLoaded)
            {
                Debug.LogError("Scene to unload is invalid");
                return null;
            }
            AsyncOperation op = new AsyncOperation();
            op.m_OnActivate = () => Unload(scene);
            Engine.s_PendingOperations.Add(op);
            return op;
        }

        internal static void RunPendingLoads()
        {
            while (s_PendingLoads.Count > 0)
            {
                KeyValuePair<string, LoadSceneMode> load = s_PendingLoads[0];
                s_PendingLoads.RemoveAt(0);
                Load(load.Key, load.Value);
            }
        }

        static void Unload(Scene scene)
        {
            foreach (GameObject root in scene.GetRootGameObjects())
            {
                Engine.DestroyNow(root);
            }
            SceneData d = GetData(scene.m_Handle);
            if (d == null || !d.loaded)
            {
                return;
            }
            d.loaded = false;
            if (sceneUnloaded != null)
            {
                sceneUnloaded(scene);
            }
            if (s_ActiveHandle == scene.m_Handle)
            {
                foreach (SceneData other in s_Scenes.Values)
                {
                    if (other.loaded && other.handle != s_DontDestroyHandle)
                    {
                        SetActiveScene(new Scene(other.handle));
                        break;
                    }
                }
            }
        }

        static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData d in new List<SceneData>(s_Scenes.Values))
                {
                    if (d.loaded && d.handle != s_DontDestroyHandle)
                    {
                        Unload(new Scene(d.handle));
                    }
                }
            }
            SceneData data = NewScene(sceneName);
            Scene scene = new Scene(data.handle);
            int previousActive = s_ActiveHandle;
            // objects made while the scene is built belong to it
            s_ActiveHandle = data.handle;
            List<GameObject> roots = EngineHost.BuildScene(scene);
            if (mode == LoadSceneMode.Additive && GetData(previousActive) != null && GetData(previousActive).loaded)
            {
                s_ActiveHandle = previousActive;
            }
            else
            {
                s_ActiveHandle = previousActive;
                SetActiveScene(scene);
                Engine.s_LevelLoadTime = Time.s_Time;
            }
            foreach (GameObject root in roots)
            {
                Engine.SendActivation(root);
            }
            if (sceneLoaded != null)
            {
                sceneLoaded(scene, mode);
            }
        }
    }
}
