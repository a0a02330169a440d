/*
 * Fades out and hides a splash overlay once progress passes 95. Both bindable properties share the
 * ProgressChanged callback, which calls FadeOut on every change; FadeOut does nothing until
 * Progress exceeds 95.
 */
using System;
using Xamarin.Forms;

namespace TransportMap.View
{
    /// <summary>
    /// A little view to display when splashed
    /// </summary>
    public class SplashView : Xamarin.Forms.View
    {
        #region BindableProperties
        /// <summary>
        /// How much % in is part1 (synchro)
        /// </summary>
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(nameof(Progress), typeof(float), typeof(SplashView), (float)0.0, BindingMode.OneWay, null, ProgressChanged);
        /// <summary>
        /// Shares ProgressChanged, so changing only the title also runs the Progress &gt; 95 check.
        /// </summary>
        public static readonly BindableProperty ProgressTitleProperty = BindableProperty.Create(nameof(ProgressTitle), typeof(string), typeof(SplashView), string.Empty, BindingMode.OneWay, null, ProgressChanged);
        #endregion

        #region Properties
        /// <summary>
        /// How much % in is part1 (synchro)
        /// </summary>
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
        #endregion

        #region Constructor
        public SplashView()
        {

        }

        public async void FadeOut()
        {
            // Strict comparison: a Progress of 95 leaves the view shown, while 95.5 or 100 starts
            // the fade.
            if (Progress > 95)
            {
                // Set before the await so the fading view stops taking touches during the 320 ms
                // animation.
                InputTransparent = true;
                await this.FadeTo(0, 320);
                IsVisible = false;
            }
        }

        private static void ProgressChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SplashView splashView = (SplashView)bindable;
            splashView.FadeOut();
        }
        #endregion
    }
}
