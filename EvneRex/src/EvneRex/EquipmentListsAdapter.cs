/*
 * Adapter for a list of equipment sections, each row hosting a nested RecyclerView of that
 * section's items. Binding sets the title, shows the sort button only for sortable sections, sorts
 * those sections' items and hands the items to a new nested adapter. Pressing the sort button
 * flips the section's direction and redraws every row, which rebinds and so sorts again. Header
 * labels are shown only on the first section.
 */
using System;
using Android.Content;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;

namespace EvneRex
{
    public class EquipmentListsAdapter : BaseListAdapter<EquipmentList>
    {
        #region Constructor

        public EquipmentListsAdapter(Context context, ThemeHelper theme) : base(context, theme)
        {
        }

        #endregion

        /// <summary>
        /// The button's Tag holds the row position written at bind, which is how a handler attached
        /// once per holder finds the section the holder shows now.
        /// </summary>
        void OnSortButtonClick(object sender, EventArgs e)
        {
            // Get position
            var position = (int)((sender as ImageView).Tag);

            // Get EquipmentList
            var equipmentList = Items[position];

            if (equipmentList.EnableSorting)
            {
                // Toggles between the two directions; any value other than Ascending becomes
                // Ascending.
                if (equipmentList.SortDirection == Android.Content.QuerySortDirection.Ascending)
                {
                    equipmentList.SortDirection = Android.Content.QuerySortDirection.Descending;
                }
                else
                {
                    equipmentList.SortDirection = Android.Content.QuerySortDirection.Ascending;
                }

                // Nothing is sorted here: redrawing rebinds the rows, and OnBindViewHolder calls
                // Sort with the new direction. The base class also clears the selection.
                UpdateItems();
            }
        }


        #region Overrides

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var viewHolder = holder as EquipmentListViewHolder;

            var equipmentList = Items[position];

            viewHolder.Title.Text = equipmentList.Title;

            // A new nested adapter is created for each bind, so a recycled holder does not keep
            // the adapter of the section it showed before.
            var itemsAdapter = new EquipmentListAdapter(Context, Theme);
            viewHolder.List.SetAdapter(itemsAdapter);

            if (equipmentList.EnableSorting)
            {
                // The icon reflects the current direction: Ascending uses the sort-alpha-up-alt
                // glyph, any other value the sort-alpha-down-alt glyph.
                var stringResource = equipmentList.SortDirection == Android.Content.QuerySortDirection.Ascending ? Resource.String.FontAwesome_sort_alpha_up_alt : Resource.String.FontAwesome_sort_alpha_down_alt;

                viewHolder.SortButton.SetImageDrawable(BitmapHelper.GetIconDrawable(Context, Context.GetString(stringResource)));
                viewHolder.SortButton.Visibility = ViewStates.Visible;

                // Store the position
                viewHolder.SortButton.Tag = position;

                // Sort
                equipmentList.Sort(position);
            }
            else
            {
                // Hide the sort button for lists that cannot be sorted.
                viewHolder.SortButton.Visibility = ViewStates.Gone;
            }

            // Display header on first position
            // Could have a peculiar behavior when sorting alphabetically in reverse order,
            // as there may be header information, and therefore, the sorting appears to be displaced
            if (position != 0)
            {
                viewHolder.HeaderLeftText.Visibility = ViewStates.Gone;
                viewHolder.HeaderRightText.Visibility = ViewStates.Gone;
            }
            else
            {
                viewHolder.HeaderLeftText.Visibility = ViewStates.Visible;
                viewHolder.HeaderRightText.Visibility = ViewStates.Visible;
            }

            // The items are handed over after sorting, so the nested list shows them in the chosen
            // order.
            itemsAdapter.UpdateItems(equipmentList.Items);
        }

        /// <summary>
        /// Layout manager, click handler, text sizes and colors are set once per holder;
        /// subscribing to Click here rather than in bind keeps each button to one handler across
        /// rebinds.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(Context).Inflate(Resource.Layout.equipment_list, parent, false);

            var itemHolder = new EquipmentListViewHolder(view);

            var layoutManager = new LinearLayoutManager(Context);
            itemHolder.List.SetLayoutManager(layoutManager);

            itemHolder.SortButton.Click += OnSortButtonClick;

            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(Context);

            itemHolder.HeaderLeftText.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Body);
            itemHolder.HeaderRightText.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Body);

            itemHolder.Title.SetTextColor(Theme.TextColor);
            itemHolder.HeaderLeftText.SetTextColor(Theme.TextColor);
            itemHolder.HeaderRightText.SetTextColor(Theme.TextColor);
            itemHolder.SortButton.SetColorFilter(Theme.TextColor);

            return itemHolder;
        }

        #endregion
    }
}
