using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Game.Template
{
    /// <summary>
    /// Reads a data table from Resources/Data: a header line, then comma-separated rows.
    /// </summary>
    public static class TableReader
    {
        public static List<string[]> Read(string name)
        {
            List<string[]> rows = new List<string[]>();
            string[] lines = Resources.Load<TextAsset>("Data/" + name).text.Split('\n');
            for (int i = 1; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length > 0)
                    rows.Add(line.Split(','));
            }
            return rows;
        }
    }
}
