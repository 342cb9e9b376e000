/*
 * Holder for a titled section that contains its own nested RecyclerView, two header labels and a
 * sort button. EquipmentListsAdapter gives the nested list a layout manager once when the holder
 * is created, then sets a new item adapter on each bind.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;

namespace EvneRex
{
    public class EquipmentListViewHolder : RecyclerView.ViewHolder
    {
        public TextView Title { get; private set; }
        public TextView HeaderLeftText { get; private set; }
        public TextView HeaderRightText { get; private set; }
        public ImageView SortButton { get; private set; }
        public RecyclerView List { get; private set; }

        public EquipmentListViewHolder(View view) : base(view)
        {
            Title = view.FindViewById<TextView>(Resource.Id.title);
            HeaderLeftText = view.FindViewById<TextView>(Resource.Id.headerLeftText);
            HeaderRightText = view.FindViewById<TextView>(Resource.Id.headerRightText);
            SortButton = view.FindViewById<ImageView>(Resource.Id.sortButton);
            List = view.FindViewById<RecyclerView>(Resource.Id.list);
        }
    }
}
