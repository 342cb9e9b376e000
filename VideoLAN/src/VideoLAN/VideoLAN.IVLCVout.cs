/*
 * Declares the managed view of the Java interface org/videolan/libvlc/IVLCVout, through which
 * video and subtitle output is pointed at Android surfaces or views and through which callbacks
 * and layout listeners are passed. Each member carries a Register attribute that pairs it with a
 * Java method name and a JNI signature. The attribute also names a handler on
 * VideoLAN.IVLCVoutInvoker that bridges calls between Java and managed code. Overloads that share
 * one Java name, such as attachViews or setVideoView, are told apart only by those signatures.
 */
using Android.Runtime;
using Java.Interop;

namespace VideoLAN
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='org.videolan.libvlc']/interface[@name='IVLCVout']"
	[Register ("org/videolan/libvlc/IVLCVout", "", "VideoLAN.IVLCVoutInvoker")]
	public partial interface IVLCVout : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {
		
		/// <summary>
		/// The JNI signature takes one IVLCVout$Callback reference and returns void, so any managed
		/// IVLCVoutCallback implementation can be passed here.
		/// </summary>
		[Register ("addCallback", "(Lorg/videolan/libvlc/IVLCVout$Callback;)V", "GetAddCallback_Lorg_videolan_libvlc_IVLCVout_Callback_Handler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void AddCallback (global::VideoLAN.IVLCVoutCallback p0);

		
		/// <summary>
		/// The JNI signature "()Z" means no arguments and a Java boolean result, which surfaces as
		/// a C# bool.
		/// </summary>
		[Register ("areViewsAttached", "()Z", "GetAreViewsAttachedHandler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		bool AreViewsAttached ();

		
		[Register ("attachViews", "()V", "GetAttachViewsHandler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void AttachViews ();

		
		/// <summary>
		/// Differs from the parameterless attachViews only by its JNI signature, which adds an
		/// IVLCVout$OnNewVideoLayoutListener argument.
		/// </summary>
		[Register ("attachViews", "(Lorg/videolan/libvlc/IVLCVout$OnNewVideoLayoutListener;)V", "GetAttachViews_Lorg_videolan_libvlc_IVLCVout_OnNewVideoLayoutListener_Handler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void AttachViews (global::VideoLAN.IVLCVoutOnNewVideoLayoutListener p0);

		
		[Register ("detachViews", "()V", "GetDetachViewsHandler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void DetachViews ();

		
		/// <summary>
		/// Takes the same IVLCVout$Callback type as addCallback.
		/// </summary>
		[Register ("removeCallback", "(Lorg/videolan/libvlc/IVLCVout$Callback;)V", "GetRemoveCallback_Lorg_videolan_libvlc_IVLCVout_Callback_Handler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void RemoveCallback (global::VideoLAN.IVLCVoutCallback p0);

		
		/// <summary>
		/// The JNI signature "(IIII)V" passes four Java ints by value and returns nothing.
		/// </summary>
		[Register ("sendMouseEvent", "(IIII)V", "GetSendMouseEvent_IIIIHandler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void SendMouseEvent (int p0, int p1, int p2, int p3);

		
		[Register ("setSubtitlesSurface", "(Landroid/graphics/SurfaceTexture;)V", "GetSetSubtitlesSurface_Landroid_graphics_SurfaceTexture_Handler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void SetSubtitlesSurface (global::Android.Graphics.SurfaceTexture p0);

		
		/// <summary>
		/// Both arguments are declared nullable here, unlike the non-nullable SurfaceTexture
		/// overload above.
		/// </summary>
		[Register ("setSubtitlesSurface", "(Landroid/view/Surface;Landroid/view/SurfaceHolder;)V", "GetSetSubtitlesSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_Handler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void SetSubtitlesSurface (global::Android.Views.Surface? p0, global::Android.Views.ISurfaceHolder? p1);

		
		[Register ("setSubtitlesView", "(Landroid/view/SurfaceView;)V", "GetSetSubtitlesView_Landroid_view_SurfaceView_Handler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void SetSubtitlesView (global::Android.Views.SurfaceView p0);

		
		/// <summary>
		/// The SurfaceView and TextureView overloads are picked by C# at compile time, and each
		/// maps to its own JNI signature of the one Java method.
		/// </summary>
		[Register ("setSubtitlesView", "(Landroid/view/TextureView;)V", "GetSetSubtitlesView_Landroid_view_TextureView_Handler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void SetSubtitlesView (global::Android.Views.TextureView p0);

		
		[Register ("setVideoSurface", "(Landroid/graphics/SurfaceTexture;)V", "GetSetVideoSurface_Landroid_graphics_SurfaceTexture_Handler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void SetVideoSurface (global::Android.Graphics.SurfaceTexture p0);

		
		/// <summary>
		/// Like its subtitle counterpart, this overload declares both arguments nullable.
		/// </summary>
		[Register ("setVideoSurface", "(Landroid/view/Surface;Landroid/view/SurfaceHolder;)V", "GetSetVideoSurface_Landroid_view_Surface_Landroid_view_SurfaceHolder_Handler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void SetVideoSurface (global::Android.Views.Surface? p0, global::Android.Views.ISurfaceHolder? p1);

		
		[Register ("setVideoView", "(Landroid/view/SurfaceView;)V", "GetSetVideoView_Landroid_view_SurfaceView_Handler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void SetVideoView (global::Android.Views.SurfaceView p0);

		
		[Register ("setVideoView", "(Landroid/view/TextureView;)V", "GetSetVideoView_Landroid_view_TextureView_Handler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void SetVideoView (global::Android.Views.TextureView p0);

		
		/// <summary>
		/// The JNI signature "(II)V" passes two Java ints and returns nothing.
		/// </summary>
		[Register ("setWindowSize", "(II)V", "GetSetWindowSize_IIHandler:VideoLAN.IVLCVoutInvoker, EvneRex.Android.VLC")]
		void SetWindowSize (int p0, int p1);
		
	}
}
