// Stand-in for Unity 4's UnityEngine.Object: names, Destroy at the end of the frame, Instantiate, DontDestroyOnLoad,
// and Unity's "a destroyed object equals null".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal int m_InstanceId = ++s_NextId;
        internal string m_Name = "";
        internal bool m_Destroyed;

        // A component's name is its GameObject's name.
        public string name
        {
            get { Component c = this as Component; return c != null && c.m_GameObject != null ? c.m_GameObject.m_Name : m_Name; }
            set { Component c = this as Component; if (c != null && c.m_GameObject != null) c.m_GameObject.m_Name = value; else m_Name = value; }
        }

        // Destroyed at the end of the current frame (Host.Step).
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.QueueDestroy(obj, 0f);
        }

        // The root of the target's hierarchy is kept when a level loads.
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.root.gameObject.m_KeepOnLoad = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, true, position, rotation); }

        // Objects on active live GameObjects (components) or live non-component objects.
        public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> list = new List<Object>();
            if (typeof(Component).IsAssignableFrom(type))
            {
                foreach (Component c in FindLive<Component>()) if (type.IsInstanceOfType(c)) list.Add(c);
            }
            else if (type.IsAssignableFrom(typeof(GameObject)))
            {
                // For typeof(Object) this branch lists only GameObjects and no components. Unity
                // returns components as well among the objects it finds for that type.
                foreach (GameObject go in Engine.objects.ToArray())
                    if (!go.m_Destroyed && !go.isAsset && go.activeInHierarchy) list.Add(go);
            }
            return list.ToArray();
        }

        // Every component of type T on a live (not asset, not destroyed) GameObject that is active in the hierarchy.
        internal static IEnumerable<T> FindLive<T>() where T : Component
        {
            List<T> list = new List<T>();
            foreach (Component c in Engine.components)   // no script runs here, so the list cannot change under the loop
            {
                T t = c as T;
                if (t != null && !c.m_Destroyed && c.m_GameObject != null && !c.m_GameObject.isAsset && c.m_GameObject.activeInHierarchy) list.Add(t);
            }
            return list;
        }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object)) return false;
            return this == (Object)other;
        }
        public override int GetHashCode() { return m_InstanceId; }

        // A copy of a non-GameObject object (Material, Mesh, ...); types with collections override it.
        internal virtual Object CloneObject()
        {
            Object copy = (Object)MemberwiseClone();
            copy.m_InstanceId = ++s_NextId;
            copy.m_Destroyed = false;
            return copy;
        }
    }

    // Instantiate: copies a GameObject tree with its components. Field values are copied as Unity's serializer would,
    // plus private fields: Unity objects inside the copied tree are replaced by their copies (others are kept);
    // arrays and List<T> are copied element by element; [Serializable] classes of the game or the stand-ins are
    // copied deeply; delegates whose target is in the tree are bound to the copy; readonly and [NonSerialized]
    // fields, and fields holding other class instances (dictionaries, ...), keep the value the new object's
    // constructor gave them.
    internal static class Cloner
    {
        internal static Object Instantiate(Object original, bool setPose, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            if (srcGo == null && original is Component) srcGo = ((Component)original).gameObject;
            if (srcGo == null)
            {
                Object copy = original.CloneObject();
                copy.m_Name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(srcGo, null, map, pairs);
            root.m_Name = srcGo.m_Name + "(Clone)";
            Transform rt = root.transform;
            rt.m_LocalPosition = setPose ? position : srcGo.transform.position;
            rt.m_LocalRotation = setPose ? rotation : srcGo.transform.rotation;

            foreach (KeyValuePair<Component, Component> p in pairs) CopyFields(p.Key, p.Value, map);
            Engine.RefreshTree(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.m_Name);
            go.m_ActiveSelf = src.m_ActiveSelf;
            go.m_Tag = src.m_Tag;
            go.m_Layer = src.m_Layer;
            Transform st = src.transform, t = go.transform;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            if (parent != null) { t.m_Parent = parent; parent.m_Children.Add(t); }
            map[src] = go;
            map[st] = t;
            foreach (Component c in src.m_Components.ToArray())
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                go.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.m_Children.ToArray()) CopyTree(child.gameObject, t, map, pairs);
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                CopyDeclaredFields(t, src, dst, map);
            if (src is Behaviour) ((Behaviour)dst).m_Enabled = ((Behaviour)src).m_Enabled;
            dst.CopyFrom(src, map);
        }

        static void CopyDeclaredFields(Type t, object src, object dst, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
#pragma warning disable SYSLIB0050 // [NonSerialized] and [Serializable] are read as Unity's serializer reads them
                if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
#pragma warning restore SYSLIB0050
                object value;
                if (TryCopy(f.GetValue(src), map, false, out value)) f.SetValue(dst, value);
            }
        }

        // False: leave the field as the constructor set it.
        static bool TryCopy(object v, Dictionary<object, object> map, bool element, out object result)
        {
            result = v;
            if (v == null || v is string) return true;
            object mapped;
            if (v is Object)
            {
                if (map.TryGetValue(v, out mapped)) result = mapped;
                return true;
            }
            Type vt = v.GetType();
            if (vt.IsValueType) return true;
            if (v is Array)
            {
                Array a = (Array)v;
                // A multidimensional array is not copied here: the copy shares the original's
                // array. Unity's serializer does not store such arrays at all, so a Unity copy
                // keeps the array its constructor set.
                if (a.Rank != 1) return true;
                Array copy = Array.CreateInstance(vt.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { object e; TryCopy(a.GetValue(i), map, true, out e); copy.SetValue(e, i); }
                result = copy;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)v) { object e; TryCopy(item, map, true, out e); copy.Add(e); }
                result = copy;
                return true;
            }
            if (v is Delegate)
            {
                // Unity's serializer does not copy plain C# delegate fields, so a Unity copy keeps
                // the value its constructor gave it. Here the copy gets the original's delegates
                // instead, and each part whose target lies in the copied tree is bound to that
                // target's copy.
                result = Rebind((Delegate)v, map);
                return true;
            }
#pragma warning disable SYSLIB0050
            bool serializable = vt.IsSerializable;
#pragma warning restore SYSLIB0050
            if (serializable && !IsFramework(vt))
            {
                // A [Serializable] instance that is reached twice is copied once here, and both
                // references share that one copy; a cycle closes on the copy. Unity 4's serializer
                // stores such instances by value, so each reference gets its own copy.
                if (map.TryGetValue(v, out mapped)) { result = mapped; return true; }
                object copy = RuntimeHelpers.GetUninitializedObject(vt);
                map[v] = copy;
                for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object fv;
                        if (!TryCopy(f.GetValue(v), map, true, out fv)) fv = f.GetValue(v);
                        f.SetValue(copy, fv);
                    }
                result = copy;
                return true;
            }
            return element;
        }

        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate[] parts = d.GetInvocationList();
            bool changed = false;
            for (int i = 0; i < parts.Length; i++)
            {
                object target;
                if (parts[i].Target != null && map.TryGetValue(parts[i].Target, out target))
                {
                    parts[i] = Delegate.CreateDelegate(parts[i].GetType(), target, parts[i].Method);
                    changed = true;
                }
            }
            return changed ? Delegate.Combine(parts) : d;
        }

        static bool IsFramework(Type t)
        {
            string n = t.Assembly.GetName().Name;
            return t.Assembly == typeof(object).Assembly || n.StartsWith("System") || n.StartsWith("Microsoft") || n == "netstandard" || n == "mscorlib";
        }
    }
}
