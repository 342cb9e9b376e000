/*
 * Binds the Java listener IVLCVout$OnNewVideoLayoutListener, which the one-argument
 * IVLCVout.AttachViews overload accepts.
 */
using Android.Runtime;
using Java.Interop;

namespace VideoLAN
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='org.videolan.libvlc']/interface[@name='IVLCVout.OnNewVideoLayoutListener']"
	[Register ("org/videolan/libvlc/IVLCVout$OnNewVideoLayoutListener", "", "VideoLAN.IVLCVoutOnNewVideoLayoutListenerInvoker")]
	public partial interface IVLCVoutOnNewVideoLayoutListener : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {
		
		/// <summary>
		/// The JNI signature passes the IVLCVout reference and then six Java ints, the shape of the
		/// _JniMarshal_PPLIIIIII_V delegate.
		/// </summary>
		[Register ("onNewVideoLayout", "(Lorg/videolan/libvlc/IVLCVout;IIIIII)V", "GetOnNewVideoLayout_Lorg_videolan_libvlc_IVLCVout_IIIIIIHandler:VideoLAN.IVLCVoutOnNewVideoLayoutListenerInvoker, EvneRex.Android.VLC")]
		void OnNewVideoLayout (global::VideoLAN.IVLCVout p0, int p1, int p2, int p3, int p4, int p5, int p6);
		
	}
}
