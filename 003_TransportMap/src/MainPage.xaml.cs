using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Plugin.InAppBilling;
using Plugin.Connectivity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Dialogs.Views;
using Dialogs.Model;
using Dialogs;
using TransportMap.Touches;
using TransportMap.Data;
using TransportMap.View;

namespace TransportMap {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainPage : ContentPage {
		#region Vars

		const string DEBUG_FDBCK_POPUP = "DEBUG: Feedback pop-up";
		const string DEBUG_FDBCK = "DEBUG: Feedback";
		const string DEBUG_GET_LOG = "DEBUG: GET LOG";
		const string DEBUG_LOCK = "DEBUG: Lock";
		const string DEBUG_UNLOCK = "DEBUG: Unlock";
		const string DEBUG_GET_NEW_DB_FROM_SERVER = "DEBUG: Get Debug DB";

		///<summary>
		///Page width (in points)
		///</summary>
		double lastPageWidth = -1;
		///<summary>
		///Page height (in points)
		///</summary>
		double lastPageHeight = -1;

		const string FAB_ICON_LIST = "ic_list_alt_white_24dp.png";
		const string FAB_ICON_MAP = "ic_file_download_white_24dp.png";
		const string FAB_ICON_SAVE = "ic_save_white_24dp.png";

		double androidBarHeight; //We need to get these dynamically on Android
		double androidStatusBarHeight; //We need to get these dynamically on Android

		string lastFABIcon;

		System.Timers.Timer infoWindowTranslationTimer;

		bool isScheduleBarShown;
		double scheduleBarLastHeight = -1;
		bool scheduleBarChangingState;
		long scheduleTapTime;
		double scheduleDeltaY;
		double scheduleDragOriginY;
		double scheduleLastDeltaY;
		double scheduleLastMovingDirection;

		#endregion
		public MainPage () {
			InitializeComponent ();
			BindingContext = MapVM.Instance;
			MapVM.Instance.Navigation = Navigation;

			MapVM.Instance.FeedbackManager = new FeedbackManager () {
				OnShowFeedback = ShowFeedbackPage,
				OnRate = MapVM.Instance.Rate,
				OnShow = ShowMessage
			};
			MapVM.Instance.PropertyChanged += VMPropertyChanged;

			dialogView.BottomOffset = MapVM.Instance.SoftButtonsBarHeightInDp;
			// On Android the bars are drawn over the page, so their heights are added into the
			// layout by hand; on iOS both stay 0 here and OnAppearing handles the notch.
			if (Device.RuntimePlatform == Device.Android) { //If it's android
				androidStatusBarHeight = MapVM.Instance.NotchHeightInDp; //We need2 to recalc status bar and navigation bar height to allow starting menu to be visible
				// A soft-bar height of 0 leaves androidBarHeight at 0 so nothing is offset for a
				// hidden navigation bar.
				if (MapVM.Instance.SoftButtonsBarHeightInDp > 0) { //Except if the navbar isn't visible `cos of notch sensor lock
					androidBarHeight = MapVM.Instance.SoftButtonsBarHeightInDp;
				}
			}

			//We need to adjust sizes to the page
			//FAB
			RelativeLayout.SetYConstraint (fabButton, Constraint.RelativeToParent (parent => parent.Height - 52 - 16 - androidBarHeight));
			//Schedule bar
			RelativeLayout.SetYConstraint (scheduleBar, Constraint.RelativeToParent (parent => androidStatusBarHeight + 8));
			//Search bar
			RelativeLayout.SetYConstraint (searchBar, Constraint.RelativeToParent (parent => androidStatusBarHeight + 8));
			//Progress bar
			RelativeLayout.SetYConstraint (progressBar, Constraint.RelativeToParent (parent => androidStatusBarHeight + 4));

			statusBar.HeightRequest = androidStatusBarHeight;

			// 64 is how much of the way view stays visible when collapsed, raised above the
			// Android soft bar.
			transportWayView.VisibleOffset = 64 + androidBarHeight;
			transportWayView.PropertyChanged += TransportWayViewChanged;

			TouchEffect effect = new TouchEffect ();
			effect.TouchAction += OnScheduleTouch;
			scheduleBar.TouchArea.Effects.Add (effect);
		}

