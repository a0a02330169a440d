// Stands in for Mono.Android's Android.Graphics.Color: a 32-bit ARGB colour.
using System;
using System.Globalization;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int argb;

        public Color(int argb)
        {
            this.argb = argb;
        }

        public Color(byte r, byte g, byte b, byte a)
        {
            argb = (a << 24) | (r << 16) | (g << 8) | b;
        }

        public byte A => (byte)(argb >> 24);

        public byte R => (byte)(argb >> 16);

        public byte G => (byte)(argb >> 8);

        public byte B => (byte)argb;

        public int ToArgb()
        {
            return argb;
        }

        public static implicit operator int(Color color)
        {
            return color.argb;
        }

        public static Color Black => new Color(unchecked((int)0xFF000000));

        public static Color White => new Color(unchecked((int)0xFFFFFFFF));

        public static Color Transparent => new Color(0);

        public static Color Blue => new Color(unchecked((int)0xFF0000FF));

        public static Color LightGray => new Color(unchecked((int)0xFFD3D3D3));

        public static Color LightSeaGreen => new Color(unchecked((int)0xFF20B2AA));

        public static Color OrangeRed => new Color(unchecked((int)0xFFFF4500));

        /// <summary>Parses #RRGGBB or #AARRGGBB, as Android does; anything else throws.</summary>
        public static Color ParseColor(string colorString)
        {
            // Colour names such as red, which Android's parseColor also accepts, throw here.
            if (colorString != null && colorString.StartsWith("#") && (colorString.Length == 7 || colorString.Length == 9)
                && uint.TryParse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint value))
            {
                return new Color(unchecked((int)(colorString.Length == 7 ? value | 0xFF000000 : value)));
            }
            throw new ArgumentException("Unknown color");
        }

        public static Color Argb(int alpha, int red, int green, int blue)
        {
            return new Color((alpha << 24) | ((red & 0xFF) << 16) | ((green & 0xFF) << 8) | (blue & 0xFF));
        }

        public static int GetRedComponent(int color)
        {
            return (color >> 16) & 0xFF;
        }

        public static int GetGreenComponent(int color)
        {
            return (color >> 8) & 0xFF;
        }

        public static int GetBlueComponent(int color)
        {
            return color & 0xFF;
        }

        public override string ToString()
        {
            return "#" + argb.ToString("X8");
        }
    }
}
