// Part of the start program: scenes are engine assets, so each is composed here by a function
// named after it, from plain GameObjects carrying the project's components with the fields that
// the scene would fill. Application.LoadLevel comes back here at the end of its frame.
using System;
using System.Reflection;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        // The asset host's port on this machine.
        public static int Port = 8080;

        public static string LocalRoot { get { return "http://127.0.0.1:" + Port + "/"; } }

        public static void Start(string scene)
        {
            PlayerLoop.SceneLoader = Compose;
            Application.LoadLevel(scene);
            PlayerLoop.Frame();
        }

        public static void Compose(string scene)
        {
            MethodInfo compose = typeof(Scenes).GetMethod(scene, BindingFlags.Public | BindingFlags.Static, Type.EmptyTypes);
            if (compose == null) throw new ArgumentException("no such scene: " + scene);
            compose.Invoke(null, null);
        }
    }
}
