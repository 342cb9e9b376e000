/*
 * Wraps the Java MediaPlayer class. The public constructor creates a Java player bound to a LibVLC
 * instance, and each property or method forwards to the Java method of the same name through the
 * shared _members lookup. Each member also has a static pair, a cached delegate and an n_
 * function, that lets Java call into a managed override in a subclass. Media objects cross the
 * boundary as VLCMedia wrappers, and the video output crosses as an IVLCVout wrapper.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace VideoLAN {

	// Metadata.xml XPath class reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaPlayer']"
	[global::Android.Runtime.Register ("org/videolan/libvlc/MediaPlayer", DoNotGenerateAcw=true)]
	public partial class MediaPlayer : global::VideoLAN.VLCObject {

		/// <summary>
		/// Resolves methods by "name.signature" ids on the Java class. It is shared by every
		/// instance, so it holds no per-player state.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/videolan/libvlc/MediaPlayer", typeof (MediaPlayer));

		/// <summary>
		/// Hides VLCObject's class_ref, so code in this assembly gets this class's Java reference
		/// rather than the base's.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Lets the shared invoke helpers resolve calls against this type's members instead of the
		/// base class's.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Both properties report this class's own Java class and managed type, so a subclass that
		/// inherits them still reports MediaPlayer.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Makes a managed wrapper around a Java player that already exists, such as one handed
		/// over from Java, instead of creating a new Java object.
		/// </summary>
		protected MediaPlayer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaPlayer']/constructor[@name='MediaPlayer' and count(parameter)=1 and parameter[1][@type='org.videolan.libvlc.LibVLC']]"
		[Register (".ctor", "(Lorg/videolan/libvlc/LibVLC;)V", "")]
		public unsafe MediaPlayer (global::VideoLAN.LibVLC p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Returns early when a Java object is already attached to this wrapper, so each
			// wrapper is bound to only one Java player.
			if (Handle != IntPtr.Zero)
				return;

			var __args = stackalloc JniArgumentValue [1];
			// A null LibVLC reaches the Java constructor as a null reference.
			__args [0] = new JniArgumentValue (p0 is null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			// StartCreateInstance and FinishCreateInstance together create and construct the Java
			// object, and GetType() lets a managed subclass have its own Java peer class used.
			// SetHandle sits between them, so the wrapper already owns the new reference before
			// construction finishes.
			var __r = _members.InstanceMethods.StartCreateInstance ("(Lorg/videolan/libvlc/LibVLC;)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Lorg/videolan/libvlc/LibVLC;)V", this, __args);
			// p0 was passed only as a raw handle. This keeps the managed LibVLC wrapper from being
			// collected, and its Java reference released, before the Java call has used it.
			global::System.GC.KeepAlive (p0);
		}

		/// <summary>
		/// The delegate is created once and kept in a static field, so the function pointer given
		/// to Java stays reachable while Java may call it.
		/// </summary>
		static Delegate? cb_isPlaying;
		/// <summary>
		/// This method is named as the handler in IsPlaying's Register attribute; the runtime gets
		/// the callback from it when connecting Java's isPlaying to a managed override.
		/// </summary>
		static Delegate GetIsPlayingHandler ()
		{
			if (cb_isPlaying is null)
				cb_isPlaying = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsPlaying);
			return cb_isPlaying;
		}

		/// <summary>
		/// Entry point from Java. It finds the managed wrapper for the Java this without taking
		/// over that reference, which belongs to the caller's JNI frame, and reads the virtual
		/// property so an override in a subclass answers.
		/// </summary>
		static bool n_IsPlaying (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.MediaPlayer __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaPlayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsPlaying;
		}

		public virtual unsafe bool IsPlaying {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaPlayer']/method[@name='isPlaying' and count(parameter)=0]"
			[Register ("isPlaying", "()Z", "GetIsPlayingHandler")]
			get {
				const string __id = "isPlaying.()Z";
				
				// Calls isPlaying as a Java virtual call, so an override in the object's Java
				// class is what runs.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
		}

		static Delegate? cb_getMedia;
		static Delegate GetGetMediaHandler ()
		{
			if (cb_getMedia is null)
				cb_getMedia = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetMedia);
			return cb_getMedia;
		}

		static IntPtr n_GetMedia (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.MediaPlayer __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaPlayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Hands the result back as a new local reference, which the Java caller's frame then
			// owns.
			return JNIEnv.ToLocalJniHandle (__this.Media);
		}

		static Delegate? cb_setMedia_Lorg_videolan_libvlc_Media_;
		static Delegate GetSetMedia_Lorg_videolan_libvlc_Media_Handler ()
		{
			if (cb_setMedia_Lorg_videolan_libvlc_Media_ is null)
				cb_setMedia_Lorg_videolan_libvlc_Media_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetMedia_Lorg_videolan_libvlc_Media_);
			return cb_setMedia_Lorg_videolan_libvlc_Media_;
		}

		static void n_SetMedia_Lorg_videolan_libvlc_Media_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::VideoLAN.MediaPlayer __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaPlayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The Media argument may be null; GetObject then yields null and the managed setter
			// receives it as is.
			global::VideoLAN.VLCMedia? p0 = global::Java.Lang.Object.GetObject<global::VideoLAN.VLCMedia> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Media = p0;
		}

		public virtual unsafe global::VideoLAN.VLCMedia? Media {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaPlayer']/method[@name='getMedia' and count(parameter)=0]"
			[Register ("getMedia", "()Lorg/videolan/libvlc/Media;", "GetGetMediaHandler")]
			get {
				const string __id = "getMedia.()Lorg/videolan/libvlc/Media;";
				
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef gives the returned local reference to the lookup, which
				// releases it. A null Java result becomes null here, and a non-null one is wrapped
				// as VLCMedia, the managed name for Java's Media.
				return global::Java.Lang.Object.GetObject<global::VideoLAN.VLCMedia> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaPlayer']/method[@name='setMedia' and count(parameter)=1 and parameter[1][@type='org.videolan.libvlc.Media']]"
			[Register ("setMedia", "(Lorg/videolan/libvlc/Media;)V", "GetSetMedia_Lorg_videolan_libvlc_Media_Handler")]
			set {
				const string __id = "setMedia.(Lorg/videolan/libvlc/Media;)V";
				
				var __args = stackalloc JniArgumentValue [1];
				// A null value is sent to Java's setMedia as a null reference.
				__args [0] = new JniArgumentValue (value is null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// As in the constructor, this keeps the value's wrapper alive until Java has
				// received its handle.
				global::System.GC.KeepAlive (value);
			}
		}

		static Delegate? cb_getPlayerState;
		static Delegate GetGetPlayerStateHandler ()
		{
			if (cb_getPlayerState is null)
				cb_getPlayerState = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetPlayerState);
			return cb_getPlayerState;
		}

		static int n_GetPlayerState (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.MediaPlayer __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaPlayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The int is passed through unchanged; its meaning comes from the Java player's state
			// values.
			return __this.PlayerState;
		}

		public virtual unsafe int PlayerState {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaPlayer']/method[@name='getPlayerState' and count(parameter)=0]"
			[Register ("getPlayerState", "()I", "GetGetPlayerStateHandler")]
			get {
				const string __id = "getPlayerState.()I";
				
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				return __rm;
			}
		}

		static Delegate? cb_getVLCVout;
		static Delegate GetGetVLCVoutHandler ()
		{
			if (cb_getVLCVout is null)
				cb_getVLCVout = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetVLCVout);
			return cb_getVLCVout;
		}

		static IntPtr n_GetVLCVout (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.MediaPlayer __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaPlayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Uses the same return path as getMedia: a fresh local reference owned by the Java
			// caller.
			return JNIEnv.ToLocalJniHandle (__this.VLCVout);
		}

		public virtual unsafe global::VideoLAN.IVLCVout? VLCVout {
			// Metadata.xml XPath method reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaPlayer']/method[@name='getVLCVout' and count(parameter)=0]"
			[Register ("getVLCVout", "()Lorg/videolan/libvlc/IVLCVout;", "GetGetVLCVoutHandler")]
			get {
				const string __id = "getVLCVout.()Lorg/videolan/libvlc/IVLCVout;";
				
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// The result is wrapped as the IVLCVout interface type, not a concrete class, and
				// is null when Java returns null.
				return global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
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
			// Lets Java's release path reach a managed subclass that overrides OnReleaseNative
			// again.
			global::VideoLAN.MediaPlayer __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaPlayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnReleaseNative ();
		}

		/// <summary>
		/// Fills in VLCObject's abstract hook by calling Java's onReleaseNative.
		/// </summary>
		[Register ("onReleaseNative", "()V", "GetOnReleaseNativeHandler")]
		protected override unsafe void OnReleaseNative ()
		{
			const string __id = "onReleaseNative.()V";
			
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		static Delegate? cb_play;
		static Delegate GetPlayHandler ()
		{
			if (cb_play is null)
				cb_play = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Play);
			return cb_play;
		}

		static void n_Play (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.MediaPlayer __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaPlayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Play ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaPlayer']/method[@name='play' and count(parameter)=0]"
		[Register ("play", "()V", "GetPlayHandler")]
		public virtual unsafe void Play ()
		{
			const string __id = "play.()V";
			
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		static Delegate? cb_setVideoTrackEnabled_Z;
		static Delegate GetSetVideoTrackEnabled_ZHandler ()
		{
			if (cb_setVideoTrackEnabled_Z is null)
				cb_setVideoTrackEnabled_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_SetVideoTrackEnabled_Z);
			return cb_setVideoTrackEnabled_Z;
		}

		/// <summary>
		/// Java passes its boolean directly as the third argument, so no conversion is needed
		/// before the managed call.
		/// </summary>
		static void n_SetVideoTrackEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::VideoLAN.MediaPlayer __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaPlayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetVideoTrackEnabled (p0);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaPlayer']/method[@name='setVideoTrackEnabled' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setVideoTrackEnabled", "(Z)V", "GetSetVideoTrackEnabled_ZHandler")]
		public virtual unsafe void SetVideoTrackEnabled (bool p0)
		{
			const string __id = "setVideoTrackEnabled.(Z)V";
			
			var __args = stackalloc JniArgumentValue [1];
			// The bool is marshalled as a JNI boolean to match the (Z)V signature.
			__args [0] = new JniArgumentValue (p0);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
		}

		static Delegate? cb_stop;
		static Delegate GetStopHandler ()
		{
			if (cb_stop is null)
				cb_stop = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Stop);
			return cb_stop;
		}

		static void n_Stop (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.MediaPlayer __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaPlayer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Stop ();
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaPlayer']/method[@name='stop' and count(parameter)=0]"
		[Register ("stop", "()V", "GetStopHandler")]
		public virtual unsafe void Stop ()
		{
			const string __id = "stop.()V";
			
			// Like Play, this is a no-argument Java virtual call; no managed state changes here.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}
	}
}
