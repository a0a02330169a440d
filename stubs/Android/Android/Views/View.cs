// Stands in for Mono.Android's Android.Views.View and ViewGroup: a view tree kept as data (its
// children, bounds, visibility, background and elevation); a click is delivered with PerformClick,
// a touch with DispatchTouchEvent.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    public interface IViewParent : Runtime.IJavaObject
    {
        void BringChildToFront(View child);
    }

    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Id { get; set; }

        public IViewParent Parent { get; internal set; }

        public ViewStates Visibility { get; set; }

        public float Elevation { get; set; }

        public Animation.StateListAnimator StateListAnimator { get; set; }

        public Drawable Background { get; private set; }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        public int Width => Right - Left;

        public int Height => Bottom - Top;

        public event EventHandler Click;

        public event EventHandler<SystemUiVisibilityChangeEventArgs> SystemUiVisibilityChange;

        /// <summary>The touch listener: a handler that leaves Handled true consumes the event.</summary>
        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>The token of the window the view is in (its root's); null while not in one.</summary>
        public OS.IBinder WindowToken => Parent is View parent ? parent.WindowToken : windowToken;

        internal OS.IBinder windowToken;

        public void SetBackgroundColor(Graphics.Color color)
        {
            Background = new ColorDrawable(color);
        }

        public void SetBackground(Drawable background)
        {
            Background = background;
        }

        public void BringToFront()
        {
            Parent?.BringChildToFront(this);
        }

        public void Layout(int l, int t, int r, int b)
        {
            bool changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            OnLayout(changed, l, t, r, b);
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        public bool PerformClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
            return Click != null;
        }

        /// <summary>A touch goes to the view's touch listener; true when it consumed it.</summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            // Only the touch listener is asked here, while Android's dispatchTouchEvent falls back
            // to the view's onTouchEvent when the listener does not consume the event.
            var args = new TouchEventArgs(true, e);
            Touch?.Invoke(this, args);
            return Touch != null && args.Handled;
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8,
    }

    public class SystemUiVisibilityChangeEventArgs : EventArgs
    {
        public SystemUiVisibilityChangeEventArgs(StatusBarVisibility visibility)
        {
            Visibility = visibility;
        }

        public StatusBarVisibility Visibility { get; }
    }

    public enum StatusBarVisibility
    {
        Visible = 0,
        Hidden = 1,
    }

    public abstract class ViewGroup : View, IViewParent
    {
        readonly List<View> children = new List<View>();

        protected ViewGroup(Context context)
            : base(context)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index)
        {
            return index >= 0 && index < children.Count ? children[index] : null;
        }

        public void AddView(View child)
        {
            AddView(child, -1);
        }

        public void AddView(View child, int index)
        {
            if (child.Parent != null)
            {
                // Android throws Java's IllegalStateException here, but this stub throws
                // InvalidOperationException, so a catch written for one does not catch the other.
                throw new InvalidOperationException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            // Nothing is laid out again here, unlike Android, which requests a layout, so the
            // child keeps its old bounds until Layout runs on it or its parent.
            children.Insert(index < 0 ? children.Count : index, child);
            child.Parent = this;
        }

        public void RemoveView(View view)
        {
            if (children.Remove(view))
            {
                view.Parent = null;
            }
        }

        public void RemoveAllViews()
        {
            foreach (var child in children)
            {
                child.Parent = null;
            }
            children.Clear();
        }

        public void BringChildToFront(View child)
        {
            if (children.Remove(child))
            {
                children.Add(child);
            }
        }

        protected abstract override void OnLayout(bool changed, int l, int t, int r, int b);
    }
}
