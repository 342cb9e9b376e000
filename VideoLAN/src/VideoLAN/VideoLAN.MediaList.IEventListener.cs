using Android.Runtime;
using Java.Interop;

namespace VideoLAN {

	public partial class MediaList {

		// Metadata.xml XPath interface reference: path="/api/package[@name='org.videolan.libvlc']/interface[@name='MediaList.EventListener']"
		[Register ("org/videolan/libvlc/MediaList$EventListener", "", "VideoLAN.MediaList/IEventListenerInvoker")]
		public partial interface IEventListener : global::Android.Runtime.IJavaObject, global::Java.Interop.IJavaPeerable {
		}
	}
}
