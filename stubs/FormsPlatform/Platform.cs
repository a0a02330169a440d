// Stands in for Xamarin.Forms.Platform.Android's Platform: it shows pages as Android does. Each
// element of a shown page (and each added later) is marked platform-enabled and gets the
// renderer registered for it; the page is laid out at the screen size and told it appears. It is
// the Forms navigation's platform part, so modal pushes and pops show and hide pages, with
// Appearing and Disappearing around them. A list's rows are shown as its adapter shows them: each
// row's cell view gets its renderers, and loses them when the row or the list goes.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    public sealed class Platform : INavigation, IDisposable
    {
        static readonly BindableProperty RendererProperty =
            BindableProperty.CreateAttached("Renderer", typeof(IVisualElementRenderer), typeof(Platform), null);

        readonly Context context;
        readonly List<Page> modalStack = new List<Page>();
        readonly Dictionary<ListView, List<Cell>> rows = new Dictionary<ListView, List<Cell>>();
        Page page;

        internal Platform(Context context)
        {
            this.context = context;
            View = new PlatformLayout(context);
        }

        /// <summary>The activity's content: the renderers' views.</summary>
        internal AView View { get; }

        Page CurrentPage => modalStack.LastOrDefault() ?? page;

        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            return (IVisualElementRenderer)element.GetValue(RendererProperty);
        }

        internal void SetPage(Page newPage)
        {
            page = newPage;
            Show(newPage);
            // Laid out and appearing once attached to the window, after the activity's current step.
            Looper.MainLooper.Post(() =>
            {
                Layout(newPage);
                newPage.SendAppearing();
            });
        }

        public IReadOnlyList<Page> ModalStack => modalStack.ToList();

        public IReadOnlyList<Page> NavigationStack => new List<Page>();

        public Task PushModalAsync(Page modal)
        {
            return PushModalAsync(modal, true);
        }

        public Task PushModalAsync(Page modal, bool animated)
        {
            // The animated flag is ignored and the modal shows at once. Xamarin.Forms animates the
            // modal in when animated is true.
            CurrentPage?.SendDisappearing();
            modalStack.Add(modal);
            Show(modal);
            Layout(modal);
            modal.SendAppearing();
            return Task.CompletedTask;
        }

        public Task<Page> PopModalAsync()
        {
            return PopModalAsync(true);
        }

        public Task<Page> PopModalAsync(bool animated)
        {
            Page modal = modalStack.Last();
            modalStack.Remove(modal);
            modal.SendDisappearing();
            Hide(modal);
            CurrentPage?.SendAppearing();
            return Task.FromResult(modal);
        }

        public void InsertPageBefore(Page page, Page before)
        {
            throw new InvalidOperationException("InsertPageBefore is not supported globally on Android, please use a NavigationPage.");
        }

        public Task<Page> PopAsync()
        {
            return PopAsync(true);
        }

        public Task<Page> PopAsync(bool animated)
        {
            throw new InvalidOperationException("PopAsync is not supported globally on Android, please use a NavigationPage.");
        }

        public Task PopToRootAsync()
        {
            return PopToRootAsync(true);
        }

        public Task PopToRootAsync(bool animated)
        {
            throw new InvalidOperationException("PopToRootAsync is not supported globally on Android, please use a NavigationPage.");
        }

        public Task PushAsync(Page root)
        {
            return PushAsync(root, true);
        }

        public Task PushAsync(Page root, bool animated)
        {
            throw new InvalidOperationException("PushAsync is not supported globally on Android, please use a NavigationPage.");
        }

        public void RemovePage(Page page)
        {
            throw new InvalidOperationException("RemovePage is not supported globally on Android, please use a NavigationPage.");
        }

        public void Dispose()
        {
            foreach (Page shown in modalStack.Append(page).Where(p => p != null).ToList())
            {
                Hide(shown);
            }
        }

        void Show(Page shown)
        {
            shown.DescendantAdded += OnDescendantAdded;
            shown.DescendantRemoved += OnDescendantRemoved;
            foreach (Element element in Tree(shown))
            {
                Attach(element);
            }
        }

        void Hide(Page hidden)
        {
            hidden.DescendantAdded -= OnDescendantAdded;
            hidden.DescendantRemoved -= OnDescendantRemoved;
            foreach (Element element in Tree(hidden))
            {
                Detach(element);
            }
        }

        void Layout(Page shown)
        {
            // The page is sized to the whole scaled screen. Xamarin.Forms lays it out at the size
            // of the activity's content view, which leaves out bars such as the status bar.
            Size screen = Device.Info.ScaledScreenSize;
            shown.Layout(new Rectangle(0, 0, screen.Width, screen.Height));
        }

        void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            ((Activity)context).RunOnUiThread(() => Attach(e.Element));
        }

        void OnDescendantRemoved(object sender, ElementEventArgs e)
        {
            ((Activity)context).RunOnUiThread(() => Detach(e.Element));
        }

        void Attach(Element element)
        {
            if (!(element is VisualElement visual) || GetRenderer(visual) != null)
            {
                return;
            }
            visual.IsPlatformEnabled = true;
            IVisualElementRenderer renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(visual, context);
            // An element with no registered renderer gets none here. Xamarin.Forms falls back to a
            // default renderer.
            if (renderer != null)
            {
                visual.SetValue(RendererProperty, renderer);
                ((PlatformLayout)View).AddView(renderer.View);
                renderer.SetElement(visual);
            }
            if (visual is ListView list && !rows.ContainsKey(list))
            {
                rows[list] = new List<Cell>();
                list.TemplatedItems.CollectionChanged += OnRowsChanged;
                ShowRows(list);
            }
        }

        void Detach(Element element)
        {
            if (element is ListView list && rows.Remove(list, out List<Cell> shown))
            {
                list.TemplatedItems.CollectionChanged -= OnRowsChanged;
                foreach (Element rowElement in shown.SelectMany(RowElements))
                {
                    Detach(rowElement);
                }
            }
            if (element is VisualElement visual && GetRenderer(visual) is IVisualElementRenderer renderer)
            {
                visual.ClearValue(RendererProperty);
                ((PlatformLayout)View).RemoveView(renderer.View);
                renderer.View.Dispose();
            }
        }

        void OnRowsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ((Activity)context).RunOnUiThread(() =>
            {
                foreach (ListView list in rows.Keys.Where(l => l.TemplatedItems == sender).ToList())
                {
                    ShowRows(list);
                }
            });
        }

        /// <summary>The rows gone lose their renderers; the new ones get them.</summary>
        void ShowRows(ListView list)
        {
            List<Cell> shown = rows[list];
            foreach (Cell gone in shown.Except(list.TemplatedItems).ToList())
            {
                shown.Remove(gone);
                RowElements(gone).ToList().ForEach(Detach);
            }
            // All rows get renderers at once. Xamarin.Forms' list adapter creates and reuses views
            // only as rows scroll into view.
            foreach (Cell cell in list.TemplatedItems.Except(shown).ToList())
            {
                shown.Add(cell);
                RowElements(cell).ToList().ForEach(Attach);
            }
        }

        static IEnumerable<Element> RowElements(Cell cell)
        {
            return cell is ViewCell viewCell && viewCell.View != null ? Tree(viewCell.View) : new Element[0];
        }

        /// <summary>The element and all its descendants.</summary>
        static IEnumerable<Element> Tree(Element element)
        {
            return new Element[] { element }.Concat(element.Descendants());
        }

        /// <summary>The renderers' views are placed by their renderers, where their elements are.</summary>
        sealed class PlatformLayout : global::Android.Views.ViewGroup
        {
            public PlatformLayout(Context context)
                : base(context)
            {
            }

            protected override void OnLayout(bool changed, int l, int t, int r, int b)
            {
            }
        }
    }
}
