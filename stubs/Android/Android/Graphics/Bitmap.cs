// Stands in for Mono.Android's Android.Graphics Bitmap, BitmapFactory, Canvas and Paint: a bitmap
// is its size and the drawing calls made on it, kept as data; text is measured as a monospaced
// font whose every character advances 0.6 of the text size.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content.Res;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        readonly List<string> calls = new List<string>();

        Bitmap(int width, int height, Config config)
        {
            if (width <= 0 || height <= 0)
            {
                throw new ArgumentException("width and height must be > 0");
            }
            Width = width;
            Height = height;
            BitmapConfig = config;
        }

        public int Width { get; }

        public int Height { get; }

        public Config BitmapConfig { get; }

        public int ByteCount => Width * Height * BitmapConfig.BytesPerPixel;

        /// <summary>Stand-in only: the drawing calls made on the bitmap, in order.</summary>
        public IReadOnlyList<string> Calls => calls;

        internal void Record(string call)
        {
            calls.Add(call);
        }

        public static Bitmap CreateBitmap(int width, int height, Config config)
        {
            return new Bitmap(width, height, config);
        }

        public sealed class Config : Java.Lang.Object
        {
            Config(int bytesPerPixel)
            {
                BytesPerPixel = bytesPerPixel;
            }

            internal int BytesPerPixel { get; }

            public static Config Argb8888 { get; } = new Config(4);
        }
    }

    public static class BitmapFactory
    {
        /// <summary>
        /// Decodes a PNG drawable's size from its header, scaled from its folder's density to the
        /// screen's as Android does (a drawable without a density qualifier is 160 dpi).
        /// </summary>
        public static Bitmap DecodeResource(Resources res, int id)
        {
            string file = res.OpenDrawable(id);
            byte[] header = new byte[24];
            using (var stream = File.OpenRead(file))
            {
                stream.ReadExactly(header, 0, header.Length);
            }
            int width = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
            int height = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
            string folder = Path.GetFileName(Path.GetDirectoryName(file));
            float scale = folder.Contains("-nodpi") ? 1f : res.DisplayMetrics.Density * 160f / FolderDpi(folder);
            return Bitmap.CreateBitmap((int)(width * scale + 0.5f), (int)(height * scale + 0.5f), Bitmap.Config.Argb8888);
        }

        static float FolderDpi(string folder)
        {
            var dpis = new Dictionary<string, float> { ["ldpi"] = 120, ["mdpi"] = 160, ["hdpi"] = 240, ["xhdpi"] = 320, ["xxhdpi"] = 480, ["xxxhdpi"] = 640 };
            return folder.Split('-').Skip(1).Where(dpis.ContainsKey).Select(q => dpis[q]).DefaultIfEmpty(160).First();
        }
    }

    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
    }

    public class Paint : Java.Lang.Object
    {
        const float Advance = 0.6f;

        Style style = Style.Fill;

        public Paint()
        {
        }

        public Paint(PaintFlags flags)
        {
        }

        public Color Color { get; set; } = Color.Black;

        public float TextSize { get; set; } = 12;

        public void SetStyle(Style style)
        {
            this.style = style;
        }

        public float MeasureText(string text)
        {
            return text.Length * TextSize * Advance;
        }

        internal string Describe()
        {
            return $"{Color} {style} {TextSize:0.##}";
        }

        public sealed class Style : Java.Lang.Object
        {
            readonly string name;

            Style(string name)
            {
                this.name = name;
            }

            public static Style Fill { get; } = new Style("FILL");

            public static Style Stroke { get; } = new Style("STROKE");

            public override string ToString()
            {
                return name;
            }
        }
    }

    public class Canvas : Java.Lang.Object
    {
        readonly Bitmap bitmap;

        public Canvas(Bitmap bitmap)
        {
            this.bitmap = bitmap;
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
            bitmap.Record($"rect {left:0.##},{top:0.##},{right:0.##},{bottom:0.##} {paint.Describe()}");
        }

        public void DrawRoundRect(float left, float top, float right, float bottom, float rx, float ry, Paint paint)
        {
            bitmap.Record($"roundRect {left:0.##},{top:0.##},{right:0.##},{bottom:0.##} r{rx:0.##},{ry:0.##} {paint.Describe()}");
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
            bitmap.Record($"text \"{text}\" {x:0.##},{y:0.##} {paint.Describe()}");
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
            bitmap.Record($"line {startX:0.##},{startY:0.##},{stopX:0.##},{stopY:0.##} {paint.Describe()}");
        }
    }

    public class PointF : Java.Lang.Object
    {
        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; set; }

        public float Y { get; set; }
    }

    public class RectF : Java.Lang.Object
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; set; }

        public float Top { get; set; }

        public float Right { get; set; }

        public float Bottom { get; set; }
    }
}
