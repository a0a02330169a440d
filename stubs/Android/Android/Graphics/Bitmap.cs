// Stands in for Mono.Android's Android.Graphics Bitmap, BitmapFactory, Canvas and Paint: a bitmap
// is its size (nothing is painted); text is measured as a monospaced font whose every character
// advances 0.6 of the text size.
using System;
using System.IO;
using Android.Content.Res;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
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
        /// Decodes a PNG drawable's size from its header, scaled to the screen's density as Android
        /// does (the app's drawables have no density qualifier: 160 dpi).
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
            float scale = res.DisplayMetrics.Density;
            return Bitmap.CreateBitmap((int)(width * scale + 0.5f), (int)(height * scale + 0.5f), Bitmap.Config.Argb8888);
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

        /// <summary>
        /// The flags are ignored here, unlike Android's Paint, which applies them, so AntiAlias has
        /// no effect.
        /// </summary>
        public Paint(PaintFlags flags)
        {
        }

        public Color Color { get; set; } = Color.Black;

        public float TextSize { get; set; } = 12;

        /// <summary>
        /// The style is ignored here, unlike Android's Paint, which keeps it for later drawing.
        /// </summary>
        public void SetStyle(Style style)
        {
        }

        public float MeasureText(string text)
        {
            return text.Length * TextSize * Advance;
        }

        public sealed class Style : Java.Lang.Object
        {
            Style()
            {
            }

            public static Style Fill { get; } = new Style();
        }
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap)
        {
        }

        public void DrawRect(float left, float top, float right, float bottom, Paint paint)
        {
        }

        public void DrawRoundRect(float left, float top, float right, float bottom, float rx, float ry, Paint paint)
        {
        }

        public void DrawText(string text, float x, float y, Paint paint)
        {
        }

        public void DrawLine(float startX, float startY, float stopX, float stopY, Paint paint)
        {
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
