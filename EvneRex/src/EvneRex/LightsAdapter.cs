/*
 * Backs LightingView's horizontal mode row: one named vertical button per action title, each cell
 * getting an equal share of the screen width. A click stores that button's position as the
 * selection, rebinds every cell and passes the title to parentDelegate. A _selectedValue of -1
 * means no cell is highlighted.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using EvneRex.Views;
using Veltelio;
using R = EvneRex.Resource;

namespace EvneRex
{
    public class LightsAdapter : RecyclerView.Adapter
    {
        private Activity _context;
        private List<string> _lights;
        private RoomLightModus _roomLightModus;
        private int _selectedValue = -1;
        private CellConfig _config;
        private List<int> _icons;
        private int margin;
        private int buttonSize;
        private ThemeHelper ThemeHelper;

        class LightHolder : RecyclerView.ViewHolder
        {
            public View Container { get; private set; }
            public NamedVerticalButtonView LightButton { get; private set; }
            public LightHolder(View view) : base(view)
            {
                Container = view.FindViewById(R.Id.LightsListHolder);;
                LightButton = view.FindViewById<NamedVerticalButtonView>(R.Id.LightsListButton);
            }
        }

        public ILightsAdapter parentDelegate;

        public LightsAdapter(Activity context, List<string> lights, List<int> icons, ThemeHelper ThemeHelper)
        {
            this.ThemeHelper = ThemeHelper;
            _lights = lights;
            _context = context;
            _icons = icons;
            _config = ScreenHelper.PopulateCellConfig(context);
            buttonSize = ScreenHelper.GetNamedButtonSize(_config, _context);
            margin = ScreenHelper.GetButtonMargin(_config, _context, 4);
        }

        public void SetParams(List<string> lights, RoomLightModus roomLightModus)
        {
            _roomLightModus = roomLightModus;
            _lights = lights;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// NotifyDataSetChanged rebinds every cell, so the old highlight is cleared as the new one
        /// is drawn.
        /// </summary>
        public void SetSelectedValue(int value)
        {
            _selectedValue = value;
            NotifyDataSetChanged();
        }

        public override int ItemCount => _lights.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var action = _lights[position];
            // Needs _icons to be at least as long as the title list.
            var resourceId = _icons[position];

            var viewHolder = holder as LightHolder;
            
            // Titles are shown through string resources named after them ("night" uses
            // night_lamp). With no such resource, GetIdentifier returns 0 and GetString throws, so
            // the catch shows the raw title instead.
            try
            {
                var resourceAction = action.ToLower() != "night" ? action.ToLower() : "night_lamp";
                var resourceString = _context.Resources.GetIdentifier(resourceAction, "string", _context.PackageName);
                var name = _context.Resources.GetString(resourceString);

                viewHolder.LightButton.SetParams(name, ThemeHelper, resourceId, false, _selectedValue == position);
            }
            catch (System.Exception)
            {
                viewHolder.LightButton.SetParams(action, ThemeHelper, resourceId, false, _selectedValue == position);
            }

            viewHolder.LightButton.SetSize(buttonSize);
            // Equal share of the width after both side margins, e.g. (1080 − 2×20) / 4 = 260 px.
            // It is recomputed on bind because SetParams can change the count. An empty list has
            // no cells to bind, so no division by zero happens.
            viewHolder.Container.LayoutParameters.Width = (_config.Width - margin*2) / _lights.Count;
            viewHolder.Container.RequestLayout();
            // The position is stored on each bind, so a recycled button reports its current
            // position when clicked.
            viewHolder.LightButton.Button.Tag = position;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new LightHolder(LayoutInflater.From(_context).Inflate(Resource.Layout.LightingViewListHolder, parent, false));
            // Removing before adding leaves exactly one click handler on the button.
            holder.LightButton.Button.Click -= LightButtonClick;
            holder.LightButton.Button.Click += LightButtonClick;

            var width = (_config.Width - margin*2) / _lights.Count;
            holder.Container.LayoutParameters.Width = width;
            holder.Container.RequestLayout();

            return holder;
        }

        private void LightButtonClick(object sender, System.EventArgs e)
        {
            var position = (int) (sender as VerticalButtonView).Tag;
            SetSelectedValue(position);
            var title = _lights[position];

            parentDelegate?.OnLightClick(title);
        }
    }
}
