// Stand-in for Glide (Bumptech.Glide, the image loading library): loads an image from bytes or a
// drawable resource id and hands it to an ImageView, telling the request's listener whether it
// loaded or failed; a failed load shows the placeholder. There is no cache and no animation here.
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Bumptech.Glide.Load;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request;
using Bumptech.Glide.Request.Target;

namespace Bumptech.Glide
{
    public static class Glide
    {
        public static RequestManager With(Context context) => new RequestManager();
    }

    public class RequestManager
    {
        public RequestBuilder Load(byte[] model) => new RequestBuilder(model);

        /// <summary>A model: a boxed drawable resource id.</summary>
        public RequestBuilder Load(Java.Lang.Object model) => new RequestBuilder(model);
    }

    public class RequestBuilder
    {
        private readonly object _model;
        private RequestOptions _options = new RequestOptions();
        private IRequestListener _listener;

        internal RequestBuilder(object model)
        {
            _model = model;
        }

        public RequestBuilder Apply(RequestOptions options)
        {
            _options = options;
            return this;
        }

        public RequestBuilder Listener(IRequestListener listener)
        {
            _listener = listener;
            return this;
        }

        /// <summary>
        /// Decodes and sets the image at once on the calling thread, unlike Glide, which loads off
        /// the main thread and sets the image later.
        /// </summary>
        public void Into(ImageView view)
        {
            var target = new ImageViewTarget();
            Java.Lang.Object image = null;
            if (_model is byte[] bytes)
                image = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
            else if (_model is Java.Lang.Integer resource && resource.IntValue() != 0)
                image = resource;
            if (image == null)
            {
                var error = new GlideException(_model == null ? "Received null model" : "Failed to load resource");
                if (_listener?.OnLoadFailed(error, _model as Java.Lang.Object, target, true) != true)
                {
                    if (_options.PlaceholderId != 0)
                        view.SetImageResource(_options.PlaceholderId);
                    else
                        view.SetImageDrawable(null);
                }
                return;
            }
            // The listener gets the Bitmap or the boxed resource id itself, where Glide by default
            // hands it the decoded Drawable.
            if (_listener?.OnResourceReady(image, _model as Java.Lang.Object, target, DataSource.Local, true) == true)
                return;
            if (image is Bitmap bitmap)
                view.SetImageBitmap(bitmap);
            else
                view.SetImageResource(((Java.Lang.Integer)image).IntValue());
        }
    }
}

namespace Bumptech.Glide.Request
{
    public class RequestOptions
    {
        internal int PlaceholderId;

        public static RequestOptions NoAnimation() => new RequestOptions();

        public RequestOptions SetDiskCacheStrategy(DiskCacheStrategy strategy) => this;

        public RequestOptions Placeholder(int resourceId)
        {
            PlaceholderId = resourceId;
            return this;
        }
    }

    public interface IRequestListener
    {
        bool OnLoadFailed(GlideException p0, Java.Lang.Object p1, ITarget p2, bool p3);

        bool OnResourceReady(Java.Lang.Object p0, Java.Lang.Object p1, ITarget p2, DataSource p3, bool p4);
    }
}

namespace Bumptech.Glide.Request.Target
{
    public interface ITarget
    {
    }

    /// <summary>The ImageView a request loads into.</summary>
    internal class ImageViewTarget : Java.Lang.Object, ITarget
    {
    }
}

namespace Bumptech.Glide.Load
{
    public enum DataSource
    {
        Local
    }
}

namespace Bumptech.Glide.Load.Engine
{
    public class DiskCacheStrategy
    {
        public static readonly DiskCacheStrategy None = new DiskCacheStrategy();
    }

    public class GlideException : System.Exception
    {
        public GlideException(string message) : base(message)
        {
        }
    }
}

namespace Bumptech.Glide.Load.Resource.Drawable
{
    /// <summary>Imported by the app, which uses nothing of it.</summary>
    public class DrawableTransitionOptions
    {
    }
}
