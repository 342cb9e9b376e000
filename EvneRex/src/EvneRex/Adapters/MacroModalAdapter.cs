/*
 * Shows each macro as a sized, named button in a RecyclerView and runs that macro when its button
 * is tapped. The constructor works out one button size from the screen's cell configuration, and
 * every row uses it. Binding stores the row position in the button's Tag. The single click handler
 * reads that position back to pick the macro from the same list.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Veltelio;
using EvneRex.Adapters;
using System;
using System.Collections.Generic;

namespace EvneRex.Adapters
{
    public class MacroModalAdapter : RecyclerView.Adapter
    {
        private List<MacroControllerObjectAction> _macros;
        private Context _context;
        private ThemeHelper ThemeHelper;
        private ZoneImageManager _zoneImageManager;
        private int buttonSize;

        public MacroModalAdapter(Activity context, ThemeHelper ThemeHelper, List<MacroControllerObjectAction> macros)
        {
            this.ThemeHelper = ThemeHelper;
            _macros = macros;
            _context = context;
            _zoneImageManager = new ZoneImageManager();

            // The size is computed once here rather than per bind, so all rows share it.
            CellConfig cellConfig = ScreenHelper.PopulateCellConfig(context);
            buttonSize = ScreenHelper.GetNamedButtonSize(cellConfig, _context);
        }

        public override int ItemCount => _macros.Count;

        private class MacroHolder : RecyclerView.ViewHolder
        {
            public View Container { get; private set; }
            public Views.NamedVerticalButtonView Button { get; private set; }

            public MacroHolder(View view) : base(view)
            {
                Container = view.FindViewById(Resource.Id.containerZone);
                Button = view.FindViewById<Views.NamedVerticalButtonView>(Resource.Id.namedButton);
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var macro = _macros[position];
            var macroHolder = holder as MacroHolder;

            // A macro with no matching zone image still gets a button, with only its name and a
            // null image.
            var macroImage = _zoneImageManager.GetById(macro.ImageName);

            if (macroImage != null)
            {
                macroHolder.Button.SetParams(macro.FriendlyName, macroImage.Image, ThemeHelper);
            }
            else
            {
                macroHolder.Button.SetParams(macro.FriendlyName, null, ThemeHelper);
            }
            macroHolder.Button.SetSize(buttonSize);

            // The Tag has to be rewritten on every bind because recycled holders move between
            // positions, and the click handler relies on it to find the macro.
            macroHolder.Button.Button.Tag = position;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var macroHolder = new MacroHolder(LayoutInflater.From(_context).Inflate(Resource.Layout.adapter_macro_modal, parent, false));
            // The handler is attached once per holder, not in OnBindViewHolder, so recycled
            // holders do not gather duplicate handlers.
            macroHolder.Button.Button.Click += OnMacroButtonClick;
            return macroHolder;
        }

        private void OnMacroButtonClick(object sender, EventArgs e)
        {
            int pos = (int)((sender as VerticalButtonView).Tag);
            // The returned task is not awaited, so the click handler returns before the macro
            // finishes.
            _macros[pos].InvokeAsync().ConfigureAwait(false);
        }

    }
}
