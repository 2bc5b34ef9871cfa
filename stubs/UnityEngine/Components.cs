// Stand-in for Unity 4's built-in components and assets, holding their real state: AudioSource/AudioClip,
// Animation/AnimationState/AnimationClip (clips that play for their length, animation events), Renderer and its
// kinds, Rigidbody, MeshFilter, Mesh, Shader, Material, Texture2D, TextAsset, ParticleSystem. Nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    // ---------------- audio ----------------
    public sealed class AudioClip : Object
    {
        internal float m_Length = 1f;
        internal int m_Frequency = 44100, m_Channels = 1;
        internal AudioClip() { }
        public float length { get { return m_Length; } }
        public int samples { get { return (int)(m_Length * m_Frequency); } }
        public int frequency { get { return m_Frequency; } }
        public int channels { get { return m_Channels; } }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { m_Name = name, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f, m_Channels = channels, m_Frequency = frequency };
        }
    }

    // Plays in unscaled time; a clip that does not loop stops after its length. Disabling the source stops it.
    public sealed class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        float m_Volume = 1f, m_Pitch = 1f;
        bool m_Loop, m_Mute, m_PlayOnAwake = true;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Time;
        [NonSerialized] float m_OneShotLeft;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool isPlaying { get { return m_Playing || m_OneShotLeft > 0f; } }
        public float time { get { return m_Time; } set { m_Time = Math.Max(0f, value); } }

        public void Play()
        {
            if (!m_Running) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (m_Clip == null) return;
            if (m_Time >= m_Clip.length) m_Time = 0f;
            m_Playing = true;
        }
        public void Play(ulong delay) { Play(); }
        public void Stop() { m_Playing = false; m_Time = 0f; m_OneShotLeft = 0f; }
        public void Pause() { m_Playing = false; }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (m_Running && clip != null) m_OneShotLeft = Math.Max(m_OneShotLeft, clip.length);
        }

        internal override void EngineEnable() { if (m_PlayOnAwake && m_Clip != null) Play(); }
        internal override void EngineDisable() { Stop(); }
        internal override void EngineUpdate()
        {
            float dt = Time.unscaledDeltaTime;
            if (m_OneShotLeft > 0f) m_OneShotLeft = Math.Max(0f, m_OneShotLeft - dt);
            if (!m_Playing || m_Clip == null) return;
            m_Time += dt * Math.Abs(m_Pitch);
            float len = m_Clip.length;
            if (m_Time < len) return;
            if (m_Loop && len > 0f) m_Time %= len;
            else { m_Playing = false; m_Time = 0f; }
        }
    }

    // ---------------- animation ----------------
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;
        public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
        public AnimationState animationState { get; internal set; }
    }

    public sealed class AnimationClip : Object
    {
        internal float m_Length = 1f;
        internal List<AnimationEvent> m_Events = new List<AnimationEvent>();
        public AnimationClip() { }
        public float length { get { return m_Length; } }
        public float frameRate { get; set; } = 60f;
        public WrapMode wrapMode { get; set; }
        public void AddEvent(AnimationEvent evt) { if (evt != null) m_Events.Add(evt); }

        internal override Object CloneObject()
        {
            AnimationClip copy = (AnimationClip)base.CloneObject();
            copy.m_Events = new List<AnimationEvent>(m_Events);
            return copy;
        }
    }

    public class TrackedReference { }

    public sealed class AnimationState : TrackedReference
    {
        internal Animation m_Animation;
        internal AnimationClip m_Clip;
        internal string m_Name;
        internal bool m_Enabled;
        internal float m_Time;
        internal float m_Speed = 1f;
        internal WrapMode m_WrapMode;

        public string name { get { return m_Name; } set { m_Name = value; } }
        public AnimationClip clip { get { return m_Clip; } }
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public float normalizedTime { get { return length > 0f ? m_Time / length : 0f; } set { m_Time = value * length; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
        public float normalizedSpeed { get { return length > 0f ? m_Speed / length : 0f; } set { m_Speed = value * length; } }
        public float length { get { return m_Clip != null ? m_Clip.length : 0f; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public float weight { get; set; } = 1f;
        public int layer { get; set; }

        internal WrapMode EffectiveWrapMode
        {
            get
            {
                if (m_WrapMode != WrapMode.Default) return m_WrapMode;
                if (m_Clip != null && m_Clip.wrapMode != WrapMode.Default) return m_Clip.wrapMode;
                return m_Animation != null && m_Animation.wrapMode != WrapMode.Default ? m_Animation.wrapMode : WrapMode.Once;
            }
        }
    }

    // Legacy Animation. A clip plays for its length in scaled time: Once (the default) stops at the end and rewinds,
    // Loop and PingPong go on, ClampForever holds the end. Naming a clip that was never added (this[name], Play(name))
    // creates a blank one-second clip of that name (missing art); the first clip an Animation gets is its default
    // clip (Play()) unless one is set. Animation events of a clip are sent as the playing time passes them.
    public sealed class Animation : Behaviour, IEnumerable
    {
        AnimationClip m_Clip;
        bool m_PlayAutomatically = true;
        WrapMode m_WrapMode = WrapMode.Default;
        List<AnimationState> m_States = new List<AnimationState>();

        public AnimationClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }
        public bool animatePhysics { get; set; }

        public AnimationState this[string name] { get { return State(name, true); } }

        public bool isPlaying { get { return m_States.Exists(s => s.m_Enabled); } }
        public bool IsPlaying(string name) { AnimationState s = State(name, false); return s != null && s.m_Enabled; }

        // The default clip.
        public bool Play() { return Play(PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return m_Clip != null && Play(m_Clip.name, mode); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        // Starts the clip from its current time; a clip already playing goes on.
        public bool Play(string animation, PlayMode mode)
        {
            AnimationState state = State(animation, true);
            foreach (AnimationState s in m_States)
                if (!ReferenceEquals(s, state) && s.m_Enabled && (mode == PlayMode.StopAll || s.layer == state.layer)) { s.m_Enabled = false; s.m_Time = 0f; }
            state.m_Enabled = true;
            state.weight = 1f;
            return true;
        }
        public void CrossFade(string animation) { Play(animation); }
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
        public void Blend(string animation, float targetWeight = 1f, float fadeLength = 0.3f) { State(animation, true).m_Enabled = true; }
        public AnimationState PlayQueued(string animation) { Play(animation); return State(animation, true); }

        public void Stop() { foreach (AnimationState s in m_States) { s.m_Enabled = false; s.m_Time = 0f; } }
        public void Stop(string name) { AnimationState s = State(name, false); if (s != null) { s.m_Enabled = false; s.m_Time = 0f; } }
        public void Rewind() { foreach (AnimationState s in m_States) s.m_Time = 0f; }
        public void Rewind(string name) { AnimationState s = State(name, false); if (s != null) s.m_Time = 0f; }
        public void Sample() { }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            AnimationState s = State(newName, false);
            if (s == null) { s = new AnimationState { m_Animation = this, m_Name = newName }; m_States.Add(s); }
            s.m_Clip = clip;
            if (m_Clip == null) m_Clip = clip;
        }
        public void RemoveClip(string clipName) { m_States.RemoveAll(s => s.m_Name == clipName); }
        public void RemoveClip(AnimationClip clip) { m_States.RemoveAll(s => ReferenceEquals(s.m_Clip, clip)); }
        public int GetClipCount() { return m_States.Count; }
        public AnimationClip GetClip(string name) { AnimationState s = State(name, false); return s != null ? s.m_Clip : null; }
        public IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }

        // Host side (not Unity API): a clip of that length; the first one becomes the default clip.
        public AnimationState AddClip(string name, float length)
        {
            AddClip(new AnimationClip { m_Name = name, m_Length = length }, name);
            return State(name, false);
        }
        // Host side (not Unity API): an animation event on that clip, as set in Unity's animation editor.
        public void AddEvent(string clipName, float time, string functionName)
        {
            State(clipName, true).m_Clip.AddEvent(new AnimationEvent { time = time, functionName = functionName });
        }

        AnimationState State(string name, bool create)
        {
            foreach (AnimationState s in m_States) if (s.m_Name == name) return s;
            if (!create) return null;
            AnimationState st = new AnimationState { m_Animation = this, m_Name = name, m_Clip = new AnimationClip { m_Name = name } };
            m_States.Add(st);
            if (m_Clip == null) m_Clip = st.m_Clip;
            return st;
        }

        internal override void EngineEnable() { if (m_PlayAutomatically && m_Clip != null) Play(); }
        internal override void EngineDisable() { Stop(); }

        internal override void EngineUpdate()
        {
            float dt = Time.deltaTime;
            foreach (AnimationState s in m_States.ToArray())
            {
                if (!s.m_Enabled || m_Destroyed || !m_Running) continue;
                Advance(s, dt);
            }
        }

        void Advance(AnimationState s, float dt)
        {
            float len = s.length, prev = s.m_Time, t = prev + dt * s.m_Speed;
            WrapMode mode = s.EffectiveWrapMode;
            s.m_Time = t;
            if (s.m_Speed < 0f)
            {
                FireBetween(s, Math.Max(t, 0f), prev, true);
                if (t <= 0f && mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever) { s.m_Enabled = false; s.m_Time = 0f; }
                return;
            }
            if (len <= 0f) { if (mode == WrapMode.Once || mode == WrapMode.Default) { s.m_Enabled = false; s.m_Time = 0f; } return; }
            if (mode == WrapMode.Loop || mode == WrapMode.PingPong)
            {
                // Time keeps growing, as Unity's; events are passed once a cycle.
                double from = prev, to = t;
                while (to - from > 0 && s.m_Enabled)
                {
                    double cycleStart = Math.Floor(from / len) * len;
                    double end = Math.Min(to, cycleStart + len);
                    FireBetween(s, (float)(from - cycleStart), (float)(end - cycleStart), false);
                    from = end;
                }
                return;
            }
            if (mode == WrapMode.ClampForever)
            {
                if (prev < len) FireBetween(s, prev, Math.Min(t, len), t >= len);
                return;
            }
            if (t >= len)
            {
                FireBetween(s, prev, len, true);
                s.m_Enabled = false;
                s.m_Time = 0f;
            }
            else FireBetween(s, prev, t, false);
        }

        // Events with from <= time < to (or <= to).
        void FireBetween(AnimationState s, float from, float to, bool includeEnd)
        {
            if (s.m_Clip == null || s.m_Clip.m_Events.Count == 0) return;
            foreach (AnimationEvent e in s.m_Clip.m_Events.ToArray())
            {
                if (e.time < from || e.time > to || (!includeEnd && e.time == to)) continue;
                if (m_Destroyed || !m_Running) return;
                e.animationState = s;
                Messages.SendAnimationEvent(m_GameObject, e);
            }
        }

        internal override void CopyFrom(Component source, Dictionary<object, object> map)
        {
            m_States = new List<AnimationState>();
            foreach (AnimationState s in ((Animation)source).m_States)
                m_States.Add(new AnimationState { m_Animation = this, m_Name = s.m_Name, m_Clip = s.m_Clip, m_Speed = s.m_Speed, m_WrapMode = s.m_WrapMode, layer = s.layer });
        }
    }

    // ---------------- rendering ----------------
    public class Renderer : Component
    {
        bool m_Enabled = true;
        Material[] m_Materials = new Material[0];
        [NonSerialized] List<Material> m_Owned = new List<Material>();

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool castShadows { get; set; }
        public bool receiveShadows { get; set; }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        // Drawn by some camera: here, while enabled on an active live object.
        public bool isVisible { get { return m_Enabled && m_GameObject != null && !m_GameObject.isAsset && m_GameObject.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); } }

        // As Unity: reading material gives this renderer its own copy of the shared material (a blank one if none).
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                return Own(0);
            }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_Materials.Length; i++) Own(i);
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Own(int i)
        {
            Material m = m_Materials[i];
            if (m != null && m_Owned.Exists(o => ReferenceEquals(o, m))) return m;
            Material copy = m != null ? new Material(m) : new Material(Shader.Find("Diffuse"));
            copy.m_Name = (m != null ? m.name : "Default-Diffuse") + " (Instance)";
            m_Owned.Add(copy);
            m_Materials[i] = copy;
            return copy;
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];
        float m_StartWidth = 1f, m_EndWidth = 1f;
        Color m_StartColor = Color.white, m_EndColor = Color.white;
        bool m_UseWorldSpace = true;

        public void SetVertexCount(int count) { Array.Resize(ref m_Positions, Math.Max(0, count)); }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
        public void SetWidth(float start, float end) { m_StartWidth = start; m_EndWidth = end; }
        public void SetColors(Color start, Color end) { m_StartColor = start; m_EndColor = end; }
        public bool useWorldSpace { get { return m_UseWorldSpace; } set { m_UseWorldSpace = value; } }

        // Later Unity names for the same state, to read it back.
        public int positionCount { get { return m_Positions.Length; } set { SetVertexCount(value); } }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
        public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
        public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }
        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        public Color endColor { get { return m_EndColor; } set { m_EndColor = value; } }
    }

    public sealed class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool autodestruct { get; set; }
    }

    // ---------------- physics body ----------------
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    // Moves its transform in the physics steps when not kinematic: gravity, forces, drag. No collisions.
    public sealed class Rigidbody : Component
    {
        Vector3 m_Velocity, m_AngularVelocity;
        float m_Mass = 1f, m_Drag, m_AngularDrag = 0.05f;
        bool m_UseGravity = true, m_IsKinematic, m_FreezeRotation;
        [NonSerialized] Vector3 m_Acceleration;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(1e-7f, value); } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool freezeRotation { get { return m_FreezeRotation; } set { m_FreezeRotation = value; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(Vector3 force, ForceMode mode)
        {
            switch (mode)
            {
                case ForceMode.Force: m_Acceleration += force / m_Mass; break;
                case ForceMode.Acceleration: m_Acceleration += force; break;
                case ForceMode.Impulse: m_Velocity += force / m_Mass; break;
                case ForceMode.VelocityChange: m_Velocity += force; break;
            }
        }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }
        public void AddRelativeForce(Vector3 force) { AddForce(transform.TransformDirection(force)); }
        public void AddTorque(Vector3 torque) { }
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public void Sleep() { m_Velocity = Vector3.zero; }
        public void WakeUp() { }
        public bool IsSleeping() { return false; }

        internal override void EngineFixedUpdate()
        {
            Vector3 acc = m_Acceleration;
            m_Acceleration = Vector3.zero;
            if (m_IsKinematic) return;
            float dt = Time.fixedDeltaTime;
            if (m_UseGravity) acc += Physics.gravity;
            m_Velocity += acc * dt;
            m_Velocity *= Math.Max(0f, 1f - m_Drag * dt);
            transform.position += m_Velocity * dt;
        }
    }

    // ---------------- meshes ----------------
    // mesh: this filter's own mesh (a copy of the shared one is made on first read, as Unity does).
    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        [NonSerialized] bool m_Owned;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_Owned = false; } }
        public Mesh mesh
        {
            get
            {
                if (!m_Owned || m_Mesh == null)
                {
                    m_Mesh = m_Mesh != null ? (Mesh)m_Mesh.CloneObject() : new Mesh();
                    m_Mesh.m_Name = (m_Mesh.m_Name ?? "") + " Instance";
                    m_Owned = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public int subMeshIndex { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    // The arrays are copied in and out, as Unity's are.
    public sealed class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0], m_UV2 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        Vector4[] m_Tangents = new Vector4[0];
        List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        public Mesh() { }

        // As Unity: fewer vertices than the triangles use is refused (Clear first).
        public Vector3[] vertices
        {
            get { return Copy(m_Vertices); }
            set
            {
                Vector3[] v = Copy(value);
                foreach (int[] sub in m_SubMeshes)
                    foreach (int i in sub)
                        if (i >= v.Length) { Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array."); return; }
                m_Vertices = v;
            }
        }
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_UV2); } set { m_UV2 = Copy(value); } }
        public Vector2[] uv1 { get { return uv2; } set { uv2 = value; } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
        public int vertexCount { get { return m_Vertices.Length; } }

        // All the triangles of all submeshes; setting them makes one submesh.
        public int[] triangles
        {
            get { List<int> all = new List<int>(); foreach (int[] s in m_SubMeshes) all.AddRange(s); return all.ToArray(); }
            set { if (Valid(value)) { m_SubMeshes = new List<int[]> { Copy(value) }; } }
        }
        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set { while (m_SubMeshes.Count < value) m_SubMeshes.Add(new int[0]); if (value >= 1 && m_SubMeshes.Count > value) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value); }
        }
        public int[] GetTriangles(int submesh) { return Copy(m_SubMeshes[submesh]); }
        public void SetTriangles(int[] triangles, int submesh)
        {
            if (!Valid(triangles)) return;
            if (submesh >= m_SubMeshes.Count) subMeshCount = submesh + 1;
            m_SubMeshes[submesh] = Copy(triangles);
        }
        public int[] GetIndices(int submesh) { return GetTriangles(submesh); }

        bool Valid(int[] tris)
        {
            if (tris == null) tris = new int[0];
            if (tris.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return false; }
            foreach (int i in tris)
                if (i < 0 || i >= m_Vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return false; }
            return true;
        }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0]; m_Normals = new Vector3[0]; m_UV = new Vector2[0]; m_UV2 = new Vector2[0];
            m_Colors = new Color[0]; m_Tangents = new Vector4[0]; m_SubMeshes = new List<int[]> { new int[0] };
        }

        // Each vertex: the normalized sum of the (area-weighted) normals of the triangles using it.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            foreach (int[] s in m_SubMeshes)
                for (int i = 0; i + 2 < s.Length; i += 3)
                {
                    Vector3 a = m_Vertices[s[i]], b = m_Vertices[s[i + 1]], c = m_Vertices[s[i + 2]];
                    Vector3 f = Vector3.Cross(b - a, c - a);
                    n[s[i]] += f; n[s[i + 1]] += f; n[s[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }
        public void RecalculateBounds() { }
        public void Optimize() { }
        public void MarkDynamic() { }

        public void CombineMeshes(CombineInstance[] combine) { CombineMeshes(combine, true, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>(), uv2 = new List<Vector2>();
            List<Color> col = new List<Color>();
            List<int[]> subs = new List<int[]>();
            List<int> merged = new List<int>();
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                if (m == null) continue;
                int offset = v.Count;
                Matrix4x4 mat = ci.transform;
                bool useMat = useMatrices && mat != Matrix4x4.zero;
                foreach (Vector3 p in m.m_Vertices) v.Add(useMat ? mat.MultiplyPoint3x4(p) : p);
                bool hasN = m.m_Normals.Length == m.m_Vertices.Length, hasUV = m.m_UV.Length == m.m_Vertices.Length;
                bool hasUV2 = m.m_UV2.Length == m.m_Vertices.Length, hasCol = m.m_Colors.Length == m.m_Vertices.Length;
                for (int i = 0; i < m.m_Vertices.Length; i++)
                {
                    n.Add(hasN ? (useMat ? mat.MultiplyVector(m.m_Normals[i]).normalized : m.m_Normals[i]) : Vector3.zero);
                    uv.Add(hasUV ? m.m_UV[i] : Vector2.zero);
                    uv2.Add(hasUV2 ? m.m_UV2[i] : Vector2.zero);
                    col.Add(hasCol ? m.m_Colors[i] : Color.white);
                }
                int sub = Math.Max(0, Math.Min(ci.subMeshIndex, m.m_SubMeshes.Count - 1));
                int[] tris = Array.ConvertAll(m.m_SubMeshes[sub], i => i + offset);
                if (mergeSubMeshes) merged.AddRange(tris); else subs.Add(tris);
            }
            m_Vertices = v.ToArray(); m_Normals = n.ToArray(); m_UV = uv.ToArray(); m_UV2 = uv2.ToArray(); m_Colors = col.ToArray();
            m_Tangents = new Vector4[0];
            m_SubMeshes = mergeSubMeshes ? new List<int[]> { merged.ToArray() } : (subs.Count > 0 ? subs : new List<int[]> { new int[0] });
        }

        internal override Object CloneObject()
        {
            Mesh copy = (Mesh)base.CloneObject();
            copy.m_SubMeshes = new List<int[]>(m_SubMeshes);
            return copy;
        }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
    }

    // ---------------- materials and textures ----------------
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        internal Shader() { }
        // Every shader name is known: the art is not here to say otherwise.
        public static Shader Find(string name)
        {
            Shader s;
            if (name == null) return null;
            if (!s_Shaders.TryGetValue(name, out s) || s == null) s_Shaders[name] = s = new Shader { m_Name = name };
            return s;
        }
        public bool isSupported { get { return true; } }
        public int maximumLOD { get; set; }
        internal static void Reset() { s_Shaders.Clear(); }
    }

    // Named values by property; color is "_Color", mainTexture "_MainTex". A colour never set reads white.
    public class Material : Object
    {
        Shader m_Shader;
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        int m_RenderQueue = -1;

        internal Material() : this(Shader.Find("Diffuse")) { }
        public Material(Shader shader) { m_Shader = shader; m_Name = ""; }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException("source");
            m_Name = source.m_Name;
            m_Shader = source.m_Shader;
            CopyPropertiesFromMaterial(source);
            m_RenderQueue = source.m_RenderQueue;
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public int renderQueue { get { return m_RenderQueue >= 0 ? m_RenderQueue : 2000; } set { m_RenderQueue = value; } }

        public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
        public Color GetColor(string propertyName) { Color c; return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
        public float GetFloat(string propertyName) { float f; return m_Floats.TryGetValue(propertyName, out f) ? f : 0f; }
        public void SetInt(string propertyName, int value) { SetFloat(propertyName, value); }
        public int GetInt(string propertyName) { return (int)GetFloat(propertyName); }
        public void SetVector(string propertyName, Vector4 vector) { m_Vectors[propertyName] = vector; }
        public Vector4 GetVector(string propertyName) { Vector4 v; return m_Vectors.TryGetValue(propertyName, out v) ? v : Vector4.zero; }
        public void SetTexture(string propertyName, Texture texture) { m_Textures[propertyName] = texture; }
        public Texture GetTexture(string propertyName) { Texture t; return m_Textures.TryGetValue(propertyName, out t) ? t : null; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }
        public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero; }
        public void SetTextureScale(string propertyName, Vector2 scale) { m_Scales[propertyName] = scale; }
        public Vector2 GetTextureScale(string propertyName) { Vector2 v; return m_Scales.TryGetValue(propertyName, out v) ? v : Vector2.one; }
        // The usual _Color and _MainTex, and whatever was set.
        public bool HasProperty(string propertyName)
        {
            return propertyName == "_Color" || propertyName == "_MainTex" || m_Colors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName)
                || m_Vectors.ContainsKey(propertyName) || m_Textures.ContainsKey(propertyName);
        }
        public void CopyPropertiesFromMaterial(Material mat)
        {
            m_Colors = new Dictionary<string, Color>(mat.m_Colors);
            m_Floats = new Dictionary<string, float>(mat.m_Floats);
            m_Vectors = new Dictionary<string, Vector4>(mat.m_Vectors);
            m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
            m_Offsets = new Dictionary<string, Vector2>(mat.m_Offsets);
            m_Scales = new Dictionary<string, Vector2>(mat.m_Scales);
        }

        internal override Object CloneObject()
        {
            Material copy = (Material)base.CloneObject();
            copy.CopyPropertiesFromMaterial(this);
            return copy;
        }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        internal Texture() { }
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
    }

    // Pixels in memory; reads outside the texture are clamped, writes outside are ignored.
    public sealed class Texture2D : Texture
    {
        Color[] m_Pixels;
        TextureFormat m_Format = TextureFormat.ARGB32;
        internal int m_ApplyCount;

        internal Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Format = format;
            m_Pixels = new Color[m_Width * m_Height];
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color(0.804f, 0.804f, 0.804f, 0.804f);
            m_Name = "";
        }
        public TextureFormat format { get { return m_Format; } }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = color; }
        public Color GetPixel(int x, int y)
        {
            if (m_Pixels.Length == 0) return Color.clear;
            x = Math.Max(0, Math.Min(m_Width - 1, x));
            y = Math.Max(0, Math.Min(m_Height - 1, y));
            return m_Pixels[y * m_Width + x];
        }
        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != m_Pixels.Length) { Debug.LogError("SetPixels: array size does not match the texture"); return; }
            m_Pixels = (Color[])colors.Clone();
        }
        public void Apply() { m_ApplyCount++; }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { m_ApplyCount++; }
        public bool Resize(int width, int height)
        {
            m_Width = width; m_Height = height; m_Pixels = new Color[width * height];
            return true;
        }

        internal override Object CloneObject()
        {
            Texture2D copy = (Texture2D)base.CloneObject();
            copy.m_Pixels = (Color[])m_Pixels.Clone();
            return copy;
        }
    }

    public class TextAsset : Object
    {
        string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text { get { return m_Text; } }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(m_Text); } }
        public override string ToString() { return m_Text; }
    }

    // ---------------- particles ----------------
    // Plays for its duration (or on while looping); stops when disabled; plays on enable when playOnAwake.
    public sealed class ParticleSystem : Component
    {
        bool m_EnableEmission = true, m_Loop = true, m_PlayOnAwake = true;
        float m_EmissionRate = 10f, m_StartSize = 1f, m_StartSpeed = 5f, m_StartLifetime = 5f, m_Duration = 5f;
        float m_StartDelay, m_StartRotation, m_GravityModifier, m_PlaybackSpeed = 1f;
        Color m_StartColor = Color.white;
        int m_MaxParticles = 1000;
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_Time;

        public bool enableEmission { get { return m_EnableEmission; } set { m_EnableEmission = value; } }
        public float emissionRate { get { return m_EmissionRate; } set { m_EmissionRate = value; } }
        public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
        public float startSpeed { get { return m_StartSpeed; } set { m_StartSpeed = value; } }
        public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
        public float startDelay { get { return m_StartDelay; } set { m_StartDelay = value; } }
        public float startRotation { get { return m_StartRotation; } set { m_StartRotation = value; } }
        public Color startColor { get { return m_StartColor; } set { m_StartColor = value; } }
        public float gravityModifier { get { return m_GravityModifier; } set { m_GravityModifier = value; } }
        public float playbackSpeed { get { return m_PlaybackSpeed; } set { m_PlaybackSpeed = value; } }
        public float duration { get { return m_Duration; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public int maxParticles { get { return m_MaxParticles; } set { m_MaxParticles = value; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public bool isPaused { get { return m_Paused; } }
        public bool isStopped { get { return !m_Playing; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) { p.m_Playing = true; p.m_Paused = false; } }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) { p.m_Playing = false; p.m_Paused = false; p.m_Time = 0f; } }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) if (p.m_Playing) p.m_Paused = true; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) if (p.m_Playing) return true; return false; }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren && m_GameObject != null ? m_GameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        internal override void EngineEnable() { if (m_PlayOnAwake) Play(false); }
        internal override void EngineDisable() { Stop(false); }
        internal override void EngineUpdate()
        {
            if (!m_Playing || m_Paused) return;
            m_Time += Time.deltaTime * m_PlaybackSpeed;
            if (!m_Loop && m_Time >= m_StartDelay + m_Duration + m_StartLifetime) { m_Playing = false; m_Time = 0f; }
        }
    }
}
