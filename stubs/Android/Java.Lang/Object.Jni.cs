// Stand-in for the JNI-peer members of Java.Lang.Object (Mono.Android): the peer members and
// threshold that bindings override, and GetObject, which finds the managed peer of a handle or
// wraps the handle in a new one (an interface in its invoker type, as its Register names it).
using System;
using System.Reflection;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public partial class Object : IJavaPeerable
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Object", typeof(Object));

        public virtual JniPeerMembers JniPeerMembers => _members;

        public JniObjectReference PeerReference => new JniObjectReference(Handle);

        protected virtual IntPtr ThresholdClass => _members.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => _members.ManagedPeerType;

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
            => GetObject<T>(handle, transfer);

        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
        {
            if (handle == IntPtr.Zero)
                return null;
            if (JniHandles.FindPeer(handle) is T peer)
                return peer;
            Type type = typeof(T);
            if (type.IsInterface && type.GetCustomAttribute<RegisterAttribute>()?.Connector is string invoker)
                type = type.Assembly.GetType(invoker.Replace('/', '+'), true);
            var created = (T)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new object[] { handle, transfer }, null);
            JniHandles.AddPeer(handle, created);
            return created;
        }
    }
}
