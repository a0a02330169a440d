// Stands in for Mono.Android's Android.Graphics.Drawables: what a view draws, kept as data.
namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class GradientDrawable : Drawable
    {
        public int Color { get; private set; }

        public void SetColor(int argb)
        {
            Color = argb;
        }
    }

    public class BitmapDrawable : Drawable
    {
        /// <summary>
        /// The resources are ignored here, while Android's BitmapDrawable takes its target density
        /// from them.
        /// </summary>
        public BitmapDrawable(Content.Res.Resources res, Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}
