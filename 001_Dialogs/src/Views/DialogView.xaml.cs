/*
 * Shows a Message as a panel that slides in from below, either as a snack (one text and one
 * button) or, for a Dialog, as a title, text and up to two buttons. Setting Message fills the
 * labels in Reload, then RefreshView stacks the visible parts, sizes the panel and animates its
 * translation, and a null Message slides it back to translation 0. Label size changes call
 * RefreshView again, because real heights are only known after layout. Both methods queue their
 * work on the main thread. RefreshView also restarts a reused timer that clears Message after
 * TimeOut seconds, and the button handlers stop that timer and then either run the message's
 * callback or clear Message.
 */
using System;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dialogs.Model;

namespace Dialogs.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialogView : RelativeLayout
    {
        //Timer for auto-hide
        System.Timers.Timer autoHideTimer;

        //Message the timer was started for
        Message autoHideMessage;

        //Old height of title, text and snack
        double titleOldHeight = 0;
        /// <summary>
        /// These start at 0, so the first layout that gives any label a non-zero height counts as a
        /// change.
        /// </summary>
        double textOldHeight = 0;
        double snackOldHeight = 0;

        //MessageProperty in BindableProperty
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(Message), typeof(DialogView), null, BindingMode.TwoWay, null, MessageChanged);

        //Getter and setter of Message
        public Message Message
        {
            get { return (Message)GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }

        //Offset from bottom of view
        public int BottomOffset { get; set; }

        //Old value of BottomOffset
        int bottomOffsetOld = -1;

        //Constructor
        public DialogView()
        {
            // Only title, text and snack are watched here; button heights are read in RefreshView,
            // but a change in them does not trigger a refresh.
            InitializeComponent();
            title.SizeChanged += DialogSizeChanged;
            text.SizeChanged += DialogSizeChanged;
            snack.SizeChanged += DialogSizeChanged;
        }

        //Event handler for size changed
        void DialogSizeChanged(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // The stored heights stop repeated SizeChanged events that carry the same three
                // heights from running the layout and animation again.
                if (title.Height != titleOldHeight | text.Height != textOldHeight | snack.Height != snackOldHeight)
                {
                    titleOldHeight = title.Height;
                    textOldHeight = text.Height;
                    snackOldHeight = snack.Height;
                    // Each refresh also stops and restarts the auto-hide timer, so a size change
                    // while the panel is shown restarts the countdown.
                    RefreshView();
                }
            });
        }

        //Bindable changed method for MessageProperty
        static void MessageChanged(BindableObject bindable, object oldValue, object newValue)
        {
            DialogView view = (DialogView)bindable;
            // A null value skips Reload, so the labels keep their old content while the panel
            // slides out.
            if (newValue is Message)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    view.Reload((Message)newValue);
                });
            }
            // RefreshView's work is queued after the Reload queued above, so the layout runs on
            // filled labels; heights that settle later arrive through DialogSizeChanged.
            view.RefreshView();
        }

        void Reload(Message m)
        {
            if (m != null)
            {
                if (m is Dialog)
                {
                    snack.IsVisible = false;
                    snackButton.IsVisible = false;

                    // A part is shown only when its string has non-whitespace content, and hidden
                    // parts keep their previous Text because Text is only assigned when the part
                    // is visible.
                    title.IsVisible = !string.IsNullOrWhiteSpace(((Dialog)m).Title);
                    if (title.IsVisible)
                    {
                        title.Text = ((Dialog)m).Title;
                    }

                    text.IsVisible = !string.IsNullOrWhiteSpace(((Dialog)m).Text);
                    if (text.IsVisible)
                    {
                        text.Text = ((Dialog)m).Text;
                    }

                    leftButton.IsVisible = !string.IsNullOrWhiteSpace(((Dialog)m).LeftButtonText);
                    if (leftButton.IsVisible)
                    {
                        leftButton.Text = ((Dialog)m).LeftButtonText;
                    }

                    rightButton.IsVisible = !string.IsNullOrWhiteSpace(((Dialog)m).RightButtonText);
                    if (rightButton.IsVisible)
                    {
                        rightButton.Text = ((Dialog)m).RightButtonText;
                    }
                }
                else
                {
                    // Any Message that is not a Dialog uses the snack layout, and the dialog parts
                    // are hidden so RefreshView skips them.
                    title.IsVisible = false;
                    text.IsVisible = false;
                    leftButton.IsVisible = false;
                    rightButton.IsVisible = false;

                    snack.IsVisible = !string.IsNullOrWhiteSpace(m.Text);
                    if (snack.IsVisible)
                    {
                        snack.Text = m.Text;
                    }

                    snackButton.IsVisible = !string.IsNullOrWhiteSpace(m.ButtonText);
                    if (snackButton.IsVisible)
                    {
                        snackButton.Text = m.ButtonText;
                    }
                }
            }
        }

        //Refresh view and animate view - show or hide
        void RefreshView()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                //Set positions and size
                if (Message == null)
                {
                    // Translation 0 is the resting position, and shown positions are negative.
                    this.TranslateTo(0, 0, 160, Easing.CubicInOut);
                    return;
                }

                // This is a running total of content height, starting with a 20-unit margin.
                double positionY = 20;

                if (Message is Dialog)
                {
                    //Title
                    if (title.IsVisible)
                    {
                        title.TranslationY = 10;
                        positionY += title.Height + 10;

                        //Buttons
                        leftButton.TranslationY = title.Y + title.Height + 10;
                        rightButton.TranslationY = title.Y + title.Height + 10;                            
                    }

                    //Text
                    if (text.IsVisible)
                    {
                        // The text sits 20 below the title, or 10 from the top without one, and
                        // the button position set under the title is replaced so the buttons sit
                        // 10 below the text.
                        text.TranslationY = title.IsVisible ? title.Height + 20 : 10;
                        //Buttons
                        leftButton.TranslationY = text.Y + text.TranslationY + text.Height + 10;
                        rightButton.TranslationY = text.Y + text.TranslationY + text.Height + 10;
                        // Example: a title of 30, text of 50 and buttons of 40 give 20 + 40 + 60 +
                        // 40 = 160.
                        positionY += text.Height + 10;
                    }

                    // Buttons add only their own height; their gap is already in the title/text
                    // +10 steps, and with no title or text they sit at 20. A hidden button is not
                    // laid out, so the height is taken from a shown one.
                    positionY += leftButton.IsVisible ? leftButton.Height : rightButton.IsVisible ? rightButton.Height : 0;
                }
                else
                {
                    //Snack
                    positionY = 20 + snackButton.Height;
                    if (snack.IsVisible)
                    {
                        snack.TranslationY = 10;
                        // This clears the height forced on an earlier pass so the label can size
                        // to its text again before the comparison below.
                        snack.HeightRequest = -1;
                        // The taller of text and button sets the panel height, and a shorter text
                        // is stretched to the button's height.
                        if (snack.Height > snackButton.Height)
                        {
                            positionY = 20 + snack.Height;
                        }
                        else
                        {
                            snack.HeightRequest = snackButton.Height;
                        }
                        // This centres the button in the panel: text of 60 and a button of 40 give
                        // positionY 80 and a translation of 40 - 20 = 20.
                        snackButton.TranslationY = (positionY / 2) - (snackButton.Height / 2);
                    }
                }

                //Set bottom offset
                if (bottomOffsetOld != BottomOffset)
                {
                    // bottomOffsetOld starts at -1, so the first refresh always sets Padding;
                    // after that, Padding is rebuilt only when BottomOffset changes.
                    bottomOffsetOld = BottomOffset;
                    Padding = new Thickness(0, 0, 0, BottomOffset + 160);
                }

                //Animate to new view positions
                positionY += BottomOffset + 160;
                // Continuing the example, 160 + BottomOffset 0 + 160 = 320, so HeightRequest
                // becomes 320 and the view slides to -160 over 160 ms. A growing height is set
                // before the slide starts and a shrinking one after, and since TranslateTo is not
                // awaited, both happen in the same pass.
                if (positionY >= HeightRequest)
                {
                    HeightRequest = positionY;
                    this.TranslateTo(0, positionY * -1 + 160, 160, Easing.CubicInOut);
                }
                else
                {
                    this.TranslateTo(0, positionY * -1 + 160, 160, Easing.CubicInOut);
                    HeightRequest = positionY;
                }
                // This makes the layout place its children again for the new HeightRequest and
                // translations.
                InvalidateLayout();

                //Auto hide
                autoHideTimer?.Stop();
                // TimeOut is in seconds; 0 or less leaves the panel open until a button or
                // caller clears it.
                if (Message.TimeOut > 0)
                {
                    if (autoHideTimer == null)
                    {
                        // One timer is reused; its Elapsed runs on a pool thread, so the message
                        // is cleared on the main thread, and only if it is still the one timed.
                        autoHideTimer = new System.Timers.Timer { Interval = Message.TimeOut * 1000 };
                        autoHideTimer.Elapsed += (s, e) =>
                        {
                            // Stopping here makes each start fire only once, since a
                            // System.Timers.Timer repeats by default.
                            autoHideTimer?.Stop();
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                if (Message == autoHideMessage)
                                {
                                    // Clearing Message goes through MessageChanged, which slides
                                    // the panel out.
                                    Message = null;
                                }
                            });
                        };
                    }
                    autoHideMessage = Message;
                    // Because the timer is reused, its interval is set from the current message
                    // each time; a TimeOut of 3 gives 3000 ms.
                    autoHideTimer.Interval = Message.TimeOut * 1000;
                    autoHideTimer.Start();
                }
            });
        }

        //Button clicked
        void ButtonClicked(object sender, EventArgs e)
        {
            // The user interacted, so the auto-hide is cancelled.
            autoHideTimer?.Stop();
            if (Message != null && Message.ButtonClick != null)
            {
                // With a callback set, the panel stays shown, now without auto-hide, unless the
                // callback changes Message itself.
                Message.ButtonClick();
            }
            else
            {
                // With no callback, clearing Message hides the panel through MessageChanged.
                Message = null;
            }
        }

        //Left button clicked
        void LeftButtonClicked(object sender, EventArgs e)
        {
            autoHideTimer?.Stop();
            // Only a Dialog carries a left-button callback, so for any other message, or when no
            // callback is set, the click clears Message.
            if (Message != null && Message is Dialog && ((Dialog)Message).LeftButtonClick != null)
            {
                ((Dialog)Message).LeftButtonClick();
            }
            else
            {
                Message = null;
            }
        }

        //Right button clicked
        void RightButtonClicked(object sender, EventArgs e)
        {
            autoHideTimer?.Stop();
            // This follows the same rule as the left button, using RightButtonClick.
            if (Message != null && Message is Dialog && ((Dialog)Message).RightButtonClick != null)
            {
                ((Dialog)Message).RightButtonClick();
            }
            else
            {
                Message = null;
            }
        }
    }
}
