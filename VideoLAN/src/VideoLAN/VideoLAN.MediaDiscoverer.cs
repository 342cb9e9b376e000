/*
 * Binds the Java MediaDiscoverer class so managed code can hold its instances. Its only member
 * beyond the peer plumbing is the release hook inherited from VLCObject, routed in both
 * directions: managed calls go to Java's onReleaseNative, and Java calls reach a managed override
 * through the registered callback.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace VideoLAN {

	// Metadata.xml XPath class reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaDiscoverer']"
	[global::Android.Runtime.Register ("org/videolan/libvlc/MediaDiscoverer", DoNotGenerateAcw=true)]
	public partial class MediaDiscoverer : global::VideoLAN.VLCObject {

		/// <summary>
		/// Looked up by the JNI class name; every method id below, such as "onReleaseNative.()V",
		/// is resolved against this class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/videolan/libvlc/MediaDiscoverer", typeof (MediaDiscoverer));

		internal static new IntPtr class_ref {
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

		/// <summary>
		/// Wraps an existing Java object; the transfer argument says whether this wrapper takes
		/// over the given reference.
		/// </summary>
		protected MediaDiscoverer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static Delegate? cb_onReleaseNative;
		static Delegate GetOnReleaseNativeHandler ()
		{
			if (cb_onReleaseNative is null)
				cb_onReleaseNative = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnReleaseNative);
			return cb_onReleaseNative;
		}

		static void n_OnReleaseNative (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.MediaDiscoverer __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaDiscoverer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnReleaseNative ();
		}

		[Register ("onReleaseNative", "()V", "GetOnReleaseNativeHandler")]
		protected override unsafe void OnReleaseNative ()
		{
			const string __id = "onReleaseNative.()V";
			
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}
	}
}
