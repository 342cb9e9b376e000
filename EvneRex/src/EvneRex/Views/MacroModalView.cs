/*
 * Shows macro actions in a grid inside a modal. Construction inflates the layout, binds the views,
 * keeps the context as an Activity and sets up the grid through RedrawView. SetParams then themes
 * the modal, subscribes each macro through the client and attaches the adapter. RedrawView can be
 * called again to rebuild the grid from the current cell configuration.
 */
namespace EvneRex.Views
{
    using System;
    using System.Collections.Generic;

    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;

    using AndroidX.RecyclerView.Widget;

    using Veltelio;
    using EvneRex;
    using EvneRex.Adapters;

    public class MacroModalView : RelativeLayout
    {
        private Activity _context;

        private List<MacroControllerObjectAction> _macros;
        private ThemeHelper _themeHelper;

        private MacroModalAdapter _macroAdapter;
        private LinearLayoutManager _linearManager;

        [Bind(Resource.Id.Modal)]
        public ModalView Modal { get; private set; }

        [Bind(Resource.Id.Container)]
        public View Container { get; private set; }

        [Bind(Resource.Id.MacroList)]
        public RecyclerView MacroList { get; private set; }

        public MacroModalView(Context context) : base(context)
        {
            Initialize(context);
        }

        public MacroModalView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public MacroModalView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.MacroModalView, this);

            Utils.InitializeBindings(this);

            // The as cast gives null when the context is not an Activity, and GetString in
            // SetParams and the adapter both use this field.
            _context = context as Activity;

            RedrawView();
        }

        public void SetParams(EventHandler onExitClick, List<MacroControllerObjectAction> macros, MultiplexingControllerClientManager client, ThemeHelper themeHelper)
        {
            _macros = macros;
            _themeHelper = themeHelper;

            Modal.SetParams(_themeHelper, _context.GetString(Resource.String.macro_title), Resource.Drawable.icon_macro, onExitClick);

            Container.SetBackgroundColor(new Color(_themeHelper.GetTileBackgroundColor()));

            // Each macro is registered and subscribed without awaiting the returned task; when the
            // client is null the loop does nothing.
            _macros.ForEach(obj =>
            {
                client?.RegisterAndSubscribeToObjectAsync(obj, false).ConfigureAwait(false);
            });

            _macroAdapter = new MacroModalAdapter(_context, _themeHelper, _macros);
            MacroList.SetAdapter(_macroAdapter);
        }

        public void RedrawView()
        {
            CellConfig cellProperties = ScreenHelper.PopulateCellConfig(_context);
            // Each cell column is split into four grid spans, so a ColumnCount of 3 gives a
            // GridLayoutManager with 12 spans; the field's LinearLayoutManager type accepts it
            // because GridLayoutManager derives from it.
            _linearManager = new GridLayoutManager(_context, cellProperties.ColumnCount * 4);
            MacroList.SetLayoutManager(_linearManager);
            MacroList.PostInvalidate();
        }
    }
}
