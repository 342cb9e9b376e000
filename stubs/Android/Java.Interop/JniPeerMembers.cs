// Stand-in for Java.Interop (JniPeerMembers and its method and field tables, as the generated
// bindings call them). There is no Java VM: creating an instance gives a fake handle of the
// peer's class, a call that returns an object gives one fake object of the declared class per
// receiver and method, fields keep what is set on them, other calls return defaults.
using System;
using System.Collections.Generic;

namespace Java.Interop
{
    public interface IJavaPeerable
    {
        JniObjectReference PeerReference { get; }
        JniPeerMembers JniPeerMembers { get; }
    }

    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            JniPeerType = new JniType(jniPeerTypeName);
            InstanceMethods = new JniInstanceMethods(this);
            InstanceFields = new JniInstanceFields();
            StaticMethods = new JniStaticMethods();
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType { get; }
        public JniInstanceMethods InstanceMethods { get; }
        public JniInstanceFields InstanceFields { get; }
        public JniStaticMethods StaticMethods { get; }
    }

    public sealed class JniType
    {
        public JniType(string name) { Name = name; PeerReference = new JniObjectReference(JniHandles.ClassRef(name)); }
        public string Name { get; }
        public JniObjectReference PeerReference { get; }
    }

    public sealed unsafe class JniInstanceMethods
    {
        readonly JniPeerMembers _members;
        internal JniInstanceMethods(JniPeerMembers members) { _members = members; }

        /// <summary>
        /// Ignores the constructor signature, the declaring type and the arguments, and only makes
        /// a fresh fake handle whose class is the peer's type name; no Java constructor runs.
        /// </summary>
        public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters)
            => new JniObjectReference(JniHandles.New(_members.JniPeerTypeName));

        /// <summary>
        /// Only records self so that its handle can be mapped back to it; nothing is invoked on a
        /// VM, unlike Java.Interop.
        /// </summary>
        public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters)
            => JniHandles.AddPeer(self.PeerReference.Handle, self);

        /// <summary>
        /// Void calls, instance or static, do nothing here, where Java.Interop would invoke the
        /// Java method through JNI.
        /// </summary>
        public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { }
        public void InvokeNonvirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) { }
        /// <summary>
        /// Boolean calls always give false and Int32 calls always give 0, whatever the Java method
        /// would return.
        /// </summary>
        public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => false;
        public bool InvokeNonvirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => false;
        public int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => 0;

        public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
            => new JniObjectReference(JniHandles.Result(self.PeerReference.Handle, encodedMember));
    }

    public sealed class JniInstanceFields
    {
        /// <summary>
        /// Reads only what SetValue stored for this receiver and member, and gives 0 for a field
        /// never set, rather than reading the Java field.
        /// </summary>
        public int GetInt32Value(string encodedMember, IJavaPeerable self)
            => JniHandles.GetField(self.PeerReference.Handle, encodedMember) is int value ? value : 0;

        public JniObjectReference GetObjectValue(string encodedMember, IJavaPeerable self)
            => JniHandles.GetField(self.PeerReference.Handle, encodedMember) is IntPtr value ? new JniObjectReference(value) : default;

        public void SetValue(string encodedMember, IJavaPeerable self, int value)
            => JniHandles.SetField(self.PeerReference.Handle, encodedMember, value);

        public void SetValue(string encodedMember, IJavaPeerable self, JniObjectReference value)
            => JniHandles.SetField(self.PeerReference.Handle, encodedMember, value.Handle);
    }

    public sealed unsafe class JniStaticMethods
    {
        public void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters) { }
    }

    // The handles of the fake VM: each has a class name and may carry a managed value (a string's
    // text, a list's items); managed peers are found again by their handle.
    internal static class JniHandles
    {
        static readonly object Gate = new object();
        static long _next = 0x1000;
        static readonly Dictionary<IntPtr, (string Class, object Value)> Objects = new Dictionary<IntPtr, (string, object)>();
        static readonly Dictionary<string, IntPtr> Classes = new Dictionary<string, IntPtr>();
        static readonly Dictionary<IntPtr, WeakReference<Android.Runtime.IJavaObject>> Peers = new Dictionary<IntPtr, WeakReference<Android.Runtime.IJavaObject>>();
        static readonly Dictionary<(IntPtr, string), object> Members = new Dictionary<(IntPtr, string), object>();

        internal static IntPtr New(string className, object value = null)
        {
            lock (Gate)
            {
                var handle = new IntPtr(_next += 8);
                Objects[handle] = (className, value);
                return handle;
            }
        }

        internal static IntPtr ClassRef(string className)
        {
            lock (Gate)
            {
                if (!Classes.TryGetValue(className, out var handle))
                    Classes[className] = handle = New("java/lang/Class", className);
                return handle;
            }
        }

        internal static string ClassOf(IntPtr handle)
        {
            lock (Gate)
                return Objects.TryGetValue(handle, out var o) ? o.Class : null;
        }

        internal static object ValueOf(IntPtr handle)
        {
            lock (Gate)
                return Objects.TryGetValue(handle, out var o) ? o.Value : null;
        }

        internal static void AddPeer(IntPtr handle, object peer)
        {
            if (handle == IntPtr.Zero || !(peer is Android.Runtime.IJavaObject javaObject))
                return;
            lock (Gate)
                Peers[handle] = new WeakReference<Android.Runtime.IJavaObject>(javaObject);
        }

        internal static Android.Runtime.IJavaObject FindPeer(IntPtr handle)
        {
            lock (Gate)
                return Peers.TryGetValue(handle, out var peer) && peer.TryGetTarget(out var target) ? target : null;
        }

        // An object-returning method answers with one object of its declared class per receiver;
        // a string, an array or a call on no object gives null.
        internal static IntPtr Result(IntPtr self, string encodedMember)
        {
            string type = encodedMember.Substring(encodedMember.LastIndexOf(')') + 1);
            if (self == IntPtr.Zero || !type.StartsWith("L") || type == "Ljava/lang/String;")
                return IntPtr.Zero;
            lock (Gate)
            {
                if (!Members.TryGetValue((self, encodedMember), out var result))
                    Members[(self, encodedMember)] = result = New(type.Substring(1, type.Length - 2));
                return (IntPtr)result;
            }
        }

        internal static object GetField(IntPtr self, string encodedMember)
        {
            lock (Gate)
                return Members.TryGetValue((self, encodedMember), out var value) ? value : null;
        }

        internal static void SetField(IntPtr self, string encodedMember, object value)
        {
            lock (Gate)
                Members[(self, encodedMember)] = value;
        }
    }
}
