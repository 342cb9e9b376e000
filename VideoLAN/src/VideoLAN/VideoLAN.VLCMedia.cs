/*
 * Wraps Java's Media class as VLCMedia. The public constructor creates a Java media for a LibVLC
 * instance and an Android Uri, AddOption and SetHWDecoderEnabled forward settings to it, and
 * OnReleaseNative fills in VLCObject's release hook. Each method pairs a forwarding call with a
 * cached delegate and an n_ callback, so Java can reach a managed override. MediaPlayer's Media
 * property passes instances of this type in and out.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace VideoLAN {

	// Metadata.xml XPath class reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='Media']"
	[global::Android.Runtime.Register ("org/videolan/libvlc/Media", DoNotGenerateAcw=true)]
	public partial class VLCMedia : global::VideoLAN.VLCObject {

		/// <summary>
		/// The JNI class name is org/videolan/libvlc/Media, not VLCMedia; every method id below is
		/// resolved on that class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/videolan/libvlc/Media", typeof (VLCMedia));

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

		protected VLCMedia (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='Media']/constructor[@name='Media' and count(parameter)=2 and parameter[1][@type='org.videolan.libvlc.LibVLC'] and parameter[2][@type='android.net.Uri']]"
		[Register (".ctor", "(Lorg/videolan/libvlc/LibVLC;Landroid/net/Uri;)V", "")]
		public unsafe VLCMedia (global::VideoLAN.LibVLC p0, global::Android.Net.Uri p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a Java object is already attached, so one wrapper never gets two
			// Java media.
			if (Handle != IntPtr.Zero)
				return;

			var __args = stackalloc JniArgumentValue [2];
			// Either argument may be null, and it then reaches Java as null.
			__args [0] = new JniArgumentValue (p0 is null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JniArgumentValue (p1 is null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			// The signature string must match the Java constructor exactly and in this order:
			// LibVLC first, then Uri.
			var __r = _members.InstanceMethods.StartCreateInstance ("(Lorg/videolan/libvlc/LibVLC;Landroid/net/Uri;)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Lorg/videolan/libvlc/LibVLC;Landroid/net/Uri;)V", this, __args);
			// Both wrappers are kept alive past the Java call, since only their raw handles were
			// passed.
			global::System.GC.KeepAlive (p0);
			global::System.GC.KeepAlive (p1);
		}

		static Delegate? cb_addOption_Ljava_lang_String_;
		static Delegate GetAddOption_Ljava_lang_String_Handler ()
		{
			if (cb_addOption_Ljava_lang_String_ is null)
				cb_addOption_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AddOption_Ljava_lang_String_);
			return cb_addOption_Ljava_lang_String_;
		}

		static void n_AddOption_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::VideoLAN.VLCMedia __this = global::Java.Lang.Object.GetObject<global::VideoLAN.VLCMedia> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Reads the Java string into a managed string without deleting the caller's reference;
			// a null Java string gives null.
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AddOption (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='Media']/method[@name='addOption' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("addOption", "(Ljava/lang/String;)V", "GetAddOption_Ljava_lang_String_Handler")]
		public virtual unsafe void AddOption (string? p0)
		{
			const string __id = "addOption.(Ljava/lang/String;)V";
			// NewString makes a Java string as a local reference. It is created before the try, so
			// the finally always has a value to delete.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_p0);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				// Runs even if the Java call throws, so repeated AddOption calls do not pile up
				// local references in the JNI frame.
				JNIEnv.DeleteLocalRef (native_p0);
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
			global::VideoLAN.VLCMedia __this = global::Java.Lang.Object.GetObject<global::VideoLAN.VLCMedia> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnReleaseNative ();
		}

		[Register ("onReleaseNative", "()V", "GetOnReleaseNativeHandler")]
		protected override unsafe void OnReleaseNative ()
		{
			const string __id = "onReleaseNative.()V";
			
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		static Delegate? cb_setHWDecoderEnabled_ZZ;
		static Delegate GetSetHWDecoderEnabled_ZZHandler ()
		{
			if (cb_setHWDecoderEnabled_ZZ is null)
				cb_setHWDecoderEnabled_ZZ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZZ_V) n_SetHWDecoderEnabled_ZZ);
			return cb_setHWDecoderEnabled_ZZ;
		}

		/// <summary>
		/// The two flags arrive in Java's order and are passed on in the same order.
		/// </summary>
		static void n_SetHWDecoderEnabled_ZZ (IntPtr jnienv, IntPtr native__this, bool p0, bool p1)
		{
			global::VideoLAN.VLCMedia __this = global::Java.Lang.Object.GetObject<global::VideoLAN.VLCMedia> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetHWDecoderEnabled (p0, p1);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='Media']/method[@name='setHWDecoderEnabled' and count(parameter)=2 and parameter[1][@type='boolean'] and parameter[2][@type='boolean']]"
		[Register ("setHWDecoderEnabled", "(ZZ)V", "GetSetHWDecoderEnabled_ZZHandler")]
		public virtual unsafe void SetHWDecoderEnabled (bool p0, bool p1)
		{
			const string __id = "setHWDecoderEnabled.(ZZ)V";
			
			var __args = stackalloc JniArgumentValue [2];
			// Order matters: p0 and p1 fill the two boolean slots of (ZZ)V by position, so
			// swapping them swaps the settings.
			__args [0] = new JniArgumentValue (p0);
			__args [1] = new JniArgumentValue (p1);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}
	}
}
