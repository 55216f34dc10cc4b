// Plain stand-in for Unity's Resources: clips, texts and views read from files under Assets/Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path, typeof(T)) as T;
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        // Tries .wav, .txt and .view in turn, keeping the kinds that fit the asked type.
        static Object Load(string path, Type type)
        {
            if (cache.TryGetValue(path, out Object found) && type.IsInstanceOfType(found))
            {
                return found;
            }
            string file = Application.dataPath + "/Resources/" + path;
            Object loaded = null;
            if (type.IsAssignableFrom(typeof(AudioClip)) && File.Exists(file + ".wav"))
            {
                // Only WAV files become clips here, read from disk when asked for; Unity imports
                // other audio formats as well.
                loaded = AudioClip.ReadWav(file + ".wav", Path.GetFileName(path));
            }
            else if (type.IsAssignableFrom(typeof(TextAsset)) && File.Exists(file + ".txt"))
            {
                byte[] bytes = File.ReadAllBytes(file + ".txt");
                loaded = new TextAsset { name = Path.GetFileName(path), bytes = bytes, text = File.ReadAllText(file + ".txt") };
            }
            else if (type.IsAssignableFrom(typeof(GameObject)) && File.Exists(file + ".view"))
            {
                // Unity has no .view format: a GameObject here is built from this indented text
                // file, outside the scene like a prefab.
                loaded = ReadView(file + ".view");
            }
            if (loaded != null)
            {
                cache[path] = loaded;
            }
            return loaded;
        }

        // One object a line, two spaces of indent per depth, then its component type names.
        static GameObject ReadView(string file)
        {
            List<GameObject> parents = new List<GameObject>();
            foreach (string line in File.ReadAllLines(file))
            {
                string trimmed = line.Trim();
                if (trimmed.Length == 0 || trimmed.StartsWith("#"))
                {
                    continue;
                }
                int depth = (line.Length - line.TrimStart(' ').Length) / 2;
                string[] words = trimmed.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                bool active = !words[0].StartsWith("!");
                GameObject go = new GameObject(words[0].TrimStart('!'), false);
                go.activeSelf = active;
                if (depth > 0)
                {
                    go.transform.parent = parents[depth - 1].transform;
                }
                parents.RemoveRange(depth, parents.Count - depth);
                parents.Add(go);
                for (int i = 1; i < words.Length; i++)
                {
                    go.AddComponent(FindType(words[i]));
                }
            }
            return parents[0];
        }

        static Type FindType(string name)
        {
            if (types.TryGetValue(name, out Type found))
            {
                return found;
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try
                {
                    all = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    all = e.Types;
                }
                found = Array.Find(all, t => t != null && t.Name == name && typeof(Component).IsAssignableFrom(t));
                if (found != null)
                {
                    types[name] = found;
                    return found;
                }
            }
            throw new TypeLoadException("No component type named " + name);
        }
    }
}