		public async void ShowFeedbackPage () {
			await Navigation.PushModalAsync (new FeedbackPage ());
		}

		public void ShowMessage (Message m) => dialogView.Message = m;

		///<summary>
		///Unlock the app
		///</summary>
		public void UnlockApp () {
			// Android starts the purchase directly; other platforms open the purchase page.
			if (Device.RuntimePlatform == Device.Android) {
				MapVM.Instance.Purchase (false);
			} else {
				MapVM.Instance.OpenPurchasePage ();
			}
		}

		protected override void OnAppearing () {
			base.OnAppearing ();
			//Start the location service, if it's on
			if (MapVM.Instance.IsLocationEnabled) {
				MapVM.Instance.StartLocation ();
			}
			MapVM.Instance.CurrentPage = Pages.MAIN; //Tell VM, that we're on Main page

			// Non-notch iPhones in landscape get a fixed 20 top padding and keep the constraints
			// set in the constructor; other cases drop the padding and push the bars below the
			// notch height instead.
			if (Device.RuntimePlatform == Device.iOS) {
				DeviceOrientations orientation = DependencyService.Get<IUtils> ().GetOrientation ();
				bool isNotch = DependencyService.Get<IUtils> ().IsNotch (); //Don't do anything on iPhone X models
				if (!isNotch && orientation == DeviceOrientations.Landscape) {
					Padding = new Thickness (0, 20, 0, 0);
					return;
				} else {
					Padding = new Thickness (0, 0, 0, 0);
					statusBar.HeightRequest = MapVM.Instance.NotchHeightInDp;

					RelativeLayout.SetYConstraint (scheduleBar, Constraint.RelativeToParent (parent => MapVM.Instance.NotchHeightInDp + 8));
					//Search bar
					RelativeLayout.SetYConstraint (searchBar, Constraint.RelativeToParent (parent => MapVM.Instance.NotchHeightInDp + 8));
					//Progress bar
					RelativeLayout.SetYConstraint (progressBar, Constraint.RelativeToParent (parent => MapVM.Instance.NotchHeightInDp + 4));
				}
			}
		}

		///<summary>
		///Stops listening to location
		///</summary>
		protected override void OnDisappearing () {
			// Paired with StartLocation in OnAppearing, so listening only runs while this page is
			// shown.
			MapVM.Instance.StopLocation (); //We don't need to listen to location, since it'll start listening back when the user will come back
			base.OnDisappearing ();
		}

		///<summary>
		///Called when the page's getting redrawn
		///</summary>
		///<param name="width">New width</param>
		///<param name="height">New height</param>
		protected override void OnSizeAllocated (double width, double height) {
			base.OnSizeAllocated (width, height);
			// Size allocation fires repeatedly with unchanged sizes; the FAB is repositioned only
			// on a real change, and lastPageWidth must be current before UpdateFAB reads it.
			if (lastPageWidth != width || lastPageHeight != height) {
				lastPageWidth = width;
				lastPageHeight = height;

				UpdateFAB ();
			}
		}

		///<summary>
		///Called when the FAB's tapped
		///</summary>
		///<param name="sender">Event source</param>
		///<param name="e">Event data</param>
		async void FABClicked (object sender, EventArgs e) {
			// Both the way and saved-route cases go through SaveCurrentRoute, which saves a current
			// way if there is one and opens the saved routes list; only with neither does the
			// button fall through to the map download.
			if (MapVM.Instance.IsWaysNotEmpty) { //If there's a line
				MapVM.Instance.SaveCurrentRoute ();
			} else if (MapVM.Instance.IsRoutesListButtonVisible) { //If there're routes
				MapVM.Instance.SaveCurrentRoute ();
			} else if (!MapVM.Instance.IsMapDownloaded) { //If map isn't yet downloaded
				await DownloadMap ();
			}
		}

