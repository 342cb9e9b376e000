/*
 * Lets managed code drive a Java object that implements the libvlc IVLCVout interface through JNI,
 * and lets Java reach a managed IVLCVout implementation through the static n_ methods.
 * Construction checks the handle's Java type, then keeps a global reference to the object's own
 * class. Every outgoing call lazily looks up its Java method ID against that class, caches it in a
 * per-instance field, packs its arguments into a stack array and invokes it. Each incoming path
 * builds its delegate once, caches it statically, and turns JNI handles into managed wrappers
 * before calling the interface method; Dispose releases the class reference.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace VideoLAN
{
	/// <summary>
	/// Wraps a Java IVLCVout (the player's video output) so managed code can call it through the
	/// interface.
	/// </summary>
	[global::Android.Runtime.Register ("org/videolan/libvlc/IVLCVout", DoNotGenerateAcw=true)]
	internal partial class IVLCVoutInvoker : global::Java.Lang.Object, IVLCVout {

		/// <summary>
		/// Binds the Java interface name to this managed type; it supplies JniPeerMembers,
		/// ThresholdType and the static interface class handle used by Validate.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/videolan/libvlc/IVLCVout", typeof (IVLCVoutInvoker));

		/// <summary>
		/// Handle of the IVLCVout interface class itself, as opposed to class_ref, which is the
		/// wrapped object's concrete class; only Validate reads it, for the instance-of check.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports the wrapped object's concrete runtime class (class_ref) rather than the
		/// interface; the value is zero after Dispose.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global JNI reference to the wrapped object's class, created in the constructor and
		/// released in Dispose; every id_ field is looked up against it, so method calls need it to
		/// be non-zero. A global rather than a local reference is kept because local references
		/// stop being valid once the current JNI frame returns.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the managed wrapper for a Java handle; transfer says whether the wrapper takes
		/// ownership of the passed reference or leaves it with the caller.
		/// </summary>
		public static IVLCVout? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IVLCVout> (handle, transfer);
		}

		/// <summary>
		/// Runs as the base-constructor argument, so a handle whose Java object does not implement
		/// IVLCVout throws InvalidCastException, naming the object's actual class, before any
		/// wrapper state exists. JNI counts a null reference as an instance of every class, so a
		/// zero handle passes this check.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "org.videolan.libvlc.IVLCVout"));
			return handle;
		}

		/// <summary>
		/// Deletes the global class reference before handing off to the base class, and zeroes the
		/// field so that a second Dispose skips the delete instead of freeing the same reference
		/// twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Validate runs first, then the base constructor stores the handle, which is why this body
		/// can read Handle to find the object's class.
		/// </summary>
		public IVLCVoutInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass ((this).Handle);
			// GetObjectClass returns a local reference; it is promoted to a global one that
			// outlives this call, and the local one is deleted right away so local references do
			// not pile up in the current JNI frame.
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}


		/// <summary>
		/// Created once on first request and kept in a static field, so one delegate serves every
		/// instance and stays reachable, not collected, while Java may still call through it; the
		/// same pattern repeats for each method below.
		/// </summary>
		static Delegate? cb_addCallback_Lorg_videolan_libvlc_IVLCVout_Callback_;
		static Delegate GetAddCallback_Lorg_videolan_libvlc_IVLCVout_Callback_Handler ()
		{
			// The delegate type mirrors n_AddCallback's parameters: the JNI environment, the Java
			// target and one object argument, with no result.
			if (cb_addCallback_Lorg_videolan_libvlc_IVLCVout_Callback_ is null)
				cb_addCallback_Lorg_videolan_libvlc_IVLCVout_Callback_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AddCallback_Lorg_videolan_libvlc_IVLCVout_Callback_);
			return cb_addCallback_Lorg_videolan_libvlc_IVLCVout_Callback_;
		}

		/// <summary>
		/// Java-to-managed path: finds the managed IVLCVout behind the Java target and forwards the
		/// call. DoNotTransfer is used because both handles are references owned by the JNI caller,
		/// so the wrappers must not delete them.
		/// </summary>
		static void n_AddCallback_Lorg_videolan_libvlc_IVLCVout_Callback_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// p0 becomes null when Java passed null, and it is forwarded unchanged.
			var p0 = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVoutCallback> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AddCallback (p0);
		}

		/// <summary>
		/// Per-instance cache of the Java method ID, where zero means not yet looked up. The ID
		/// comes from class_ref, and the global reference keeps that class loaded, so the ID stays
		/// valid until Dispose.
		/// </summary>
		IntPtr id_addCallback_Lorg_videolan_libvlc_IVLCVout_Callback_;
		public unsafe void AddCallback (global::VideoLAN.IVLCVoutCallback p0)
		{
			// The descriptor must match the Java method exactly: the $ marks Callback as a nested
			// type of IVLCVout, and V means a void result. A mismatch makes the lookup fail. Two
			// threads racing here both look up and store the same ID.
			if (id_addCallback_Lorg_videolan_libvlc_IVLCVout_Callback_ == IntPtr.Zero)
				id_addCallback_Lorg_videolan_libvlc_IVLCVout_Callback_ = JNIEnv.GetMethodID (class_ref, "addCallback", "(Lorg/videolan/libvlc/IVLCVout$Callback;)V");
			// One argument slot on the stack, freed when the method returns; JNI reads the
			// arguments only during the call.
			JValue* __args = stackalloc JValue [1];
			// A null callback becomes a zero handle, which Java receives as null. A non-null
			// argument must be a Java.Lang.Object subclass, or the cast throws
			// InvalidCastException, because only those carry a JNI handle.
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			// Calls through the wrapped object's own handle, so Java's normal virtual dispatch
			// picks the implementation.
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_addCallback_Lorg_videolan_libvlc_IVLCVout_Callback_, __args);
		}

		static Delegate? cb_areViewsAttached;
		static Delegate GetAreViewsAttachedHandler ()
		{
			// _PP_Z: the environment and the target only, with a Z (boolean) result, matching
			// n_AreViewsAttached.
			if (cb_areViewsAttached is null)
				cb_areViewsAttached = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_AreViewsAttached);
			return cb_areViewsAttached;
		}

		static bool n_AreViewsAttached (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The managed result goes back to Java as its boolean return value.
			return __this.AreViewsAttached ();
		}

		IntPtr id_areViewsAttached;
		public unsafe bool AreViewsAttached ()
		{
			// ()Z: no arguments and a boolean result, which CallBooleanMethod returns as a bool.
			if (id_areViewsAttached == IntPtr.Zero)
				id_areViewsAttached = JNIEnv.GetMethodID (class_ref, "areViewsAttached", "()Z");
			return JNIEnv.CallBooleanMethod (((global::Java.Lang.Object) this).Handle, id_areViewsAttached);
		}

		static Delegate? cb_attachViews;
		static Delegate GetAttachViewsHandler ()
		{
			if (cb_attachViews is null)
				cb_attachViews = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_AttachViews);
			return cb_attachViews;
		}

		static void n_AttachViews (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.AttachViews ();
		}

		/// <summary>
		/// This overload and the one taking a listener share the Java name attachViews; only the
		/// descriptor tells them apart, so each keeps its own ID field.
		/// </summary>
		IntPtr id_attachViews;
		public unsafe void AttachViews ()
		{
			// ()V: no arguments and no result, so no argument array is built.
			if (id_attachViews == IntPtr.Zero)
				id_attachViews = JNIEnv.GetMethodID (class_ref, "attachViews", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_attachViews);
		}

		static Delegate? cb_attachViews_Lorg_videolan_libvlc_IVLCVout_OnNewVideoLayoutListener_;
		static Delegate GetAttachViews_Lorg_videolan_libvlc_IVLCVout_OnNewVideoLayoutListener_Handler ()
		{
			if (cb_attachViews_Lorg_videolan_libvlc_IVLCVout_OnNewVideoLayoutListener_ is null)
				cb_attachViews_Lorg_videolan_libvlc_IVLCVout_OnNewVideoLayoutListener_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_AttachViews_Lorg_videolan_libvlc_IVLCVout_OnNewVideoLayoutListener_);
			return cb_attachViews_Lorg_videolan_libvlc_IVLCVout_OnNewVideoLayoutListener_;
		}

		static void n_AttachViews_Lorg_videolan_libvlc_IVLCVout_OnNewVideoLayoutListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVoutOnNewVideoLayoutListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AttachViews (p0);
		}

		IntPtr id_attachViews_Lorg_videolan_libvlc_IVLCVout_OnNewVideoLayoutListener_;
		public unsafe void AttachViews (global::VideoLAN.IVLCVoutOnNewVideoLayoutListener p0)
		{
			// Same Java name as the parameterless overload; the descriptor selects the one taking
			// an OnNewVideoLayoutListener, a nested type of IVLCVout.
			if (id_attachViews_Lorg_videolan_libvlc_IVLCVout_OnNewVideoLayoutListener_ == IntPtr.Zero)
				id_attachViews_Lorg_videolan_libvlc_IVLCVout_OnNewVideoLayoutListener_ = JNIEnv.GetMethodID (class_ref, "attachViews", "(Lorg/videolan/libvlc/IVLCVout$OnNewVideoLayoutListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_attachViews_Lorg_videolan_libvlc_IVLCVout_OnNewVideoLayoutListener_, __args);
		}

		static Delegate? cb_detachViews;
		static Delegate GetDetachViewsHandler ()
		{
			if (cb_detachViews is null)
				cb_detachViews = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_DetachViews);
			return cb_detachViews;
		}

		/// <summary>
		/// Same forwarding as n_AttachViews, with no arguments to convert.
		/// </summary>
		static void n_DetachViews (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.DetachViews ();
		}

		IntPtr id_detachViews;
		public unsafe void DetachViews ()
		{
			if (id_detachViews == IntPtr.Zero)
				id_detachViews = JNIEnv.GetMethodID (class_ref, "detachViews", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_detachViews);
		}

		static Delegate? cb_removeCallback_Lorg_videolan_libvlc_IVLCVout_Callback_;
		static Delegate GetRemoveCallback_Lorg_videolan_libvlc_IVLCVout_Callback_Handler ()
		{
			if (cb_removeCallback_Lorg_videolan_libvlc_IVLCVout_Callback_ is null)
				cb_removeCallback_Lorg_videolan_libvlc_IVLCVout_Callback_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_RemoveCallback_Lorg_videolan_libvlc_IVLCVout_Callback_);
			return cb_removeCallback_Lorg_videolan_libvlc_IVLCVout_Callback_;
		}

		/// <summary>
		/// Mirrors the AddCallback path; the callback handle is wrapped the same way, and a null
		/// callback is passed on as null.
		/// </summary>
		static void n_RemoveCallback_Lorg_videolan_libvlc_IVLCVout_Callback_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVoutCallback> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.RemoveCallback (p0);
		}

		IntPtr id_removeCallback_Lorg_videolan_libvlc_IVLCVout_Callback_;
		public unsafe void RemoveCallback (global::VideoLAN.IVLCVoutCallback p0)
		{
			if (id_removeCallback_Lorg_videolan_libvlc_IVLCVout_Callback_ == IntPtr.Zero)
				id_removeCallback_Lorg_videolan_libvlc_IVLCVout_Callback_ = JNIEnv.GetMethodID (class_ref, "removeCallback", "(Lorg/videolan/libvlc/IVLCVout$Callback;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_removeCallback_Lorg_videolan_libvlc_IVLCVout_Callback_, __args);
		}

		static Delegate? cb_sendMouseEvent_IIII;
		static Delegate GetSendMouseEvent_IIIIHandler ()
		{
			// _PPIIII_V: the environment, the target and four ints, with no result; ints cross JNI
			// as plain values, so n_SendMouseEvent_IIII converts nothing.
			if (cb_sendMouseEvent_IIII is null)
				cb_sendMouseEvent_IIII = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIIII_V) n_SendMouseEvent_IIII);
			return cb_sendMouseEvent_IIII;
		}

		static void n_SendMouseEvent_IIII (IntPtr jnienv, IntPtr native__this, int p0, int p1, int p2, int p3)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SendMouseEvent (p0, p1, p2, p3);
		}

		IntPtr id_sendMouseEvent_IIII;
		public unsafe void SendMouseEvent (int p0, int p1, int p2, int p3)
		{
			if (id_sendMouseEvent_IIII == IntPtr.Zero)
				id_sendMouseEvent_IIII = JNIEnv.GetMethodID (class_ref, "sendMouseEvent", "(IIII)V");
			// Four slots filled in order p0 to p3, matching (IIII) in the descriptor; swapping
			// them would still pass the lookup but send values to the wrong Java parameters.
			JValue* __args = stackalloc JValue [4];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			__args [2] = new JValue (p2);
			__args [3] = new JValue (p3);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_sendMouseEvent_IIII, __args);
		}

		static Delegate? cb_setSubtitlesSurface_Landroid_graphics_SurfaceTexture_;
		static Delegate GetSetSubtitlesSurface_Landroid_graphics_SurfaceTexture_Handler ()
		{
			if (cb_setSubtitlesSurface_Landroid_graphics_SurfaceTexture_ is null)
				cb_setSubtitlesSurface_Landroid_graphics_SurfaceTexture_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetSubtitlesSurface_Landroid_graphics_SurfaceTexture_);
			return cb_setSubtitlesSurface_Landroid_graphics_SurfaceTexture_;
		}

		static void n_SetSubtitlesSurface_Landroid_graphics_SurfaceTexture_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.SurfaceTexture> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetSubtitlesSurface (p0);
		}

		IntPtr id_setSubtitlesSurface_Landroid_graphics_SurfaceTexture_;
		public unsafe void SetSubtitlesSurface (global::Android.Graphics.SurfaceTexture p0)
		{
			// One of two Java overloads named setSubtitlesSurface; this descriptor selects the
			// SurfaceTexture one.
			if (id_setSubtitlesSurface_Landroid_graphics_SurfaceTexture_ == IntPtr.Zero)
				id_setSubtitlesSurface_Landroid_graphics_SurfaceTexture_ = JNIEnv.GetMethodID (class_ref, "setSubtitlesSurface", "(Landroid/graphics/SurfaceTexture;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setSubtitlesSurface_Landroid_graphics_SurfaceTexture_, __args);
		}

		static Delegate? cb_setSubtitlesSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_;
		static Delegate GetSetSubtitlesSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_Handler ()
		{
			// _PPLL_V: the environment, the target and two object handles, with no result.
			if (cb_setSubtitlesSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_ is null)
				cb_setSubtitlesSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_SetSubtitlesSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_);
			return cb_setSubtitlesSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_;
		}

		static void n_SetSubtitlesSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Views.Surface> (native_p0, JniHandleOwnership.DoNotTransfer);
			// The holder arrives as a handle to any Java object implementing SurfaceHolder, so it
			// is wrapped through the ISurfaceHolder interface type.
			var p1 = global::Java.Lang.Object.GetObject<global::Android.Views.ISurfaceHolder> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.SetSubtitlesSurface (p0, p1);
		}

		IntPtr id_setSubtitlesSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_;
		public unsafe void SetSubtitlesSurface (global::Android.Views.Surface? p0, global::Android.Views.ISurfaceHolder? p1)
		{
			if (id_setSubtitlesSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_ == IntPtr.Zero)
				id_setSubtitlesSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_ = JNIEnv.GetMethodID (class_ref, "setSubtitlesSurface", "(Landroid/view/Surface;Landroid/view/SurfaceHolder;)V");
			// Two slots; each argument is checked for null on its own, so either the surface or
			// the holder may be null and reaches Java as null.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			// The holder is typed as an interface, so the cast to Java.Lang.Object succeeds only
			// for implementations that are Java-backed objects.
			__args [1] = new JValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setSubtitlesSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_, __args);
		}

		static Delegate? cb_setSubtitlesView_Landroid_view_SurfaceView_;
		static Delegate GetSetSubtitlesView_Landroid_view_SurfaceView_Handler ()
		{
			if (cb_setSubtitlesView_Landroid_view_SurfaceView_ is null)
				cb_setSubtitlesView_Landroid_view_SurfaceView_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetSubtitlesView_Landroid_view_SurfaceView_);
			return cb_setSubtitlesView_Landroid_view_SurfaceView_;
		}

		static void n_SetSubtitlesView_Landroid_view_SurfaceView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Views.SurfaceView> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetSubtitlesView (p0);
		}

		IntPtr id_setSubtitlesView_Landroid_view_SurfaceView_;
		public unsafe void SetSubtitlesView (global::Android.Views.SurfaceView p0)
		{
			// The SurfaceView and TextureView overloads share the Java name setSubtitlesView and
			// differ only in the descriptor's parameter type.
			if (id_setSubtitlesView_Landroid_view_SurfaceView_ == IntPtr.Zero)
				id_setSubtitlesView_Landroid_view_SurfaceView_ = JNIEnv.GetMethodID (class_ref, "setSubtitlesView", "(Landroid/view/SurfaceView;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setSubtitlesView_Landroid_view_SurfaceView_, __args);
		}

		static Delegate? cb_setSubtitlesView_Landroid_view_TextureView_;
		static Delegate GetSetSubtitlesView_Landroid_view_TextureView_Handler ()
		{
			if (cb_setSubtitlesView_Landroid_view_TextureView_ is null)
				cb_setSubtitlesView_Landroid_view_TextureView_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetSubtitlesView_Landroid_view_TextureView_);
			return cb_setSubtitlesView_Landroid_view_TextureView_;
		}

		static void n_SetSubtitlesView_Landroid_view_TextureView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Views.TextureView> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetSubtitlesView (p0);
		}

		IntPtr id_setSubtitlesView_Landroid_view_TextureView_;
		public unsafe void SetSubtitlesView (global::Android.Views.TextureView p0)
		{
			if (id_setSubtitlesView_Landroid_view_TextureView_ == IntPtr.Zero)
				id_setSubtitlesView_Landroid_view_TextureView_ = JNIEnv.GetMethodID (class_ref, "setSubtitlesView", "(Landroid/view/TextureView;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setSubtitlesView_Landroid_view_TextureView_, __args);
		}

		static Delegate? cb_setVideoSurface_Landroid_graphics_SurfaceTexture_;
		static Delegate GetSetVideoSurface_Landroid_graphics_SurfaceTexture_Handler ()
		{
			if (cb_setVideoSurface_Landroid_graphics_SurfaceTexture_ is null)
				cb_setVideoSurface_Landroid_graphics_SurfaceTexture_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetVideoSurface_Landroid_graphics_SurfaceTexture_);
			return cb_setVideoSurface_Landroid_graphics_SurfaceTexture_;
		}

		static void n_SetVideoSurface_Landroid_graphics_SurfaceTexture_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.SurfaceTexture> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetVideoSurface (p0);
		}

		IntPtr id_setVideoSurface_Landroid_graphics_SurfaceTexture_;
		public unsafe void SetVideoSurface (global::Android.Graphics.SurfaceTexture p0)
		{
			// Mirrors SetSubtitlesSurface(SurfaceTexture) but resolves setVideoSurface, with its
			// own cached ID.
			if (id_setVideoSurface_Landroid_graphics_SurfaceTexture_ == IntPtr.Zero)
				id_setVideoSurface_Landroid_graphics_SurfaceTexture_ = JNIEnv.GetMethodID (class_ref, "setVideoSurface", "(Landroid/graphics/SurfaceTexture;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setVideoSurface_Landroid_graphics_SurfaceTexture_, __args);
		}

		static Delegate? cb_setVideoSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_;
		static Delegate GetSetVideoSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_Handler ()
		{
			if (cb_setVideoSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_ is null)
				cb_setVideoSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_SetVideoSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_);
			return cb_setVideoSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_;
		}

		static void n_SetVideoSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Views.Surface> (native_p0, JniHandleOwnership.DoNotTransfer);
			var p1 = global::Java.Lang.Object.GetObject<global::Android.Views.ISurfaceHolder> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.SetVideoSurface (p0, p1);
		}

		IntPtr id_setVideoSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_;
		/// <summary>
		/// Parameters are marked nullable here, unlike the single-argument overloads, which pass
		/// null as a zero handle just the same.
		/// </summary>
		public unsafe void SetVideoSurface (global::Android.Views.Surface? p0, global::Android.Views.ISurfaceHolder? p1)
		{
			if (id_setVideoSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_ == IntPtr.Zero)
				id_setVideoSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_ = JNIEnv.GetMethodID (class_ref, "setVideoSurface", "(Landroid/view/Surface;Landroid/view/SurfaceHolder;)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setVideoSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_, __args);
		}

		static Delegate? cb_setVideoView_Landroid_view_SurfaceView_;
		static Delegate GetSetVideoView_Landroid_view_SurfaceView_Handler ()
		{
			if (cb_setVideoView_Landroid_view_SurfaceView_ is null)
				cb_setVideoView_Landroid_view_SurfaceView_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetVideoView_Landroid_view_SurfaceView_);
			return cb_setVideoView_Landroid_view_SurfaceView_;
		}

		static void n_SetVideoView_Landroid_view_SurfaceView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Views.SurfaceView> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetVideoView (p0);
		}

		IntPtr id_setVideoView_Landroid_view_SurfaceView_;
		public unsafe void SetVideoView (global::Android.Views.SurfaceView p0)
		{
			// The descriptor names the exact view class, so the SurfaceView and TextureView
			// overloads each resolve their own Java method.
			if (id_setVideoView_Landroid_view_SurfaceView_ == IntPtr.Zero)
				id_setVideoView_Landroid_view_SurfaceView_ = JNIEnv.GetMethodID (class_ref, "setVideoView", "(Landroid/view/SurfaceView;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setVideoView_Landroid_view_SurfaceView_, __args);
		}

		static Delegate? cb_setVideoView_Landroid_view_TextureView_;
		static Delegate GetSetVideoView_Landroid_view_TextureView_Handler ()
		{
			if (cb_setVideoView_Landroid_view_TextureView_ is null)
				cb_setVideoView_Landroid_view_TextureView_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetVideoView_Landroid_view_TextureView_);
			return cb_setVideoView_Landroid_view_TextureView_;
		}

		static void n_SetVideoView_Landroid_view_TextureView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var p0 = global::Java.Lang.Object.GetObject<global::Android.Views.TextureView> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetVideoView (p0);
		}

		IntPtr id_setVideoView_Landroid_view_TextureView_;
		public unsafe void SetVideoView (global::Android.Views.TextureView p0)
		{
			if (id_setVideoView_Landroid_view_TextureView_ == IntPtr.Zero)
				id_setVideoView_Landroid_view_TextureView_ = JNIEnv.GetMethodID (class_ref, "setVideoView", "(Landroid/view/TextureView;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setVideoView_Landroid_view_TextureView_, __args);
		}

		static Delegate? cb_setWindowSize_II;
		static Delegate GetSetWindowSize_IIHandler ()
		{
			// _PPII_V: the environment, the target and two ints, with no result.
			if (cb_setWindowSize_II is null)
				cb_setWindowSize_II = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPII_V) n_SetWindowSize_II);
			return cb_setWindowSize_II;
		}

		static void n_SetWindowSize_II (IntPtr jnienv, IntPtr native__this, int p0, int p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::VideoLAN.IVLCVout> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetWindowSize (p0, p1);
		}

		IntPtr id_setWindowSize_II;
		public unsafe void SetWindowSize (int p0, int p1)
		{
			if (id_setWindowSize_II == IntPtr.Zero)
				id_setWindowSize_II = JNIEnv.GetMethodID (class_ref, "setWindowSize", "(II)V");
			// Two int slots in order p0 then p1, matching (II); the values go to Java unchanged,
			// with no range check here.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setWindowSize_II, __args);
		}
	}
}
