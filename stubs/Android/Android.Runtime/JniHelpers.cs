// Stand-in for the binding helpers of Android.Runtime (Mono.Android): XAPeerMembers,
// JNINativeWrapper and JavaList<T>.ToLocalJniHandle. No Java VM: a list becomes a fake
// java/util/ArrayList handle that keeps a copy of the items.
using System;
using System.Collections.Generic;
using Java.Interop;

namespace Android.Runtime
{
    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType) : base(jniPeerTypeName, managedPeerType) { }
    }

    public static class JNINativeWrapper
    {
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    public class JavaList<T>
    {
        public static IntPtr ToLocalJniHandle(IList<T> items)
            => items == null ? IntPtr.Zero : JniHandles.New("java/util/ArrayList", new List<T>(items));
    }
}