		private async Task DownloadMap () {
			const string mapFileSize = "80";
			if (await DisplayAlert ("", string.Format (VResources.Get ("settings_download_map_ask"), mapFileSize), "OK", VResources.Get ("settings_cancel"))) {
				// When payment is needed the request is flagged so the download can follow the
				// purchase; MenuTapped clears that flag.
				if (!MapVM.Instance.NeedToPurchase) { //Already purchased
					MapVM.Instance.AcceptDownload ();
				} else { //Purchase needed
					MapVM.Instance.IsMapDownloadRequested = true; //We have requested downloading
					MapVM.Instance.OpenPurchasePage (); //Open purchase activity
				}
			}
		}

		///<summary>
		///Called when the menu's tapped
		///</summary>
		///<param name="sender">Event source</param>
		///<param name="e">Event data</param>
		async void MenuTapped (object sender, EventArgs e) {
			// Clears a pending download request so an abandoned purchase doesn't trigger a later
			// download.
			MapVM.Instance.IsMapDownloadRequested = false;
			string result = "";
			var menuItems = new List<string> ();
			// iOS always shows unlock and restore; Android shows them only while locked.
			if (MapVM.Instance.NeedToPurchase || Device.RuntimePlatform == Device.iOS) { //If the app's locked or it's iOS - the user won't see this button, until the app's unlocked at least once
				menuItems.Add (VResources.Get ("settings_unlock")); //Add to the menu
				menuItems.Add (VResources.Get ("settings_restore"));
			}

			if (!MapVM.Instance.IsMapDownloaded && !MapVM.Instance.IsMapDownloading) {
				menuItems.Add (VResources.Get ("settings_download_map"));
			}

			menuItems.Add (VResources.Get ("dialog_response_title")); //Add to the menu

			menuItems.Add (VResources.Get ("settings_share")); //Add to the menu

			if (!MapVM.Instance.IsLocationEnabled) {
				menuItems.Add (VResources.Get ("settings_location"));
			} else {
				menuItems.Add (VResources.Get ("settings_location_go"));
			}
			menuItems.Add (VResources.Get ("settings_location_return"));
			if (MapVM.Instance.IsDbNeedsUpdating) {
				menuItems.Add (VResources.Get ("update_db"));
			}
			// The choice comes back as the display text, so the branches below compare against the
			// same localized strings; cancel matches none of them.
			result = await DisplayActionSheet (VResources.Get ("settings_title"), VResources.Get ("settings_cancel"), null, menuItems.ToArray ()); //Show the menu

			if (result == VResources.Get ("settings_unlock")) { //If they want to unlock the app
				SwitchOffAds (sender, e); //We need2 to deal with ads and unlocking
			} else if (result == VResources.Get ("settings_restore")) {
				// Passes whether the device is offline, taken from the connectivity state at tap
				// time.
				MapVM.Instance.CheckPurchases (!CrossConnectivity.Current.IsConnected, true);
			} else if (result == VResources.Get ("settings_download_map")) {
				await DownloadMap ();
			} else if (result == VResources.Get ("dialog_response_title")) { //If it's a feedback
				MapVM.Instance.FeedbackManager?.ShowFeedbackDialog ();
			} else if (result == VResources.Get ("settings_share")) { //If it's a share call
				DependencyService.Get<IUtils> ().ShareApp ();
			} else if (result == VResources.Get ("settings_location") || result == VResources.Get ("settings_location_go")) { //If it should continue to look for location
				MapVM.Instance.ShowLocation ();
			} else if (result == VResources.Get ("settings_location_return")) { //If it should zoom to the start position
				MapVM.Instance.ScaleToStart ();
			} else if (result == DEBUG_LOCK) {
				MapVM.Instance.NeedToPurchase = true;
			} else if (result == DEBUG_UNLOCK) {
				MapVM.Instance.NeedToPurchase = false;
			} else if (result == DEBUG_FDBCK_POPUP) {
				MapVM.Instance.FeedbackManager?.ShowFeedbackDialog ();
			} else if (result == DEBUG_FDBCK) {
				await Device.InvokeOnMainThreadAsync (async () => await Navigation.PushModalAsync (new FeedbackPage ())); //Because if I call this code right away, the whole app will crash with invalid method access violation bla-bla-bla. Removing code from all the the cs and xaml of the page didn't help, so we need to call it on the main thread.
			} else if (result == DEBUG_GET_NEW_DB_FROM_SERVER) {
				MapVM.Instance.UpdateDatabase (true); //Force update, since we don't want to rely on the json, which can be unreliable
			} else if (result == DEBUG_GET_LOG) {
				ShareTextRequest shareText = new ShareTextRequest () {
					Text = Logger.Logger.GetMessages (),
					Title = "Transport map log"
				};
				await Share.RequestAsync (shareText);
			} else if (result == VResources.Get ("update_db")) {
				MapVM.Instance.UpdateDatabase (false);
			}
		}

