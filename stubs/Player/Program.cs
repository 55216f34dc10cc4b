// The example that does Unity's part: it makes the scene objects a scene would hold, runs frames, delivers taps and prints the screen.
using System;
using System.Reflection;
using System.Text;
using System.Threading;
using Assets.Scripts.Core.World.UI;
using UnityEngine;

static class Program
{
    const float Frame = 1f / 30;

    static void Main()
    {
        string persistent = Environment.GetEnvironmentVariable("GAME_PERSISTENT_PATH");
        if (!string.IsNullOrEmpty(persistent))
        {
            Application.persistentDataPath = persistent;
        }
        new GameObject("Main").AddComponent<Main>();
        new GameObject("Reporter");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            // Like Unity's console: a script's exception is logged and the game goes on.
            try
            {
                if (words[0] == "wait" && words.Length > 1)
                {
                    Wait(float.Parse(words[1]));
                    continue;
                }
                Command(words, line.Trim());
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            // Frames advance only when a line is read, one 1/30 s frame per command, failed and
            // unknown commands included, unlike Unity, where frames run on their own.
            Engine.Step(Frame);
        }
    }

    // Frames in real time.
    static void Wait(float seconds)
    {
        int frames = (int)Math.Round(seconds / Frame);
        for (int i = 0; i < frames; i++)
        {
            Engine.Step(Frame);
            Thread.Sleep(33);
        }
    }

    static void Command(string[] words, string line)
    {
        switch (words[0])
        {
            case "show":
                StringBuilder text = new StringBuilder();
                foreach (GameObject root in Engine.Roots)
                {
                    Show(root, 0, text);
                }
                Console.Write(text);
                break;
            case "open":
                object arg = null;
                if (words.Length > 2)
                {
                    arg = int.TryParse(words[2], out int number) ? number : words[2];
                }
                WindowManager.ToggleView(int.Parse(words[1]), arg);
                break;
            case "tap":
                string path = line.Substring(3).Trim();
                Console.WriteLine((UICamera.Tap(Find(path)) ? "tapped " : "cannot tap ") + path);
                break;
            default:
                Console.Error.WriteLine("commands: wait <seconds>, show, open <windowId> [arg], tap <object path>, quit");
                break;
        }
    }

    // The first segment is a scene root, the rest a path of children.
    static GameObject Find(string path)
    {
        string[] parts = path.Split('/', 2);
        GameObject root = GameObject.Find(parts[0]);
        if (root == null || parts.Length == 1)
        {
            return root;
        }
        Transform child = root.transform.Find(parts[1]);
        return child != null ? child.gameObject : null;
    }

    static void Show(GameObject go, int depth, StringBuilder text)
    {
        if (!go.activeSelf)
        {
            return;
        }
        text.Append(' ', depth * 2).Append(go.name);
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is UILabel label)
            {
                text.Append(" \"").Append(label.text).Append('"');
            }
            else if (c is UISprite sprite)
            {
                text.Append(" [").Append(sprite.spriteName).Append(']').Append(sprite.color != Color.white ? " grey" : "");
            }
            else if (c is AudioSource audio && audio.isPlaying)
            {
                text.Append(" playing ").Append(audio.clip.name).Append(audio.mute ? " (muted)" : "");
            }
            else
            {
                PropertyInfo source = c.GetType().GetProperty("Source", BindingFlags.Public | BindingFlags.Instance);
                if (source != null && source.PropertyType == typeof(string))
                {
                    text.Append(" <").Append(source.GetValue(c)).Append('>');
                }
            }
        }
        text.AppendLine();
        for (int i = 0; i < go.transform.childCount; i++)
        {
            Show(go.transform.GetChild(i).gameObject, depth + 1, text);
        }
    }
}
