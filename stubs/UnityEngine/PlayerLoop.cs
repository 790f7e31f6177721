// Stand-in for the Unity engine's frame loop: runs Start, Update and coroutines each frame, and takes
// pause, resume and quit from the console.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine {
    public static class PlayerLoop {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

        /// <summary>Queues work for the main thread's next frame (what the engine does for native callbacks).</summary>
        public static void Post(Action action) { posted.Enqueue(action); }

        static MonoBehaviour[] Live() {
            behaviours.RemoveAll(b => b.destroyed);
            return behaviours.FindAll(b => b.enabled && b.gameObject.activeSelf).ToArray();
        }

        /// <summary>Runs one frame.</summary>
        public static void Step() {
            while (posted.TryDequeue(out Action action)) {
                try { action(); } catch (Exception e) { Debug.LogException(e); }
            }
            MonoBehaviour[] live = Live();
            foreach (MonoBehaviour mb in live) {
                if (!mb.started && !mb.destroyed) { mb.started = true; mb.Invoke("Start"); }
            }
            foreach (MonoBehaviour mb in live) if (!mb.destroyed) mb.Invoke("Update");
            RunCoroutines(false);
            RunCoroutines(true);
            Time.frameCount++;
            Time.deltaTime = 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
            Time.time += Time.deltaTime;
        }

        static void RunCoroutines(bool endOfFrame) {
            foreach (MonoBehaviour mb in Live()) {
                foreach (Coroutine co in mb.coroutines.ToArray()) {
                    if (!co.done && Ready(co, endOfFrame)) Advance(co);
                }
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame) {
            object w = co.waitingOn;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame || co.frame == Time.frameCount) return false;
            if (w is WaitForSeconds) return Time.time >= co.waitUntil;
            if (w is Coroutine c) return c.done;
            return true;
        }

        internal static void Advance(Coroutine co) {
            while (!co.done) {
                IEnumerator e = co.stack.Peek();
                bool more;
                try {
                    more = e.MoveNext();
                } catch (Exception ex) {
                    Debug.LogException(ex);
                    co.done = true;
                    break;
                }
                if (!more) {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    continue;
                }
                object current = e.Current;
                if (current is IEnumerator inner) {
                    co.stack.Push(inner);
                    continue;
                }
                co.waitingOn = current;
                co.frame = Time.frameCount;
                if (current is WaitForSeconds ws) co.waitUntil = Time.time + ws.seconds;
                return;
            }
            co.owner.coroutines.Remove(co);
        }

        static void Broadcast(string message, object arg = null) {
            foreach (MonoBehaviour mb in behaviours.ToArray()) if (!mb.destroyed) mb.Invoke(message, arg);
        }

        /// <summary>The device paused (true) or resumed (false) the app.</summary>
        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused); }

        public static void Quit() { Broadcast("OnApplicationQuit"); }

        /// <summary>Destroys every object of the scene, so a new one can be built.</summary>
        public static void Reset() {
            foreach (GameObject go in GameObject.all.ToArray()) Object.Destroy(go);
            behaviours.Clear();
            while (posted.TryDequeue(out _)) { }
        }

        /// <summary>Runs frames at Application.targetFrameRate until "quit" (or the end of input); "pause" and
        /// "resume" lines pause and resume the app.</summary>
        public static void Run() {
            ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            Thread reader = new Thread(() => {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Enqueue(line.Trim());
                lines.Enqueue("quit");
            }) { IsBackground = true };
            reader.Start();
            bool paused = false;
            Stopwatch clock = Stopwatch.StartNew();
            while (true) {
                while (lines.TryDequeue(out string command)) {
                    if (command == "quit") {
                        Quit();
                        return;
                    }
                    if (command == "pause" || command == "resume") {
                        if (paused != (command == "pause")) {
                            paused = !paused;
                            Pause(paused);
                        }
                    }
                }
                long frameStart = clock.ElapsedMilliseconds;
                if (!paused) Step();
                int frameMs = 1000 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60);
                int left = frameMs - (int)(clock.ElapsedMilliseconds - frameStart);
                if (left > 0) Thread.Sleep(left);
            }
        }
    }

    public static class Time {
        public static float time;
        public static float deltaTime;
        public static int frameCount;
    }

    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>Waits while keepWaiting is true; runs as a nested coroutine.</summary>
    public abstract class CustomYieldInstruction : IEnumerator {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
}
