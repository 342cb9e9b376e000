/*
 * Lists the available scheduler modes as tappable circles. Only one circle is shown as selected at
 * a time. Titles, icons and types are parallel lists that share an index, and ItemCount comes from
 * the titles. Each circle stores its row position in its Tag when it is bound. A tap reads that
 * Tag back and calls SetSelectedValue, which rebinds every row. After the rebind, only the
 * selected row shows its own type; every other row shows the Empty type. GetSelectedValueType
 * turns the current selection into its type.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EvneRex.Interfaces;
using EvneRex.Views;



namespace EvneRex
{
    public class ModalAddSchedulerModusesAdapter : RecyclerView.Adapter
	{
        Context _context;
        List<string> _titles;
        List<int> _icons;
        List<NonTouchableCircleButtonTypes> _types;
        /// <summary>
        /// Starts at row 0, so a selection exists before any tap.
        /// </summary>
        private int selectedValue = 0;
        private Color textColor;
        ThemeHelper themeHelper;

        public ModalAddSchedulerModusesAdapter(Context context, List<string> titles, List<int> icons, List<NonTouchableCircleButtonTypes> types, ThemeHelper themeHelper)
        {
            _titles = titles;
            _icons = icons;
            _types = types;
            _context = context;

            textColor = new Color(themeHelper.GetTextColor());
            this.themeHelper = themeHelper;
        }

        /// <summary>
        /// NotifyDataSetChanged rebinds every visible row. For example, if row 2 was selected and
        /// row 0 is tapped, row 0 takes on its type and row 2 drops to Empty.
        /// </summary>
        public void SetSelectedValue(int value)
        {
            selectedValue = value;
            NotifyDataSetChanged();
        }

        public NonTouchableCircleButtonTypes GetSelectedValueType()
        {
            // The index is the row position, so it must be a valid index into _types.
            return _types[selectedValue];
        }

        /// <summary>
        /// The icons and types lists must be at least as long as the titles, or binding a row will
        /// go out of range.
        /// </summary>
        public override int ItemCount => _titles.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, [GeneratedEnum] int position)
        {
            var icon = _icons[position];
            var title = _titles[position];
            var type = _types[position];

            var castedHolder = holder as ModusHolder;
            castedHolder.Text.Text = title;
            // The Tag is reassigned on every bind because holders are recycled. The click handler
            // relies on it to know which row was tapped.
            castedHolder.CircleView.Tag = position;

            castedHolder.CircleView.SetParams(themeHelper, icon, false);

            if (position == selectedValue)
            { 
                castedHolder.CircleView.NonTouchableBubbleMode(type, null);
            }
            else
            {
                castedHolder.CircleView.NonTouchableBubbleMode(NonTouchableCircleButtonTypes.Empty, null);
            }
           
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(_context).Inflate(Resource.Layout.modal_add_scheduler_mode_item, parent, false);
            var tileHolder = new ModusHolder(itemView);

            // Text color and size are the same for every row, so they are set once per holder and
            // not on each bind.
            tileHolder.Text.SetTextColor(textColor);

            tileHolder.CircleView .Click += (sender, e) =>
            {
                var position = (int)(sender as View).Tag;
                SetSelectedValue(position);
            };

            var sizingConfig = ScreenHelper.PopulateScreenSizingConfig(_context);
            tileHolder.Text.SetTextSize(Android.Util.ComplexUnitType.Sp, sizingConfig.SubTitle);


            return tileHolder;
        }

        private class ModusHolder: RecyclerView.ViewHolder
        {
            public CircleButtonView CircleView { get; private set; }
            public TextView Text { get; private set; }

            public ModusHolder(View view) : base(view)
            {
                CircleView = view.FindViewById<CircleButtonView>(Resource.Id.circle);
                Text = view.FindViewById<TextView>(Resource.Id.modusText);
            }
        }

    }
}
