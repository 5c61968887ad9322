// Part of the Unity engine stand-in. Not a Unity API: the frame driver that the start program
// and the tests call, because the engine's own player loop is not here.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        internal static string pendingLevel;

        // Composes the named scene after Application.LoadLevel (called at the end of that frame,
        // once the old scene's objects are destroyed).
        public static Action<string> SceneLoader;

        internal static void ScheduleDestroy(Object obj, float time)
        {
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, time));
        }

        // Runs one frame: Start for new behaviours, Update, coroutines, LateUpdate, then the
        // destroys that are due and a pending LoadLevel.
        public static void Frame()
        {
            Time.Advance();
            foreach (var mb in behaviours.ToArray())
            {
                if (mb.started || !mb.awoken || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                mb.started = true;
                mb.CallMessage("Start", null);
            }
            Call("Update");
            foreach (var c in coroutines.ToArray()) if (!c.done) c.Step();
            Call("LateUpdate");
            EndOfFrame();
            Input.ClearFrame();
        }

        static void Call(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy) mb.CallMessage(message, null);
        }

        static void EndOfFrame()
        {
            var due = pendingDestroys.Where(p => p.Value <= Time.time).ToList();
            pendingDestroys.RemoveAll(p => p.Value <= Time.time);
            foreach (var p in due) if (p.Key) p.Key.DestroyNow();
            if (pendingLevel != null)
            {
                string level = pendingLevel;
                pendingLevel = null;
                foreach (var go in GameObject.sceneObjects.ToArray())
                    if (go && go.transform.parent == null && !go.dontDestroyOnLoad) go.DestroyNow();
                Application.loadedLevelNameField = level;
                SceneLoader?.Invoke(level);
            }
        }

        // Takes a GameObject hierarchy out of the scene so that it serves as a prefab asset: its
        // behaviours get no messages and searches do not find it. Resources.Register does this.
        public static void MakeAsset(GameObject go)
        {
            foreach (var t in go.transform.SelfAndDescendants(true))
            {
                var g = t.gameObject;
                if (g.activeInHierarchy) t.OnHierarchyDeactivated();
                g.isAsset = true;
                g.inScene = false;
                GameObject.sceneObjects.Remove(g);
                foreach (var mb in g.components.OfType<MonoBehaviour>()) behaviours.Remove(mb);
            }
        }

        // Ends the run: OnApplicationQuit on every behaviour that has awoken.
        public static void Quit()
        {
            SendToAll("OnApplicationQuit", null);
        }

        // The app goes to the background (true) or comes back (false): OnApplicationPause on every
        // behaviour that has awoken.
        public static void Pause(bool paused)
        {
            SendToAll("OnApplicationPause", paused);
        }

        static void SendToAll(string message, object arg)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.awoken && !mb.destroyed) mb.CallMessage(message, arg);
        }

        // Destroys every object and clears the stand-in's state (for tests).
        public static void Reset()
        {
            foreach (var go in GameObject.sceneObjects.ToArray())
                if (go && go.transform.parent == null) go.DestroyNow();
            GameObject.sceneObjects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            pendingDestroys.Clear();
            pendingLevel = null;
            SceneLoader = null;
            Application.loadedLevelNameField = "";
            Application.openedUrls.Clear();
            Handheld.Played.Clear();
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            Resources.Clear();
            PlayerPrefs.Clear();
            Input.ClearFrame();
            Time.Reset();
        }
    }
}
