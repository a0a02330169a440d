// Stands in for Xamarin.Forms.Platform.Android's Forms class and the services it installs: the
// platform services (Android as the runtime platform, the one main thread, timers, a ticker for
// animations, named font sizes, text measured plainly), Device.Info from the device's screen,
// the system resources and Application.Properties kept in a file in the app's files folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void SetFlags(params string[] flags)
        {
            Device.SetFlags(flags);
        }

        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices(activity);
            Device.Info = new AndroidDeviceInfo(activity.Resources.DisplayMetrics);
            // The idiom is always Phone here. Xamarin.Forms picks Tablet when the smallest screen
            // width is at least 600 dp.
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
            DependencyService.Register<IDeserializer, Deserializer>();
            // Registers the [assembly: ExportRenderer] attributes of the loaded assemblies, and
            // with them their ExportEffect and Dependency attributes.
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        sealed class AndroidPlatformServices : IPlatformServices
        {
            static readonly HttpClient http = new HttpClient();

            readonly Context context;

            public AndroidPlatformServices(Context context)
            {
                this.context = context;
            }

            public bool IsInvokeRequired => !Looper.MainLooper.IsCurrentThread;

            /// <summary>
            /// Always Light here. Xamarin.Forms reads the night flag of the current configuration's
            /// UI mode.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action)
            {
                Looper.MainLooper.Post(action);
            }

            public Ticker CreateTicker()
            {
                return new AndroidTicker();
            }

            public Assembly[] GetAssemblies()
            {
                return AppDomain.CurrentDomain.GetAssemblies();
            }

            public string GetHash(string input)
            {
                return GetMD5Hash(input);
            }

            public string GetMD5Hash(string input)
            {
                using (MD5 md5 = MD5.Create())
                {
                    return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
                }
            }

            /// <summary>The sizes of Android's text appearances, in scaled pixels.</summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                // The target element type and useOldSizes are ignored here. Xamarin.Forms on
                // Android uses both, for example for a button's default size.
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Small: return 14;
                    case NamedSize.Medium: return 18;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Header: return 96;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name)
            {
                return Color.Default;
            }

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
            {
                return http.GetStreamAsync(uri, cancellationToken);
            }

            public IIsolatedStorageFile GetUserStoreForApplication()
            {
                // Xamarin.Forms returns an isolated storage store here. This stub throws on every
                // call.
                throw new NotSupportedException("Application.Properties are kept by the IDeserializer; nothing else uses isolated storage.");
            }

            public void OpenUriAction(Uri uri)
            {
                context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.ToString())));
            }

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                long delay = (long)interval.TotalMilliseconds;
                void Tick()
                {
                    if (callback())
                    {
                        Looper.MainLooper.PostDelayed(Tick, delay);
                    }
                }
                Looper.MainLooper.PostDelayed(Tick, delay);
            }

            public void QuitApplication()
            {
                (context as Activity)?.Finish();
            }

            /// <summary>
            /// Text is measured plainly: a glyph half the font size wide, a line 1.2 times the font
            /// size high, lines wrapped at the width constraint; other views have no size of their own.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
            {
                (string text, double fontSize) = view switch
                {
                    Label label => (label.FormattedText?.ToString() ?? label.Text, label.FontSize),
                    Entry entry => (string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text, entry.FontSize),
                    Editor editor => (string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text, editor.FontSize),
                    Button button => (button.Text, button.FontSize),
                    _ => (null, 0d),
                };
                // Text size is only estimated here, from character counts. Xamarin.Forms measures
                // the element's native view through its renderer.
                if (fontSize <= 0)
                {
                    return new SizeRequest(Size.Zero);
                }
                double glyph = fontSize * 0.5;
                double width = 0;
                int lines = 0;
                foreach (string line in (text ?? "").Split('\n'))
                {
                    double lineWidth = line.Length * glyph;
                    width = Math.Max(width, lineWidth);
                    lines += double.IsInfinity(widthConstraint) || widthConstraint <= 0 || lineWidth <= widthConstraint
                        ? 1 : (int)Math.Ceiling(lineWidth / widthConstraint);
                }
                return new SizeRequest(new Size(Math.Min(width, widthConstraint), lines * fontSize * 1.2));
            }
        }

        /// <summary>Animation frames every 16 ms on the main thread while animations run.</summary>
        sealed class AndroidTicker : Ticker
        {
            const int FrameMillis = 16;

            bool enabled;
            bool posted;

            protected override void EnableTimer()
            {
                enabled = true;
                if (!posted)
                {
                    posted = true;
                    Looper.MainLooper.PostDelayed(Frame, FrameMillis);
                }
            }

            protected override void DisableTimer()
            {
                enabled = false;
            }

            void Frame()
            {
                if (enabled)
                {
                    SendSignals(-1);
                }
                if (enabled)
                {
                    Looper.MainLooper.PostDelayed(Frame, FrameMillis);
                }
                else
                {
                    posted = false;
                }
            }
        }

        sealed class AndroidDeviceInfo : DeviceInfo
        {
            readonly DisplayMetrics metrics;

            public AndroidDeviceInfo(DisplayMetrics metrics)
            {
                this.metrics = metrics;
                // Set once from the metrics passed to Init. Xamarin.Forms updates the orientation
                // and screen sizes when the configuration changes.
                CurrentOrientation = metrics.HeightPixels >= metrics.WidthPixels ? DeviceOrientation.Portrait : DeviceOrientation.Landscape;
            }

            public override Size PixelScreenSize => new Size(metrics.WidthPixels, metrics.HeightPixels);

            public override Size ScaledScreenSize => new Size(metrics.WidthPixels / metrics.Density, metrics.HeightPixels / metrics.Density);

            public override double ScalingFactor => metrics.Density;
        }

        /// <summary>The app uses none of the system's styles, so the system offers none.</summary>
        sealed class ResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources()
            {
                // Empty here, so system style keys such as BodyStyle find nothing. Xamarin.Forms
                // fills them from Android's text appearances.
                return new ResourceDictionary();
            }
        }

        /// <summary>
        /// Application.Properties kept as a data contract in PropertyStore.forms in the app's
        /// files folder, so they outlive a restart.
        /// </summary>
        sealed class Deserializer : IDeserializer
        {
            static string StoreFile => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PropertyStore.forms");

            public Task<IDictionary<string, object>> DeserializePropertiesAsync()
            {
                if (!File.Exists(StoreFile))
                {
                    return Task.FromResult<IDictionary<string, object>>(null);
                }
                // A file that cannot be read as a dictionary throws from here. Xamarin.Forms
                // catches that error and returns null.
                using (FileStream stream = File.OpenRead(StoreFile))
                {
                    var serializer = new DataContractSerializer(typeof(Dictionary<string, object>));
                    return Task.FromResult((IDictionary<string, object>)serializer.ReadObject(stream));
                }
            }

            public Task SerializePropertiesAsync(IDictionary<string, object> properties)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(StoreFile));
                string temporary = StoreFile + ".tmp";
                using (FileStream stream = File.Create(temporary))
                {
                    new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
                }
                File.Move(temporary, StoreFile, true);
                return Task.CompletedTask;
            }
        }
    }
}
