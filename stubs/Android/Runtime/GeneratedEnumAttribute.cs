// Stands in for Android.Runtime.GeneratedEnumAttribute, which the bindings put on int parameters they turned into
// enums (the app copies it onto its listener methods).
using System;

namespace Android.Runtime {
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute {
    }
}
