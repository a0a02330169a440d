/*
 * Turns an aspect-fit Image inside a shadowless Frame into an icon button with an optional checked
 * state. Taps arrive through NativeClick, which raises Clicked, runs Command with CommandParameter
 * and, for checkable buttons, turns IsChecked on. The image follows IsChecked through UpdateIcon,
 * reached from the setter, from property-change notifications and when the binding context
 * changes.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TransportMap.View
{
    public class ImageButton : Frame
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create("Command", typeof(Command),
                typeof(ImageButton), default(Command));

        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create("CommandParameter", typeof(object),
                typeof(ImageButton), null);

        /// <summary>
        /// TwoWay by default, so a checked state set by a tap flows back to a bound source.
        /// </summary>
        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create("IsChecked", typeof(bool),
                typeof(ImageButton), false, BindingMode.TwoWay);

        private readonly Image image;
        private bool checkable;
        private ImageSource icon;
        private ImageSource iconChecked;

        public event EventHandler<EventArgs> Clicked;

        public ImageButton()
        {
            image = new Image { Aspect = Aspect.AspectFit };
            Content = image;
            HasShadow = false;
        }

        public bool Checkable
        {
            set => checkable = value;
        }

        public ImageSource Icon
        {
            // Shows the unchecked icon at once, even when already checked, until UpdateIcon runs
            // next.
            set => image.Source = icon = value;
        }

        public ImageSource IconChecked
        {
            set => iconChecked = value;
        }

        public Command Command
        {
            get => (Command)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            // Bindings call SetValue directly and skip this setter, which is why OnPropertyChanged
            // also refreshes the icon.
            set
            {
                UpdateIcon(value);
                SetValue(IsCheckedProperty, value);
            }
        }

        /// <summary>
        /// Clicked handlers and the Command run before the checked state changes, so both still see
        /// the previous IsChecked. This path only ever checks a button; it never unchecks one.
        /// </summary>
        public void NativeClick()
        {
            Clicked?.Invoke(null, null);

            Command?.Execute(CommandParameter);
            if (checkable && !IsChecked)
                IsChecked = !IsChecked;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            UpdateIcon(IsChecked);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(IsChecked))
                UpdateIcon(IsChecked);
        }

        /// <summary>
        /// With isChecked true and no IconChecked, falls back to Icon; if Icon is null too, the
        /// current source is left as it is.
        /// </summary>
        private void UpdateIcon(bool isChecked)
        {
            if (isChecked && iconChecked != null)
            {
                image.Source = iconChecked;
            }
            else if(icon != null)
            {
                image.Source = icon;
            }
        }
    }
}
