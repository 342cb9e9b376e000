// Stand-in for Java.Interop's value types (JniObjectReference, JniArgumentValue) that the
// generated bindings pass to JNI calls. A reference is a fake handle of the stand-in VM.
using System;
using System.Runtime.InteropServices;

namespace Java.Interop
{
    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle) { Handle = handle; }
        public IntPtr Handle { get; }
        public bool IsValid => Handle != IntPtr.Zero;
    }

    [StructLayout(LayoutKind.Explicit)]
    public struct JniArgumentValue
    {
        [FieldOffset(0)] bool z;
        [FieldOffset(0)] int i;
        [FieldOffset(0)] long j;
        [FieldOffset(0)] float f;
        [FieldOffset(0)] IntPtr l;

        public JniArgumentValue(bool value) { this = default; z = value; }
        public JniArgumentValue(int value) { this = default; i = value; }
        public JniArgumentValue(long value) { this = default; j = value; }
        public JniArgumentValue(float value) { this = default; f = value; }
        public JniArgumentValue(IntPtr value) { this = default; l = value; }
    }
}
