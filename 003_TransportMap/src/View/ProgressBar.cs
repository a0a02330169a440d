/*
 * Layered layout holding a translucent background box, a primary-coloured fill 54 high whose width
 * tracks Progress, and a title label from y 52 down. Changing Progress or ProgressTitle runs
 * UpdateUI. It sizes the background, fades the bar in on first use and sets the fill width. At 100
 * it fades out, after a two-second hold if a title is shown. Progress is a percentage from 0 to
 * 100.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace TransportMap.View
{
    public class ProgressBar : RelativeLayout
    {
        /// <summary>
        /// Also sets the fill's minimum width, 24, so the fill always draws as a whole rounded
        /// shape.
        /// </summary>
        private static readonly double CORNER_RADIUS = 12;
        private static readonly double PROGRESS_HEIGHT = 54;
        private static readonly Color BACKGROUND_COLOR = Color.FromHex("#60000000");
        private static readonly Color PROGRESS_COLOR = App.PrimaryColor;

        private readonly BoxView backgroundBox;
        private readonly BoxView progressBox;
        private readonly Label progressTitle;

        /// <summary>
        /// Both properties share one change callback, so setting either one refreshes the whole
        /// bar.
        /// </summary>
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create("Progress", typeof(float), 
                typeof(ProgressBar), 0f, propertyChanged: ProgressChanged);

        public static readonly BindableProperty ProgressTitleProperty =
            BindableProperty.Create("ProgressTitle", typeof(string), 
                typeof(ProgressBar), string.Empty, propertyChanged: ProgressChanged);

        public float Progress
        {
            get => (float)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public string ProgressTitle
        {
            get => (string)GetValue(ProgressTitleProperty);
            set => SetValue(ProgressTitleProperty, value);
        }

        public ProgressBar()
        {
            backgroundBox = new BoxView 
            {
                BackgroundColor = BACKGROUND_COLOR,
                CornerRadius = CORNER_RADIUS,
            };

            progressBox = new BoxView
            {
                BackgroundColor = PROGRESS_COLOR,
                CornerRadius = CORNER_RADIUS
            };
            
            progressTitle = new Label
            {
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };

            Opacity = 0;
            IsVisible = false;
        
            Children.Add(backgroundBox, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.RelativeToParent(x => x.Width), Constraint.RelativeToParent(x => x.Height));
            Children.Add(progressBox, Constraint.Constant(0), Constraint.Constant(0),
                Constraint.Constant(2 * CORNER_RADIUS), Constraint.Constant(PROGRESS_HEIGHT));
            // The label overlaps the fill by 2 and takes the rest of the parent's height.
            Children.Add(progressTitle, Constraint.Constant(0), Constraint.Constant(52),
                Constraint.RelativeToParent(x => x.Width), Constraint.RelativeToParent(x => x.Height - 52));
        }

        public async void UpdateUI()
        {
            progressTitle.Text = ProgressTitle;
            // Without a title the background shrinks to the fill's height; with one it covers the
            // parent, so the label sits on it.
            if(string.IsNullOrEmpty(ProgressTitle))
            {
                SetHeightConstraint(backgroundBox, Constraint.Constant(PROGRESS_HEIGHT));
            }
            else
            {
                SetHeightConstraint(backgroundBox,
                    Constraint.RelativeToParent(x => x.Height));
            }

            // On first show the fill starts at zero width, and the fade-in finishes before the
            // real width is applied.
            if(!IsVisible)
            {
                SetWidthConstraint(progressBox, Constraint.Constant(0));
                IsVisible = true;
                await this.FadeTo(1, 160);
            }

            // For example, Width 300 and Progress 5 give 15, which is raised to 24; Progress 50
            // gives 150.
            var width = Width * Progress / 100;
            SetWidthConstraint(progressBox, Constraint.Constant(width < (2 * CORNER_RADIUS) ? (2 * CORNER_RADIUS) : width));

            // Exact comparison: only 100 itself hides the bar, while 99.9 keeps it shown.
            if(Progress == 100)
            {
                if(!string.IsNullOrEmpty(ProgressTitle))
                {
                    // Keeps the finished bar and its title on screen before the fade.
                    await Task.Delay(2000);
                    // A new run started during the hold; the bar stays for it.
                    if(Progress != 100)
                        return;
                }

                await this.FadeTo(0, 320);
                IsVisible = false;
            }
        }

        private static void ProgressChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Each change starts its own async UpdateUI, and runs already in progress are not
            // cancelled.
            var item = (ProgressBar)bindable;
            item.UpdateUI();
        }
    }
}
