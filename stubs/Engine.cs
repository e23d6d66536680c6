// Stand-in for the Unity engine's player loop: the live objects, the frame (Start, Update,
// Invokes, coroutines, scene loads), the registered scenes and the PlayerPrefs store. host/
// drives it; it renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static readonly List<GameObject> Objects = new List<GameObject>();
        public static readonly Dictionary<string, object> Prefs = new Dictionary<string, object>();
        public static readonly List<string> Printed = new List<string>();

        internal static readonly List<Routine> Routines = new List<Routine>();
        internal static readonly List<Delayed> Invokes = new List<Delayed>();
        internal static string ActiveScene = string.Empty;
        internal static string PendingScene;
        internal static double Now;
        internal static int FrameCount;
        internal static bool Building;

        /// <summary>A coroutine, Invoke, scene load or Start is pending.</summary>
        public static bool Busy => Routines.Count > 0 || Invokes.Count > 0 || PendingScene != null || Behaviours().Exists(b => !b.started);

        /// <summary>A fresh engine: no objects, persistent ones included, no PlayerPrefs, timeScale 1.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects)
            {
                go.destroyed = true;
            }
            Objects.Clear();
            Prefs.Clear();
            Printed.Clear();
            Routines.Clear();
            Invokes.Clear();
            ActiveScene = string.Empty;
            PendingScene = null;
            Now = 0;
            FrameCount = 0;
            Time.timeScale = 1;
            AudioListener.pause = false;
            AudioListener.volume = 1;
            RenderSettings.skybox = null;
            Advertisements.Advertisement.Reset();
        }

        internal static void Print(string line)
        {
            Printed.Add(line);
            Console.WriteLine(line);
        }

        /// <summary>Runs a call as the engine does: an exception is logged and the loop goes on.</summary>
        public static void Guard(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                {
                    e = e.InnerException;
                }
                Print(e.GetType().Name + ": " + e.Message);
            }
        }

        /// <summary>One frame of 1/60 s: Start, Update, due Invokes, coroutines, then a pending scene load.</summary>
        public static void Frame()
        {
            // Each frame moves the clock by timeScale / 60 s and sends only Start and Update.
            // Unity's frames vary in length, and Unity also sends FixedUpdate, LateUpdate,
            // OnEnable and its other messages.
            FrameCount++;
            Now += Time.timeScale / 60.0;

            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.started && b.gameObject.activeInHierarchy)
                {
                    b.started = true;
                    Guard(() => b.Call("Start"));
                }
            }
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && b.gameObject.activeInHierarchy)
                {
                    Guard(() => b.Call("Update"));
                }
            }
            foreach (Delayed d in Invokes.ToArray())
            {
                if (Now >= d.Due && Invokes.Remove(d))
                {
                    Guard(() => d.Method.Invoke(d.Owner, null));
                }
            }
            foreach (Routine r in Routines.ToArray())
            {
                if (Routines.Contains(r) && r.Ready())
                {
                    r.Advance();
                }
            }
            if (PendingScene != null)
            {
                Load();
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> all = new List<MonoBehaviour>();
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.activeInHierarchy)
                {
                    foreach (Component c in go.components)
                    {
                        if (c is MonoBehaviour b)
                        {
                            all.Add(b);
                        }
                    }
                }
            }
            return all;
        }

        /// <summary>Calls Awake once for each behaviour on an active object that has not had it.</summary>
        internal static void Awaken()
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (!b.awoken && b.gameObject.activeInHierarchy)
                {
                    b.awoken = true;
                    Guard(() => b.Call("Awake"));
                }
            }
        }

        static void Load()
        {
            string scene = PendingScene;
            PendingScene = null;
            foreach (GameObject go in Objects.ToArray())
            {
                if (go.transform.parent == null && !go.persistent)
                {
                    Object.Destroy(go);
                }
            }
            ActiveScene = scene;
            Building = true;
            try
            {
                Scenes[scene]();
            }
            finally
            {
                Building = false;
            }
            Awaken();
        }

        /// <summary>Stops the coroutines and Invokes of destroyed objects and the coroutines of inactive ones.</summary>
        internal static void Purge()
        {
            Routines.RemoveAll(r => r.Owner == null || !r.Owner.gameObject.activeInHierarchy);
            Invokes.RemoveAll(d => d.Owner == null);
        }
    }

    internal class Delayed
    {
        public MonoBehaviour Owner;
        public MethodInfo Method;
        public double Due;
    }

    internal class Routine
    {
        public MonoBehaviour Owner;
        public IEnumerator Body;
        object wait;
        int frame;
        double due;

        public bool Ready()
        {
            if (wait is WaitForSeconds)
            {
                return Engine.Now >= due;
            }
            if (wait is WaitUntil until)
            {
                bool holds = false;
                Engine.Guard(() => holds = until.predicate());
                return holds;
            }
            // Any other yield, including a yielded IEnumerator, resumes on the next frame. Unity
            // instead runs a yielded IEnumerator as a nested coroutine and waits for it to end.
            return Engine.FrameCount > frame;
        }

        /// <summary>Runs the routine up to its next yield; it leaves the list when it ends or throws.</summary>
        public void Advance()
        {
            bool more = false;
            Engine.Guard(() => more = Body.MoveNext());
            if (!more)
            {
                Engine.Routines.Remove(this);
                return;
            }
            wait = Body.Current;
            frame = Engine.FrameCount;
            if (wait is WaitForSeconds seconds)
            {
                due = Engine.Now + seconds.seconds;
            }
        }
    }
}
