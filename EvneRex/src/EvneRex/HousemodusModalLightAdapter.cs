/*
 * Shows one row per zone from a zone-to-light-settings dictionary, each with a title, a spinner of
 * light statuses and, on tablets, L-shaped and vertical connector shapes that draw the zone
 * hierarchy. The mode type set through SetSelectedMenuValue decides which of a zone's light
 * settings drives its spinner. Binding writes the expected item id into lastSelectedValues before
 * calling SetSelection, and OnItemSelected compares against that entry. As a result, only
 * selections that differ from the stored id reach parentDelegate, with the row position and the
 * chosen status. Row order is the dictionary's key enumeration order, copied into a list on every
 * bind.
 */
#pragma warning disable CS0618
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Veltelio;

namespace EvneRex
{
    /// <summary>
    /// This Adapter handles housemodus light list.
    /// </summary>
    public class HousemodusModalLightAdapter : RecyclerView.Adapter
    {
        #region Variables
        /// <summary>
        /// Private Content related variables.
        /// </summary>
        private Context _context;
        /// <summary>
        /// Row position i maps to the i-th key in enumeration order, so ItemCount and
        /// OnBindViewHolder depend on that order staying stable between calls.
        /// </summary>
        private Dictionary<Zone, HouseModusLightSettingsLinkedList> _houseModusLightSettings;

        // Display Mode
        private ModusSettingType _houseModusSettingType;

        // Device info
        private bool _isTablet;

        // Housemodus Helper
        private HousemodusHelper housemodusHelper;
        /// <summary>
        /// A single instance is handed to every row holder, so all spinners share the same status
        /// list and item ids.
        /// </summary>
        protected CustomFontArrayAdapter adapter;
        /// <summary>
        /// Maps row position to the spinner item id last applied by binding or chosen by the user.
        /// The constructor seeds each initial row with -1, and binding overwrites the entry before
        /// setting the spinner selection.
        /// </summary>
        private Dictionary<int, long> lastSelectedValues;
        private Color textColor;
        /// <summary>
        /// Drawable resource id for the L-shaped connector, chosen by ThemeHelper for tablet or
        /// phone.
        /// </summary>
        private int lShape;
        #endregion Variables

        #region Delegate
        // Parent Setup
        internal IHousemodusModalLightAdapter parentDelegate;
        #endregion Delegate

        #region Setup

        /// <summary>
        /// Class Constructer.
        /// </summary>
        /// <param name="context"></param>
        public HousemodusModalLightAdapter(Context context, Dictionary<Zone, HouseModusLightSettingsLinkedList> houseModusLightSettings, ModusSettingType houseModusSettingType, ThemeHelper ThemeHelper)
        {
            _isTablet = ScreenHelper.IsTablet;
            _houseModusSettingType = houseModusSettingType;
            _houseModusLightSettings = houseModusLightSettings;
            _context = context;
            housemodusHelper = new HousemodusHelper(context);
            // Spinner item positions follow the order of housemodusHelper.statuses, which
            // GetStatusItemPosition and GetStatusItemByName translate to and from.
            adapter = new CustomFontArrayAdapter(context, global::Android.Resource.Layout.SimpleSpinnerItem, housemodusHelper.statuses.ToList());
            lastSelectedValues = new Dictionary<int, long>();
            // Keys 0 to Count-1 match the row positions that OnItemSelected reads through the
            // spinner tag.
            for (var i = 0; i < _houseModusLightSettings.Count; i++)
            {
                lastSelectedValues.Add(i, -1);
            }

            textColor = new Color(ThemeHelper.GetTextColor());
            lShape = ThemeHelper.GetLShape(_isTablet);
        }

        #endregion Setup

        #region Adapter Overrides

