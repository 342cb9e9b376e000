// Stand-in for Android.Runtime.JNIEnv and JValue (Mono.Android): the JNI calls that the bindings
// make. There is no Java VM: handles are the fake ones of Java.Interop's stand-in, strings keep
// their text, class checks compare the class names, and method calls do nothing.
using System;
using Java.Interop;

namespace Android.Runtime
{
    public struct JValue
    {
        readonly JniArgumentValue _value;
        public JValue(int value) { _value = new JniArgumentValue(value); }
        public JValue(IntPtr value) { _value = new JniArgumentValue(value); }
    }

    public static unsafe class JNIEnv
    {
        public static void DeleteLocalRef(IntPtr handle) { }

        public static void DeleteGlobalRef(IntPtr handle) { }

        public static IntPtr NewGlobalRef(IntPtr handle) => handle;

        public static IntPtr GetObjectClass(IntPtr handle)
            => JniHandles.ClassOf(handle) is string name ? JniHandles.ClassRef(name) : IntPtr.Zero;

        public static bool IsInstanceOf(IntPtr handle, IntPtr klass)
            => handle != IntPtr.Zero && JniHandles.ClassOf(handle) is string name && name == JniHandles.ValueOf(klass) as string;

        public static string GetClassNameFromInstance(IntPtr handle) => JniHandles.ClassOf(handle)?.Replace('/', '.');

        public static IntPtr NewString(string text) => text == null ? IntPtr.Zero : JniHandles.New("java/lang/String", text);

        public static string GetString(IntPtr handle, JniHandleOwnership transfer) => JniHandles.ValueOf(handle) as string;

        public static IntPtr ToLocalJniHandle(IJavaObject value) => value?.Handle ?? IntPtr.Zero;

        public static IntPtr GetMethodID(IntPtr klass, string name, string signature) => JniHandles.New("jmethodID", name + signature);

        public static void CallVoidMethod(IntPtr handle, IntPtr method) { }

        public static void CallVoidMethod(IntPtr handle, IntPtr method, JValue* parameters) { }

        public static bool CallBooleanMethod(IntPtr handle, IntPtr method) => false;
    }
}
