// Stands in for Mono.Android's Android.Widget text and image views and Android.Text.InputTypes:
// the view's text, input type and image kept as data.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Text;

namespace Android.Text
{
    [System.Flags]
    public enum InputTypes
    {
        ClassText = 0x1,
        TextFlagNoSuggestions = 0x80000,
    }
}

namespace Android.Widget
{
    public class TextView : Views.View
    {
        public TextView(Context context)
            : base(context)
        {
        }

        public string Text { get; set; } = "";

        public InputTypes InputType { get; set; } = InputTypes.ClassText;

        /// <summary>Sets the input type without changing how the text is shown.</summary>
        public void SetRawInputType(InputTypes type)
        {
            InputType = type;
        }
    }

    public class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
        }
    }

    public class ImageView : Views.View
    {
        public ImageView(Context context)
            : base(context)
        {
        }

        public Drawable Drawable { get; private set; }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
        }
    }

    public class ImageButton : ImageView
    {
        public ImageButton(Context context)
            : base(context)
        {
        }
    }
}
