/*
 * Defines a Xamarin.Forms button that can act as a two- or three-state check button, swapping its
 * image between a checked and an unchecked file image. ButtonNativeClick moves the checked state
 * forward, but only once Checkable has been set to true. Each change of IsChecked then runs
 * IsCheckedChanged, which picks the image to show. ButtonPos, FABSize and InkColor are bindable
 * values that are stored here but not read by this code.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TransportMap
{
    public class MapButton : Button
    {
        public MapButton():base()
        {
            if(ImageSource == null)
            {
                ImageSource = ImageUnchecked;
            }
        }

        bool checkable;
        /// <summary>
        /// Starts true so that, in ThreeState mode, the first click on a checked button keeps it
        /// checked and only the next click clears it.
        /// </summary>
        bool secondClick = true;

        /// <summary>
        /// Moves the state forward by one click. Without ThreeState, clicks alternate between
        /// checked and unchecked. With ThreeState and secondClick true, click 1 checks the button,
        /// click 2 keeps it checked and sets secondClick to false, and click 3 unchecks it and sets
        /// secondClick back to true.
        /// </summary>
        public void ButtonNativeClick()
        {
            if(checkable)
            {
                if(!IsChecked)
                {
                    IsChecked = true;
                }else{
                    if(!secondClick || !ThreeState)
                    {
                        IsChecked = false;
                    }
                    // Flips on every click of a checked button, whether ThreeState is set or not.
                    // So turning ThreeState on later can start the cycle with secondClick false,
                    // which clears the check on the first such click.
                    secondClick = !secondClick;
                }
            }
        } 

        public static readonly BindableProperty ButtonPosProperty = BindableProperty.Create(
          nameof(ButtonPos),
          typeof(int),
          typeof(MapButton),
          0,
          BindingMode.TwoWay);

        public static readonly BindableProperty FABSizeProperty = BindableProperty.Create(
          nameof(FABSize),
          typeof(int),
          typeof(MapButton),
          1,
          BindingMode.TwoWay);
        public static readonly BindableProperty ThreeStateProperty = BindableProperty.Create(
          nameof(ThreeState),
          typeof(bool),
          typeof(MapButton),
          false,
          BindingMode.TwoWay);
        public static readonly BindableProperty InkColorProperty = BindableProperty.Create(
          nameof(InkColor),
          typeof(Color),
          typeof(MapButton),
          Color.Blue,
          BindingMode.TwoWay);
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
          nameof(IsChecked),
          typeof(bool),
          typeof(MapButton),
          false,
          BindingMode.TwoWay,
          propertyChanged: IsCheckedChanged);

        /// <summary>
        /// Runs only when IsChecked actually changes, so images assigned later are not shown until
        /// the next change, but for a first unchecked image (see ImageUnchecked). Anything other
        /// than true shows the unchecked image.
        /// </summary>
        private static void IsCheckedChanged(BindableObject bindable, object oldValue, object newValue)
        {
            MapButton button = (MapButton)bindable;
            // The type test guards the unboxing cast, so a value that is not a bool goes to the
            // unchecked branch instead of throwing.
            if (newValue is bool && (bool)newValue)
            {
                button.ImageSource = button.ImageChecked;
            }
            else
            {
                button.ImageSource = button.ImageUnchecked;
            }
        }

        /// <summary>
        /// Write-only. checkable defaults to false, so ButtonNativeClick does nothing until this is
        /// set.
        /// </summary>
        public bool Checkable
        {
            set{ checkable = value; }
        }

        public int ButtonPos
        {
            get { return (int)GetValue(ButtonPosProperty); }
            set { SetValue(ButtonPosProperty, value); }
        }

        public int FABSize
        {
            get { return (int)GetValue(FABSizeProperty); }
            set { SetValue(FABSizeProperty, value); }
        }

        public bool ThreeState
        {
            get { return (bool)GetValue(ThreeStateProperty); }
            set { SetValue(ThreeStateProperty, value); }
        }

        public Color InkColor
        {
            get { return (Color)GetValue(InkColorProperty); }
            set { SetValue(InkColorProperty, value); }
        }


        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        public FileImageSource ImageChecked { get; set; }

        FileImageSource imageUnchecked;

        /// <summary>
        /// Also shown at once when the button has no image yet, as the constructor intends.
        /// </summary>
        public FileImageSource ImageUnchecked
        {
            get { return imageUnchecked; }
            set
            {
                imageUnchecked = value;
                // Only fills an empty ImageSource, so it never replaces a checked image that is
                // already shown.
                if (ImageSource == null)
                {
                    ImageSource = value;
                }
            }
        }
    }
}
