/*
 * Builds a card tile of macro buttons, laid out as rows inside a one-column grid, and invokes a
 * macro when its button is pressed. SetParams stores the list and then posts a rebuild to the UI
 * thread. GetButtonDimmensions picks columns and rows from the macro count, each row is a
 * horizontal LinearLayout holding up to horizontalCount buttons, and RecalculateNextRowDimmensions
 * sizes the cells of the row that follows. Each button's tag holds its index into _macros, which
 * OnSceneClicked reads unless a ButtonClick subscriber takes over. InvalidateImages relies on
 * buttons and _macros sharing the same order; at most twelve buttons are built, and longer lists
 * turn on the card's expand action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltelio;

namespace EvneRex.Views
{
    public class MacroView : RelativeLayout
    {
        /// <summary>
        /// Null when the context passed in is not an Activity; GetString, the LinearLayout
        /// constructions and the ScreenHelper calls below all use it.
        /// </summary>
        private Activity _context;
        private ZoneImageManager _zoneImageManager;
        /// <summary>
        /// Full list given to SetParams. Only the first twelve get buttons, but the whole list is
        /// handed to the expand callback and its count decides the grid shape.
        /// </summary>
        private List<MacroControllerObjectAction> _macros;
        /// <summary>
        /// Buttons in build order, so index i matches _macros[i]; a new list is made on every
        /// rebuild.
        /// </summary>
        private List<NamedVerticalButtonView> buttons;
        private bool _isTablet;
        private ThemeHelper ThemeHelper;

        /// <summary>
        /// Layout cursor for the rebuild: current row, column within that row, and index of the
        /// macro being placed. All three are reset at the start of each rebuild.
        /// </summary>
        private int _gridRow;
        private int _gridColumn;
        private int _gridIndex;

        /// <summary>
        /// Receives the full macro list when the card's expand action is used; when null, expanding
        /// does nothing.
        /// </summary>
        internal IMacroView ParentDelegate;

        [Bind(Resource.Id.macro_card)]
        public CardView Card { get; private set; }

        [Bind(Resource.Id.macro_buttons_container)]
        public GridLayout ButtonsContainer { get; private set; }


        public MacroView(Context context) : base(context)
        {
            this.Initialize(context);
        }

        public MacroView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.Initialize(context);
        }

        public MacroView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.macro_view, this);
            // Runs after Inflate, which adds the views whose ids the bound properties name.
            Utils.InitializeBindings(this);

            this._context = context as Activity;

            this._zoneImageManager = new ZoneImageManager();
        }

        public void SetParams(List<MacroControllerObjectAction> macros, MultiplexingControllerClientManager client, ThemeHelper ThemeHelper)
        {
            this._macros = macros;
            this.ThemeHelper = ThemeHelper;
            this._isTablet = ScreenHelper.IsTablet;

            // Only twelve buttons are built below, so a longer list gets an expand action on the
            // card that calls OnExpandClick.
            if (this._macros.Count > 12)
            {
                this.Card.SetSettings(OnExpandClick);
            }
            Card.SetParams(_context.GetString(Resource.String.tile_title_macros), ThemeHelper, Resource.Drawable.ic_widgets_24);
            this.SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));

            // The rebuild is queued with Post and runs later on the UI thread; it reads _macros
            // from the field at that time and uses the client and theme passed to this call.
            Post(() =>
            {
                ButtonsContainer.RemoveAllViews();
                _gridColumn = 0;
                _gridRow = 0;
                _gridIndex = 0;
                buttons = new List<NamedVerticalButtonView>();

                // The count includes macros past twelve, so 13 or more macros choose the same 4 x
                // 3 shape as 10 to 12.
                int size = _macros.Count();
                int buttonSize, horizontalCount, verticalCount, containerWidth, containerHeight;

                GetButtonDimmensions(size, out buttonSize, out horizontalCount, out verticalCount, out containerWidth, out containerHeight);

                // Each grid row holds one horizontal LinearLayout, so a single column is enough;
                // the row count comes from GetButtonDimmensions.
                ButtonsContainer.ColumnCount = 1;
                ButtonsContainer.RowCount = verticalCount;

                LinearLayout outerLayout = new LinearLayout(_context);
                outerLayout.Orientation = Orientation.Horizontal;

                var param = new GridLayout.LayoutParams();
                param.ColumnSpec = GridLayout.InvokeSpec(_gridColumn);
                param.RowSpec = GridLayout.InvokeSpec(_gridRow);
                param.Width = ViewGroup.LayoutParams.MatchParent;

                // In landscape with more than one row, rows get the fixed per-row height;
                // otherwise they size to their content. The same rule is repeated when a new row
                // starts inside the loop.
                if (Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Orientation == Xamarin.Essentials.DisplayOrientation.Landscape && verticalCount > 1)
                {
                    param.Height = containerHeight;
                }
                else
                {
                    param.Height = ViewGroup.LayoutParams.WrapContent;
                }

                outerLayout.LayoutParameters = param;


                _macros.Take(12).ToList().ForEach(obj =>
                {
                    // The subscription is started and not awaited, so the loop continues at once;
                    // with a null client nothing is subscribed.
                    client?.RegisterAndSubscribeToObjectAsync(obj, false).ConfigureAwait(false);

                    LinearLayout layout = new LinearLayout(_context);
                    NamedVerticalButtonView objectButton = new NamedVerticalButtonView(_context);

                    // A macro whose ImageName has no matching zone image gets a button with no
                    // image.
                    ZoneImage image = _zoneImageManager.GetById(obj.ImageName);
                    if (image != null)
                    {
                        objectButton.SetParams(obj.FriendlyName, image.Image, ThemeHelper);
                    }
                    else
                    {
                        objectButton.SetParams(obj.FriendlyName, null, ThemeHelper);
                    }
                    objectButton.Unselect(false);
                    buttons.Add(objectButton);

                    layout.AddView(objectButton);
                    outerLayout.AddView(layout);

                    layout.SetGravity(GravityFlags.Center);
                    // Each cell gets the current row's cell width and the row's height value (a
                    // fixed pixel height or WrapContent), with weight 1.
                    LinearLayout.LayoutParams row = new LinearLayout.LayoutParams(containerWidth, param.Height);
                    row.Weight = 1;
                    layout.LayoutParameters = row;
                    layout.RequestLayout();

                    objectButton.Button.SetGravity(GravityFlags.CenterHorizontal);
                    objectButton.SetSize(buttonSize);

                    // The tag is the position in _macros; OnSceneClicked reads it back to pick the
                    // macro to invoke.
                    objectButton.Button.Tag = _gridIndex;
                    objectButton.Button.Click += OnButtonClick;

                    // A row is full once the column reaches horizontalCount - 1. Example with 5
                    // macros (3 x 2): items 0 to 2 fill row 0, and at item 2 the row is added and
                    // the next width is computed from 5 - 2 = 3, so cells stay a third wide; items
                    // 3 and 4 go into row 1, which is added after the loop.
                    if (_gridColumn >= horizontalCount - 1)
                    {
                        _gridColumn = 0;
                        ButtonsContainer.AddView(outerLayout, _gridRow);
                        _gridRow++;

                        containerWidth = RecalculateNextRowDimmensions(size - _gridIndex, horizontalCount);

                        param = new GridLayout.LayoutParams();
                        param.Width = ViewGroup.LayoutParams.MatchParent;

                        if (Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Orientation == Xamarin.Essentials.DisplayOrientation.Landscape && verticalCount > 1)
                        {
                            param.Height = containerHeight;
                        }
                        else
                        {
                            param.Height = ViewGroup.LayoutParams.WrapContent;
                        }

                        param.ColumnSpec = GridLayout.InvokeSpec(_gridColumn);
                        param.RowSpec = GridLayout.InvokeSpec(_gridRow);

                        outerLayout = new LinearLayout(_context);
                        outerLayout.Orientation = Orientation.Horizontal;
                        outerLayout.LayoutParameters = param;
                    }
                    else
                    {
                        _gridColumn++;
                    }

                    _gridIndex++;
                });

                // A partly filled last row is still pending here. A full last row was already
                // added inside the loop, which left _gridColumn at 0.
                if (_gridColumn != 0)
                {
                    ButtonsContainer.AddView(outerLayout, _gridRow);
                }
            });
        }

        public event EventHandler ButtonClick;

        /// <summary>
        /// A ButtonClick subscriber replaces the default behaviour entirely; the macro is invoked
        /// directly only when there is no subscriber.
        /// </summary>
        private void OnButtonClick(object sender, EventArgs e)
        {
            if (ButtonClick != null)
            {
                ButtonClick(sender, e);
            }
            else
            {
                this.OnSceneClicked(sender, e);
            }
        }

        public void OnSceneClicked(object sender, EventArgs e)
        {
            // The sender is the button whose Tag was set to its index during the rebuild.
            int position = (int)((sender as VerticalButtonView).Tag);
            // The macro call is started and not awaited.
            _macros[position].InvokeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Refreshes button images after zone images change, without rebuilding the layout. Nothing
        /// happens until a rebuild has created the buttons and SetParams has stored macros and
        /// theme. Buttons whose macro has no matching image are not touched.
        /// </summary>
        public void InvalidateImages()
        {
            if (this._zoneImageManager == null)
            {
                this._zoneImageManager = new ZoneImageManager();
            }

            if (this.buttons != null && this._macros != null && this.ThemeHelper != null)
            {
                // Iterates over buttons rather than macros, since at most twelve buttons exist
                // while _macros may be longer.
                for (int i = 0; i < this.buttons.Count(); i++)
                {
                    NamedVerticalButtonView button = this.buttons[i];
                    MacroControllerObjectAction obj = this._macros[i];

                    ZoneImage image = this._zoneImageManager.GetById(obj.ImageName);
                    if (image != null)
                    {
                        button.SetParams(null, image.Image, this.ThemeHelper);
                    }
                }
            }
        }


        /// <summary>
        /// Chooses columns and rows for a macro count and derives cell sizes from the screen cell
        /// config. A count of 0, and any count of 10 or more, falls to the default 4 x 3, which
        /// matches the twelve-button cap.
        /// </summary>
        private void GetButtonDimmensions(int size, out int buttonSize, out int horizontalCount, out int verticalCount, out int containerWidth, out int containerHeight)
        {
            CellConfig config = ScreenHelper.PopulateCellConfig(_context);

            buttonSize = ScreenHelper.GetNamedButtonSize(config, _context);

            switch (size)
            {
                case 1:
                    horizontalCount = 1;
                    verticalCount = 1;
                    break;
                case 2:
                    horizontalCount = 2;
                    verticalCount = 1;
                    break;
                case 3:
                    horizontalCount = 3;
                    verticalCount = 1;
                    break;
                case 4:
                    // Four macros form a 2 x 2 block in landscape and a single row of four
                    // otherwise.
                    if (Xamarin.Essentials.DeviceDisplay.MainDisplayInfo.Orientation == Xamarin.Essentials.DisplayOrientation.Landscape)
                    {
                        horizontalCount = 2;
                        verticalCount = 2;
                    }
                    else
                    {
                        horizontalCount = 4;
                        verticalCount = 1;
                    }
                    break;
                case 5:
                case 6:
                    horizontalCount = 3;
                    verticalCount = 2;
                    break;
                case 7:
                case 8:
                    horizontalCount = 4;
                    verticalCount = 2;
                    break;
                case 9:
                    horizontalCount = 3;
                    verticalCount = 3;
                    break;
                default:
                    horizontalCount = 4;
                    verticalCount = 3;
                    break;
            }

            // Cells share the cell width minus a 30 dp margin, and rows share the height minus 65
            // dp. Example: a width of 1000 px at density 2 gives (1000 - 60) / 3 = 313 px per cell
            // with three columns.
            containerWidth = (int)((config.Width - TypedValue.ApplyDimension(ComplexUnitType.Dip, 30, _context.Resources.DisplayMetrics)) / horizontalCount);
            containerHeight = (int)((config.Height - TypedValue.ApplyDimension(ComplexUnitType.Dip, 65, _context.Resources.DisplayMetrics)) / verticalCount);
        }

        /// <summary>
        /// Divides by the smaller of the column count and the size passed in, so a short final row
        /// gets wider cells. Example: 4 columns with 2 passed gives (width - 30 dp) / 2.
        /// </summary>
        private int RecalculateNextRowDimmensions(int size, int horizontalCount)
        {
            var horizontal = horizontalCount < size ? horizontalCount : size;
            return (int)((ScreenHelper.PopulateCellConfig(_context).Width - TypedValue.ApplyDimension(ComplexUnitType.Dip, 30, _context.Resources.DisplayMetrics)) / horizontal);
        }

        public void OnExpandClick(object sender, EventArgs e)
        {
            this.ParentDelegate?.OnMacroExpandClick(this._macros);
        }
    }
}
