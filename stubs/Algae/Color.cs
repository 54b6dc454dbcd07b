// Stand-in for the maker's RalviRel.Algae engine, written from the project's calls: colours.
using System;
using System.Globalization;

namespace RalviRel.Algae
{
    /// <summary>
    /// A colour with components from 0 to 1.
    /// </summary>
    public struct Color
    {
        public float R;
        public float G;
        public float B;
        public float Alpha;

        public static readonly Color White = new Color(1.0f, 1.0f, 1.0f);
        public static readonly Color Black = new Color(0.0f, 0.0f, 0.0f);

        /// <summary>
        /// An opaque colour.
        /// </summary>
        public Color(float r, float g, float b)
        {
            R = r;
            G = g;
            B = b;
            Alpha = 1.0f;
        }

        /// <summary>
        /// The colour's components with another alpha.
        /// </summary>
        public Color(Color color, float alpha)
        {
            this = color;
            Alpha = alpha;
        }

        /// <summary>
        /// Multiplies component by component, as a tint does.
        /// </summary>
        public static Color operator *(Color a, Color b)
        {
            return new Color(new Color(a.R * b.R, a.G * b.G, a.B * b.B), a.Alpha * b.Alpha);
        }

        /// <summary>
        /// Reads a CSS hex colour of 3 or 6 digits, without the '#'.
        /// </summary>
        public static Color ParseCss(string hex)
        {
            if (hex.Length == 3)
            {
                hex = new string(new[] { hex[0], hex[0], hex[1], hex[1], hex[2], hex[2] });
            }
            if (hex.Length != 6)
            {
                throw new FormatException("A CSS colour has 3 or 6 hex digits.");
            }

            int value = int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color(((value >> 16) & 0xFF) / 255.0f, ((value >> 8) & 0xFF) / 255.0f, (value & 0xFF) / 255.0f);
        }
    }
}
