// Stands in for Android.Provider, which AndroidScrollPlayer.cs imports and does not use: the namespace has to
// exist for the using to compile, so it holds the type Settings and nothing more.
namespace Android.Provider {
    public sealed class Settings : Java.Lang.Object {
        private Settings() {
        }
    }
}
