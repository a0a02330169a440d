// Stands in for Xamarin.Forms.Platform.Android's renderers: ExportRenderer, the renderer base
// classes (VisualElementRenderer, ViewRenderer, EntryRenderer, EditorRenderer, BoxRenderer, AppCompat.FrameRenderer)
// and ColorExtensions. A renderer is a native view group that follows its element: it is told of
// the element (OnElementChanged) and its property changes, is laid out where the element is,
// takes the element's focus requests and carries the element's platform effects.
using System;
using System.ComponentModel;
using Android.Content;
using Android.Widget;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.BoxView), typeof(Xamarin.Forms.Platform.Android.BoxRenderer))]
[assembly: Xamarin.Forms.ExportRenderer(typeof(Xamarin.Forms.Editor), typeof(Xamarin.Forms.Platform.Android.EditorRenderer))]

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target)
            : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        AView View { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer, IEffectControlProvider
        where TElement : VisualElement
    {
        /// <summary>The one element that has the input focus, as Android has one focused view.</summary>
        static VisualElement focused;

        protected VisualElementRenderer(Context context)
            : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => this;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            // An element of the wrong type throws InvalidCastException here. Xamarin.Forms throws
            // ArgumentException.
            SetElement((TElement)element);
        }

        public void SetElement(TElement element)
        {
            TElement oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChanged;
                oldElement.BatchCommitted -= OnBatchCommitted;
                oldElement.FocusChangeRequested -= OnFocusChangeRequested;
            }
            Element = element;
            if (element != null)
            {
                element.PropertyChanged += OnElementPropertyChanged;
                element.BatchCommitted += OnBatchCommitted;
                element.FocusChangeRequested += OnFocusChangeRequested;
            }
            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
            // The element's effects attach to this renderer now it renders the element.
            EffectUtilities.RegisterEffectControlProvider(this, oldElement, element);
        }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect)
            {
                OnRegisterEffect(platformEffect);
            }
        }

        protected virtual void OnRegisterEffect(PlatformEffect effect)
        {
            effect.SetContainer(this);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Nothing is laid out here. In Xamarin.Forms a renderer lays out its child renderers,
        /// which in this stub all sit in the platform's single layout instead.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Element != null)
            {
                Element.PropertyChanged -= OnElementPropertyChanged;
                Element.BatchCommitted -= OnBatchCommitted;
                Element.FocusChangeRequested -= OnFocusChangeRequested;
                EffectUtilities.UnregisterEffectControlProvider(this, Element);
            }
            base.Dispose(disposing);
        }

        /// <summary>Lays the view out in pixels where the element is on its page.</summary>
        void OnBatchCommitted(object sender, EventArg<VisualElement> e)
        {
            double x = 0, y = 0;
            for (Element element = Element; element is VisualElement visual && !(element is Page); element = element.Parent)
            {
                x += visual.X;
                y += visual.Y;
            }
            float density = Context.Resources.DisplayMetrics.Density;
            Layout((int)Math.Round(x * density), (int)Math.Round(y * density),
                (int)Math.Round((x + Element.Width) * density), (int)Math.Round((y + Element.Height) * density));
        }

        void OnFocusChangeRequested(object sender, VisualElement.FocusRequestArgs e)
        {
            if (e.Focus && focused != null && focused != Element)
            {
                focused.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            }
            focused = e.Focus ? Element : (focused == Element ? null : focused);
            // Only IsFocused changes. Xamarin.Forms also asks the native view to take or clear the
            // focus.
            Element.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, e.Focus);
            e.Result = true;
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context)
            : base(context)
        {
        }

        [Obsolete("This constructor is obsolete as of version 2.5. Please use ViewRenderer(Context) instead.")]
        protected ViewRenderer()
            : this(null)
        {
        }

        public TNativeView Control { get; private set; }

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
            {
                RemoveView(Control);
            }
            Control = control;
            AddView(control);
            control.Layout(0, 0, Width, Height);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            Control?.Layout(0, 0, r - l, b - t);
        }

        protected override void OnRegisterEffect(PlatformEffect effect)
        {
            base.OnRegisterEffect(effect);
            effect.SetControl(Control);
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, EditText>
    {
        public EntryRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null)
            {
                if (Control == null)
                {
                    SetNativeControl(new EditText(Context));
                }
                Control.Text = e.NewElement.Text ?? "";
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == Entry.TextProperty.PropertyName)
            {
                // Text flows only from Entry.Text to the EditText. Xamarin.Forms also writes typed
                // text back to the element and follows its other properties.
                Control.Text = Element.Text ?? "";
            }
        }
    }

    /// <summary>An editor's renderer takes the focus for it; its text stays the element's.</summary>
    public class EditorRenderer : VisualElementRenderer<Editor>
    {
        public EditorRenderer(Context context)
            : base(context)
        {
        }
    }

    /// <summary>A box is drawn by its renderer alone: it has no native control.</summary>
    public class BoxRenderer : VisualElementRenderer<BoxView>
    {
        /// <summary>
        /// Nothing is drawn here, so the box's color and corner radius never appear. Xamarin.Forms'
        /// BoxRenderer paints them.
        /// </summary>
        public BoxRenderer(Context context)
            : base(context)
        {
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self)
        {
            return new global::Android.Graphics.Color((byte)(byte.MaxValue * self.R), (byte)(byte.MaxValue * self.G),
                (byte)(byte.MaxValue * self.B), (byte)(byte.MaxValue * self.A));
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    /// <summary>The frame is its own native view (a card), so Control is the renderer itself.</summary>
    public class FrameRenderer : VisualElementRenderer<Frame>
    {
        /// <summary>
        /// This is a plain view group with no card background, shadow or rounded corners.
        /// Xamarin.Forms' AppCompat frame renderer is a card view.
        /// </summary>
        public FrameRenderer(Context context)
            : base(context)
        {
        }

        protected AView Control => this;
    }
}
