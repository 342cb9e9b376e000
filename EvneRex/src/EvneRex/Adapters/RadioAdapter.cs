/*
 * Shows radio channels as logo-and-name rows. Each logo is looked up through ZoneImageManager by
 * the channel's Image id and loaded with Glide, with no animation, no disk cache and camera_img as
 * the placeholder. SetAutoScrollPosition records a selected position and rebinds every row, and
 * binding draws the two neighbours of that position at 80% scale and every other row at full
 * scale.
 */
using System.Collections.Generic;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EvneRex;
using Veltelio;
using Bumptech.Glide;
using Android.OS;
using Bumptech.Glide.Request;
using Bumptech.Glide.Load.Engine;

namespace EvneRex.Adapters
{
    public class RadioAdapter : RecyclerView.Adapter
    {
        class RadioHolder : RecyclerView.ViewHolder
        {
            public ImageView Image { get; private set; }
            public TextView Title { get; private set; }
            public View Container { get; private set; }

            public RadioHolder(View view) : base(view)
            {
                Image = view.FindViewById<ImageView>(Resource.Id.radioImage);
                Title = view.FindViewById<TextView>(Resource.Id.radioName);
                Container = view.FindViewById<View>(Resource.Id.main_container);
            }
        }

        Activity _context;
        List<ControllerAction> _channels;
        /// <summary>
        /// Used as both the width and the height of the logo's layout parameters, in pixels.
        /// </summary>
        private int _logoSize;
        /// <summary>
        /// Starts at 0 until SetAutoScrollPosition is called, so at first only position 1 is drawn
        /// shrunk.
        /// </summary>
        private int selectedPosition;
        ZoneImageManager zoneImageManager;
        ScreenSizingConfig screenSizingConfig;

        public RadioAdapter(Activity context, List<ControllerAction> channels, int logoSize)
        {
            _channels = channels;
            _context = context;
            _logoSize = logoSize;
            zoneImageManager = new ZoneImageManager();
            screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
        }

        public void SetAutoScrollPosition(int position)
        {
            selectedPosition = position;
            // A full rebind is needed because the set of shrunk rows moves with the selection.
            NotifyDataSetChanged();
        }

        public override int ItemCount => _channels.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var channel = _channels[position];
            var myHolder = holder as RadioHolder;

            myHolder.Image.LayoutParameters.Width = _logoSize;
            myHolder.Image.LayoutParameters.Height = _logoSize;
            // RequestLayout makes a recycled view pick up the new size.
            myHolder.Image.RequestLayout();


            var options = RequestOptions.NoAnimation();
            options = options.Placeholder(Resource.Drawable.camera_img);
            options = options.SetDiskCacheStrategy(DiskCacheStrategy.None);

            // item?.Image hands Glide a null model when no image is found for the id.
            var item = zoneImageManager.GetById(channel.Image);

            Glide.With(_context)
                    .Load(item?.Image)
                    .Apply(options)
                    .Into(myHolder.Image);

            myHolder.Title.Text = channel.FriendlyName;

            // With selectedPosition 3, rows 2 and 4 are scaled to 0.8 while row 3 stays at 1. The
            // else branch resets recycled holders that were scaled for an earlier selection.
            if (selectedPosition - 1 == position || selectedPosition + 1 == position)
            {
                myHolder.Image.ScaleX = 0.8f;
                myHolder.Image.ScaleY = 0.8f;
            }
            else
            {
                myHolder.Image.ScaleX = 1f;
                myHolder.Image.ScaleY = 1f;
            }
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new RadioHolder(LayoutInflater.From(_context).Inflate(Resource.Layout.radio_view_holder, parent, false));
            holder.Title.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Body);
            return holder;
        }
    }
}
