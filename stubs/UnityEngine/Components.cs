// Stand-in for Unity 4's built-in components and assets, holding their real state: AudioSource/AudioClip,
// Animation/AnimationState/AnimationClip (clips that play for their length, animation events), Renderer and its
// kinds, Rigidbody, MeshFilter, Mesh, Shader, Material, Texture2D, TextAsset, ParticleSystem. Nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // ---------------- audio ----------------
    public sealed class AudioClip : Object
    {
        internal float m_Length = 1f;
        internal AudioClip() { }
        public float length { get { return m_Length; } }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            // channels, _3D and stream are ignored and no sample data is kept; Unity's clip stores
            // the samples and exposes channels and frequency.
            return new AudioClip { m_Name = name, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    // Plays in unscaled time; a clip that does not loop stops after its length. Disabling the source stops it.
    public sealed class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        /// <summary>
        /// No pitch property reaches m_Pitch, so it stays 1 here. m_OneShotLeft is only ever
        /// lowered, since there is no PlayOneShot. Unity's AudioSource has both.
        /// </summary>
        float m_Volume = 1f, m_Pitch = 1f;
        bool m_Loop, m_PlayOnAwake = true;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Time;
        [NonSerialized] float m_OneShotLeft;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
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
        public void Stop() { m_Playing = false; m_Time = 0f; m_OneShotLeft = 0f; }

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
        /// <summary>
        /// No public enabled or normalizedTime here; Unity's AnimationState exposes both.
        /// </summary>
        internal bool m_Enabled;
        internal float m_Time;
        internal float m_Speed = 1f;
        internal WrapMode m_WrapMode;

        public string name { get { return m_Name; } set { m_Name = value; } }
        public AnimationClip clip { get { return m_Clip; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
        public float speed { get { return m_Speed; } set { m_Speed = value; } }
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
        /// <summary>
        /// No public clip property reads or sets this default clip, unlike Unity's Animation.clip;
        /// CrossFade, Blend, Rewind and Sample are absent too.
        /// </summary>
        AnimationClip m_Clip;
        bool m_PlayAutomatically = true;
        WrapMode m_WrapMode = WrapMode.Default;
        List<AnimationState> m_States = new List<AnimationState>();

        public bool playAutomatically { get { return m_PlayAutomatically; } set { m_PlayAutomatically = value; } }
        public WrapMode wrapMode { get { return m_WrapMode; } set { m_WrapMode = value; } }

        public AnimationState this[string name] { get { return State(name, true); } }

        public bool isPlaying { get { return m_States.Exists(s => s.m_Enabled); } }
        public bool IsPlaying(string name) { AnimationState s = State(name, false); return s != null && s.m_Enabled; }

        // The default clip.
        public bool Play() { return m_Clip != null && Play(m_Clip.name); }
        // Starts the clip from its current time; a clip already playing goes on.
        public bool Play(string animation)
        {
            AnimationState state = State(animation, true);
            foreach (AnimationState s in m_States)
                if (!ReferenceEquals(s, state) && s.m_Enabled && s.layer == state.layer) { s.m_Enabled = false; s.m_Time = 0f; }
            state.m_Enabled = true;
            state.weight = 1f;
            // Always true here; Unity's Play returns false when it cannot find the clip.
            return true;
        }

        public void Stop() { foreach (AnimationState s in m_States) { s.m_Enabled = false; s.m_Time = 0f; } }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) return;
            AnimationState s = State(newName, false);
            if (s == null) { s = new AnimationState { m_Animation = this, m_Name = newName }; m_States.Add(s); }
            s.m_Clip = clip;
            if (m_Clip == null) m_Clip = clip;
        }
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
            // PingPong goes through the same forward event pass as Loop; Unity's PingPong plays
            // every second cycle backwards.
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
        // Drawn by some camera: here, while enabled on an active live object.
        public bool isVisible { get { return m_Enabled && m_GameObject != null && !m_GameObject.isAsset && m_GameObject.activeInHierarchy; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
        }
        /// <summary>
        /// Write-only here; Unity's sharedMaterials can also be read.
        /// </summary>
        public Material[] sharedMaterials { set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); } }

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

        public void SetVertexCount(int count) { Array.Resize(ref m_Positions, Math.Max(0, count)); }
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            m_Positions[index] = position;
        }
        /// <summary>
        /// SetWidth and SetColors ignore their arguments here; Unity's LineRenderer keeps them for
        /// drawing the line.
        /// </summary>
        public void SetWidth(float start, float end) { }
        public void SetColors(Color start, Color end) { }
    }

    /// <summary>
    /// Empty here; Unity's TrailRenderer has time, startWidth, endWidth and autodestruct.
    /// </summary>
    public sealed class TrailRenderer : Renderer
    {
    }

    // ---------------- physics body ----------------
    // Moves its transform in the physics steps when not kinematic: gravity, forces, drag. No collisions.
    public sealed class Rigidbody : Component
    {
        Vector3 m_Velocity;
        float m_Mass = 1f, m_Drag;
        bool m_UseGravity = true, m_IsKinematic;
        [NonSerialized] Vector3 m_Acceleration;

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(1e-7f, value); } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        /// <summary>
        /// Only Unity's default force mode is modelled: force divided by mass, used for one physics
        /// step. Unity's AddForce also takes a ForceMode.
        /// </summary>
        public void AddForce(Vector3 force) { m_Acceleration += force / m_Mass; }

        internal override void EngineFixedUpdate()
        {
            Vector3 acc = m_Acceleration;
            m_Acceleration = Vector3.zero;
            if (m_IsKinematic) return;
            float dt = Time.fixedDeltaTime;
            if (m_UseGravity) acc += Physics.gravity;
            m_Velocity += acc * dt;
            m_Velocity *= Math.Max(0f, 1f - m_Drag * dt);
            // The rotation never changes here: there is no angularVelocity, torque or
            // MovePosition, unlike Unity's Rigidbody.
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

    // The arrays are copied in and out, as Unity's are.
    public sealed class Mesh : Object
    {
        /// <summary>
        /// Unity's Mesh also has colors, bounds, RecalculateNormals, RecalculateBounds and
        /// per-submesh SetTriangles; here m_SubMeshes only ever holds one entry.
        /// </summary>
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_UV = new Vector2[0];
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
        /// <summary>
        /// Any length is kept here; Unity logs an error and refuses normals or uv whose length
        /// differs from the vertex count.
        /// </summary>
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }

        // All the triangles of all submeshes; setting them makes one submesh.
        public int[] triangles
        {
            get { List<int> all = new List<int>(); foreach (int[] s in m_SubMeshes) all.AddRange(s); return all.ToArray(); }
            set { if (Valid(value)) { m_SubMeshes = new List<int[]> { Copy(value) }; } }
        }

        bool Valid(int[] tris)
        {
            if (tris == null) tris = new int[0];
            if (tris.Length % 3 != 0) { Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3."); return false; }
            foreach (int i in tris)
                if (i < 0 || i >= m_Vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return false; }
            return true;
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
        internal static void Reset() { s_Shaders.Clear(); }
    }

    // Named values by property; color is "_Color". A colour never set reads white.
    public class Material : Object
    {
        Shader m_Shader;
        Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        /// <summary>
        /// Vectors, textures, offsets, scales and the render queue are only copied here. Unity's
        /// Material also has SetVector, SetTexture, mainTexture, SetTextureOffset, SetTextureScale
        /// and renderQueue.
        /// </summary>
        Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
        Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();
        Dictionary<string, Vector2> m_Scales = new Dictionary<string, Vector2>();
        int m_RenderQueue = -1;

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

        public void SetColor(string propertyName, Color color) { m_Colors[propertyName] = color; }
        public Color GetColor(string propertyName) { Color c; return m_Colors.TryGetValue(propertyName, out c) ? c : Color.white; }
        public void SetFloat(string propertyName, float value) { m_Floats[propertyName] = value; }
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

    public class Texture : Object
    {
        /// <summary>
        /// No public width or height here; Unity's Texture exposes both.
        /// </summary>
        internal int m_Width, m_Height;
        internal Texture() { }
    }

    // Pixels in memory; reads outside the texture are clamped, writes outside are ignored.
    public sealed class Texture2D : Texture
    {
        Color[] m_Pixels;
        internal int m_ApplyCount;

        public Texture2D(int width, int height)
        {
            m_Width = Math.Max(0, width);
            m_Height = Math.Max(0, height);
            m_Pixels = new Color[m_Width * m_Height];
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color(0.804f, 0.804f, 0.804f, 0.804f);
            m_Name = "";
        }

        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = color; }
        public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
        /// <summary>
        /// Only counts the call here; Unity uploads the pixels to the graphics card.
        /// </summary>
        public void Apply() { m_ApplyCount++; }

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
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text { get { return m_Text; } }
    }

    // ---------------- particles ----------------
    // Plays for its duration (or on while looping); stops when disabled; plays on enable when playOnAwake.
    public sealed class ParticleSystem : Component
    {
        /// <summary>
        /// loop, playOnAwake, duration, startLifetime, startDelay and playbackSpeed have no public
        /// property here, so they keep these values; Unity's ParticleSystem exposes each.
        /// </summary>
        bool m_EnableEmission = true, m_Loop = true, m_PlayOnAwake = true;
        float m_EmissionRate = 10f, m_StartSize = 1f, m_StartLifetime = 5f, m_Duration = 5f;
        float m_StartDelay, m_PlaybackSpeed = 1f;
        [NonSerialized] bool m_Playing;
        [NonSerialized] float m_Time;

        public bool enableEmission { get { return m_EnableEmission; } set { m_EnableEmission = value; } }
        public float emissionRate { get { return m_EmissionRate; } set { m_EmissionRate = value; } }
        public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }

        /// <summary>
        /// withChildren is required here, while Unity's Play and Stop default it to true. No
        /// particles are simulated, and there is no isPlaying.
        /// </summary>
        public void Play(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) p.m_Playing = true; }
        public void Stop(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) { p.m_Playing = false; p.m_Time = 0f; } }

        IEnumerable<ParticleSystem> Family(bool withChildren)
        {
            return withChildren && m_GameObject != null ? m_GameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        internal override void EngineEnable() { if (m_PlayOnAwake) Play(false); }
        internal override void EngineDisable() { Stop(false); }
        internal override void EngineUpdate()
        {
            if (!m_Playing) return;
            m_Time += Time.deltaTime * m_PlaybackSpeed;
            if (!m_Loop && m_Time >= m_StartDelay + m_Duration + m_StartLifetime) { m_Playing = false; m_Time = 0f; }
        }
    }
}
