/*
 * Shows a modal page whose feedback view is bound to the shared feedback manager, with its
 * controls pushed down by any device notch. The page closes when the manager reports feedback
 * sent, or when the close button is tapped, which first informs the manager.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TransportMap.View
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FeedbackPage : ContentPage
	{
        double notchHeight = 0f;

		public FeedbackPage()
		{
			InitializeComponent();
			BindingContext = MapVM.Instance.FeedbackManager;
			// Assignment replaces any handler an earlier page instance registered.
			MapVM.Instance.FeedbackManager.OnFeedbackSent = OnFeedbackClose;
			pageLabel.Text = Data.VResources.Get("feedback_page_title");
			feedbackView.FontFamily = "Nunito-Regular";
			feedbackView.TitleFontFamily = "Nunito-SemiBold";
			// A zero or negative notch leaves the offset at 0.
			if (MapVM.Instance.NotchHeightInDp > 0)
                notchHeight = MapVM.Instance.NotchHeightInDp;
			closeButton.SetValue(RelativeLayout.YConstraintProperty, Constraint.Constant(notchHeight));
			pageLabel.SetValue(RelativeLayout.YConstraintProperty, Constraint.Constant(14 + notchHeight));
			feedbackView.SetValue(RelativeLayout.YConstraintProperty, Constraint.Constant(52 + notchHeight));
			// Fills the space below the title, e.g. parent 800, notch 30 gives 800 - 52 - 30 =
			// 718.
			feedbackView.SetValue(RelativeLayout.HeightConstraintProperty, Constraint.RelativeToParent((parent) => parent.Height - 52 - notchHeight));
		}

		public void OnFeedbackClose()
		{
			// Posts the pop to the main thread, so navigation runs on the UI thread whichever
			// thread invokes this callback.
			Device.BeginInvokeOnMainThread(async () =>
			{
				await Navigation.PopModalAsync();
			});	
		}

		async void CloseTapped(object sender, EventArgs e)
		{
            MapVM.Instance.FeedbackManager.SendFeedbackClosed();
			await Navigation.PopModalAsync();
		}
	}
}