        /// <summary>
        /// Sets the value in the adapter and notifies UI.
        /// </summary>
        /// <param name="houseModusSettingType"></param>
        public void SetSelectedMenuValue(ModusSettingType houseModusSettingType)
        {
            _houseModusSettingType = houseModusSettingType;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// Returns zone items count.
        /// </summary>
        public override int ItemCount => _houseModusLightSettings.Count;

        /// <summary>
        /// Binds zone ui to zone items.
        /// </summary>
        /// <param name="holder"></param>
        /// <param name="position"></param>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The keys are copied to a list so a zone can be reached by index; the next row's key
            // is also read from it further down.
            var allKeys = _houseModusLightSettings.Keys.ToList();
            var currentRoom = allKeys[position];
            var currentHouseModusZoneSettings = _houseModusLightSettings[currentRoom];
            var holderObject = holder as HousemodusObjectHolder;
            holderObject.Title.Text = currentRoom.Name;
            // Picks the light setting that matches the mode chosen in the menu; if the zone has
            // none, the spinner shows "no change".
            var roomModusSetting = currentHouseModusZoneSettings?.HouseModusLightSettingsList?.FirstOrDefault(o => o.ModusSettingType == _houseModusSettingType);
            // Holders are recycled, so both connector shapes are hidden first and shown again only
            // when this row needs them.
            holderObject.HierarchyShape.Visibility = ViewStates.Gone;
            holderObject.HierarchySupportShape.Visibility = ViewStates.Gone;
            // Connectors are drawn only on tablets and only for nested zones, those with Level
            // above 0.
            if (currentHouseModusZoneSettings.Level > 0 && _isTablet)
            {
                // Set line
                holderObject.HierarchyShape.Visibility = ViewStates.Visible;

                // Set Horizontal Distance
                if (currentHouseModusZoneSettings.Level > 1)
                {
                    // Indent is shape width times (Level - 1). For example, Level 3 with a 20 px
                    // shape width gives a 40 px left margin, and Level 1 skips this step.
                    var level = currentHouseModusZoneSettings.Level - 1;
                    var marginParams = holderObject.HierarchyShape.LayoutParameters as ViewGroup.MarginLayoutParams;
                    marginParams.LeftMargin = (holderObject.HierarchyShape.LayoutParameters.Width * level);
                    holderObject.HierarchyShape.RequestLayout();
                }

                // Check and display vertical shape
                if (allKeys.Count > position + 1)
                {
                    var nextRoom = allKeys[position + 1];
                    if (_houseModusLightSettings[nextRoom].Level == currentHouseModusZoneSettings.Level && nextRoom.Parent.Id == currentRoom.Parent.Id)
                    {
                        // Show Veritcal line
                        holderObject.HierarchySupportShape.Visibility = ViewStates.Visible;
                        if (currentHouseModusZoneSettings.Level > 1)
                        {
                            // Set Horizontal Distance
                            var level = currentHouseModusZoneSettings.Level - 1;
                            var marginParams = holderObject.HierarchySupportShape.LayoutParameters as ViewGroup.MarginLayoutParams;
                            // The L-shape's width is used here so the vertical line lines up with
                            // the connector above it.
                            marginParams.LeftMargin = (holderObject.HierarchyShape.LayoutParameters.Width * level);
                            holderObject.HierarchySupportShape.RequestLayout();
                        }
                    }
                }
            }
            // OnItemSelected reads this tag to find the row's entry in lastSelectedValues.
            holderObject.SettingsSpinner.Tag = position;
            if (roomModusSetting != null)
            {
                var statusPosition = housemodusHelper.GetStatusItemPosition(roomModusSetting.ImmediateStatus);
                // The id is stored before SetSelection, so the ItemSelected event raised by the
                // programmatic selection matches it and is not forwarded.
                lastSelectedValues[position] = adapter.GetItemId(statusPosition);
                holderObject.SettingsSpinner.SetSelection(statusPosition);
            }
            else
            {
                // The same ordering applies when falling back to the no-change status.
                lastSelectedValues[position] = adapter.GetItemId(housemodusHelper.GetStatusItemPosition(LightModusSettingStatus.NoChange));
                holderObject.SettingsSpinner.SetSelection(housemodusHelper.GetStatusItemPosition(LightModusSettingStatus.NoChange));
            }
            holderObject.Title.SetTextColor(textColor);
            holderObject.HierarchyShape.SetBackgroundResource(lShape);
            holderObject.HierarchySupportShape.SetBackgroundColor(textColor);

            holderObject.SettingsSpinner.Visibility = ViewStates.Visible;
            // Visibility is reset to Visible first because a recycled holder may still be hidden
            // from an earlier row.
            if (currentHouseModusZoneSettings.HideDropdown)
            {
                holderObject.SettingsSpinner.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// Create new object view holder to cache object settings.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="viewType"></param>
        /// <returns></returns>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The view is inflated without attaching it to the parent, because the RecyclerView
            // attaches it itself.
            var view = LayoutInflater.From(_context).Inflate(Resource.Layout.housemodus_modus_item, parent, false);
            var viewHolder = new HousemodusObjectHolder(view, adapter);
            // Removing before adding keeps at most one OnItemSelected subscription on each
            // spinner.
            viewHolder.SettingsSpinner.ItemSelected -= OnItemSelected;
            viewHolder.SettingsSpinner.ItemSelected += OnItemSelected;
            var screen = ScreenHelper.PopulateScreenSizingConfig(_context);
            viewHolder.Title.SetTextSize(ComplexUnitType.Sp, screen.Body);
            return viewHolder;
        }

        /// <summary>
        /// Event to trigger when item selected in housemodus spinner.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            var spinner = sender as Spinner;
            // The tag set during binding identifies the row, so the handler works on recycled
            // holders.
            var position = (int)spinner.Tag;

            // Prevent item select repeated events firing
            if (spinner.SelectedItemId != lastSelectedValues[position])
            {
                lastSelectedValues[position] = spinner.SelectedItemId;
                // The status is looked up from the displayed text, so the spinner labels must
                // match the helper's status names.
                var modus = housemodusHelper.GetStatusItemByName(spinner.SelectedItem.ToString());
                parentDelegate?.OnLightItemClicked(position, modus);
            }
        }

        /// <summary>
        /// Private sub class to cache the view.
        /// </summary>
        private class HousemodusObjectHolder : RecyclerView.ViewHolder
        {
            public Spinner SettingsSpinner { get; private set; }

            public TextView Title { get; private set; }

            public View HierarchyShape { get; private set; }

            public View HierarchySupportShape { get; private set; }

            /// <summary>
            /// The drop-down resource is set on the shared adapter, so it applies to every spinner
            /// that uses it.
            /// </summary>
            public HousemodusObjectHolder(View view, ArrayAdapter<string> adapter) : base(view)
            {
                HierarchySupportShape = view.FindViewById(Resource.Id.icon_hierarchy_support_shape);
                HierarchyShape = view.FindViewById(Resource.Id.icon_hierarchy_shape);
                SettingsSpinner = view.FindViewById<Spinner>(Resource.Id.spinner);
                adapter.SetDropDownViewResource(global::Android.Resource.Layout.SimpleSpinnerDropDownItem);
                SettingsSpinner.Adapter = adapter;
                Title = view.FindViewById<TextView>(Resource.Id.tvContent);
            }
        }

        #endregion Adapter Overrides
    }
}
