/*
 * Row holder for one Hue scene, finding its container and the horizontal button that shows the
 * scene name once from the inflated view.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using EvneRex.Views;

namespace EvneRex
{
    public class HueSceneItemHolder : RecyclerView.ViewHolder
    {
        public View Container { get; private set; }
        public HorizontalButtonView Button { get; private set; }

        public HueSceneItemHolder(View view) : base(view)
        {
            Container = view.FindViewById(Resource.Id.container);
            Button = view.FindViewById<HorizontalButtonView>(Resource.Id.hueSceneHorizontalButtonView);
        }
    }
}
