// Stand-in only (no Android counterpart): the device's part of running the app. It starts the app
// as Android does (MainApplication, then the launcher activity: create, start, resume), reads the
// user's actions from standard input, one a line, and delivers each where Android would; what the
// app shows is written to standard output. "quit" or the end of input closes the app (pause, stop,
// destroy). The views are found in the app's Forms visual tree by the names its pages give them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Com.Mapbox.Mapboxsdk.Geometry;
using Dialogs.Views;
using TransportMap;
using TransportMap.Droid;
using TransportMap.Model;
using TransportMap.View;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AViewGroup = Android.Views.ViewGroup;
using FormsImageButton = TransportMap.View.ImageButton;
using FormsProgressBar = TransportMap.View.ProgressBar;
using FormsView = Xamarin.Forms.View;

namespace AndroidHost
{
    static class Program
    {
        const string Help = "actions: search TEXT | tap N|TEXT|N TEXT | fab | menu | map LAT,LON | answer N|TEXT | type TEXT | back | open | touch schedule | lowmemory | layers | page | quit";

        static MainActivity activity;

        /// <summary>The last numbered list shown: what "tap N" taps, and a list row's view (its buttons are what "tap N TEXT" taps).</summary>
        static readonly List<(string text, Action tap, Element row)> choices = new List<(string, Action, Element)>();

        /// <summary>Set when the search results have come.</summary>
        static readonly ManualResetEventSlim searched = new ManualResetEventSlim();

        static int Main()
        {
            // The app's files folder (Android's /data/data/<package>/files, .NET's Personal folder
            // there): ANDROID_FILES_DIR, else files/ beside this program.
            string files = Path.GetFullPath(Environment.GetEnvironmentVariable("ANDROID_FILES_DIR") ?? Path.Combine(AppContext.BaseDirectory, "files"));
            Directory.CreateDirectory(files);
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", files);

            Looper.MainLooper.Send(() =>
            {
                var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                application.PerformCreate();
            });
            // As Android launches an activity: create, start and resume in one message of the
            // main thread, so nothing posted meanwhile (the map coming ready) runs in between.
            Looper.MainLooper.Send(() =>
            {
                // The activity the app marks as its launcher.
                Type launcher = typeof(MainApplication).Assembly.GetTypes().First(t => t.GetCustomAttribute<Android.App.ActivityAttribute>()?.MainLauncher == true);
                activity = (MainActivity)Activator.CreateInstance(launcher);
                activity.PerformCreate(null);
                Watch();
                activity.PerformStart();
                activity.PerformResume();
            });
            Looper.MainLooper.WaitForIdle();
            Screen.Show(Help);

            string line;
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    Deliver(line.Trim());
                }
                catch (Exception ex)
                {
                    Screen.Show("! " + ex.Message);
                }
                Looper.MainLooper.WaitForIdle();
            }

