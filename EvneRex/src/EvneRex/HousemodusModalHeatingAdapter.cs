/*
 * Lists one row per zone, each with a spinner that picks the heating status for the currently
 * selected mode type. Rows bind in the dictionary's key order. On tablets, hierarchy shapes are
 * indented by zone level. Every spinner uses one shared label adapter. A selection reads the row
 * index from the spinner's Tag, skips repeats using lastSelectedValues, turns the label into a
 * status through HousemodusHelper, and reports it to parentDelegate. SetSelectedMenuValue switches
 * the mode type, clears the selection memory and rebinds all rows.
 */
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Veltelio;
using Uri = Android.Net.Uri;
using Android.Widget;

namespace EvneRex
{
    public class HousemodusModalHeatingAdapter : RecyclerView.Adapter
    {
        Android.Content.Context _context;
        Dictionary<Zone, HouseModusHeatSettingsLinkedList> _houseModusHeatingSettings;
        ModusSettingType _houseModusSettingType;
        bool _isTablet;
        HousemodusHelper housemodusHelper;
        /// <summary>
        /// One adapter is shared by every row's spinner. It is built from heatStatuses, so spinner
        /// positions line up with the helper's heat positions.
        /// </summary>
        protected CustomFontArrayAdapter adapter;
        /// <summary>
        /// Maps a row index to the last reported spinner item id. The value -1 means nothing has
        /// been reported yet, so the first selection event for a row is always forwarded.
        /// </summary>
        Dictionary<int, long> lastSelectedValues;
        Android.Graphics.Color textColor;
        int lShape;
        /// <summary>
        /// Receives OnHeatingItemClicked. When it is null, selections are only recorded in
        /// lastSelectedValues.
        /// </summary>
        internal IHousemodusModalHeatingAdapter parentDelegate;

        public HousemodusModalHeatingAdapter(
          Android.Content.Context context,
          Dictionary<Zone, HouseModusHeatSettingsLinkedList> houseModusHeatingSettings,
          ModusSettingType houseModusSettingType,
          ThemeHelper ThemeHelper)
        {
            _isTablet = ScreenHelper.IsTablet;
            _houseModusSettingType = houseModusSettingType;
            _houseModusHeatingSettings = houseModusHeatingSettings;
            _context = context;
            housemodusHelper = new HousemodusHelper(context);
            adapter = new CustomFontArrayAdapter(context, global::Android.Resource.Layout.SimpleSpinnerItem, housemodusHelper.heatStatuses.ToList());

            lastSelectedValues = new Dictionary<int, long>();
            // Keys 0 to Count-1 match the row positions stored in each spinner's Tag.
            // OnItemSelected indexes this dictionary directly, so it needs an entry for every row.
            for (int i = 0; i < _houseModusHeatingSettings.Count; i++)
                lastSelectedValues.Add(i, -1);

            textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
            lShape = ThemeHelper.GetLShape(_isTablet);
        }

        /// <summary>
        /// Clearing the memory lets the first selection under the new mode type be reported, even
        /// when it has the same item id as before.
        /// </summary>
        public void SetSelectedMenuValue(ModusSettingType houseModusSettingType)
        {
            _houseModusSettingType = houseModusSettingType;
            lastSelectedValues = new Dictionary<int, long>();
            for (int i = 0; i < _houseModusHeatingSettings.Count; i++)
                lastSelectedValues.Add(i, -1);
            NotifyDataSetChanged();
        }

        public override int ItemCount
        {
            get
            {
                return _houseModusHeatingSettings.Count;
            }
        }

        #region View Holder

        class HousemodusObjectHolder : RecyclerView.ViewHolder
        {
            public Spinner SettingsSpinner { get; private set; }
            public TextView Title { get; private set; }
            public View HierarchyShape { get; private set; }
            public View HierarchySupportShape { get; private set; }

            /// <summary>
            /// Sets the drop-down layout on the shared adapter each time a holder is created. It is
            /// the same value every time, so repeating it changes nothing.
            /// </summary>
            public HousemodusObjectHolder(View view, ArrayAdapter<string> adapter) : base(view)
            {
                HierarchySupportShape = view.FindViewById(Resource.Id.hierarchy_supportShape);
                HierarchyShape = view.FindViewById(Resource.Id.hierarchy_shape);
                SettingsSpinner = view.FindViewById<Spinner>(Resource.Id.housemodusSpinner);
                adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                SettingsSpinner.Adapter = adapter;

                Title = view.FindViewById<TextView>(Resource.Id.housemodusTitle);
            }
        }

        #endregion

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Row order follows the dictionary's key enumeration. The key list is rebuilt on each
            // bind so the next row's zone can be looked up for the sibling check below.
            List<Zone> houseModusHeatSettingsListKeys = _houseModusHeatingSettings.Keys.ToList();
            Zone zone = houseModusHeatSettingsListKeys[position];
            HouseModusHeatSettingsLinkedList houseModusHeatSettingsList = _houseModusHeatingSettings[zone];

