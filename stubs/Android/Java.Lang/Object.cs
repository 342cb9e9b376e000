// Stand-in for Java.Lang.Object (Mono.Android): the managed peer base class. There is no Java VM
// here, so a peer is a plain managed object whose handle stays as it is given.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public partial class Object : IJavaObject
    {
        public Object() { }

        public Object(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }

        public IntPtr Handle { get; private set; }

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer) { Handle = value; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing) { }
    }
}