            if (activity.Resumed)
            {
                Looper.MainLooper.Send(activity.PerformPause);
            }
            if (activity.Started)
            {
                Looper.MainLooper.Send(activity.PerformStop);
            }
            Looper.MainLooper.Send(activity.PerformDestroy);
            Looper.MainLooper.WaitForIdle();
            return 0;
        }

        static Page MainPage => Xamarin.Forms.Application.Current.MainPage;

        static Page TopPage => MainPage.Navigation.ModalStack.LastOrDefault() ?? MainPage;

        static SearchView SearchBar => MainPage.FindByName<SearchView>("searchBar");

        /// <summary>Prints what the app shows by itself: progress, search results, messages and pages.</summary>
        static void Watch()
        {
            int progress = -1;
            FormsProgressBar progressBar = MainPage.FindByName<FormsProgressBar>("progressBar");
            progressBar.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == FormsProgressBar.ProgressProperty.PropertyName && (int)progressBar.Progress != progress)
                {
                    int shown = progress = (int)progressBar.Progress;
                    // Shown once the title set with it is in too.
                    Looper.MainLooper.Post(() => Screen.Show($"progress {shown}% {progressBar.ProgressTitle}".TrimEnd()));
                }
            };
            SearchBar.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == SearchView.StationResultsProperty.PropertyName)
                {
                    ShowResults();
                    searched.Set();
                }
            };
            DialogView dialogView = MainPage.FindByName<DialogView>("dialogView");
            dialogView.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == DialogView.MessageProperty.PropertyName && dialogView.Message != null)
                {
                    // Shown once the texts are in: the view puts them in a message later.
                    Looper.MainLooper.Post(() => Looper.MainLooper.Post(() => Screen.Show("message: " + string.Join(" | ", Texts(dialogView, Rectangle.Zero, null)))));
                }
            };
            Xamarin.Forms.Application.Current.ModalPushed += (s, e) => Looper.MainLooper.Post(ShowPage);
            Xamarin.Forms.Application.Current.ModalPopped += (s, e) => Looper.MainLooper.Post(ShowPage);
        }

        static void Deliver(string line)
        {
            int space = line.IndexOf(' ');
            string action = space < 0 ? line : line.Substring(0, space);
            string argument = space < 0 ? "" : line.Substring(space + 1).Trim();
            if (!activity.Started && action != "open" && action != "")
            {
                // A stopped app gets no input until the user opens it again.
                Screen.Show("(the app is in the background: open it first)");
                return;
            }
            switch (action)
            {
                case "":
                    break;
                case "open":
                    // The launcher icon: Android restarts the stopped activity and resumes it.
                    if (!activity.Started)
                    {
                        Looper.MainLooper.Send(() =>
                        {
                            activity.PerformRestart();
                            activity.PerformResume();
                        });
                    }
                    break;
                case "search":
                    searched.Reset();
                    Looper.MainLooper.Send(() =>
                    {
                        // A tap on the search box focuses it; the keyboard then types the text.
                        Entry entry = SearchBar.Descendants().OfType<Entry>().First();
                        entry.Focus();
                        if (entry.Text == argument)
                        {
                            searched.Set();
                        }
                        entry.Text = argument;
                    });
                    // The app searches on a timer of its own, off the main thread: its results
                    // come a little later (or none, for the same text again).
                    searched.Wait(5000);
                    break;
                case "tap":
                    Looper.MainLooper.Send(() => TapChoice(argument));
                    break;
                case "fab":
                    Looper.MainLooper.Send(() => Tap(MainPage.FindByName<MapButton>("fabButton")));
                    break;
                case "menu":
                    // The menu button is the last button of the search bar's card.
                    Looper.MainLooper.Send(() => Tap(((Layout<FormsView>)SearchBar.Content).Children.OfType<FormsImageButton>().Last()));
                    break;
                case "map":
                    string[] parts = argument.Split(',');
                    var point = new LatLng(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
                    if (activity.map == null || !activity.map.PerformClick(point))
                    {
                        Screen.Show("(the map is not ready)");
                    }
                    break;
                case "answer":
                    if (!Screen.Answer(argument))
                    {
                        Screen.Show(Screen.Pending.Count == 0 ? "(nothing to answer)" : "(no such choice)");
                    }
                    break;
                case "type":
                    // The keyboard types into the entry or editor that has the focus.
                    Looper.MainLooper.Send(() =>
                    {
                        InputView input = TopPage.Descendants().OfType<InputView>().FirstOrDefault(i => i.IsFocused);
                        if (input == null)
                        {
                            Screen.Show("(nothing has the focus: tap an entry or editor first)");
                            return;
                        }
                        input.Text += argument;
                    });
                    break;
                case "back":
                    Looper.MainLooper.Send(activity.PerformBackPressed);
                    break;
                case "touch":
                    // A press and release on the schedule bar's strip, as the touch screen
                    // delivers them to its native view.
                    ScheduleBar scheduleBar = MainPage.FindByName<ScheduleBar>("scheduleBar");
                    if (argument != "schedule" || !scheduleBar.IsVisible)
                    {
                        Screen.Show("(nothing to touch there)");
                        break;
                    }
                    Android.Views.View bar = Platform.GetRenderer(scheduleBar.TouchArea).View;
                    foreach (var motion in new[] { Android.Views.MotionEventActions.Down, Android.Views.MotionEventActions.Up })
                    {
                        Looper.MainLooper.Send(() => bar.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(0, 0, motion, bar.Width / 2f, bar.Height / 2f, 0)));
                    }
                    break;
                case "lowmemory":
                    Looper.MainLooper.Send(activity.Application.PerformLowMemory);
                    break;
                case "layers":
                    Looper.MainLooper.Send(() =>
                    {
                        foreach (string text in activity.map?.Style?.Describe() ?? new[] { "(no map style)" })
                        {
                            Screen.Show(text);
                        }
                    });
                    break;
                case "page":
                    Looper.MainLooper.Send(ShowPage);
                    break;
                default:
                    Screen.Show(Help);
                    break;
            }
        }

        static void ShowResults()
        {
            List<TransportLine> lines = SearchBar.LineResults ?? new List<TransportLine>();
            List<TransportStation> stations = SearchBar.StationResults ?? new List<TransportStation>();
            if (lines.Count == 0 && stations.Count == 0)
            {
                if (!string.IsNullOrEmpty(SearchBar.SearchText))
                {
                    Screen.Show("results: none");
                }
                return;
            }
            lock (choices)
            {
                choices.Clear();
                // As many as the search card has badges for.
                choices.AddRange(lines.Take(20).Select(l => (l.Name, (Action)(() => TapBadge(b => b.Line == l)), (Element)null)));
                choices.AddRange(stations.Take(10).Select(st => (st.Name, (Action)(() => TapBadge(b => b.Station == st)), (Element)null)));
                int shownLines = Math.Min(lines.Count, 20);
                if (shownLines > 0)
                {
                    Screen.Show("lines: " + string.Join("  ", Enumerable.Range(0, shownLines).Select(i => $"{i + 1}) {choices[i].text}")));
                }
                if (choices.Count > shownLines)
                {
                    Screen.Show("stations: " + string.Join("  ", Enumerable.Range(shownLines, choices.Count - shownLines).Select(i => $"{i + 1}) {choices[i].text}")));
                }
            }
        }

        static void TapBadge(Func<TransportBadge, bool> match)
        {
            Tap(SearchBar.Descendants().OfType<TransportBadge>().First(b => b.Parent != null && b.Parent != SearchBar.Content && match(b)));
        }

        /// <summary>The open page and what it shows; the items of its lists are numbered for "tap N".</summary>
        static void ShowPage()
        {
            Page page = TopPage;
            Screen.Show("page: " + page.GetType().Name);
            lock (choices)
            {
                if (page.Descendants().OfType<ListView>().Any())
                {
                    choices.Clear();
                }
                Size screen = Device.Info.ScaledScreenSize;
                foreach (string text in Texts(page, Rectangle.Zero, new Rectangle(0, 0, screen.Width, screen.Height)))
                {
                    Screen.Show("  " + text);
                }
            }
        }

        /// <summary>
        /// The texts of the visible elements, in reading order: labels, buttons in brackets (image
        /// buttons by their icon's name), entries, the map's centre and zoom, and list items
        /// numbered; a named view of the page shows on one line. With a clip, only what is
        /// within it and within each element around it (Android clips children to their parents)
        /// shows.
        /// </summary>
        static IEnumerable<string> Texts(Element element, Rectangle parent, Rectangle? clip)
        {
            Rectangle bounds = parent;
            if (element is VisualElement visual && !Place(visual, ref bounds, ref clip))
            {
                yield break;
            }
            string own = Own(element);
            if (!string.IsNullOrWhiteSpace(own))
            {
                yield return own;
            }
            if (element is ListView list)
            {
                var items = list.TemplatedItems;
                for (int i = 0; i < items.Count; i++)
                {
                    int index = i;
                    Cell cell = items[index];
                    // A row is tapped as a whole by its text; its buttons, shown after it, one by one.
                    string[] texts = cell is ViewCell viewCell ? Texts(viewCell.View, Rectangle.Zero, null).OrderBy(t => t.StartsWith("[")).ToArray() : new string[0];
                    string text = string.Join(" ", texts.Where(t => !t.StartsWith("[")));
                    choices.Add((text, () => list.NotifyRowTapped(index, cell), (cell as ViewCell)?.View));
                    yield return $"{choices.Count}) " + string.Join(" ", texts);
                }
                yield break;
            }
            foreach (Element child in ((IElementController)element).LogicalChildren.ToList())
            {
                if (element.Parent is Page && child.StyleId != null && !(child is ListView))
                {
                    string line = string.Join(" | ", Texts(child, bounds, clip));
                    if (line != "")
                    {
                        yield return child.StyleId + ": " + line;
                    }
                    continue;
                }
                foreach (string text in Texts(child, bounds, clip))
                {
                    yield return text;
                }
            }
        }

        /// <summary>What the element itself shows.</summary>
        static string Own(Element element)
        {
            return element switch
            {
                Label label when Beside<CheckBox>(label) is CheckBox box => (box.IsChecked ? "[x] " : "[ ] ") + label.Text,
                Label label => label.FormattedText?.ToString() ?? label.Text,
                Button button => string.IsNullOrEmpty(button.Text) ? null : "[" + button.Text + "]",
                FormsImageButton imageButton => Icon(((Image)imageButton.Content).Source),
                Entry entry => "Entry: " + (string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text),
                Editor editor => "Editor: " + (string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text),
                XamarinMapView _ when activity.map?.CameraPosition is Com.Mapbox.Mapboxsdk.Camera.CameraPosition camera
                    => FormattableString.Invariant($"centre {camera.Target.Latitude:0.####},{camera.Target.Longitude:0.####}, zoom {camera.Zoom:0.#}"),
                _ => null,
            };
        }

        /// <summary>An icon by its name, from its file: "ic_close_grey600_24dp.png" is "[close]".</summary>
        static string Icon(ImageSource source)
        {
            return source is FileImageSource file ? "[" + Regex.Replace(file.File, @"^ic_|_[a-z]+\d*_\d+dp\.png$", "") + "]" : null;
        }

        /// <summary>
        /// Taps the item numbered N in the last list shown, or the button of list row N showing the
        /// text (or icon), or the first item (or visible element) showing the text.
        /// </summary>
        static void TapChoice(string argument)
        {
            Action tap;
            Match inRow = Regex.Match(argument, @"^(\d+) (.+)$");
            lock (choices)
            {
                Element row = inRow.Success && int.Parse(inRow.Groups[1].Value) is int rowNumber && rowNumber >= 1 && rowNumber <= choices.Count
                    ? choices[rowNumber - 1].row : null;
                VisualElement button = row?.Descendants().Prepend(row).OfType<VisualElement>().FirstOrDefault(b => ShowsButton(b, inRow.Groups[2].Value) && b.IsVisible);
                tap = button != null ? () => Tap(button)
                    : int.TryParse(argument, out int number) && number >= 1 && number <= choices.Count
                    ? choices[number - 1].tap
                    : choices.Where(c => string.Equals(c.text, argument, StringComparison.OrdinalIgnoreCase))
                        .Concat(choices.Where(c => c.text.IndexOf(argument, StringComparison.OrdinalIgnoreCase) >= 0))
                        .Select(c => c.tap).FirstOrDefault();
            }
            if (tap == null)
            {
                // A button showing the text (or icon), else an entry or editor showing it (its text,
                // or its placeholder while empty), else a label showing it (a check box's label: the box).
                Element shown = (Element)TopPage.Descendants().OfType<VisualElement>().FirstOrDefault(b => ShowsButton(b, argument) && Shown(b))
                    ?? (Element)TopPage.Descendants().OfType<InputView>().FirstOrDefault(i => Shown(i) && string.Equals(string.IsNullOrEmpty(i.Text) ? i.Placeholder : i.Text, argument, StringComparison.OrdinalIgnoreCase))
                    ?? TopPage.Descendants().OfType<Label>().FirstOrDefault(l => Shown(l) && string.Equals(l.Text, argument, StringComparison.OrdinalIgnoreCase));
                tap = shown != null ? () => Tap(shown is Label ? Beside<CheckBox>(shown) ?? shown : shown) : (Action)null;
            }
            if (tap == null)
            {
                Screen.Show("(nothing shows " + argument + ")");
                return;
            }
            tap();
        }

        /// <summary>Whether the element is a button (or icon button) showing the text.</summary>
        static bool ShowsButton(VisualElement element, string text)
        {
            return (element is Button || element is FormsImageButton) && string.Equals(Own(element), "[" + text + "]", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Whether the element shows: it and the elements around it visible, and within them and the screen.</summary>
        static bool Shown(VisualElement element)
        {
            Size screen = Device.Info.ScaledScreenSize;
            Rectangle? clip = new Rectangle(0, 0, screen.Width, screen.Height);
            Rectangle parent = Rectangle.Zero;
            var around = new List<VisualElement>();
            for (Element e = element; e is VisualElement visual && !(e is Page); e = e.Parent)
            {
                around.Insert(0, visual);
            }
            foreach (VisualElement visual in around)
            {
                if (!Place(visual, ref parent, ref clip))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Moves the bounds (the parent's) to the element's and narrows the clip (if any, and not
        /// for a page) to them; false when the element is hidden or clipped away.
        /// </summary>
        static bool Place(VisualElement visual, ref Rectangle bounds, ref Rectangle? clip)
        {
            bounds = new Rectangle(bounds.X + visual.X + visual.TranslationX, bounds.Y + visual.Y + visual.TranslationY, visual.Width, visual.Height);
            if (!visual.IsVisible || visual.Opacity == 0)
            {
                return false;
            }
            if (clip != null && !(visual is Page))
            {
                clip = clip.Value.Intersect(bounds);
                return clip.Value.Width > 0 && clip.Value.Height > 0;
            }
            return true;
        }

        /// <summary>The first view of type T in the same row of the grid the element is in (a check box and its label).</summary>
        static T Beside<T>(Element element) where T : FormsView
        {
            return element.Parent is Grid grid ? grid.Children.OfType<T>().FirstOrDefault(v => v != element && Grid.GetRow(v) == Grid.GetRow(element)) : null;
        }

        /// <summary>
        /// A tap on the element goes where the platform takes it: to the native control of its
        /// renderer (or the renderer's own view), a button's click, a check box (ticked or
        /// unticked, as its renderer does it), an entry or editor (focused) or a tap gesture - of
        /// the element or, failing that, of the nearest element around it.
        /// </summary>
        static void Tap(Element element)
        {
            for (Element e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement visual && Platform.GetRenderer(visual)?.View is AViewGroup group
                    && (group.PerformClick() || group.ChildCount > 0 && group.GetChildAt(0).PerformClick()))
                {
                    return;
                }
                if (e is Button button)
                {
                    ((IButtonController)button).SendClicked();
                    return;
                }
                if (e is CheckBox box)
                {
                    box.SetValueFromRenderer(CheckBox.IsCheckedProperty, !box.IsChecked);
                    return;
                }
                if (e is InputView input)
                {
                    input.Focus();
                    return;
                }
                if (e is FormsView view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer gesture)
                {
                    gesture.SendTapped(view);
                    return;
                }
            }
        }
    }
}
