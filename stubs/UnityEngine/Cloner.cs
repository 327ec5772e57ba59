// Stand-in for the Unity engine (UnityEngine): what Object.Instantiate does. Copies a GameObject tree with its
// components and their serialized field values (public or [SerializeField]; for the engine's own components
// all their fields); references to objects inside the copied tree are pointed at the copies, others kept.
// The copy is built without messages; Awake/OnEnable are sent once it is complete, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Clone copies a tree in two passes while Engine.s_Suspended is raised. First, CopyTree makes
    /// every GameObject, Transform and component and records each original against its copy in a
    /// map keyed by reference. Only then are component fields copied, so a reference to any object
    /// of the tree finds its copy, even one the walk reached later. Placement under the parent also
    /// happens before the counter drops back.
    /// </summary>
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject sourceGo = original as GameObject;
            Component sourceComponent = original as Component;
            if (sourceGo == null && sourceComponent == null)
            {
                // an asset: a shallow copy of its fields
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                // Every instance field of the asset is copied, private and non-serialized ones
                // included, unlike Unity, which copies only the fields it serializes.
                CopyFields(original, copy, new Dictionary<object, object>(), true, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            if (sourceGo == null)
            {
                sourceGo = sourceComponent.gameObject;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject rootCopy;
            Engine.s_Suspended++;
            try
            {
                rootCopy = CopyTree(sourceGo, map);
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                {
                    Component from = pair.Key as Component;
                    if (from != null && !(from is Transform))
                    {
                        CopyFields(from, pair.Value, map, IsEngineType(from.GetType()), 0);
                    }
                }
                rootCopy.name = sourceGo.name + "(Clone)";
                Transform t = rootCopy.transform;
                if (position.HasValue)
                {
                    t.localPosition = position.Value;
                }
                if (rotation.HasValue)
                {
                    t.localRotation = rotation.Value;
                }
                if (parent != null)
                {
                    Vector3 lp = t.localPosition;
                    Quaternion lr = t.localRotation;
                    Vector3 ls = t.localScale;
                    t.SetParent(parent, worldPositionStays);
                    if (!worldPositionStays && !position.HasValue)
                    {
                        t.localPosition = lp;
                        t.localRotation = lr;
                        t.localScale = ls;
                    }
                    else if (position.HasValue)
                    {
                        t.position = position.Value;
                        t.rotation = rotation.Value;
                    }
                }
            }
            finally
            {
                Engine.s_Suspended--;
            }
            Engine.SendActivation(rootCopy);
            if (sourceComponent != null)
            {
                return (Object)map[sourceComponent];
            }
            return rootCopy;
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            map[source] = copy;
            copy.m_ActiveSelf = source.m_ActiveSelf;
            GameObject.s_HierarchyChanges++;
            copy.tag = source.tag;
            copy.layer = source.layer;
            if (source.transform is RectTransform)
            {
                copy.EnsureRectTransform();
            }
            CopyTransform(source.transform, copy.transform);
            map[source.transform] = copy.transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)cc).m_Enabled = b.m_Enabled;
                }
                copy.AttachComponent(cc);
                Engine.ComponentAdded(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.m_Parent = copy.transform;
                GameObject.s_HierarchyChanges++;
                copy.transform.m_Children.Add(childCopy.transform);
            }
            return copy;
        }

        static void CopyTransform(Transform from, Transform to)
        {
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            RectTransform rf = from as RectTransform;
            RectTransform rt = to as RectTransform;
            if (rf != null && rt != null)
            {
                rt.anchorMin = rf.anchorMin;
                rt.anchorMax = rf.anchorMax;
                rt.pivot = rf.pivot;
                rt.sizeDelta = rf.sizeDelta;
            }
        }

        // A listener on an object of the copied tree calls the copy; a lambda's captured objects of the tree are the copies.
        static Delegate Retarget(Delegate d, Dictionary<object, object> map)
        {
            object target = d.Target;
            object mapped;
            if (target == null || target is Object)
            {
                return target != null && map.TryGetValue(target, out mapped) ? Delegate.CreateDelegate(d.GetType(), mapped, d.Method) : d;
            }
            object closure = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(target.GetType());
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object v = f.GetValue(target);
                f.SetValue(closure, v != null && map.TryGetValue(v, out mapped) ? mapped : v);
            }
            return Delegate.CreateDelegate(d.GetType(), closure, d.Method);
        }

        // The engine's own types (and those of the other stand-ins for engine packages) keep all their state.
        internal static bool IsEngineType(Type t)
        {
            return t.Assembly == typeof(Object).Assembly;
        }

        internal static bool IsSerialized(FieldInfo f, bool allFields)
        {
            if (f.IsStatic || f.IsInitOnly && !allFields || f.IsLiteral || f.IsNotSerialized)
            {
                return false;
            }
            if (typeof(Delegate).IsAssignableFrom(f.FieldType))
            {
                return false;
            }
            return allFields || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static readonly Type[] s_StopTypes = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(object) };

        static void CopyFields(object from, object to, Dictionary<object, object> map, bool allFields, int depth)
        {
            for (Type t = from.GetType(); t != null && Array.IndexOf(s_StopTypes, t) < 0; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f, allFields))
                    {
                        continue;
                    }
                    object value = f.GetValue(from);
                    bool copied;
                    object v = CopyValue(value, f.FieldType, map, allFields, depth, out copied);
                    if (copied)
                    {
                        f.SetValue(to, v);
                    }
                }
            }
        }

        // Gives the value the copy gets; copied is false where Unity would not serialize the value
        // (the copy then keeps what its own constructor gave it).
        static object CopyValue(object value, Type declared, Dictionary<object, object> map, bool allFields, int depth, out bool copied)
        {
            copied = true;
            if (value == null)
            {
                return null;
            }
            Type vt = value.GetType();
            // Any struct is copied whole, unlike Unity, which copies only the structs it
            // serializes (its own and those marked [Serializable]) and otherwise leaves the copy's
            // field as its own constructor made it.
            if (vt.IsPrimitive || vt.IsEnum || value is string || vt.IsValueType)
            {
                return value;
            }
            Object uo = value as Object;
            if (uo != null || value is Object)
            {
                object mapped;
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (depth >= 10)
            {
                copied = false;
                return null;
            }
            UnityEventBase unityEvent = value as UnityEventBase;
            if (unityEvent != null)
            {
                // the copy keeps the persistent listeners, pointed at the copies of their targets; not the run-time ones
                UnityEventBase eventCopy = (UnityEventBase)Activator.CreateInstance(vt, true);
                foreach (Delegate d in unityEvent.m_Persistent)
                {
                    eventCopy.m_Persistent.Add(Retarget(d, map));
                }
                return eventCopy;
            }
            Array array = value as Array;
            if (array != null)
            {
                Type et = vt.GetElementType();
                Array copy = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    bool c;
                    copy.SetValue(CopyValue(array.GetValue(i), et, map, allFields, depth + 1, out c), i);
                }
                return copy;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = vt.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    bool c;
                    object itemCopy = CopyValue(item, et, map, allFields, depth + 1, out c);
                    if (!c)
                    {
                        // A list of values that aren't serialized isn't either: the copy keeps its own.
                        copied = false;
                        return null;
                    }
                    list.Add(itemCopy);
                }
                return list;
            }
            // a [Serializable] class, or a plain class of the engine's own held in an engine component (an animation's states)
            if ((vt.IsDefined(typeof(SerializableAttribute), false) || allFields && IsEngineType(vt)) && !typeof(Delegate).IsAssignableFrom(vt))
            {
                object copy;
                try
                {
                    copy = Activator.CreateInstance(vt, true);
                }
                catch (MissingMethodException)
                {
                    copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(vt);
                }
                CopyFields(value, copy, map, allFields, depth + 1);
                return copy;
            }
            copied = false;
            return null;
        }
    }
}
