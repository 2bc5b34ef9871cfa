// Stand-in for Unity 4's GameObject: components, activation (OnEnable/OnDisable down the hierarchy), tag, layer, Find,
// SendMessage and the Unity 4 component shortcuts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal string m_Tag = "Untagged";
        internal int m_Layer;
        internal bool m_KeepOnLoad;
        // An asset (prefab made by Host.NewPrefab, or a Resources placeholder): not in the scene, never gets messages.
        internal bool isAsset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            m_Name = name;
            Engine.objects.Add(this);
            m_Transform = new Transform();
            Attach(m_Transform);
        }

        internal void Attach(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
            Engine.components.Add(c);
            if (Engine.deferDepth > 0) { c.m_Deferred = true; Engine.deferred.Add(c); }
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }

        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get { return m_Layer; } set { m_Layer = value; } }
        /// <summary>
        /// Any string is accepted as a tag here, and null becomes "Untagged", while Unity throws
        /// for a tag that is not defined in the tag manager.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }

        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }
        // Unity 4: reads activeInHierarchy, writes as SetActive.
        [Obsolete("Unity 4: use activeSelf/activeInHierarchy/SetActive")]
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Engine.RefreshTree(this);
        }

        // Sets activeSelf on this object and every descendant.
        [Obsolete("Unity 4: use SetActive")]
        public void SetActiveRecursively(bool state)
        {
            foreach (Transform t in m_Transform.Subtree()) t.m_GameObject.m_ActiveSelf = state;
            Engine.RefreshTree(this);
        }

        // ---- components ----
        // The engine's components of which an object holds one at most (a second AddComponent gives null).
        static readonly Type[] s_OnePerObject =
            { typeof(Rigidbody), typeof(MeshFilter), typeof(Renderer), typeof(Camera), typeof(Animation), typeof(ParticleSystem) };
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == null) throw new ArgumentNullException("componentType");
            if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
                throw new ArgumentException("AddComponent: " + componentType + " is not a concrete Component type");
            if (componentType == typeof(Transform)) return m_Transform;
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && GetComponent(r) == null) AddComponent(r);
            foreach (Type single in s_OnePerObject)
                if (single.IsAssignableFrom(componentType) && GetComponent(single) != null)
                {
                    Debug.LogError("Can't add component '" + componentType.Name + "' to " + m_Name
                        + " because such a component is already added to the game object!");
                    return null;
                }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            EmptySerializedLists(c);
            Attach(c);
            c.Refresh();
            return c;
        }

        // Unity's serializer never leaves a public array or List field of a script null: it starts empty.
        static void EmptySerializedLists(Component c)
        {
            foreach (System.Reflection.FieldInfo f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
            {
                if (f.IsInitOnly || f.GetValue(c) != null) continue;
                if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
            }
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        // By class name (Unity's string overload).
        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public T[] GetComponents<T>() where T : Component { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)c); }
        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            return list.ToArray();
        }

        // Self first, then the children depth first; only active objects.
        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
        public Component GetComponentInChildren(Type type)
        {
            foreach (Transform t in m_Transform.Subtree())
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                Component c = t.m_GameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() where T : Component { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)c);
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            foreach (Transform t in m_Transform.Subtree())
                if (includeInactive || t.m_GameObject.activeInHierarchy) list.AddRange(t.m_GameObject.GetComponents(type));
            return list.ToArray();
        }

        // Unity 4 shortcuts.
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        // ---- messages: every MonoBehaviour of an active object, enabled or not ----
        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            if (!activeInHierarchy || isAsset) return;
            bool received = false;
            foreach (Component c in m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed && Messages.Send(mb, methodName, value, true)) received = true;
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        // ---- finding ----
        // An active live object by name, or by path ("a/b", "/root/b").
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            string[] parts = name.Split('/');
            bool rootOnly = name.StartsWith("/");
            int first = rootOnly ? 1 : 0;
            if (parts.Length <= first) return null;
            string rest = string.Join("/", parts, first + 1, parts.Length - first - 1);
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.m_Destroyed || go.isAsset || go.m_Name != parts[first]) continue;
                if (rootOnly && go.m_Transform.m_Parent != null) continue;
                Transform t = rest.Length == 0 ? go.m_Transform : go.m_Transform.Find(rest);
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }
        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }
        /// <summary>
        /// A tag that no live active object carries gives an empty array here (and null from
        /// FindGameObjectWithTag), whether the tag is defined or not, while Unity throws a
        /// UnityException for a tag not defined in the tag manager.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.objects.ToArray())
                if (!go.m_Destroyed && !go.isAsset && go.m_Tag == tag && go.activeInHierarchy) list.Add(go);
            return list.ToArray();
        }

        internal void SetAssetTree(bool asset)
        {
            foreach (Transform t in m_Transform.Subtree()) t.m_GameObject.isAsset = asset;
        }
    }
}
