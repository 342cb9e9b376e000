/*
 * Row view holder that finds the container, title, subtitle and arrow views by id once at
 * creation; ListAdapter null-checks Subtitle and Arrow, so layouts may omit them, but uses
 * Container and Title directly.
 */
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;

namespace EvneRex
{
    public class ListItemHolder : RecyclerView.ViewHolder
    {
        public View Container { get; private set; }
        public TextView Title { get; private set; }
        public TextView Subtitle { get; private set; }
        public ImageView Arrow { get; private set; }

        public ListItemHolder(View view) : base(view)
        {
            Container = view.FindViewById(Resource.Id.container);
            Title = view.FindViewById<TextView>(Resource.Id.title);
            Subtitle = view.FindViewById<TextView>(Resource.Id.subtitle);
            Arrow = view.FindViewById<ImageView>(Resource.Id.arrow);
        }
    }
}
