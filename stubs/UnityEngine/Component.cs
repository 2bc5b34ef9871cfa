// Stand-in for Unity 4's Component and Behaviour: the link to the GameObject, the GetComponent family, the Unity 4
// shortcuts, and the life cycle (Awake once the object is active, OnEnable/OnDisable as it is enabled and disabled).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;     // Awake done
        internal bool m_Running;    // enabled and active: OnEnable done, OnDisable not yet
        internal bool m_Deferred;   // created inside Host.Deferred: no messages until it returns

        public Transform transform { get { return m_GameObject != null ? m_GameObject.m_Transform : null; } }
        public GameObject gameObject { get { return m_GameObject; } }

        public T GetComponent<T>() where T : Component { return m_GameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return m_GameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() where T : Component { return m_GameObject.GetComponentsInChildren<T>(); }

        // Unity 4 shortcuts.
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

        // ---- life cycle (driven by Engine) ----
        internal virtual bool IsEnabledFlag { get { return true; } }

        // Brings Awake / OnEnable / OnDisable in line with the object's state (an asset counts as inactive). Idempotent.
        internal void Refresh()
        {
            if (m_Destroyed || m_Deferred || m_GameObject == null) return;
            bool act = !m_GameObject.isAsset && m_GameObject.activeInHierarchy;
            if (act && !m_Awoken)
            {
                m_Awoken = true;
                EngineAwake();
                if (m_Destroyed) return;
                act = !m_GameObject.isAsset && m_GameObject.activeInHierarchy;
            }
            bool run = act && IsEnabledFlag;
            if (run && !m_Running) { m_Running = true; EngineEnable(); }
            else if (!run && m_Running) { m_Running = false; EngineDisable(); }
            if (!act) EngineDeactivated();
        }

        internal virtual void EngineAwake() { }
        internal virtual void EngineEnable() { }
        internal virtual void EngineDisable() { }
        internal virtual void EngineDestroy() { }
        internal virtual void EngineDeactivated() { }
        // Per frame (after the coroutines) and per physics step, while running.
        internal virtual void EngineUpdate() { }
        internal virtual void EngineFixedUpdate() { }
        // After Instantiate has copied the fields: state the field copy does not carry.
        internal virtual void CopyFrom(Component source, Dictionary<object, object> map) { }
    }

    public class Behaviour : Component
    {
        internal bool m_Enabled = true;
        public bool enabled
        {
            get { return m_Enabled; }
            set { if (m_Enabled == value) return; m_Enabled = value; Refresh(); }
        }
        internal override bool IsEnabledFlag { get { return m_Enabled; } }
    }
}
