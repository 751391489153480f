// Stands in for Android.Views.View and ViewGroup: the view tree of an activity's window. Views keep what the app
// sets (text, visibility, position, scroll, layout parameters, background) so it can be read back, and the host
// draws them over the game (Microsoft.Xna.Framework.ViewOverlay). Widths are laid out as Android's measure pass
// would: MATCH_PARENT and plain views take what their parent offers, an exact size is kept, a view group that
// wraps its content is as wide as its widest child; heights are laid out when drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.Views {
    public class View : Java.Lang.Object {
        private float _x;
        private float _y;
        private int _paddingLeft;
        private int _paddingRight;

        public View(Context context) {
        }

        public ViewGroup Parent { get; internal set; }

        public ViewStates Visibility { get; set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        public bool HorizontalScrollBarEnabled { get; set; } = true;

        public bool VerticalScrollBarEnabled { get; set; } = true;

        public int ScrollY { get; private set; }

        internal float X => _x;

        internal float Y => _y;

        internal int MinimumHeight { get; private set; }

        internal Android.Graphics.Color? BackgroundColor { get; private set; }

        public int Width => Parent == null ? (AttachedWindow != null ? Stubs.HostDevice.ScreenWidth : 0) : MeasureWithin(true, Parent.InnerWidth);

        internal int Height => Parent == null ? (AttachedWindow != null ? Stubs.HostDevice.ScreenHeight : 0) : MeasureWithin(false, Parent.Height);

        internal int InnerWidth => Math.Max(0, Width - _paddingLeft - _paddingRight);

        /// <summary>
        /// The window whose view tree this view is in, or null.
        /// </summary>
        internal Window AttachedWindow { get; set; }

        public void SetX(float x) {
            _x = x;
        }

        public float GetY() {
            return _y;
        }

        public void SetY(float y) {
            _y = y;
        }

        public void SetPadding(int left, int top, int right, int bottom) {
            _paddingLeft = left;
            _paddingRight = right;
        }

        public void SetMinimumHeight(int minHeight) {
            MinimumHeight = minHeight;
        }

        /// <summary>
        /// Gravity places what a view draws, and nothing is drawn here.
        /// </summary>
        public void SetForegroundGravity(GravityFlags gravity) {
        }

        public void SetBackgroundColor(Android.Graphics.Color color) {
            BackgroundColor = color;
        }

        /// <summary>
        /// The offset is kept as asked, not held within the content.
        /// </summary>
        public void ScrollTo(int x, int y) {
            ScrollY = y;
        }

        protected internal virtual void OnAttachedToWindow() {
        }

        protected internal virtual void OnDetachedFromWindow() {
        }

        /// <summary>
        /// The size this view takes along one axis when its parent offers it that much.
        /// </summary>
        internal int MeasureWithin(bool horizontal, int offered) {
            var size = LayoutParameters == null ? ViewGroup.LayoutParams.WrapContent
                : horizontal ? LayoutParameters.Width : LayoutParameters.Height;
            if (size >= 0) {
                return size;
            }
            if (size == ViewGroup.LayoutParams.MatchParent) {
                return offered;
            }
            return MeasureContent(horizontal, offered);
        }

        /// <summary>
        /// WRAP_CONTENT: a plain view takes what it is offered (View.getDefaultSize).
        /// </summary>
        internal virtual int MeasureContent(bool horizontal, int offered) {
            return offered;
        }

        internal int PaddingLeftRight => _paddingLeft + _paddingRight;

        internal int PaddingLeft => _paddingLeft;

        internal virtual void DispatchAttachedToWindow(Window window) {
            AttachedWindow = window;
            OnAttachedToWindow();
        }

        internal virtual void DispatchDetachedFromWindow() {
            OnDetachedFromWindow();
            AttachedWindow = null;
        }

        internal virtual void DispatchWindowVisibilityChanged(bool visible) {
        }

        public interface IOnTouchListener {
            bool OnTouch(View v, MotionEvent e);
        }
    }

    public class ViewGroup : View {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) {
        }

        public int ChildCount => _children.Count;

        public View GetChildAt(int index) {
            return index >= 0 && index < _children.Count ? _children[index] : null;
        }

        public void AddView(View child) {
            AddView(child, child.LayoutParameters ?? GenerateDefaultLayoutParams());
        }

        public void AddView(View child, LayoutParams @params) {
            if (child.Parent != null) {
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            }
            child.LayoutParameters = @params;
            child.Parent = this;
            _children.Add(child);
            if (AttachedWindow != null) {
                child.DispatchAttachedToWindow(AttachedWindow);
            }
        }

        public void RemoveView(View view) {
            if (!_children.Remove(view)) {
                return;
            }
            if (AttachedWindow != null) {
                view.DispatchDetachedFromWindow();
            }
            view.Parent = null;
        }

        internal void RemoveAllViews() {
            foreach (var child in _children.ToArray()) {
                RemoveView(child);
            }
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) {
            return false;
        }

        internal virtual LayoutParams GenerateDefaultLayoutParams() {
            return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        /// <summary>
        /// WRAP_CONTENT: as wide as the widest child (plus padding); heights are not laid out.
        /// </summary>
        internal override int MeasureContent(bool horizontal, int offered) {
            if (!horizontal) {
                return offered;
            }
            var inner = Math.Max(0, offered - PaddingLeftRight);
            return _children.Count == 0 ? PaddingLeftRight : Math.Min(offered, _children.Max(c => c.MeasureWithin(true, inner)) + PaddingLeftRight);
        }

        internal override void DispatchAttachedToWindow(Window window) {
            base.DispatchAttachedToWindow(window);
            foreach (var child in _children.ToArray()) {
                child.DispatchAttachedToWindow(window);
            }
        }

        internal override void DispatchDetachedFromWindow() {
            foreach (var child in _children.ToArray()) {
                child.DispatchDetachedFromWindow();
            }
            base.DispatchDetachedFromWindow();
        }

        internal override void DispatchWindowVisibilityChanged(bool visible) {
            foreach (var child in _children.ToArray()) {
                child.DispatchWindowVisibilityChanged(visible);
            }
        }

        public class LayoutParams : Java.Lang.Object {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) {
                Width = width;
                Height = height;
            }

            public int Width { get; }

            public int Height { get; }
        }
    }

    public class MotionEvent : Java.Lang.Object {
        private MotionEvent() {
        }
    }

    public enum ViewStates {
        Visible = 0,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags {
        CenterHorizontal = 0x01,
        Center = 0x11,
        Bottom = 0x50
    }

    [Flags]
    public enum SystemUiFlags {
        Fullscreen = 0x4,
        HideNavigation = 0x2,
        Immersive = 0x800,
        ImmersiveSticky = 0x1000
    }

    /// <summary>
    /// The type of View.SystemUiVisibility. In the bindings it is an enum of its own, to which SystemUiFlags must be
    /// cast; the app assigns SystemUiFlags both with and without the cast, so here it takes both.
    /// </summary>
    public readonly struct StatusBarVisibility {
        private readonly int _value;

        private StatusBarVisibility(int value) {
            _value = value;
        }

        public static implicit operator StatusBarVisibility(SystemUiFlags flags) {
            return new StatusBarVisibility((int) flags);
        }

        public override string ToString() {
            return ((SystemUiFlags) _value).ToString();
        }
    }
}
