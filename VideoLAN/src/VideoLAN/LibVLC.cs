/*
 * Wraps the Java class org/videolan/libvlc/LibVLC for .NET code and passes each call to the Java
 * object through JNI. Every call goes through the static _members table, which is tied to the Java
 * class name. Calls run in two directions. The public and protected methods call into Java by
 * method name and signature. The static n_ methods let Java call back into the .NET object; they
 * are reached through the Get...Handler methods named in the Register attributes. Constructors
 * create the Java object and bind its handle to this instance, and the nested Event type wraps
 * LibVLC$Event in the same way.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace VideoLAN
{
	[global::Android.Runtime.Register ("org/videolan/libvlc/LibVLC", DoNotGenerateAcw=true)]
	public class LibVLC : global::VideoLAN.VLCObject {
		/// <summary>
		/// Each delegate is built on the first handler lookup and then cached, so later lookups for
		/// the same Java method reuse one wrapper.
		/// </summary>
		static Delegate cb_isReleased;
		static Delegate cb_changeset;
		static Delegate cb_compiler;
		static Delegate cb_onEventNative_IJJF;
		static Delegate cb_onReleaseNative;
		static Delegate cb_setUserAgent_Ljava_lang_String_Ljava_lang_String_;
		static Delegate cb_version;
		/// <summary>
		/// JNI class handle for LibVLC, taken from the same _members table that every call below
		/// uses.
		/// </summary>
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
		/// Wraps an existing Java reference; transfer says whether this object takes ownership of
		/// that reference or leaves it with the caller.
		/// </summary>
		protected LibVLC (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;Ljava/util/ArrayList;)V", "")]
		public unsafe LibVLC (global::Android.Content.Context? p0, global::System.Collections.Generic.IList<string?>? p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle means a Java object is already bound to this instance, so creating
			// another would leave two Java objects behind one .NET object.
			if (Handle != IntPtr.Zero)
				return;

			// The list is copied into a Java list local reference for the ArrayList parameter; the
			// finally block deletes it because the JNI call does not consume it.
			IntPtr native_p1 = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (native_p1);
				// StartCreateInstance allocates the Java object, SetHandle binds it, and only then
				// does FinishCreateInstance run the Java constructor. This order lets any call
				// back from that constructor find this instance.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;Ljava/util/ArrayList;)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;Ljava/util/ArrayList;)V", this, __args);
			} finally {
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p1);
				// Keeps the arguments reachable until the JNI call has returned, so their Java
				// handles stay valid throughout it.
				GC.KeepAlive (p0);
				GC.KeepAlive (p1);
			}
		}

		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe LibVLC (global::Android.Content.Context? p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// Same create-bind-finish sequence as the list constructor, with only the context as
			// an argument.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			GC.KeepAlive (p0);
		}

		static Delegate GetIsReleasedHandler ()
		{
			if (cb_isReleased == null)
				cb_isReleased = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsReleased);
			return cb_isReleased;
		}

		/// <summary>
		/// Entry point for Java. It finds the .NET object for the Java reference without taking
		/// ownership of that reference, then reads the property, which a .NET subclass may
		/// override.
		/// </summary>
		static bool n_IsReleased (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.LibVLC __this = global::Java.Lang.Object.GetObject<global::VideoLAN.LibVLC> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsReleased;
		}
		public override unsafe bool IsReleased {
			[global::Android.Runtime.Register ("isReleased", "()Z", "GetIsReleasedHandler")]
			get {
				const string __id = "isReleased.()Z";
				
				// The call is virtual, so an override in a Java subclass is the one that runs.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
		}

		static Delegate GetChangesetHandler ()
		{
			if (cb_changeset == null)
				cb_changeset = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Changeset);
			return cb_changeset;
		}

		static IntPtr n_Changeset (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.LibVLC __this = global::Java.Lang.Object.GetObject<global::VideoLAN.LibVLC> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Turns the .NET result into a new Java string reference that is handed back to the
			// Java caller.
			return JNIEnv.NewString (__this.Changeset ());
		}

		[global::Android.Runtime.Register ("changeset", "()Ljava/lang/String;", "GetChangesetHandler")]
		public virtual unsafe global::System.String? Changeset ()
		{
			const string __id = "changeset.()Ljava/lang/String;";
			
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			// TransferLocalRef lets GetString read the returned Java string and then free its
			// local reference.
			return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		static Delegate GetCompilerHandler ()
		{
			if (cb_compiler == null)
				cb_compiler = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Compiler);
			return cb_compiler;
		}

		static IntPtr n_Compiler (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.LibVLC __this = global::Java.Lang.Object.GetObject<global::VideoLAN.LibVLC> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.Compiler ());
		}

		[global::Android.Runtime.Register ("compiler", "()Ljava/lang/String;", "GetCompilerHandler")]
		public virtual unsafe global::System.String? Compiler ()
		{
			const string __id = "compiler.()Ljava/lang/String;";
			
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}


		[global::Android.Runtime.Register ("loadLibraries", "()V", "")]
		public static unsafe void LoadLibraries ()
		{
			const string __id = "loadLibraries.()V";
			
			// Static and registered with no handler, so Java has no path to call back into .NET
			// for this method.
			_members.StaticMethods.InvokeVoidMethod (__id, null);
		}

		static Delegate GetOnEventNative_IJJFHandler ()
		{
			if (cb_onEventNative_IJJF == null)
				cb_onEventNative_IJJF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIJJF_L) n_OnEventNative_IJJF);
			return cb_onEventNative_IJJF;
		}

		/// <summary>
		/// The primitive arguments pass through unchanged. The Event the method returns becomes a
		/// local JNI handle for Java.
		/// </summary>
		static IntPtr n_OnEventNative_IJJF (IntPtr jnienv, IntPtr native__this, int p0, long p1, long p2, float p3)
		{
			global::VideoLAN.LibVLC __this = global::Java.Lang.Object.GetObject<global::VideoLAN.LibVLC> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.OnEventNative (p0, p1, p2, p3));
		}

		[global::Android.Runtime.Register ("onEventNative", "(IJJF)Lorg/videolan/libvlc/LibVLC$Event;", "GetOnEventNative_IJJFHandler")]
		protected virtual unsafe global::VideoLAN.LibVLC.Event? OnEventNative (int p0, long p1, long p2, float p3)
		{
			const string __id = "onEventNative.(IJJF)Lorg/videolan/libvlc/LibVLC$Event;";
			
			// Arguments are filled in the order of the signature: int, long, long, float.
			JniArgumentValue* __args = stackalloc JniArgumentValue [4];
			__args [0] = new JniArgumentValue (p0);
			__args [1] = new JniArgumentValue (p1);
			__args [2] = new JniArgumentValue (p2);
			__args [3] = new JniArgumentValue (p3);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args);
			// Wraps the returned reference as an Event and takes over its local reference; a null
			// Java result gives null.
			return global::Java.Lang.Object.GetObject<global::VideoLAN.LibVLC.Event> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		static Delegate GetOnReleaseNativeHandler ()
		{
			if (cb_onReleaseNative == null)
				cb_onReleaseNative = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnReleaseNative);
			return cb_onReleaseNative;
		}

		static void n_OnReleaseNative (IntPtr jnienv, IntPtr native__this)
		{
			// Runs the OnReleaseNative override, which by default calls the Java method of the
			// same name.
			global::VideoLAN.LibVLC __this = global::Java.Lang.Object.GetObject<global::VideoLAN.LibVLC> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.OnReleaseNative ();
		}

		[global::Android.Runtime.Register ("onReleaseNative", "()V", "GetOnReleaseNativeHandler")]
		protected override unsafe void OnReleaseNative ()
		{
			const string __id = "onReleaseNative.()V";
			
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		static Delegate GetSetUserAgent_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_setUserAgent_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_setUserAgent_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_SetUserAgent_Ljava_lang_String_Ljava_lang_String_);
			return cb_setUserAgent_Ljava_lang_String_Ljava_lang_String_;
		}

		static void n_SetUserAgent_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::VideoLAN.LibVLC __this = global::Java.Lang.Object.GetObject<global::VideoLAN.LibVLC> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// DoNotTransfer is used because the string references belong to the Java caller, so
			// they are read here but not deleted.
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.SetUserAgent (p0, p1);
		}

		[global::Android.Runtime.Register ("setUserAgent", "(Ljava/lang/String;Ljava/lang/String;)V", "GetSetUserAgent_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void SetUserAgent (string? p0, string? p1)
		{
			const string __id = "setUserAgent.(Ljava/lang/String;Ljava/lang/String;)V";
			// Each string becomes a local Java reference, and the finally block deletes both even
			// if the Java call throws.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_p0);
				__args [1] = new JniArgumentValue (native_p1);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		static Delegate GetVersionHandler ()
		{
			if (cb_version == null)
				cb_version = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_Version);
			return cb_version;
		}

		static IntPtr n_Version (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.LibVLC __this = global::Java.Lang.Object.GetObject<global::VideoLAN.LibVLC> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString (__this.Version ());
		}

		[global::Android.Runtime.Register ("version", "()Ljava/lang/String;", "GetVersionHandler")]
		public virtual unsafe global::System.String? Version ()
		{
			const string __id = "version.()Ljava/lang/String;";
			
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Shared by every call in LibVLC. It binds method names and signatures to the Java class
		/// and to the .NET type that GetObject returns.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/videolan/libvlc/LibVLC", typeof (LibVLC));

		[global::Android.Runtime.Register ("org/videolan/libvlc/LibVLC$Event", DoNotGenerateAcw=true)]
		public class Event : global::VideoLAN.VLCEvent {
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
			protected Event (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

			[global::Android.Runtime.Register (".ctor", "(I)V", "")]
			protected unsafe Event (int p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				var __r = _members.InstanceMethods.StartCreateInstance ("(I)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(I)V", this, __args);
			}

			/// <summary>
			/// Event has its own table, so its constructor and class handle resolve against
			/// LibVLC$Event instead of LibVLC.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/videolan/libvlc/LibVLC$Event", typeof (Event));
		}
	}
}
