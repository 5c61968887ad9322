// Part of the start program: the typed commands that act on the scene (Program lists them).
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public static class Commands
    {
        public static bool Run(string command, string arg)
        {
            switch (command)
            {
                case "click":
                    if (arg == null) Click();
                    else Click(Find(arg) ?? Labelled(arg));
                    return true;
                case "press":
                    Press(Find(arg));
                    return true;
                case "key":
                    Key((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    return true;
                case "dump":
                    Dump();
                    return true;
                case "type":
                    string[] words = arg.Split(new[] { ' ' }, 2);
                    Type(Find(words[0]), words.Length > 1 ? words[1] : "");
                    return true;
                case "send":
                    string[] parts = arg.Split(new[] { ' ' }, 3);
                    Send(Find(parts[0]), parts[1], parts.Length > 2 ? parts[2] : null);
                    return true;
                case "pause":
                case "resume":
                    PlayerLoop.Pause(command == "pause");
                    PlayerLoop.Frame();
                    return true;
            }
            return false;
        }

        // The first active object of that name, or null.
        public static GameObject Find(string name)
        {
            return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(go => go.name == name);
        }

        // The first active button whose text is that label (a dialog's buttons share one name), or null.
        public static GameObject Labelled(string label)
        {
            return Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.GetComponentInChildren<Text>()?.text == label)?.gameObject;
        }

        // A mouse click for Input: button 0 down for one frame, up the next.
        public static void Click()
        {
            Input.SetMouseButtonDown(0);
            PlayerLoop.Frame();
            Input.SetMouseButtonUp(0);
            PlayerLoop.Frame();
        }

        public static void Click(GameObject go)
        {
            if (go == null) { Console.WriteLine("no such object"); return; }
            var button = go.GetComponent<Button>();
            var toggle = go.GetComponent<Toggle>();
            if (button != null && button.interactable) button.onClick.Invoke();
            else if (toggle != null && toggle.interactable) toggle.isOn = !toggle.isOn;
            PlayerLoop.Frame();
        }

        public static void Press(GameObject go)
        {
            if (go == null) { Console.WriteLine("no such object"); return; }
            var data = new PointerEventData(null);
            foreach (var handler in go.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(data);
            PlayerLoop.Frame();
            foreach (var handler in go.GetComponents<IPointerUpHandler>()) handler.OnPointerUp(data);
            PlayerLoop.Frame();
        }

        public static void Key(KeyCode key)
        {
            Input.SetKeyDown(key);
            PlayerLoop.Frame();
            Input.SetKeyUp(key);
            PlayerLoop.Frame();
        }

        // Text typed into an InputField, then the end of the edit.
        public static void Type(GameObject go, string text)
        {
            if (go == null) { Console.WriteLine("no such object"); return; }
            var field = go.GetComponent<InputField>();
            field.text = text;
            field.onEndEdit.Invoke(text);
            PlayerLoop.Frame();
        }

        // A message from the native side to a named object (as the phone sends a memory warning).
        public static void Send(GameObject go, string message, string arg)
        {
            if (go == null) { Console.WriteLine("no such object"); return; }
            go.BroadcastMessage(message, arg, SendMessageOptions.RequireReceiver);
            PlayerLoop.Frame();
        }

        public static void Dump()
        {
            foreach (var go in Object.FindObjectsOfType<Transform>().Select(t => t.gameObject))
            {
                var text = go.GetComponent<Text>();
                Console.WriteLine(text == null ? go.name : go.name + ": " + text.text);
            }
        }
    }
}
