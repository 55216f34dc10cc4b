/*
 * Looks up localized text by module and key. The language file is read on first use, and read
 * again whenever the app's language setting changes. A missing file leaves the table empty, and a
 * missing key returns the key itself. Arguments are applied with string.Format only when some are
 * given.
 */
using System.Collections.Generic;
using Assets.Scripts.Core.Manager;
using UnityEngine;

namespace Assets.Scripts.Game.UI
{
    public static class MoudleName
    {
        public const string preLoading = "preLoading";
        public const string sign = "sign";
        public const string plunder = "plunder";
    }

    /// <summary>
    /// Strings of the set language, from Resources/Lang/&lt;language&gt;: lines of
    /// module.key=text, where {0}... take the arguments.
    /// </summary>
    public static class Lang
    {
        private static Dictionary<string, string> m_Strings;
        private static string m_Language;

        public static string GetValue(string module, string key, params object[] args)
        {
            string language = AppManager.Instance.AppSetting.Language.ToString();
            if (m_Strings == null || m_Language != language)
                Load(language);
            string text;
            if (!m_Strings.TryGetValue(module + "." + key, out text))
                return key;
            return args.Length > 0 ? string.Format(text, args) : text;
        }

        private static void Load(string language)
        {
            m_Language = language;
            m_Strings = new Dictionary<string, string>();
            TextAsset asset = Resources.Load<TextAsset>("Lang/" + language);
            if (asset == null)
                return;
            foreach (string line in asset.text.Split('\n'))
            {
                int i = line.IndexOf('=');
                // Requiring i > 0 skips lines with no '=' and lines with an empty key. A later
                // line with the same key overrides an earlier one. Keys are trimmed, but values
                // only lose a trailing carriage return, and a literal \n becomes a line break.
                if (i > 0)
                    m_Strings[line.Substring(0, i).Trim()] = line.Substring(i + 1).TrimEnd('\r').Replace("\\n", "\n");
            }
        }
    }
}