		/// <summary>
		/// A press records the start; release or exit toggles the bar between expanded and the
		/// 80-unit collapsed height; moves only track drag deltas and never resize the bar.
		/// </summary>
		private async void OnScheduleTouch (object sender, TouchActionEventArgs args) {
			if (args.Type == TouchActionType.Pressed) { //Store origin and time
				scheduleBarChangingState = false;
				scheduleBarLastHeight = scheduleBar.Height;
				scheduleTapTime = DateTimeOffset.Now.ToUnixTimeMilliseconds ();
				scheduleDragOriginY = args.Location.Y;
				return;
			} else if (args.Type == TouchActionType.Released || args.Type == TouchActionType.Exited) {
				Animation animation = null;
				// Set before the toggle so Moved events that still arrive after release are
				// ignored until the next press.
				scheduleBarChangingState = true;

				if (!isScheduleBarShown) {
					if (!MapVM.Instance.NeedToPurchase) {//Unlocked
						isScheduleBarShown = true;
						// Expands to the page height minus the Android bars, the 8 top margin and
						// 52 for the FAB, so the bar stops above the button.
						animation = new Animation (d => { scheduleBar.HeightRequest = d; }, scheduleBar.HeightRequest, Height - androidBarHeight - (8) - androidStatusBarHeight - 52, Easing.CubicInOut);
					} else { //Locked - open purchase page
						MapVM.Instance.OpenPurchasePage ();
					}
				} else {
					isScheduleBarShown = false;
					animation = new Animation (d => { scheduleBar.HeightRequest = d; }, scheduleBar.HeightRequest, 80, Easing.CubicInOut);
				}

				// Null when the purchase page was opened instead; then nothing animates.
				animation?.Commit (scheduleBar, "ScheduleBarResize", 20, 320);
			} else if (args.Type == TouchActionType.Moved) {
				if (scheduleBarChangingState) { //We've canceled touch, but there's still some inputs
					return;
				}
				scheduleDeltaY = args.Location.Y - scheduleDragOriginY;

				// Sums the previous and current delta, so its sign gives the recent drag
				// direction.
				scheduleLastMovingDirection = scheduleLastDeltaY + scheduleDeltaY;
				scheduleLastDeltaY = scheduleDeltaY;
				return;
			}
		}

		#region Private Vars
		///<summary>
		///Called when the purchase button is clicked
		///</summary>
		///<param name="sender">Event source</param>
		///<param name="e">Event data</param>
		void SwitchOffAds (object sender, EventArgs e) {
			// Locked users go to the purchase page; unlocked users only get a notice.
			if (MapVM.Instance.NeedToPurchase) { //If they're enabled - we can disable them
				MapVM.Instance.OpenPurchasePage ();
			} else { //If they're disabled - just ignore your click silly
				MapVM.Instance.NotificationManager?.Notify (VResources.Get ("already_purchased")); //Show the notification
			}
		}

