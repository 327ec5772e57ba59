// Stand-in for the Unity engine (UnityEngine): the engine's inside, headless. Keeps every live GameObject,
// sends the life-cycle messages (found by name by reflection, whatever their access), runs coroutines,
// destroys objects at the end of the frame and runs one frame at a time for EngineHost.Step.
// An exception thrown by one message is logged and the loop goes on, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static readonly List<AsyncOperation> s_PendingOperations = new List<AsyncOperation>();
        internal static float s_LevelLoadTime;

        // ---- registry ----

        internal static void RegisterGameObject(GameObject go)
        {
            s_GameObjects.Add(go);
        }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (!go.m_Destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                    }
                }
            }
        }

        internal static void Reset()
        {
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroys.Clear();
            s_PendingOperations.Clear();
            s_Watched.Clear();
            s_LevelLoadTime = 0f;
            s_Suspended = 0;
            s_MakingPrefab = 0;
        }

        // ---- messages ----

        static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            (Type, string, int) key = (type, name, parameterCount);
            MethodInfo found;
            if (s_Methods.TryGetValue(key, out found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            s_Methods[key] = found;
            return found;
        }

        // Calls a message method of the behaviour if it has one; an IEnumerator result is started as a coroutine.
        internal static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, 0);
            if (m == null)
            {
                return;
            }
            object result = Call(mb, m, null);
            IEnumerator routine = result as IEnumerator;
            if (routine != null && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                StartCoroutine(mb, routine, null);
            }
        }

        static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static object CallNamed(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), methodName, value == null ? 0 : 1) ?? FindMethod(mb.GetType(), methodName, value == null ? 1 : 0);
            if (m == null)
            {
                return null;
            }
            object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
            return Call(mb, m, args);
        }

        internal static bool SendMessageTo(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo m = FindMethod(mb.GetType(), methodName, 1);
            if (m == null || value == null && m.GetParameters()[0].ParameterType.IsValueType)
            {
                m = FindMethod(mb.GetType(), methodName, 0);
            }
            if (m == null)
            {
                return false;
            }
            object result = Call(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
            IEnumerator routine = result as IEnumerator;
            if (routine != null && mb.gameObject.activeInHierarchy)
            {
                StartCoroutine(mb, routine, null);
            }
            return true;
        }

        // ---- life cycle ----

        // While above zero, adding components and activating objects sends no messages (an object tree is being
        // built, as when Unity reads scene data); SendActivation is called once it is complete.
        internal static int s_Suspended;

        // While above zero, new GameObjects are prefab assets: outside every scene, never sent messages.
        internal static int s_MakingPrefab;

        internal static void ComponentAdded(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
            {
                return;
            }
            if (mb.gameObject.m_IsPrefab)
            {
                return;
            }
            s_Behaviours.Add(mb);
            if (s_Suspended == 0 && mb.gameObject.activeInHierarchy)
            {
                Wake(mb);
            }
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnableSent && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnableSent = true;
                Send(mb, "OnEnable");
            }
        }

        // The object has become active in the hierarchy: Awake/OnEnable to every behaviour below it that is now active.
        internal static void SendActivation(GameObject go)
        {
            if (s_Suspended > 0 || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed)
                {
                    Wake(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    SendActivation(child.gameObject);
                }
            }
        }

        // The object is no longer active in the hierarchy: OnDisable, and its coroutines stop.
        internal static void SendDeactivation(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    StopCoroutines(mb, x => true);
                    if (mb.m_OnEnableSent)
                    {
                        mb.m_OnEnableSent = false;
                        Send(mb, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    SendDeactivation(child.gameObject);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if (mb == null || mb.m_Destroyed || s_Suspended > 0 || mb.gameObject == null || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb.m_Enabled)
            {
                Wake(mb);
            }
            else if (mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = false;
                Send(mb, "OnDisable");
            }
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb.m_Destroyed && mb.m_Enabled && mb.m_Awoken && !ReferenceEquals(mb.m_GameObject, null) && mb.m_GameObject.activeInHierarchy;
        }

        // Start is sent once, before the behaviour's first Update; behaviours made while starting are started too.
        static void RunStarts()
        {
            bool any = s_Behaviours.Exists(mb => !mb.m_Started && Runs(mb));
            while (any)
            {
                any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (!mb.m_Started && Runs(mb))
                    {
                        mb.m_Started = true;
                        any = true;
                        Send(mb, "Start");
                    }
                }
            }
        }

        static void SendToAll(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && Runs(mb))
                {
                    Send(mb, message);
                }
            }
        }

        internal static void SendToEveryone(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (Runs(mb))
                {
                    Send(mb, message);
                }
            }
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.s_Time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    return;
                }
                DestroyComponent(c);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
            {
                SendDeactivation(go);
            }
            MarkAndSendDestroy(go);
            Transform parent = go.transform.m_Parent;
            if (parent != null)
            {
                parent.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                GameObject.s_HierarchyChanges++;
            }
        }

        static void MarkAndSendDestroy(GameObject go)
        {
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                MarkAndSendDestroy(child.gameObject);
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    StopCoroutines(mb, x => true);
                    if (mb.m_Awoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                    s_Behaviours.Remove(mb);
                }
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
            GameObject.s_HierarchyChanges++;
            s_GameObjects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb, x => true);
                if (mb.m_OnEnableSent)
                {
                    mb.m_OnEnableSent = false;
                    Send(mb, "OnDisable");
                }
                if (mb.m_Awoken)
                {
                    Send(mb, "OnDestroy");
                }
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
            if (c.gameObject != null)
            {
                c.gameObject.m_Components.Remove(c);
            }
        }

        static void RunDestroys()
        {
            List<Object> due = new List<Object>();
            for (int i = 0; i < s_PendingDestroys.Count; i++)
            {
                if (s_PendingDestroys[i].Value <= Time.s_Time)
                {
                    due.Add(s_PendingDestroys[i].Key);
                    s_PendingDestroys.RemoveAt(i);
                    i--;
                }
            }
            foreach (Object o in due)
            {
                DestroyNow(o);
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Routine = routine;
            co.m_MethodName = methodName;
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Owner == (object)owner && !co.m_Done && match(co))
                {
                    co.m_Done = true;
                    s_Coroutines.Remove(co);
                }
            }
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0)
                {
                    Finish(co);
                    return;
                }
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done)
                {
                    return;
                }
                if (!more)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    co.m_Stack.Push((IEnumerator)y);
                    continue;
                }
                co.m_Waiting = y;
                co.m_WaitFrame = Time.s_FrameCount;
                WaitForSeconds wfs = y as WaitForSeconds;
                if (wfs != null)
                {
                    co.m_ResumeTime = Time.s_Time + wfs.m_Seconds;
                }
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, int phase)
        {
            object w = co.m_Waiting;
            if (w is WaitForEndOfFrame)
            {
                return phase == 2;
            }
            if (w is WaitForFixedUpdate)
            {
                return phase == 0;
            }
            if (phase != 1)
            {
                return false;
            }
            Coroutine other = w as Coroutine;
            if (other != null)
            {
                return other.m_Done;
            }
            AsyncOperation op = w as AsyncOperation;
            if (op != null)
            {
                return op.isDone;
            }
            // what waits for the next frame (null, seconds, a condition) is first looked at in the next frame
            if (Time.s_FrameCount <= co.m_WaitFrame)
            {
                return false;
            }
            if (w == null)
            {
                return true;
            }
            if (w is WaitForSeconds)
            {
                return Time.s_Time >= co.m_ResumeTime;
            }
            CustomYieldInstruction custom = w as CustomYieldInstruction;
            if (custom != null)
            {
                try
                {
                    return !custom.keepWaiting;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return false;
                }
            }
            return true;
        }

        // phase 0: after FixedUpdate, 1: after Update, 2: end of frame
        static void RunCoroutines(int phase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done || co.m_Owner.m_Destroyed)
                {
                    continue;
                }
                if (Ready(co, phase) && !co.m_Done)
                {
                    Advance(co);
                }
            }
        }

        // ---- the frame ----

        internal static void Step(float dt)
        {
            if (dt < 0f)
            {
                dt = 0f;
            }
            SceneManagement.SceneManager.RunPendingLoads();

            float scaled = Math.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = dt;
            Time.s_UnscaledTime += dt;
            Time.s_DeltaTime = scaled;
            Time.s_SmoothDeltaTime = Time.s_FrameCount == 1 ? scaled : Time.s_SmoothDeltaTime * 0.8f + scaled * 0.2f;
            Time.s_Time += scaled;

            RunStarts();

            // fixed steps up to the new game time
            while (Time.fixedDeltaTime > 0f && Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixedStep = true;
                try
                {
                    SendToAll("FixedUpdate");
                    Physics2D.Simulate(Time.fixedDeltaTime);
                    Physics2D.SendTriggers();
                    RunCoroutines(0);
                }
                finally
                {
                    Time.s_InFixedStep = false;
                }
            }

            SendToAll("Update");
            // Animations advance here before the coroutines resumed after Update, whereas in
            // Unity's order those coroutines run first and the internal animation update follows
            // them, just before LateUpdate.
            TickAnimations(scaled);
            RunCoroutines(1);
            RunStarts();
            SendToAll("LateUpdate");
            RunOperations();
            RunCoroutines(2);
            RunDestroys();
        }

        static void TickAnimations(float dt)
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || !go.activeInHierarchy || !go.m_Components.Exists(c => c is Animation))
                {
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                {
                    Animation a = c as Animation;
                    if (a != null && a.enabled && !a.m_Destroyed)
                    {
                        a.Tick(dt);
                    }
                }
            }
        }

        static readonly List<KeyValuePair<AsyncOperation, Func<bool>>> s_Watched = new List<KeyValuePair<AsyncOperation, Func<bool>>>();

        // An operation that completes when the condition holds (checked once a frame).
        internal static void WatchOperation(AsyncOperation op, Func<bool> done)
        {
            s_Watched.Add(new KeyValuePair<AsyncOperation, Func<bool>>(op, done));
        }

        static void RunOperations()
        {
            foreach (KeyValuePair<AsyncOperation, Func<bool>> w in s_Watched.ToArray())
            {
                if (w.Value())
                {
                    s_Watched.Remove(w);
                    s_PendingOperations.Add(w.Key);
                }
            }
            List<AsyncOperation> completed = new List<AsyncOperation>(s_PendingOperations);
            foreach (AsyncOperation op in completed)
            {
                s_PendingOperations.Remove(op);
                try
                {
                    op.Complete();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            // A coroutine that waits on an operation goes on as soon as it completes, before the Start of what a
            // loaded scene holds (as Unity does: the code after `yield return LoadSceneAsync` sees the scene
            // awake but not started).
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                AsyncOperation op = co.m_Waiting as AsyncOperation;
                if (op != null && completed.Contains(op) && !co.m_Done && !co.m_Owner.m_Destroyed)
                {
                    Advance(co);
                }
            }
        }
    }
}
