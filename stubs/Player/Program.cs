// The start program, a stand-in for the Unity player: it composes the named scene (Scenes), runs
// frames, and reads typed commands from standard input, one a line:
//   click [NAME]   a Button's onClick or a Toggle's flip (NAME may be a button's label); alone,
//                  a mouse click for Input
//   press NAME     pointer down, then up, on that object's handlers
//   key CODE       a key press (a KeyCode name)
//   wait SECONDS   frames for that long before the next command
//   type NAME TEXT text typed into that InputField, then the end of the edit
//   send NAME MESSAGE [ARG]  a native message to that object (e.g. DidReceiveMemoryWarning)
//   pause, resume  the app goes to the background and comes back (OnApplicationPause)
//   dump           the active objects with their Text
//   quit           OnApplicationQuit, then the end
// Usage: Player [Scene] [PORT]   (default Splash; PORT is the asset host's on this machine)
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        const double FrameSeconds = 1.0 / 60;

        public static int Main(string[] args)
        {
            string scene = args.Length > 0 ? args[0] : "Splash";
            if (args.Length > 1) Scenes.Port = int.Parse(args[1]);
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "Player");
            Directory.CreateDirectory(Application.persistentDataPath);

            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null) lines.Add(line);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            Scenes.Start(scene);
            float waitUntil = 0f;
            while (true)
            {
                Frame();
                if (Time.realtimeSinceStartup < waitUntil) continue;
                string line;
                if (!lines.TryTake(out line))
                {
                    if (lines.IsCompleted) break;
                    continue;
                }
                string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                string arg = words.Length > 1 ? words[1] : null;
                Console.WriteLine("> " + line.Trim());
                switch (words[0])
                {
                    case "wait":
                        waitUntil = Time.realtimeSinceStartup + float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "quit":
                        PlayerLoop.Quit();
                        return 0;
                    default:
                        if (!Commands.Run(words[0], arg)) Console.WriteLine("unknown command: " + line.Trim());
                        break;
                }
            }
            PlayerLoop.Quit();
            return 0;
        }

        static void Frame()
        {
            PlayerLoop.Frame();
            Thread.Sleep(TimeSpan.FromSeconds(FrameSeconds));
        }
    }
}
