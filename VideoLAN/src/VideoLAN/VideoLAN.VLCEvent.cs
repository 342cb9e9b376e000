/*
 * Managed wrapper for the abstract Java VLCEvent class, carrying only the plumbing to find its
 * Java class and wrap existing instances. It has no public constructor, so its objects come only
 * from Java.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace VideoLAN {

	// Metadata.xml XPath class reference: path="/api/package[@name='org.videolan.libvlc']/class[@name='VLCEvent']"
	[global::Android.Runtime.Register ("org/videolan/libvlc/VLCEvent", DoNotGenerateAcw=true)]
	public abstract partial class VLCEvent : global::Java.Lang.Object {

		static readonly JniPeerMembers _members = new XAPeerMembers ("org/videolan/libvlc/VLCEvent", typeof (VLCEvent));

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

		/// <summary>
		/// Wraps an existing Java event; subclasses chain to it with their own handle and
		/// ownership.
		/// </summary>
		protected VLCEvent (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
