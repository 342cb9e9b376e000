// Stand-in for Android.Webkit.WebView (Mono.Android): keeps the URL or HTML it is given; renders
// nothing.
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Webkit
{
    public class WebView : AbsoluteLayout
    {
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Url { get; private set; }
        public string Data { get; private set; }
        public WebSettings Settings { get; } = new WebSettings();
        public WebViewClient WebViewClient { get; private set; }
        public void SetWebViewClient(WebViewClient client) => WebViewClient = client;
        public void LoadUrl(string url) => Url = url;
        public void LoadData(string data, string mimeType, string encoding) => Data = data;
        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl) { Url = baseUrl; Data = data; }
        /// <summary>
        /// Always false here, and GoBack, Reload and StopLoading do nothing, where Android's
        /// WebView keeps back history and navigates. LoadUrl here only stores the URL and never
        /// calls the client's OnPageFinished.
        /// </summary>
        public bool CanGoBack() => false;
        public void GoBack() { }
        public void Reload() { }
        public void StopLoading() { }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
    }
}

namespace Android.Widget
{
    public class AbsoluteLayout : Android.Views.ViewGroup
    {
        public AbsoluteLayout(Context context) : base(context) { }
        public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
