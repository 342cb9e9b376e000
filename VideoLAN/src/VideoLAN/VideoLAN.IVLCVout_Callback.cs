/*
 * Binds the Java nested interface IVLCVout$Callback, whose two methods each receive the IVLCVout
 * involved. Implementing it in C# and passing it to IVLCVout.AddCallback lets Java reach managed
 * code through handlers on IVLCVoutCallbackInvoker.
 */
using Android.Runtime;
using Java.Interop;

namespace VideoLAN
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='org.videolan.libvlc']/interface[@name='IVLCVout.Callback']"
	[Register ("org/videolan/libvlc/IVLCVout$Callback", "", "VideoLAN.IVLCVoutCallbackInvoker")]
	public partial interface IVLCVoutCallback : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {
		
		[Register ("onSurfacesCreated", "(Lorg/videolan/libvlc/IVLCVout;)V", "GetOnSurfacesCreated_Lorg_videolan_libvlc_IVLCVout_Handler:VideoLAN.IVLCVoutCallbackInvoker, EvneRex.Android.VLC")]
		void OnSurfacesCreated (global::VideoLAN.IVLCVout p0);

		
		/// <summary>
		/// Shares the JNI signature of OnSurfacesCreated: one object reference in, void out.
		/// </summary>
		[Register ("onSurfacesDestroyed", "(Lorg/videolan/libvlc/IVLCVout;)V", "GetOnSurfacesDestroyed_Lorg_videolan_libvlc_IVLCVout_Handler:VideoLAN.IVLCVoutCallbackInvoker, EvneRex.Android.VLC")]
		void OnSurfacesDestroyed (global::VideoLAN.IVLCVout p0);
		
	}
}
