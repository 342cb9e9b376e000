/*
 * Shows up to twelve of a room's custom light scenes as named buttons inside a card. SetParams
 * stores the scene source and then posts a rebuild of the grid. GetButtonDimmensions picks columns
 * and rows from the scene count. Each row is a horizontal LinearLayout placed in a one-column
 * GridLayout, and each button's tag is its scene index. A tap asks the source to set that scene,
 * or to switch all off when defaultIsOn is set. The highlighted button follows the source's Update
 * event, which is matched against the immediate status value; OnDestroyView drops that
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Xamarin.Essentials;

namespace EvneRex.Views
{
    public class CustomLightScenesView : RelativeLayout, IDestroyable
    {
        Activity _context;
        ZoneImageManager _zoneImageManager;
        Veltelio.RoomLightModus _roomLightModus;
        /// <summary>
        /// The buttons are kept in the same order as CustomLightScenes, so button i is scene i.
        /// InvalidateImages and OnUpdateRoomLightModus both index the two lists together.
        /// </summary>
        List<NamedVerticalButtonView> buttons;
        bool _isTablet;
        bool defaultIsOn;
        ThemeHelper ThemeHelper;

        /// <summary>
        /// These form the grid cursor: the column within the current row, the row number, and the
        /// running scene index used as the button tag. All three are reset at the start of each
        /// rebuild.
        /// </summary>
        int _gridRow;
        int _gridColumn;
        int _gridIndex;

        [Bind(Resource.Id.Card)]
        public CardView Card { get; private set; }

        [Bind(Resource.Id.ButtonsContainer)]
        public GridLayout ButtonsContainer { get; private set; }

        public CustomLightScenesView(Context context) : base(context)
        {
            Initialize(context);
        }

        public CustomLightScenesView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public CustomLightScenesView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize(context);
		}

        void Initialize (Context context)
		{
			Inflate(context, Resource.Layout.CustomLightScenesView, this);
			
            Utils.InitializeBindings(this);

            // The context is kept as an Activity because GetString and RunOnUiThread are called on
            // it later.
            _context = context as Activity;
            _zoneImageManager = new ZoneImageManager();
        }

        public void SetParams (Veltelio.RoomLightModus roomLightModus, MultiplexingControllerClientManager client, ThemeHelper ThemeHelper)
        {
            this.ThemeHelper = ThemeHelper;
            _roomLightModus = roomLightModus;
            _isTablet = ScreenHelper.IsTablet;

            // The card header and background are set at once; only the button grid waits for the
            // posted work.
            Card.SetParams(_context.GetString(Resource.String.Scenes), ThemeHelper, Resource.Drawable.Light_White);
            SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));

            // Post queues the rebuild on the UI thread's message queue, so it runs after the
            // current work instead of inside this call.
            Post(() =>
            {
                ButtonsContainer.RemoveAllViews();

                _gridColumn = 0;
                _gridRow = 0;
                _gridIndex = 0;

                buttons = new List<NamedVerticalButtonView>();

                // The size counts every scene, even though only twelve are drawn. Any count above
                // 9 falls into the 4×3 default case, which holds exactly twelve.
                var size = _roomLightModus.CustomLightScenes.Count();
                GetButtonDimmensions(size, out int buttonSize, out int horizontalCount, out int verticalCount, out int containerWidth, out int containerHeight);

                // The grid has one column because each grid row holds a single horizontal
                // LinearLayout, and the scene cells sit side by side inside it.
                ButtonsContainer.ColumnCount = 1;
                ButtonsContainer.RowCount = verticalCount;

                LinearLayout outerLayout = new LinearLayout(_context);
                outerLayout.Orientation = Android.Widget.Orientation.Horizontal;

                var param = new GridLayout.LayoutParams();
                param.ColumnSpec = GridLayout.InvokeSpec(_gridColumn);
                param.RowSpec = GridLayout.InvokeSpec(_gridRow);
                param.Width = ViewGroup.LayoutParams.MatchParent;

                // In landscape with more than one row, each row gets the fixed containerHeight so
                // the rows share the cell evenly. Otherwise the rows wrap their content.
                if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape && verticalCount > 1)
                {
                    param.Height = containerHeight;
                }
                else
                {
                    param.Height = ViewGroup.LayoutParams.WrapContent;
                }

                outerLayout.LayoutParameters = param;

                // Twelve matches the largest grid GetButtonDimmensions produces, 4 columns by 3
                // rows.
                roomLightModus.CustomLightScenes.Take(12).ToList().ForEach(obj =>
                {
                    LinearLayout vLayout = new LinearLayout(_context);

                    var buttonView = new NamedVerticalButtonView(_context);

                    if (defaultIsOn)
                    {
                        buttonView.SetParams(null, ThemeHelper, Resource.Drawable.LightBulb_off_teal, false, false);
                    }
                    else
                    {
                        var image = _zoneImageManager.GetById(obj.ImageName);
                        if (image != null)
                        {
                            buttonView.SetParams(obj.CustomSceneAction.FriendlyName, image.Image, ThemeHelper, false, false);
                        }
                        else
                        {
                            buttonView.SetParams(obj.CustomSceneAction.FriendlyName, null, ThemeHelper, false, false);
                        }
                    }

                    buttonView.Unselect(false);

                    buttons.Add(buttonView);

                    vLayout.AddView(buttonView);
                    outerLayout.AddView(vLayout);

                    vLayout.SetGravity(GravityFlags.Center);

                    // Each cell gets the row's share of the width and the row height, with weight
                    // 1 so cells in the same row split any leftover space evenly.
                    var verticalParam = new LinearLayout.LayoutParams(containerWidth, param.Height);
                    verticalParam.Weight = 1;
                    vLayout.LayoutParameters = verticalParam;
                    vLayout.RequestLayout();

                    buttonView.Button.SetGravity(GravityFlags.CenterHorizontal);
                    buttonView.SetSize(buttonSize);
                    // The tag is the scene's position in CustomLightScenes, and OnSceneClicked
                    // passes it straight to CustomSceneSetAsync.
                    buttonView.Button.Tag = _gridIndex;

                    buttonView.Button.Click -= OnSceneClicked;
                    buttonView.Button.Click += OnSceneClicked;                   

                    // A row closes when its last column is filled. With 8 scenes and 4 columns,
                    // buttons 0 to 2 advance the column, and button 3 adds row 0 and starts row 1.
                    if (_gridColumn < horizontalCount - 1)
                    {
                        _gridColumn++;
                    }
                    else
                    {
                        _gridColumn = 0;

                        ButtonsContainer.AddView(outerLayout, _gridRow);
                        _gridRow++;

                        // _gridIndex has not been incremented yet, so the argument counts scenes
                        // from this one onward. In the 8-scene case, at button 3 it is 8 - 3 = 5,
                        // min(4, 5) = 4, and row 1 is split into quarters.
                        containerWidth = RecalculateNextRowDimmensions(size - _gridIndex, horizontalCount);

                        param = new GridLayout.LayoutParams();
                        param.Width = ViewGroup.LayoutParams.MatchParent;

                        if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape && verticalCount > 1)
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
                        outerLayout.Orientation = Android.Widget.Orientation.Horizontal;

                        outerLayout.LayoutParameters = param;
                    }

                    _gridIndex++;
                });

                // This adds a partly filled last row. With 5 scenes and 3 columns, buttons 3 and 4
                // leave the column at 2, so row 1 is added here. When the last row was full, the
                // column is back at 0 and that row was already added inside the loop.
                if (_gridColumn != 0)
                {
                    ButtonsContainer.AddView(outerLayout, _gridRow);
                }

                // The highlight is synced once before subscribing, so the grid shows the current
                // status without waiting for the first Update.
                OnUpdateRoomLightModus(null, new Veltelio.UpdateEventArgs());
                roomLightModus.Update += OnUpdateRoomLightModus;

                // The client is optional. The registration task is started but not awaited, so the
                // posted work ends before registration completes.
                client?.RegisterAndSubscribeToObjectAsync(_roomLightModus, false).ConfigureAwait(false);
            });
        }

        public void OnSceneClicked(object sender, EventArgs e)
        {
            var tag = (int)(sender as VerticalButtonView).Tag;

            // With defaultIsOn unset, the tapped scene is applied by index. With it set, any tap
            // switches all lights off instead.
            if (!defaultIsOn)
            {
                _roomLightModus.CustomSceneSetAsync(tag).ConfigureAwait(false);
            }
            else
            {
                _roomLightModus.AllOffAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// This reapplies each scene's image to its button by index, then refreshes the highlight.
        /// It returns early if the grid was never built.
        /// </summary>
        public void InvalidateImages()
        {
            if (buttons == null || _roomLightModus == null)
            {
                return;
            }

            // Any exception, such as an image lookup that finds nothing, ends the loop and skips
            // the highlight refresh. The remaining buttons keep their current images.
            try
            {
                if (!defaultIsOn)
                {
                    for (var i = 0; i < buttons.Count(); i++)
                    {
                        var btn = buttons[i];
                        var scene = _roomLightModus.CustomLightScenes[i];
                        var image = _zoneImageManager.GetById(scene.ImageName);

                        btn.SetParams(null, image.Image, this.ThemeHelper, false, false);
                    }
                }

                OnUpdateRoomLightModus(null, new Veltelio.UpdateEventArgs());
            }
            catch(Exception)
            {
            }
        }

        /// <summary>
        /// This handler is called directly and from the scene source's Update event. It reads the
        /// status on the calling thread and changes the buttons on the UI thread.
        /// </summary>
        private void OnUpdateRoomLightModus(object sender, Veltelio.UpdateEventArgs e)
        {
            double immediateStatus;

            try
            {
                immediateStatus = _roomLightModus.ImmediateStatusValue;

                _context.RunOnUiThread(() =>
                {
                    // The loop is bounded by both counts because there can be more scenes than the
                    // twelve buttons drawn.
                    for (var i = 0; i < _roomLightModus.CustomLightScenes.Count() && i < buttons.Count; i++)
                    {
                        var scene = _roomLightModus.CustomLightScenes[i];
                        // A scene matches when its Properties text equals the status formatted by
                        // double.ToString(), for example status 3 gives "3". The matching button
                        // gets Unselect(true) and every other button gets false.
                        buttons[i].Unselect(scene.Properties == immediateStatus.ToString());
                    }
                });
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// This maps the scene count to a grid. For example, 7 scenes give 4×2, and 4 scenes give
        /// 2×2 in landscape but 4×1 in portrait. A count of 0 reaches the default case, 4×3.
        /// </summary>
        void GetButtonDimmensions(int size, out int buttonSize, out int horizontalCount, out int verticalCount, out int containerWidth, out int containerHeight)
        {
            var cellConfig = ScreenHelper.PopulateCellConfig(_context);

            buttonSize = ScreenHelper.GetNamedButtonSize(cellConfig, _context);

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
                    if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape)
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

            // The cast applies to the difference before the integer division. For a 1000 px cell
            // at density 2, 30 dp is 60 px, so the width is 940 / 4 = 235 per column. The height
            // works the same way using 65 dp.
            containerWidth = (int)(cellConfig.Width - TypedValue.ApplyDimension(ComplexUnitType.Dip, 30, _context.Resources.DisplayMetrics)) / horizontalCount;
            containerHeight = (int)(cellConfig.Height - TypedValue.ApplyDimension(ComplexUnitType.Dip, 65, _context.Resources.DisplayMetrics)) / verticalCount;
        }

        int RecalculateNextRowDimmensions(int size, int horizontalCount)
        {
            // The width is divided by the smaller of the column count and the scenes still to
            // place, so a short final row can get wider cells.
            var buttonsCount = horizontalCount < size ? horizontalCount : size;

            var cellConfig = ScreenHelper.PopulateCellConfig(_context);
            return (int)(cellConfig.Width - TypedValue.ApplyDimension(ComplexUnitType.Dip, 30, _context.Resources.DisplayMetrics)) / buttonsCount;
        }

        /// <summary>
        /// This unsubscribes from Update. When defaultIsOn is set and exactly one scene exists, it
        /// also empties the source's scene list.
        /// </summary>
        public void OnDestroyView()
        {
            if (_roomLightModus == null)
            {
                return;
            }

            _roomLightModus.Update -= OnUpdateRoomLightModus;

            if (defaultIsOn && _roomLightModus.CustomLightScenes.Count() == 1)
            {
                _roomLightModus.CustomLightScenes.Clear();
            }
        }
    }
}
