// Stands in for Android.Runtime.JniHandleOwnership: how a bound object's constructor takes the Java reference it is
// given (the app's Application class has the constructor Android calls with one). There is no Java side here.
namespace Android.Runtime {
    public enum JniHandleOwnership {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }
}
