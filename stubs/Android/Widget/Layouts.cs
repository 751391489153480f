// Stands in for the Android.Widget layouts the app builds its overlays with: FrameLayout, LinearLayout,
// RelativeLayout's layout parameters, ScrollView. They hold their children (see Android.Views.ViewGroup). A
// LinearLayout's gravity places its children when drawn; a FrameLayout's foreground gravity and RelativeLayout's
// rules (outside a RelativeLayout, as the app uses them) change nothing.
using Android.Content;
using Android.Views;

namespace Android.Widget {
    public class FrameLayout : ViewGroup {
        public FrameLayout(Context context) : base(context) {
        }

        internal override LayoutParams GenerateDefaultLayoutParams() {
            return new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
        }
    }

    public class LinearLayout : ViewGroup {
        public LinearLayout(Context context) : base(context) {
        }

        public Orientation Orientation { get; set; }

        internal const GravityFlags HorizontalMask = (GravityFlags) 0x07;

        internal const GravityFlags VerticalMask = (GravityFlags) 0x70;

        internal GravityFlags Gravity { get; private set; }

        public void SetGravity(GravityFlags gravity) {
            Gravity = gravity;
        }

        public void SetHorizontalGravity(GravityFlags horizontalGravity) {
            Gravity = (Gravity & ~HorizontalMask) | (horizontalGravity & HorizontalMask);
        }

        public void SetVerticalGravity(GravityFlags verticalGravity) {
            Gravity = (Gravity & ~VerticalMask) | (verticalGravity & VerticalMask);
        }

        internal override ViewGroup.LayoutParams GenerateDefaultLayoutParams() {
            return Orientation == Orientation.Vertical
                ? new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent)
                : new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        }

        public new class LayoutParams : ViewGroup.LayoutParams {
            public LayoutParams(int width, int height) : base(width, height) {
            }
        }
    }

    /// <summary>
    /// Only its layout parameters are used.
    /// </summary>
    public class RelativeLayout : ViewGroup {
        private RelativeLayout(Context context) : base(context) {
        }

        public new class LayoutParams : ViewGroup.LayoutParams {
            public LayoutParams(int w, int h) : base(w, h) {
            }

            public void AddRule(LayoutRules verb) {
            }
        }
    }

    public class ScrollView : FrameLayout {
        public ScrollView(Context context) : base(context) {
        }
    }

    public enum Orientation {
        Horizontal = 0,
        Vertical = 1
    }

    public enum LayoutRules {
        CenterHorizontal = 14
    }
}
