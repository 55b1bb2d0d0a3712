// Stands in for the engine: the player loop, driven by the host (or a test) one frame at a time.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// What the host uses to play the engine's part: <see cref="DefineScene"/> declares what a scene holds,
    /// <see cref="SceneManager.LoadScene(string)"/> loads one (at the start of the next frame), and
    /// <see cref="Frame"/> runs one frame.
    /// </summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Routines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour, string, float)> Invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> s_Doomed = new List<Object>();
        static readonly List<(int, Action)> s_Later = new List<(int, Action)>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        internal static string s_PendingScene;
        static double s_FixedTime;

        /// <summary>Declares a scene: <paramref name="build"/> creates its root objects when it loads.</summary>
        public static void DefineScene(string name, Action build) => s_Scenes[name] = build;

        internal static bool HasScene(string name) => s_Scenes.ContainsKey(name);

        /// <summary>True once the code has called Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs one frame of <paramref name="deltaTime"/> seconds: a pending scene load, Start,
        /// FixedUpdate and physics at the fixed step, Update, coroutines and Invoke, LateUpdate,
        /// then the frame's destroys.</summary>
        public static void Frame(float deltaTime)
        {
            if (s_PendingScene != null) LoadPending();
            Time.Advance(deltaTime);
            InputSystem.InputSystem.Update();

            double frameTime = Time.s_Time;
            float frameDelta = Time.deltaTime;
            for (int steps = 0; s_FixedTime + Time.fixedDeltaTime <= frameTime && steps < 16; steps++)
            {
                s_FixedTime += Time.fixedDeltaTime;
                Time.s_Time = s_FixedTime;
                Time.deltaTime = Time.fixedDeltaTime;
                RunStarts();
                Each("FixedUpdate");
                Physics.Step(Time.fixedDeltaTime);
            }
            if (s_FixedTime + Time.fixedDeltaTime <= frameTime) s_FixedTime = frameTime;
            Time.s_Time = frameTime;
            Time.deltaTime = frameDelta;

            RunStarts();
            Each("Update");
            foreach (Coroutine co in Routines.ToArray())
                if (!co.m_Done && co.Ready) co.Step();
            Routines.RemoveAll(co => co.m_Done);
            RunInvokes();
            var later = s_Later.FindAll(l => l.Item1 < Time.frameCount);
            s_Later.RemoveAll(l => l.Item1 < Time.frameCount);
            foreach ((int _, Action a) in later) a();
            Each("LateUpdate");
            RunDestroys();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
                if (!mb.m_Started && mb.m_Awoken && mb.isActiveAndEnabled) mb.RunStart();
        }

        static void Each(string message)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
                if (mb.m_Started && mb.isActiveAndEnabled && MonoBehaviour.FindMessage(mb.GetType(), message) != null) mb.Send(message);
        }

        static void RunInvokes()
        {
            var due = Invokes.FindAll(i => i.Item3 <= Time.time);
            Invokes.RemoveAll(i => i.Item3 <= Time.time);
            foreach ((MonoBehaviour mb, string method, float _) in due)
            {
                if (mb == null) continue;
                var m = mb.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (m == null) Debug.LogError($"Trying to Invoke method: {mb.GetType().Name}.{method} couldn't be called.");
                else try { m.Invoke(mb, null); } catch (System.Reflection.TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }

        /// <summary>Runs an engine callback during the next frame.</summary>
        internal static void NextFrame(Action a) => s_Later.Add((Time.frameCount, a));

        internal static void QueueDestroy(Object obj)
        {
            if (!s_Doomed.Contains(obj)) s_Doomed.Add(obj);
        }

        static void RunDestroys()
        {
            while (s_Doomed.Count > 0)
            {
                Object o = s_Doomed[0];
                s_Doomed.RemoveAt(0);
                Object.DestroyImmediate(o);
            }
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in Routines)
                if (co.m_Owner == owner) co.m_Done = true;
        }

        /// <summary>Unloads every root object not kept by DontDestroyOnLoad, then builds the new scene.</summary>
        static void LoadPending()
        {
            string name = s_PendingScene;
            s_PendingScene = null;
            RunDestroys();
            foreach (GameObject go in Objects.ToArray())
                if (go && go.transform.parent == null && !go.m_KeepOnLoad) go.DestroyNow();
            SceneManager.s_Active = new Scene(name);
            Time.s_LevelLoadTime = Time.time;
            s_Scenes[name]?.Invoke();
        }
    }
}
