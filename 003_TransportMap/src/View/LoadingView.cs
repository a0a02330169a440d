/*
 * Overlay that starts hidden and transparent. Its percentage Progress drives any Xamarin.Forms
 * progress bars among its direct children and its own visibility: each change runs Update, which
 * animates the bars, then fades the view in below 100 or out at 100.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace TransportMap.View
{
    public class LoadingView : RelativeLayout
    {
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create("Progress", typeof(int),
                typeof(LoadingView), default(int));

        public int Progress
        {
            get => (int)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public LoadingView()
        {
            IsVisible = false;
            Opacity = 0;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == ProgressProperty.PropertyName)
                Update();
        }

        /// <summary>
        /// As async void, overlapping changes start overlapping runs. The fade waits for each bar
        /// animation, and any exception from the bar loop is swallowed so the fade still runs.
        /// </summary>
        private async void Update()
        {
            try
            {
                foreach (var child in Children)
                {
                    var progressBar = child as Xamarin.Forms.ProgressBar;
                    if (progressBar != null)
                    {
                        // Zero resets at once; other values map to the 0 to 1 range, e.g. 40
                        // becomes 0.4, animated over 1000 ms.
                        if (Progress == 0)
                            progressBar.Progress = 0;
                        else
                            await progressBar.ProgressTo(Progress / 100d, 1000, Easing.CubicInOut);
                    }
                }
            }
            catch { }

            if (Progress == 100)
            {
                if (IsVisible)
                {
                    await this.FadeTo(0, 160);
                    IsVisible = false;
                }
            }
            else if (!IsVisible)
            {
                Opacity = 0;
                IsVisible = true;
                await this.FadeTo(1, 160);
            }
        }
    }
}