		///<summary>
		///Called when transport way view changes translation and hides\shows FAB
		///</summary>
		///<param name="sender">Event source</param>
		///<param name="e">Event data</param>
		void TransportWayViewChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			// TranslationY fires on every animation frame, so each change restarts a 160 ms timer
			// and the FAB only updates once the way view has stopped moving.
			if (e.PropertyName == TranslationYProperty.PropertyName) { //Transformed by Y (context menu shows)
				infoWindowTranslationTimer?.Stop (); //Reset timer, we're waiting for the end of animation
				if (infoWindowTranslationTimer == null) {
					infoWindowTranslationTimer = new System.Timers.Timer () { //wait a little bit before playing a FAB scale
						Interval = 160
					};
					// Runs on a timer thread, so UpdateFAB is sent to the UI thread, where it
					// touches view properties.
					infoWindowTranslationTimer.Elapsed += (s, te) => {
						Device.BeginInvokeOnMainThread (UpdateFAB);
						// Stopped after each fire so it behaves as a one-shot until the next
						// translation change restarts it.
						infoWindowTranslationTimer?.Stop ();
					};
				}
				infoWindowTranslationTimer.Start ();
			}
		}


		/// <summary>
		/// Replays a scale-out, icon swap and scale-in only when the target icon differs from
		/// lastFABIcon; otherwise it just moves the button, so repeated calls don't restart the
		/// animation. Ways take priority over saved routes, which take priority over the download
		/// icon.
		/// </summary>
		async void UpdateFAB () {
			if (MapVM.Instance.IsWaysNotEmpty) { //If there're tracks and lines
				if (lastFABIcon != FAB_ICON_SAVE) {
					lastFABIcon = FAB_ICON_SAVE;
					await fabButton.ScaleTo (0, 160, Easing.SpringIn);
					fabButton.ImageSource = lastFABIcon;
					fabButton.TranslationX = 0;
					// Keeps the save button riding above the way view as it slides, plus the
					// Android soft-bar offset already in the Y constraint.
					fabButton.TranslationY = transportWayView.TranslationY + androidBarHeight;
					await fabButton.ScaleTo (1, 160, Easing.SpringOut);
				} else {
					await fabButton.TranslateTo (0, transportWayView.TranslationY + androidBarHeight, 160, Easing.CubicInOut);
				}
			} else if (MapVM.Instance.IsRoutesListButtonVisible) { //If there're saved routes
				if (lastFABIcon != FAB_ICON_LIST) {
					lastFABIcon = FAB_ICON_LIST;
					await fabButton.ScaleTo (0, 160, Easing.SpringIn);
					fabButton.ImageSource = lastFABIcon;
					fabButton.TranslationX = 0;
					fabButton.TranslationY = 0;
					await fabButton.ScaleTo (1, 160, Easing.SpringOut);
				}
			} else if (!MapVM.Instance.IsMapDownloaded && !MapVM.Instance.IsMapDownloading) {
				if (lastFABIcon != FAB_ICON_MAP) {
					lastFABIcon = FAB_ICON_MAP;
					await fabButton.ScaleTo (0, 160, Easing.SpringIn);
					fabButton.ImageSource = lastFABIcon;
					// Shifts the download button from the bottom-right corner to the horizontal
					// centre: on a 360-wide page that is -180 - 26 + 68 = -138.
					fabButton.TranslationX = -lastPageWidth / 2 - 52 / 2 + 68;
					fabButton.TranslationY = 0;
					await fabButton.ScaleTo (1, 160, Easing.SpringOut);
				}
			} else {
				// No icon is shown, so the next icon scales the button in again.
				lastFABIcon = null;
				await fabButton.ScaleTo (0, 160);
			}
		}


		///<summary>
		///Called when a VM property changes
		///</summary>
		///<param name="sender">Event source</param>
		///<param name="e">Event data</param>
		void VMPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e) {
			if (e.PropertyName == "IsWaysNotEmpty" || e.PropertyName == "IsRoutesListButtonVisible" || e.PropertyName == "IsMapDownloading" || e.PropertyName == "IsMapDownloaded") {
				UpdateFAB ();
			}
		}
		#endregion
	}
}
