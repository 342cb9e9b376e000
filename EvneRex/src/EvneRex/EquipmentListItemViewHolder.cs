/*
 * Row holder for one equipment entry, finding its container, title, subtitle and right-hand text
 * once from the inflated view so binding can set them directly. Each lookup gives null if the
 * layout has no view with that id.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace EvneRex
{
    public class EquipmentListItemViewHolder : RecyclerView.ViewHolder
    {
        public View Container { get; private set; }
        public TextView Title { get; private set; }
        public TextView Subtitle { get; private set; }
        public TextView RightText { get; private set; }

        public EquipmentListItemViewHolder(View view) : base(view)
        {
            Container = view.FindViewById(Resource.Id.container);
            Title = view.FindViewById<TextView>(Resource.Id.title);
            Subtitle = view.FindViewById<TextView>(Resource.Id.subtitle);
            RightText = view.FindViewById<TextView>(Resource.Id.rightText);
        }
    }
}
