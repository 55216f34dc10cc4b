/*
 * Maps item data to display values: an icon id to its Resources path, a star count to its frame
 * name, colour or colour-tagged text, and an equipment subtype to its name.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Game.Config
{
    public static class ResourcePath
    {
        public static string GetItemImage(string iconId)
        {
            return "Icon/Item/" + iconId;
        }
    }

    /// <summary>
    /// Looks by star: 1 white, 2 green, 3 blue, 4 purple, 5 orange, 6 red.
    /// </summary>
    public static class ColorType
    {
        private static readonly string[] m_Colors = { "ffffff", "33cc33", "3399ff", "cc33ff", "ff9900", "ff3333" };

        public static string GetFrameByStar(int star)
        {
            return "frame_star" + star;
        }

        public static Color GetColorByStar(int star)
        {
            // star must be 1 to 6; star 3 reads 3399ff, giving RGB 0x33, 0x99, 0xff over 255,
            // about (0.2, 0.6, 1).
            int rgb = Convert.ToInt32(m_Colors[star - 1], 16);
            return new Color((rgb >> 16) / 255f, (rgb >> 8 & 0xff) / 255f, (rgb & 0xff) / 255f);
        }

        /// <summary>The text in the star's colour, in NGUI's colour markup.</summary>
        public static string GetColorByStar(int star, string text)
        {
            return "[" + m_Colors[star - 1] + "]" + text + "[-]";
        }
    }

    public static class EquipType
    {
        private static readonly string[] m_SubTypeNames = { "", "Attack treasure", "Defence treasure" };

        public static string GetEquipNameBySubType(int subType)
        {
            // Subtype 0 gives an empty name; only 0 to 2 are in range.
            return m_SubTypeNames[subType];
        }
    }
}