            var objectHolder = holder as HousemodusObjectHolder;

            objectHolder.Title.Text = zone.Name;

            // Null when the zone has no setting for the current mode type. In that case the
            // spinner's selection is not set here and keeps whatever the holder already showed.
            HouseModusHeatSetting houseModusHeatSettings = houseModusHeatSettingsList?.HouseModusHeatSettingsList?.FirstOrDefault(o => o.ModusSettingType == _houseModusSettingType);
            // Both shapes are reset to Gone first, because recycled holders may still carry
            // visible state from another row.
            objectHolder.HierarchyShape.Visibility = ViewStates.Gone;
            objectHolder.HierarchySupportShape.Visibility = ViewStates.Gone;
            if (houseModusHeatSettingsList.Level > 0 && _isTablet)
            {
                objectHolder.HierarchyShape.Visibility = ViewStates.Visible;
                if (houseModusHeatSettingsList.Level > 1)
                {
                    // Indents one shape width per level beyond the first. For example, level 3
                    // gives a left margin of two shape widths.
                    int marginLevel = houseModusHeatSettingsList.Level - 1;
                    var layoutParams = objectHolder.HierarchyShape.LayoutParameters as ViewGroup.MarginLayoutParams;
                    layoutParams.LeftMargin = layoutParams.Width * marginLevel;
                    objectHolder.HierarchyShape.RequestLayout();
                }

                // The vertical support line is drawn only when the next row is a sibling, meaning
                // it has the same level and the same parent id.
                if (houseModusHeatSettingsListKeys.Count > position + 1)
                {
                    Zone nextZone = houseModusHeatSettingsListKeys[position + 1];
                    if (_houseModusHeatingSettings[nextZone].Level == houseModusHeatSettingsList.Level && nextZone.Parent.Id == zone.Parent.Id)
                    {
                        objectHolder.HierarchySupportShape.Visibility = ViewStates.Visible;
                        if (houseModusHeatSettingsList.Level > 1)
                        {
                            int marginLevel = houseModusHeatSettingsList.Level - 1;
                            var layoutParams = objectHolder.HierarchySupportShape.LayoutParameters as ViewGroup.MarginLayoutParams;
                            // Uses the HierarchyShape width so the support line lines up with the
                            // L shape of the same level.
                            layoutParams.LeftMargin = objectHolder.HierarchyShape.LayoutParameters.Width * marginLevel;
                            objectHolder.HierarchySupportShape.RequestLayout();
                        }
                    }
                }
            }

            // The row index read back by OnItemSelected to find its lastSelectedValues entry and
            // to report the position.
            objectHolder.SettingsSpinner.Tag = position;
                      

            if (houseModusHeatSettings != null)
                objectHolder.SettingsSpinner.SetSelection(HousemodusHelper.GetStatusItemPositionHeat(houseModusHeatSettings.ImmediateStatus));

            objectHolder.Title.SetTextColor(textColor);
            objectHolder.HierarchyShape.SetBackgroundResource(lShape);
            objectHolder.HierarchySupportShape.SetBackgroundColor(textColor);

            objectHolder.SettingsSpinner.Visibility = ViewStates.Visible;
            // Visibility was set to Visible just above so that a recycled holder does not keep a
            // hidden spinner from another row.
            if (houseModusHeatSettingsList.HideDropdown)
                objectHolder.SettingsSpinner.Visibility = ViewStates.Gone;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            HousemodusObjectHolder holder = new HousemodusObjectHolder(LayoutInflater.From(_context).Inflate(Resource.Layout.list_housemodus_modal, parent, false), adapter);
            // Removing before adding keeps exactly one subscription of this handler on the
            // spinner.
            holder.SettingsSpinner.ItemSelected -= OnItemSelected;
            holder.SettingsSpinner.ItemSelected += OnItemSelected;
            ScreenSizingConfig config = ScreenHelper.PopulateScreenSizingConfig(_context);
            holder.Title.SetTextSize(Android.Util.ComplexUnitType.Sp, config.Body);
            return holder;
        }

        /// <summary>
        /// For example, the first selection on row 2 with id 1 differs from -1, so 1 is stored, the
        /// label converts to Saving, and the delegate is called. A later event on row 2 that still
        /// has id 1 is ignored.
        /// </summary>
        void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            Spinner spinner = sender as Spinner;
            int position = (int)spinner.Tag;
            if (spinner.SelectedItemId != lastSelectedValues[position])
            {
                lastSelectedValues[position] = spinner.SelectedItemId;
                HeatModusSettingStatus heatModusSettingStatus = housemodusHelper.GetStatusItemByNameHeat(spinner.SelectedItem.ToString());
                parentDelegate?.OnHeatingItemClicked(position, heatModusSettingStatus);
            }
        }
    }
}
