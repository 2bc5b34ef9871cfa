// Stand-in for Unity 4's player loop, driven by the host (example/ and tests): frames, scene loading, assets, input.
// Host is not Unity API.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Host
    {
        // Destroys every object (scene, DontDestroyOnLoad, assets) and clears scenes, placers, resources, input,
        // time and screen; PlayerPrefs are cleared in memory and their file deleted.
        public static void Reset() { Engine.Reset(false); }
        // As Reset, but PlayerPrefs (file) are kept: the next run sees them, as a second launch does.
        public static void ResetKeepPrefs() { Engine.Reset(true); }

        public static string PersistentDataPath
        {
            get { return Engine.persistentDataPath; }
            set { Engine.persistentDataPath = value; PlayerPrefs.Unload(); }
        }

        // One frame: Start, FixedUpdate (0..n physics steps), Update, coroutines, Invoke, animation and audio,
        // LateUpdate, WaitForEndOfFrame, Destroy, a pending level load; then this frame's input is cleared.
        public static void Step(float deltaTime = 1f / 30f) { Engine.Frame(deltaTime); }

        // Steps until that much unscaled time has passed.
        public static void Run(float seconds, float deltaTime = 1f / 30f)
        {
            for (float elapsed = 0f; elapsed < seconds - 1e-5f; elapsed += deltaTime) Step(deltaTime);
        }

        // Steps until cond() holds or maxSeconds (unscaled) have passed; returns cond().
        public static bool RunUntil(Func<bool> cond, float maxSeconds = 30f, float deltaTime = 1f / 30f)
        {
            for (float elapsed = 0f; !cond(); elapsed += deltaTime)
            {
                if (elapsed >= maxSeconds - 1e-5f) return cond();
                Step(deltaTime);
            }
            return true;
        }

        // The build settings' scene list (index = build index).
        public static void SetScenes(params string[] buildSceneNames) { Engine.scenes = new List<string>(buildSceneNames ?? new string[0]); }
        // What the host places when that scene loads (replaces an earlier placer for the same scene).
        public static void Place(string sceneName, Action placer) { Engine.placers[sceneName] = placer; }
        // Loads that scene now, as the player does at launch.
        public static void LoadScene(string name) { Engine.LoadSceneNow(name); }

        // Resources.Load(path) returns it. A GameObject given here becomes an asset (it must be a root).
        public static void PutResource(string path, Object asset)
        {
            GameObject go = asset as GameObject;
            if (go != null && !go.isAsset) { go.SetAssetTree(true); Engine.RefreshTree(go); }
            Resources.Put(path, asset);
        }

        // A GameObject that is an asset: never gets messages, not found by Find; what is parented under it
        // becomes asset too. Instantiate makes live copies.
        public static GameObject NewPrefab(string name)
        {
            GameObject go = new GameObject(name);
            go.isAsset = true;
            return go;
        }

        // Awake/OnEnable of what build() creates or adds run after it returns, as in a scene load.
        public static void Deferred(Action build) { Engine.Deferred(build); }

        // Input for the next Step only.
        public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }
        public static void KeyUp(KeyCode key) { Input.AddKeyUp(key); }

        // OnApplicationFocus(bool) to every running script.
        public static void Focus(bool hasFocus)
        {
            foreach (MonoBehaviour mb in Object.FindLive<MonoBehaviour>())
                if (mb.m_Running && !mb.m_Destroyed) Messages.Send(mb, "OnApplicationFocus", hasFocus, true);
        }

        // Set by Application.Quit.
        public static bool QuitRequested { get { return Engine.quitRequested; } }
    }

    // The state of the stand-in engine: every live object, the frame loop, destruction and level loading.
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static int deferDepth;
        internal static readonly List<Component> deferred = new List<Component>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static bool s_InFrame;
        static float s_FixedAccumulator;

        internal static List<string> scenes = new List<string>();
        internal static readonly Dictionary<string, Action> placers = new Dictionary<string, Action>();
        internal static readonly List<PendingLoad> pendingLoads = new List<PendingLoad>();
        internal static string loadedLevelName = "";
        internal static bool quitRequested;
        internal static string persistentDataPath = DefaultDataPath();

        internal sealed class PendingLoad
        {
            public string name;
            public AsyncOperation op;
            public int frame;
        }

        static string DefaultDataPath()
        {
            string baseDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(baseDir)) baseDir = Path.GetTempPath();
            return Path.Combine(baseDir, "SurgeryGame");
        }

        // ---- activation ----
        internal static void RefreshTree(GameObject root)
        {
            foreach (Transform t in root.transform.Subtree())
                foreach (Component c in t.m_GameObject.m_Components.ToArray()) c.Refresh();
        }

        internal static void Deferred(Action build)
        {
            deferDepth++;
            bool ok = false;
            try { build(); ok = true; }
            finally
            {
                deferDepth--;
                if (deferDepth == 0)
                {
                    Component[] list = deferred.ToArray();
                    deferred.Clear();
                    foreach (Component c in list) c.m_Deferred = false;
                    if (ok) foreach (Component c in list) c.Refresh();
                }
            }
        }

        // ---- the frame ----
        internal static void Frame(float deltaTime)
        {
            if (s_InFrame) throw new InvalidOperationException("Host.Step called during a frame");
            s_InFrame = true;
            try
            {
                Time.BeginFrame(deltaTime);
                Input.BeginFrame();
                RunStarts();

                s_FixedAccumulator += Time.deltaTime;
                while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f && Time.fixedDeltaTime > 0f)
                {
                    s_FixedAccumulator -= Time.fixedDeltaTime;
                    Time.FixedStep();
                    Time.inFixedStep = true;
                    try
                    {
                        foreach (Component c in components.ToArray())
                        {
                            MonoBehaviour mb = c as MonoBehaviour;
                            if (mb != null && mb.m_Running && mb.m_Started) Messages.Send0(mb, "FixedUpdate");
                        }
                        foreach (Component c in components.ToArray()) if (c.m_Running && !c.m_Destroyed) c.EngineFixedUpdate();
                    }
                    finally { Time.inFixedStep = false; }
                }

                foreach (Component c in components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.m_Running && mb.m_Started) Messages.Send0(mb, "Update");
                }
                Scheduler.ResumeFrame();
                Scheduler.RunInvokes();
                foreach (Component c in components.ToArray()) if (c.m_Running && !c.m_Destroyed) c.EngineUpdate();
                foreach (Component c in components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.m_Running && mb.m_Started) Messages.Send0(mb, "LateUpdate");
                }
                Scheduler.ResumeEndOfFrame();
                ProcessDestroys();
                ProcessLoads();
            }
            finally
            {
                Input.EndFrame();
                s_InFrame = false;
            }
        }

        // Start before the first Update of every running script, including those that Start itself creates.
        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component c in components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || !mb.m_Running || mb.m_Started || mb.m_Destroyed) continue;
                    mb.m_Started = true;
                    any = true;
                    Messages.Send0(mb, "Start");
                }
            }
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            while (true)
            {
                List<KeyValuePair<Object, float>> due = s_PendingDestroy.FindAll(p => p.Value <= Time.time);
                if (due.Count == 0) return;
                s_PendingDestroy.RemoveAll(p => p.Value <= Time.time);
                foreach (KeyValuePair<Object, float> p in due) DestroyNow(p.Key);
            }
        }

        // OnDisable, then OnDestroy (for what had awoken), then the object counts as null.
        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null)
            {
                List<Transform> tree = go.transform.Subtree();
                List<Component> all = new List<Component>();
                foreach (Transform t in tree) all.AddRange(t.m_GameObject.m_Components);
                foreach (Component c in all) if (c.m_Running && !c.m_Destroyed) { c.m_Running = false; c.EngineDisable(); }
                foreach (Component c in all) if (c.m_Awoken && !c.m_Destroyed) { c.m_Awoken = false; c.EngineDestroy(); }
                Transform parent = go.transform.m_Parent;
                if (parent != null) Transform.RemoveRef(parent.m_Children, go.transform);
                go.transform.m_Parent = null;
                foreach (Transform t in go.transform.Subtree())
                {
                    foreach (Component c in t.m_GameObject.m_Components.ToArray()) Forget(c);
                    t.m_GameObject.m_Destroyed = true;
                    Transform.RemoveRef(objects, t.m_GameObject);
                }
            }
            else if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                if (comp.m_Running) { comp.m_Running = false; comp.EngineDisable(); }
                if (comp.m_Awoken && !comp.m_Destroyed) { comp.m_Awoken = false; comp.EngineDestroy(); }
                if (comp.m_GameObject != null) Transform.RemoveRef(comp.m_GameObject.m_Components, comp);
                Forget(comp);
            }
            else obj.m_Destroyed = true;
        }

        static void Forget(Component c)
        {
            c.m_Destroyed = true;
            c.m_Running = false;
            Transform.RemoveRef(components, c);
            if (c is MonoBehaviour) Scheduler.OwnerDestroyed((MonoBehaviour)c);
        }

        // ---- levels ----
        internal static bool CanLoad(string name)
        {
            if (name != null && (scenes.Contains(name) || placers.ContainsKey(name))) return true;
            Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }

        internal static string SceneName(int index)
        {
            if (index >= 0 && index < scenes.Count) return scenes[index];
            Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
            return null;
        }

        // At the end of the frame: a LoadLevel of this frame; a LoadLevelAsync once its progress, rising a step each
        // later frame, has reached 0.9 and activation is allowed.
        static void ProcessLoads()
        {
            foreach (PendingLoad p in pendingLoads.ToArray())
            {
                if (p.op != null && (p.op.m_Progress < 0.9f || !p.op.allowSceneActivation))
                {
                    if (Time.frameCount > p.frame) p.op.m_Progress = Math.Min(0.9f, p.op.m_Progress + 0.3f);
                    continue;
                }
                pendingLoads.Remove(p);
                LoadSceneNow(p.name);
                if (p.op != null) { p.op.m_Progress = 1f; p.op.m_Done = true; }
            }
        }

        // Destroys what is not kept with DontDestroyOnLoad, then places the scene (deferred, as a scene load).
        internal static void LoadSceneNow(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.m_Destroyed && !go.isAsset && go.transform.m_Parent == null && !go.m_KeepOnLoad) DestroyNow(go);
            loadedLevelName = name;
            Action placer;
            if (placers.TryGetValue(name, out placer) && placer != null) Deferred(placer);
        }

        // ---- reset ----
        internal static void Reset(bool keepPrefs)
        {
            List<Exception> errors = new List<Exception>();
            deferDepth = 0;
            foreach (Component c in deferred) c.m_Deferred = false;
            deferred.Clear();
            for (int pass = 0; pass < 10 && objects.Count > 0; pass++)
            {
                foreach (GameObject go in objects.ToArray())
                {
                    if (go.m_Destroyed || go.transform.m_Parent != null) continue;
                    try { DestroyNow(go); }
                    catch (Exception e) { errors.Add(e); }
                }
                foreach (GameObject go in objects.ToArray()) if (go.m_Destroyed) Transform.RemoveRef(objects, go);
            }
            foreach (GameObject go in objects) go.m_Destroyed = true;
            foreach (Component c in components) c.m_Destroyed = true;
            objects.Clear();
            components.Clear();
            s_PendingDestroy.Clear();
            Scheduler.Reset();
            scenes = new List<string>();
            placers.Clear();
            pendingLoads.Clear();
            loadedLevelName = "";
            quitRequested = false;
            s_FixedAccumulator = 0f;
            s_InFrame = false;
            Resources.Reset();
            Shader.Reset();
            Input.Reset();
            Time.Reset();
            Screen.Set(480, 800, 160f);
            PlayerPrefs.Unload();
            if (!keepPrefs) PlayerPrefs.DeleteFile();
            if (errors.Count == 1) throw new InvalidOperationException("A script failed while Host.Reset destroyed the objects", errors[0]);
            if (errors.Count > 1) throw new AggregateException("Scripts failed while Host.Reset destroyed the objects", errors);
        }
    }
}
