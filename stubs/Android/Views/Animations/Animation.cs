// Stands in for Android.Views.Animations, which AndroidScrollPlayer.cs imports and does not use: the namespace
// has to exist for the using to compile, so it holds its base type and nothing more.
namespace Android.Views.Animations {
    public abstract class Animation : Java.Lang.Object {
    }
}
