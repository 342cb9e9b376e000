/*
 * Exposes a Java media-list class to .NET through JNI. Each Java member has a managed property or
 * method that calls into Java by name and signature through the shared _members table. Each also
 * has a static n_ callback and a lazily built delegate, so that Java calls reach managed
 * overrides. The callbacks find the managed wrapper from a JNI handle without taking ownership and
 * forward to the same member. Constructors attach a handle between StartCreateInstance and
 * FinishCreateInstance. A nested Event type reads and writes Java fields directly, and an invoker
 * wraps a Java listener while holding a global reference to its class until it is disposed.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace VideoLAN {

	[global::Android.Runtime.Register ("org/videolan/libvlc/MediaList", DoNotGenerateAcw=true)]
	public partial class MediaList : global::VideoLAN.VLCObject {

		/// <summary>
		/// Cached delegate for the Java-to-managed getCount path. The Register attribute on Count
		/// names GetGetCountHandler, which lets the runtime bind Java's getCount to n_GetCount
		/// through this delegate.
		/// </summary>
		static Delegate? cb_getCount;
#pragma warning disable 0169
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'System.Delegate.CreateDelegate(Type, Object, MethodInfo)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code.", Justification = "Delegate is passed to the supporting runtime in a way that ensures it won't be trimmed")]
		static Delegate GetGetCountHandler ()
		{
			// Built on first request and then reused. Keeping it in a static field keeps the
			// delegate reachable for as long as native code may call it.
			if (cb_getCount is null)
				cb_getCount = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetCount);
			return cb_getCount;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2046:'RequiresUnreferencedCodeAttribute' annotations must match across all interface implementations or overrides.", Justification = "Interface and its implementations are preserved in NativeRegistrations.Register")]
#pragma warning restore 0169
		static int n_GetCount (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer is used because the reference belongs to the calling Java frame, so
			// the wrapper must not delete it. The null-forgiving operator only silences the
			// compiler and is not a check.
			global::VideoLAN.MediaList __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaList> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Forwards through the virtual Count, so a managed subclass that overrides Count is
			// what Java observes.
			return __this.Count;
		}

		public virtual unsafe int Count {
			[Register ("getCount", "()I", "GetGetCountHandler")]
			get {
				// The id is the Java name plus the JNI signature: "()I" means no arguments and an
				// int result. The peer table resolves the Java method from this string.
				const string __id = "getCount.()I";
				
				// A null argument pointer is passed because getCount takes no parameters.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				return __rm;
			}
		}

		/// <summary>
		/// Same lazy-delegate pattern as cb_getCount, here for the boolean "()Z" method isLocked.
		/// </summary>
		static Delegate? cb_isLocked;
#pragma warning disable 0169
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'System.Delegate.CreateDelegate(Type, Object, MethodInfo)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code.", Justification = "Delegate is passed to the supporting runtime in a way that ensures it won't be trimmed")]
		static Delegate GetIsLockedHandler ()
		{
			if (cb_isLocked is null)
				cb_isLocked = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsLocked);
			return cb_isLocked;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2046:'RequiresUnreferencedCodeAttribute' annotations must match across all interface implementations or overrides.", Justification = "Interface and its implementations are preserved in NativeRegistrations.Register")]
#pragma warning restore 0169
		static bool n_IsLocked (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.MediaList __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaList> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsLocked;
		}

		/// <summary>
		/// Protected, so from managed code only subclasses can read it, while Java can still reach
		/// it through n_IsLocked.
		/// </summary>
		protected virtual unsafe bool IsLocked {
			[Register ("isLocked", "()Z", "GetIsLockedHandler")]
			get {
				const string __id = "isLocked.()Z";
				
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
		}

		/// <summary>
		/// Delegate for isReleased, which this class overrides from VLCObject.
		/// </summary>
		static Delegate? cb_isReleased;
#pragma warning disable 0169
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'System.Delegate.CreateDelegate(Type, Object, MethodInfo)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code.", Justification = "Delegate is passed to the supporting runtime in a way that ensures it won't be trimmed")]
		static Delegate GetIsReleasedHandler ()
		{
			if (cb_isReleased is null)
				cb_isReleased = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsReleased);
			return cb_isReleased;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2046:'RequiresUnreferencedCodeAttribute' annotations must match across all interface implementations or overrides.", Justification = "Interface and its implementations are preserved in NativeRegistrations.Register")]
#pragma warning restore 0169
		static bool n_IsReleased (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.MediaList __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaList> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsReleased;
		}

		/// <summary>
		/// Overrides the base property so that the query goes to the Java isReleased of this class.
		/// </summary>
		public override unsafe bool IsReleased {
			[Register ("isReleased", "()Z", "GetIsReleasedHandler")]
			get {
				const string __id = "isReleased.()Z";
				
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			}
		}

		/// <summary>
		/// The marshal type PPI_L means the env pointer, the object handle and an int, returning an
		/// object handle.
		/// </summary>
		static Delegate? cb_getMediaAt_I;
#pragma warning disable 0169
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'System.Delegate.CreateDelegate(Type, Object, MethodInfo)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code.", Justification = "Delegate is passed to the supporting runtime in a way that ensures it won't be trimmed")]
		static Delegate GetGetMediaAt_IHandler ()
		{
			if (cb_getMediaAt_I is null)
				cb_getMediaAt_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_L) n_GetMediaAt_I);
			return cb_getMediaAt_I;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2046:'RequiresUnreferencedCodeAttribute' annotations must match across all interface implementations or overrides.", Justification = "Interface and its implementations are preserved in NativeRegistrations.Register")]
#pragma warning restore 0169
		static IntPtr n_GetMediaAt_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::VideoLAN.MediaList __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaList> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// ToLocalJniHandle converts the managed result into a local reference that is returned
			// to the Java caller.
			return JNIEnv.ToLocalJniHandle (__this.GetMediaAt (p0));
		}

		[Register ("getMediaAt", "(I)Lorg/videolan/libvlc/Media;", "GetGetMediaAt_IHandler")]
		public virtual unsafe global::VideoLAN.VLCMedia? GetMediaAt (int p0)
		{
			const string __id = "getMediaAt.(I)Lorg/videolan/libvlc/Media;";
			
			// A stack buffer holds the single argument. It is valid only during this call, so no
			// heap allocation is made for it.
			var __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0);
			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args) ;
			// TransferLocalRef hands the local reference returned by Java to the wrapper, which
			// then owns it, so the caller must not delete it.
			return global::Java.Lang.Object.GetObject<global::VideoLAN.VLCMedia?> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate for onEventNative. PPIJJF_L carries an int, two longs and a float and returns
		/// an object handle.
		/// </summary>
		static Delegate? cb_onEventNative_IJJF;
#pragma warning disable 0169
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'System.Delegate.CreateDelegate(Type, Object, MethodInfo)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code.", Justification = "Delegate is passed to the supporting runtime in a way that ensures it won't be trimmed")]
		static Delegate GetOnEventNative_IJJFHandler ()
		{
			if (cb_onEventNative_IJJF is null)
				cb_onEventNative_IJJF = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPIJJF_L) n_OnEventNative_IJJF);
			return cb_onEventNative_IJJF;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2046:'RequiresUnreferencedCodeAttribute' annotations must match across all interface implementations or overrides.", Justification = "Interface and its implementations are preserved in NativeRegistrations.Register")]
#pragma warning restore 0169
		static IntPtr n_OnEventNative_IJJF (IntPtr jnienv, IntPtr native__this, int p0, long p1, long p2, float p3)
		{
			// The wrapper is looked up without taking ownership, as in the other callbacks.
			global::VideoLAN.MediaList __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaList> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The Event produced by OnEventNative, or by a subclass override, returns to Java as a
			// new local reference.
			return JNIEnv.ToLocalJniHandle (__this.OnEventNative (p0, p1, p2, p3));
		}

		[Register ("onEventNative", "(IJJF)Lorg/videolan/libvlc/MediaList$Event;", "GetOnEventNative_IJJFHandler")]
		protected virtual unsafe global::VideoLAN.MediaList.Event? OnEventNative (int p0, long p1, long p2, float p3)
		{
			// The signature "(IJJF)" fixes the argument order as int, long, long, float, and the
			// buffer below must follow that order.
			const string __id = "onEventNative.(IJJF)Lorg/videolan/libvlc/MediaList$Event;";
			
				// Each slot is typed by its constructor overload. Swapping p1 and p3, for example,
				// would pass a float where Java expects a long.
				var __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1);
				__args [2] = new JniArgumentValue (p2);
				__args [3] = new JniArgumentValue (p3);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args) ;
			// The returned Event wrapper takes ownership of Java's local reference.
			return global::Java.Lang.Object.GetObject<global::VideoLAN.MediaList.Event?> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate for the no-argument void method onReleaseNative.
		/// </summary>
		static Delegate? cb_onReleaseNative;
#pragma warning disable 0169
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'System.Delegate.CreateDelegate(Type, Object, MethodInfo)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code.", Justification = "Delegate is passed to the supporting runtime in a way that ensures it won't be trimmed")]
		static Delegate GetOnReleaseNativeHandler ()
		{
			if (cb_onReleaseNative is null)
				cb_onReleaseNative = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_OnReleaseNative);
			return cb_onReleaseNative;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2046:'RequiresUnreferencedCodeAttribute' annotations must match across all interface implementations or overrides.", Justification = "Interface and its implementations are preserved in NativeRegistrations.Register")]
#pragma warning restore 0169
		static void n_OnReleaseNative (IntPtr jnienv, IntPtr native__this)
		{
			global::VideoLAN.MediaList __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaList> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A Java call to onReleaseNative goes through the managed virtual, so a subclass
			// override runs.
			__this.OnReleaseNative ();
		}

		[Register ("onReleaseNative", "()V", "GetOnReleaseNativeHandler")]
		protected override unsafe void OnReleaseNative ()
		{
			const string __id = "onReleaseNative.()V";
			
			// Passes no arguments and ignores no result, because the Java method is void.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}

		/// <summary>
		/// Delegate for setEventListener. PPLL_V carries two object handles and returns void.
		/// </summary>
		static Delegate? cb_setEventListener_Lorg_videolan_libvlc_MediaList_EventListener_Landroid_os_Handler_;
#pragma warning disable 0169
		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2026:Using member 'System.Delegate.CreateDelegate(Type, Object, MethodInfo)' which has 'RequiresUnreferencedCodeAttribute' can break functionality when trimming application code.", Justification = "Delegate is passed to the supporting runtime in a way that ensures it won't be trimmed")]
		static Delegate GetSetEventListener_Lorg_videolan_libvlc_MediaList_EventListener_Landroid_os_Handler_Handler ()
		{
			if (cb_setEventListener_Lorg_videolan_libvlc_MediaList_EventListener_Landroid_os_Handler_ is null)
				cb_setEventListener_Lorg_videolan_libvlc_MediaList_EventListener_Landroid_os_Handler_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_SetEventListener_Lorg_videolan_libvlc_MediaList_EventListener_Landroid_os_Handler_);
			return cb_setEventListener_Lorg_videolan_libvlc_MediaList_EventListener_Landroid_os_Handler_;
		}

		[global::System.Diagnostics.CodeAnalysis.SuppressMessage ("Trimming", "IL2046:'RequiresUnreferencedCodeAttribute' annotations must match across all interface implementations or overrides.", Justification = "Interface and its implementations are preserved in NativeRegistrations.Register")]
#pragma warning restore 0169
		static void n_SetEventListener_Lorg_videolan_libvlc_MediaList_EventListener_Landroid_os_Handler_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::VideoLAN.MediaList __this = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaList> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Both object handles are wrapped without taking ownership, because the references
			// still belong to the Java caller.
			global::VideoLAN.MediaList.IEventListener? p0 = global::Java.Lang.Object.GetObject<global::VideoLAN.MediaList.IEventListener> (native_p0, JniHandleOwnership.DoNotTransfer)!;
			global::Android.OS.Handler? p1 = global::Java.Lang.Object.GetObject<global::Android.OS.Handler> (native_p1, JniHandleOwnership.DoNotTransfer)!;
			__this.SetEventListener (p0, p1);
		}

		[Register ("setEventListener", "(Lorg/videolan/libvlc/MediaList$EventListener;Landroid/os/Handler;)V", "GetSetEventListener_Lorg_videolan_libvlc_MediaList_EventListener_Landroid_os_Handler_Handler")]
		public virtual unsafe void SetEventListener (global::VideoLAN.MediaList.IEventListener? p0, global::Android.OS.Handler? p1)
		{
			const string __id = "setEventListener.(Lorg/videolan/libvlc/MediaList$EventListener;Landroid/os/Handler;)V";
			
			var __args = stackalloc JniArgumentValue [2];
			// A null listener or handler reaches Java as a zero reference, not as a wrapped
			// object.
			__args [0] = new JniArgumentValue (p0 is null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			__args [1] = new JniArgumentValue (p1 is null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			// KeepAlive keeps both arguments reachable until after the Java call. Without it they
			// could be collected, and their Java references released, while Java still holds the
			// raw handles.
			global::System.GC.KeepAlive (p0);
			global::System.GC.KeepAlive (p1);
		}

		/// <summary>
		/// One peer table per bound Java class, keyed by its JNI name. Every method, field and
		/// constructor call of MediaList goes through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("org/videolan/libvlc/MediaList", typeof (MediaList));

		/// <summary>
		/// Hides the base class_ref, so this type reports its own Java class.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType report the Java class and managed type bound here to
		/// the base object machinery.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists. The transfer value decides whether this wrapper
		/// takes over the given reference.
		/// </summary>
		protected MediaList (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaList']/constructor[@name='MediaList' and count(parameter)=1 and parameter[1][@type='org.videolan.libvlc.MediaDiscoverer']]"
		[Register (".ctor", "(Lorg/videolan/libvlc/MediaDiscoverer;)V", "")]
		protected unsafe MediaList (global::VideoLAN.MediaDiscoverer p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// When a handle is already attached, another Java object must not be created, so the
			// constructor returns early.
			if (Handle != IntPtr.Zero)
				return;

			var __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0 is null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			// GetType() is passed so that a managed subclass is created as its own Java type, not
			// always as MediaList.
			var __r = _members.InstanceMethods.StartCreateInstance ("(Lorg/videolan/libvlc/MediaDiscoverer;)V", GetType (), __args);
			// The handle is set before FinishCreateInstance runs the Java constructor, so
			// callbacks made during construction can find this wrapper.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Lorg/videolan/libvlc/MediaDiscoverer;)V", this, __args);
			// Keeps the discoverer argument reachable until the Java constructor has finished with
			// its handle.
			global::System.GC.KeepAlive (p0);
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaList']/constructor[@name='MediaList' and count(parameter)=1 and parameter[1][@type='org.videolan.libvlc.LibVLC']]"
		[Register (".ctor", "(Lorg/videolan/libvlc/LibVLC;)V", "")]
		public unsafe MediaList (global::VideoLAN.LibVLC p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same two-step creation as the MediaDiscoverer overload, but with the LibVLC
			// signature.
			if (Handle != IntPtr.Zero)
				return;

			var __args = stackalloc JniArgumentValue [1];
			// A null LibVLC argument is passed to Java as a zero reference.
			__args [0] = new JniArgumentValue (p0 is null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			var __r = _members.InstanceMethods.StartCreateInstance ("(Lorg/videolan/libvlc/LibVLC;)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Lorg/videolan/libvlc/LibVLC;)V", this, __args);
			global::System.GC.KeepAlive (p0);
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaList']/constructor[@name='MediaList' and count(parameter)=1 and parameter[1][@type='org.videolan.libvlc.Media']]"
		[Register (".ctor", "(Lorg/videolan/libvlc/Media;)V", "")]
		protected unsafe MediaList (global::VideoLAN.VLCMedia p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early return as the other constructors, when a handle is already attached.
			if (Handle != IntPtr.Zero)
				return;

			var __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (p0 is null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			// The signature string must match the one given to FinishCreateInstance below, or the
			// two steps would refer to different constructors.
			var __r = _members.InstanceMethods.StartCreateInstance ("(Lorg/videolan/libvlc/Media;)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Lorg/videolan/libvlc/Media;)V", this, __args);
			global::System.GC.KeepAlive (p0);
		}

		/// <summary>
		/// Wraps the Java event class of the list. Its constants are plain ints copied into managed
		/// code, so reading them never calls Java.
		/// </summary>
		[global::Android.Runtime.Register ("org/videolan/libvlc/MediaList$Event", DoNotGenerateAcw=true)]
		public class Event : global::VideoLAN.VLCEvent {

			// Metadata.xml XPath field reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaList']/class[@name='Event']/field[@name='EndReached']"
			[Register ("EndReached")]
			public const int EndReached = (int) 516;

			// Metadata.xml XPath field reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaList']/class[@name='Event']/field[@name='ItemAdded']"
			[Register ("ItemAdded")]
			public const int ItemAdded = (int) 512;

			// Metadata.xml XPath field reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaList']/class[@name='Event']/field[@name='ItemDeleted']"
			[Register ("ItemDeleted")]
			public const int ItemDeleted = (int) 514;

			/// <summary>
			/// Event has its own peer table, so its fields and constructor are resolved against the
			/// Event Java class and not against MediaList.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/videolan/libvlc/MediaList$Event", typeof (MediaList.Event));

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
			/// Wraps an Event that already exists, for example one returned from OnEventNative.
			/// </summary>
			protected Event (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaList']/class[@name='Event']/constructor[@name='MediaList.Event' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='org.videolan.libvlc.Media'] and parameter[3][@type='int']]"
			[Register (".ctor", "(ILorg/videolan/libvlc/Media;I)V", "")]
			protected unsafe Event (int p0, global::VideoLAN.VLCMedia p1, int p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Returns early when a handle is already attached, as the MediaList constructors
				// do.
				if (Handle != IntPtr.Zero)
					return;

				// Arguments follow "(ILorg/videolan/libvlc/Media;I)": an int, a Media reference,
				// then an int.
				var __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (p0);
				__args [1] = new JniArgumentValue (p1 is null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				__args [2] = new JniArgumentValue (p2);
				var __r = _members.InstanceMethods.StartCreateInstance ("(ILorg/videolan/libvlc/Media;I)V", GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(ILorg/videolan/libvlc/Media;I)V", this, __args);
				// Only p1 needs KeepAlive, because p0 and p2 are values copied into the buffer.
				global::System.GC.KeepAlive (p1);
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaList']/class[@name='Event']/field[@name='index']"
			[Register ("index")]
			public int Index {
				get {
					// Reads the Java int field "index" on each access. No managed copy exists, so
					// changes made on the Java side show up at once.
					return _members.InstanceFields.GetInt32Value ("index.I", this);
				}
				set {
					// Writes straight into the Java field, so Java code sees the new index.
					_members.InstanceFields.SetValue ("index.I", this, value);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='MediaList']/class[@name='Event']/field[@name='media']"
			[Register ("media")]
			public global::VideoLAN.VLCMedia? Media {
				get {
					// Fetches the object field and hands its local reference to the wrapper. A
					// null field gives null.
					return global::Java.Lang.Object.GetObject<global::VideoLAN.VLCMedia> (_members.InstanceFields.GetObjectValue ("media.Lorg/videolan/libvlc/Media;", this).Handle, JniHandleOwnership.TransferLocalRef);
				}
				set {
					// A temporary local reference stands for the value during the write. The
					// finally block deletes it even if SetValue throws, while the field itself
					// keeps its own reference held by Java.
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					try {
						_members.InstanceFields.SetValue ("media.Lorg/videolan/libvlc/Media;", this, new JniObjectReference (native_value));
					} finally {
						JNIEnv.DeleteLocalRef (native_value);
					}
				}
			}

		}
		/// <summary>
		/// Lets a Java object that implements the listener interface be used from managed code
		/// through IEventListener.
		/// </summary>
		[global::Android.Runtime.Register ("org/videolan/libvlc/MediaList$EventListener", DoNotGenerateAcw=true)]
		internal class IEventListenerInvoker : global::Java.Lang.Object, IEventListener {
			/// <summary>
			/// Peer table keyed by the Java listener interface.
			/// </summary>
			static readonly JniPeerMembers _members = new XAPeerMembers ("org/videolan/libvlc/MediaList$EventListener", typeof (IEventListenerInvoker));
			/// <summary>
			/// Global reference to the runtime class of the wrapped object, which can be a concrete
			/// implementing class and not the interface itself. It is reported as ThresholdClass.
			/// </summary>
			IntPtr class_ref;

			/// <summary>
			/// The interface class, which Validate uses to check handles.
			/// </summary>
			static IntPtr java_class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Returns the managed view of a handle. The transfer value decides ownership, as in
			/// Java.Lang.Object.GetObject.
			/// </summary>
			public static IEventListener? GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IEventListener> (handle, transfer);
			}
			/// <summary>
			/// Runs inside the base-constructor call, so a handle of the wrong type raises
			/// InvalidCastException before any wrapper state is set up.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "org.videolan.libvlc.MediaList.EventListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				// Releases the class reference only when one is held. Zeroing it afterwards means
				// a second Dispose does not delete it again.
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				// The base class is disposed last, after this class has released its own global
				// reference.
				base.Dispose (disposing);
			}

			public IEventListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference that is valid only in the current JNI
				// frame. It is promoted to a global reference for the lifetime of the wrapper, and
				// the local reference is then deleted.
				IntPtr local_ref = JNIEnv.GetObjectClass ((this).Handle);
				(this).class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

		}
	}
}
