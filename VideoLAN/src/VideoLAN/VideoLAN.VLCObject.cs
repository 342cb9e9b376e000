/*
 * Base wrapper for MediaPlayer, VLCMedia and MediaDiscoverer. It binds Java's VLCObject, exposes
 * IsReleased and Release, and declares OnReleaseNative as an abstract hook that each subclass
 * implements by calling its Java counterpart. Java calls into the hook come through
 * n_OnReleaseNative, which dispatches to the object's managed override.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace VideoLAN {

	// Metadata.xml XPath class reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='VLCObject']"
	[global::Android.Runtime.Register ("org/videolan/libvlc/VLCObject", DoNotGenerateAcw=true)]
	public abstract partial class VLCObject : global::Java.Lang.Object {

		static readonly JniPeerMembers _members = new XAPeerMembers ("org/videolan/libvlc/VLCObject", typeof (VLCObject));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected VLCObject (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static Delegate? cb_isReleased;
		static Delegate GetIsReleasedHandler ()
		{
			if (cb_isReleased is null)
				cb_isReleased = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsReleased);
			return cb_isReleased;
		}

		static bool n_IsReleased (IntPtr jnienv, IntPtr native__this)
		{
			// Wraps the Java this without owning its reference, then reads the virtual property so
			// a managed override answers.
			global::VideoLAN.VLCObject __this = global::Java.Lang.Object.GetObject<global::VideoLAN.VLCObject> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsReleased;
		}

		public virtual unsafe bool IsReleased {
			[Register ("isReleased", "()Z", "GetIsReleasedHandler")]
			get {
				const string __id = "isReleased.()Z";
				
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
		}

		static Delegate? cb_onReleaseNative;
		static Delegate GetOnReleaseNativeHandler ()
		{
			if (cb_onReleaseNative is null)
				cb_onReleaseNative = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnReleaseNative);
			return cb_onReleaseNative;
		}

		static void n_OnReleaseNative (IntPtr jnienv, IntPtr native__this)
		{
			// The managed method is abstract, so this always lands in a subclass's override, such
			// as the ones in MediaPlayer or VLCMedia that call back into Java.
			global::VideoLAN.VLCObject __this = global::Java.Lang.Object.GetObject<global::VideoLAN.VLCObject> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnReleaseNative ();
		}

		[Register ("onReleaseNative", "()V", "GetOnReleaseNativeHandler")]
		protected abstract void OnReleaseNative ();

		// Metadata.xml XPath method reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='VLCObject']/method[@name='release' and count(parameter)=0]"
		[Register ("release", "()V", "")]
		public unsafe void Release ()
		{
			const string __id = "release.()V";
			
			// Release is nonvirtual on both sides. The Java release method is called directly on
			// VLCObject, and its Register entry names no handler, so no managed override of
			// release can be reached from Java.
			_members.InstanceMethods.InvokeNonvirtualVoidMethod (__id, this, null);
		}
	}
}
