/*
 * Builds a tile as a 3×3 grid of cell layouts (positions 0–8, read row by row) and fills cells
 * with text, macro buttons, relay switches, memory buttons, sliders and value labels from the
 * caller's layout settings. Each Add method picks a cell with GetViewFromPos, attaches its views
 * and positions them with DoBasicAlign. Some return a dictionary of named child views so the
 * caller can build the memory views kept in MemoryObjects. The intended order is construction,
 * SetParams, the Add calls, RemoveEmptyContainters to hide empty cells and rows, then Subscribe.
 * Subscribe sends controller updates through OnUpdate to a per-type Update method that writes to
 * the UI thread, and OnDestroyView detaches that handler.
 */
using Android.App;
using Android.Content;
using Android.Util;
using Android.Widget;
using AndroidX.Core.Content.Resources;
using Veltelio;
using EvneRex.Interfaces;
using EvneRex.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Text.Method;
using Android.OS;
using Xamarin.Essentials;
using Android.Views;
using Android.Text;

namespace EvneRex
{
    public class CustomTileView : RelativeLayout, ISwitchView, IDestroyable
    {
        /// <summary>
        /// Set by SetParams and read by every Add method for colours, so SetParams must run before
        /// any of them.
        /// </summary>
        private ThemeHelper ThemeHelper;

        /// <summary>
        /// The constructor's context cast to Activity; it is used to create child views and to
        /// marshal updates with RunOnUiThread, so it is null if the view was built from a
        /// non-Activity context.
        /// </summary>
        private Activity _context;
        private MultiplexingControllerClientManager _client;
        private Project _project;
        private CustomTile _customTile;

        [Bind(Resource.Id.Card)]
        public CardView Card { get; private set; }

        [Bind(Resource.Id.RootLayer)]
        public LinearLayout RootLayer { get; private set; }

        [Bind(Resource.Id.View_0)]
        public RelativeLayout View0 { get; private set; }
        [Bind(Resource.Id.View_1)]
        public RelativeLayout View1 { get; private set; }
        [Bind(Resource.Id.View_2)]
        public RelativeLayout View2 { get; private set; }
        [Bind(Resource.Id.View_3)]
        public RelativeLayout View3 { get; private set; }
        [Bind(Resource.Id.View_4)]
        public RelativeLayout View4 { get; private set; }
        [Bind(Resource.Id.View_5)]
        public RelativeLayout View5 { get; private set; }
        [Bind(Resource.Id.View_6)]
        public RelativeLayout View6 { get; private set; }
        [Bind(Resource.Id.View_7)]
        public RelativeLayout View7 { get; private set; }
        [Bind(Resource.Id.View_8)]
        public RelativeLayout View8 { get; private set; }

        [Bind(Resource.Id.MidLayer1)]
        public View MidLayer1 { get; private set; }
        [Bind(Resource.Id.MidLayer2)]
        public View MidLayer2 { get; private set; }
        [Bind(Resource.Id.MidLayer3)]
        public View MidLayer3 { get; private set; }

        /// <summary>
        /// Base text size in sp. Initialize replaces 15 with the screen config's body size, and
        /// SetParams may later lower it to 12.5. Views added before that change keep the size they
        /// were created with.
        /// </summary>
        private float DEFAULT_TEXT_SIZE = 15;
        /// <summary>
        /// Collects every SwitchView created by AddRelay, whether or not it got action handlers.
        /// </summary>
        private List<SwitchView> relays = new List<SwitchView>();

		/// <summary>
		/// Filled by the caller, one entry per memory element. Subscribe, OnUpdate and
		/// OnDestroyView each walk it, and any of them returns early if it is null.
		/// </summary>
		public List<CustomTileParameters> MemoryObjects = new List<CustomTileParameters>();
		ZoneImageManager _zoneImageManager;

		public CustomTileView(Context context) : base(context)
        {
            Initialize(context);
        }

        public CustomTileView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public CustomTileView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }


        /// <summary>
        /// All three constructors share this setup, so every instance gets the same inflated grid,
        /// bindings, cell config and font.
        /// </summary>
        private void Initialize(Context context)
        {
            var view = Inflate(context, Resource.Layout.custom_tile_main_layer, this);
 
			// Runs after Inflate, once the bound ids (Card, RootLayer, View_0..View_8,
			// MidLayer1..3) exist in this view's tree.
			Utils.InitializeBindings(this);

			_zoneImageManager = new ZoneImageManager();

            // Cached cell size that SetUpVeltelioButton and the landscape sizing in SetParams use.
            // It is read before _context is assigned, so the Activity cast is repeated here.
            _cellConfig = ScreenHelper.PopulateCellConfig(context as Activity);

            _context = context as Activity;

            ScreenSizingConfig cfg = ScreenHelper.PopulateScreenSizingConfig(context);
            DEFAULT_TEXT_SIZE = cfg.Body;

            typefaceMedium = ResourcesCompat.GetFont(context, Resource.Font.Roboto_Medium);
        }

        /// <summary>
        /// Stores the client, project, tile and theme, titles the card and sets the background. It
        /// must precede the Add methods because they read ThemeHelper.
        /// </summary>
        public void SetParams(MultiplexingControllerClientManager client, Project project, CustomTile customTile, ThemeHelper ThemeHelper)
        {
            this.ThemeHelper = ThemeHelper;

            _client = client;
            _project = project;
            _customTile = customTile;

            Card.SetParams(customTile.Name, ThemeHelper);
            SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));

            // Deferred with Post so the resizing runs after the view has been queued for layout.
            Post(() =>
            {
                // Re-reads the cell config; height divided by density gives dp, and a cell under
                // 360 dp tall drops the base text size to 12.5 sp.
                CellConfig cfg = ScreenHelper.PopulateCellConfig(_context);
                float height = cfg.Height / cfg.Density;

                if (height < 360)
                {
                    DEFAULT_TEXT_SIZE = 12.5f;
                }

                var displayOrientation = DeviceDisplay.MainDisplayInfo.Orientation;
                if (displayOrientation == DisplayOrientation.Landscape)
                {
                    // In landscape each of the three middle rows gets a third of the cached cell
                    // height minus 80 dp. Example: 900 px at density 2 gives (900 − 160) / 3 =
                    // 246.67, stored as 246.
                    var newHeight = ((_cellConfig.Height) - TypedValue.ApplyDimension(ComplexUnitType.Dip, 80, Resources.DisplayMetrics)) / 3;
                    MidLayer1.LayoutParameters.Height = (int)newHeight;
                    MidLayer1.RequestLayout();

                    MidLayer2.LayoutParameters.Height = (int)newHeight;
                    MidLayer2.RequestLayout();

                    MidLayer3.LayoutParameters.Height = (int)newHeight;
                    MidLayer3.RequestLayout();
                }
            });
        }

        /// <summary>
        /// Returns at once when no tile or no image id is set; a failing lookup in the image
        /// manager is caught and ignored.
        /// </summary>
        public void InvalidateImage()
        {
            if (_customTile?.Image == null)
            {
                return;
            }
            try
            {
                var image = _zoneImageManager.GetById(_customTile.Image);
            }
            catch (Exception)
            {
            }
        }

        CellConfig _cellConfig;


        /// <summary>
        /// Adds a themed label of up to three lines at the base text size to the given cell and
        /// aligns it.
        /// </summary>
        internal TextView AddStaticText(string name, int gridPos, int hAlignment, int vAlignment)
        {
         

            var localView = GetViewFromPos(gridPos);
            Color textcolor = new Color(ThemeHelper.GetTextColor());


            TextView textView = new TextView(_context);
            textView.Text = name;
            textView.SetMaxLines(3);
            textView.SetTextSize(ComplexUnitType.Sp, DEFAULT_TEXT_SIZE);
            textView.SetTextColor(textcolor);
            localView.AddView(textView);

            DoBasicAlign(localView, textView, hAlignment, vAlignment);
            return textView;
        }

        /// <summary>
        /// Adds a named button with no image yet, aligns it and attaches the click action if one is
        /// given. When a downloader is given, the image comes from the image manager if it has that
        /// name cached, and otherwise from a download. Because the method awaits that work, the
        /// caller gets the button only after the image step ends.
        /// </summary>
        internal async Task<NamedVerticalButtonView> AddMacroAction(string name, PicDownloader picDownloader, ControllerAction action, int gridPos, int hAlignment, int vAlignment, int buttonSize)

        {
            var localView = GetViewFromPos(gridPos);
            Color textcolor = new Color(ThemeHelper.GetTextColor());

            NamedVerticalButtonView verticalButtonView = new NamedVerticalButtonView(_context);
            // RemoveEmptyContainters reads this tag to keep the cells to the left of this one
            // visible.
            verticalButtonView.Tag = "skipViewVisibility";
            verticalButtonView.SetParams(name, null,  ThemeHelper);
            localView.AddView(verticalButtonView);
            verticalButtonView.Button.SetGravity(GravityFlags.CenterHorizontal);
            verticalButtonView.SetSize(buttonSize);

            DoBasicAlign(localView, verticalButtonView, hAlignment, vAlignment);

            if (action!=null) 
            verticalButtonView.Button.Click += (object sender, EventArgs e) =>
            {
                action.InvokeAsync();
            };
            if (picDownloader!=null)
            {
                try
                {
                    byte[] data;
                    if (_zoneImageManager.Exists(picDownloader._name))
                    {
                        data = _zoneImageManager.GetById(picDownloader._name).Image;
                    }
                    else
                    {
                        data = await picDownloader.DownloadAsyncAsBytes();
                    }


                    // Re-applies the name together with the image bytes on the UI thread, since
                    // the await may resume elsewhere.
                    _context.RunOnUiThread(() =>
                    {
                        verticalButtonView?.SetParams(name, data,  ThemeHelper);
                    });

                }
                catch (Exception ex)
                {

                }

            }

            return verticalButtonView;
        }

        /// <summary>
        /// Stacks the name above a switch in a vertical LinearLayout. The wrapper is tagged
        /// "hasRelay" for RemoveEmptyContainters.
        /// </summary>
        internal SwitchView AddRelay(string name, CustomTileMacro ctRelay, int gridPos, int hAlignment, int vAlignment, int tag = 0)
        {
            var localView = GetViewFromPos(gridPos);
            Color textcolor = new Color(ThemeHelper.GetTextColor());

            var switchView = new SwitchView(_context);
            var relayName = new TextView(_context);
            switchView.Tag = tag;
            switchView.SetParams( ThemeHelper);
            // Starts the switch in the off state before it is shown.
            switchView.Select(false, true);
            relayName.Text = name;
            relayName.SetTextSize(ComplexUnitType.Sp, DEFAULT_TEXT_SIZE - 1);
            relayName.SetTextColor(textcolor);
            relayName.SetPadding(0, 0, 0, 5);
            relayName.SetTypeface(typefaceMedium, TypefaceStyle.Normal);

            var linear = new LinearLayout(_context);
            linear.Orientation = Orientation.Vertical;
            linear.AddView(relayName);
            linear.AddView(switchView);
            linear.Tag = "hasRelay";
            localView.AddView(linear);

            DoBasicAlign(localView, linear, hAlignment, vAlignment);

            // The macro and the delegate link are set only when both an on and an off action
            // exist. Otherwise toggling the switch reaches no SwitchClicked call.
            if (ctRelay.ActionOn != null && ctRelay.ActionOff != null)
            {
                switchView.CustomTileTag = ctRelay;
                switchView.parentDelegate = this;
            }
            relays.Add(switchView);

            return switchView;
        }

        /// <summary>
        /// Called through the switch's parentDelegate. It reads the macro from the switch and
        /// starts ActionOn or ActionOff without awaiting, so errors from the action are not seen
        /// here.
        /// </summary>
        public void SwitchClicked(object sender, bool on)
        {
            SwitchView switchView = sender as SwitchView;
            if (switchView == null)
            {
                return;
            }
            CustomTileMacro relay = switchView.CustomTileTag as CustomTileMacro;
            if (on && relay.ActionOn != null)
            {
                relay.ActionOn.InvokeAsync().ConfigureAwait(false);
            }
            else if (!on && relay.ActionOff != null)
            {
                relay.ActionOff.InvokeAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Adds an empty two-line label, ellipsized at the end, under the key "ValueLabel".
        /// UpdateMemoryString later fills its text.
        /// </summary>
        internal Dictionary<string, View> AddMemoryString(int gridPos, int hAlignment, int vAlignment)
        {
            Dictionary<string, View> dic = new Dictionary<string, View>();

            var localView = GetViewFromPos(gridPos);
            Color textcolor = new Color(ThemeHelper.GetTextColor());

            TextView textView = new TextView(_context);
            textView.Text = "";
            textView.SetTextSize(ComplexUnitType.Sp, DEFAULT_TEXT_SIZE);
            textView.SetTextColor(textcolor);
            textView.SetMaxLines(2);
            textView.Ellipsize = TextUtils.TruncateAt.End;
            dic.Add("ValueLabel", textView);
            localView.AddView(textView);

            DoBasicAlign(localView, textView, hAlignment, vAlignment);
            return dic;
        }

        /// <summary>
        /// Reads option as ';' fields and skips the first two. Each later field is "label|value"
        /// and becomes one button, placed from gridPos onward in consecutive cells. Example:
        /// "a;b;On|1;Off|0" makes an "On" button tagged 1 in gridPos and an "Off" button tagged 0
        /// in the next cell, keyed "1" and "0".
        /// </summary>
        internal Dictionary<string, View> AddMemoryGroup(string option, CustomTileMacro ctMemGroup, int gridPos, int hAlignment, int vAlignment)
        {
            Dictionary<string, View> dic = new Dictionary<string, View>();

            var localView = GetViewFromPos(gridPos);

            string[] memObj = option.Split(';');
            // Fewer than three fields means there are no button entries, so an empty dictionary is
            // returned and nothing is added.
            if (memObj.Length < 3)
            {
                return new Dictionary<string, View>(); ;
            }

            for (int i = 2; i < memObj.Length; i++)
            {
                string[] data = memObj[i].Split('|');
                var button = new ButtonView(_context, null);

                int value = -1;
                // A missing or non-numeric value leaves the Tag unset and the button out of the
                // dictionary. A repeated value keeps only the first button under that key, but
                // both stay on screen.
                if (data.Length > 1 && int.TryParse(data[1], out value))
                {
                    button.Tag = value;
                    if (!dic.ContainsKey(value.ToString()))
                    {
                        dic.Add(value.ToString(), button);
                    }
                }

                // The button is added to the cell before SetUpVeltelioButton because that method
                // writes to the LayoutParameters the parent assigns.
                localView.AddView(button);
                SetUpVeltelioButton(button, data[0]);

                DoBasicAlign(localView, button, hAlignment, vAlignment);

                if (ctMemGroup.SetAction != null)
                {
                    button.Click += (object sender, EventArgs e) =>
                    {
                        ButtonView parsedButton = sender as ButtonView;
                        // Sends the pressed button's Tag, the parsed value, to the set action.
                        ctMemGroup.SetAction.InvokeAsync(parsedButton.Tag);
                    };
                }
                gridPos++;

                // Past cell 8 the remaining buttons all stay in cell 8.
                if (gridPos <= 8)
                {
                    localView = GetViewFromPos(gridPos);
                }
            }

            return dic;
        }

        /// <summary>
        /// Adds a label and a 0–100 seekbar, keyed "SliderLabel" and "Slider". When vertical, the
        /// whole root layer is turned a quarter turn, so the slider reads bottom to top.
        /// </summary>
        internal Dictionary<string, View> AddMemorySlider(string name, bool isVertical, CustomTileMacro ctMemSlider, int gridPos, int hAlignment, int vAlignment)
        {
            Dictionary<string, View> dic = new Dictionary<string, View>();

            var localView = GetViewFromPos(gridPos);
            Color textcolor = new Color(ThemeHelper.GetTextColor());
            Color themecolor = new Color(ThemeHelper.GetThemeColor());

            if (isVertical)
            {
                // For vertical sliders, positions 3, 4 and 5 map to cells 0, 3 and 6, the left
                // column. After the −90° rotation that column appears as the top row.
                if (gridPos == 3)
                {
                    localView = GetViewFromPos(0);
                }
                else if (gridPos == 4)
                {
                    localView = GetViewFromPos(3);
                }
                else if (gridPos == 5)
                {
                    localView = GetViewFromPos(6);
                }
            }


            TextView sliderLabel = new TextView(_context);
            sliderLabel.Text = name;
            sliderLabel.SetTextSize(ComplexUnitType.Sp, DEFAULT_TEXT_SIZE);
            sliderLabel.SetTextColor(textcolor);
            dic.Add("SliderLabel", sliderLabel);

            SeekBar slider = new SeekBar(_context);
            slider.Max = 100;

            slider.ThumbOffset = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 8, Resources.DisplayMetrics);

            var myDrawable = AndroidX.Core.Content.ContextCompat.GetDrawable(_context, Resource.Drawable.veltelio_slider_thumb);
            // Tints the thumb drawable with the theme colour; SrcIn keeps the drawable's shape and
            // replaces its colour.
            myDrawable.SetColorFilter(new PorterDuffColorFilter(themecolor, PorterDuff.Mode.SrcIn));
            slider.SetThumb(myDrawable);

            dic.Add("Slider", slider);

            localView.AddView(sliderLabel);
            localView.AddView(slider);
            // Set after adding so DoBasicAlign can cast these params to
            // RelativeLayout.LayoutParams. The slider fills the cell width.
            slider.LayoutParameters = new RelativeLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);

            int padding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 18, Resources.DisplayMetrics);
            slider.SetPadding(padding, 0, padding, 0);

            if (isVertical)
            {
                // This overrides the horizontal padding just set, moving the 18 dp inset to the
                // top and bottom.
                slider.SetPadding(0, padding, 0, padding);
                // Counter-rotates the label so its text is not upside down inside the rotated
                // root.
                sliderLabel.Rotation = 180;
                RootLayer.Rotation = -90;

                RelativeLayout.LayoutParams rootLayerParams = (RelativeLayout.LayoutParams)RootLayer.LayoutParameters;
                rootLayerParams.LeftMargin = 40;
                rootLayerParams.RightMargin = 30;
                rootLayerParams.TopMargin = 0;
                // Vertical sliders get OnTouchEvent so the parent four levels up cannot intercept
                // a drag.
                slider.Touch += OnTouchEvent;
            }


            DoBasicAlign(localView, slider, hAlignment, vAlignment);

            // Without a set action the slider neither updates its label nor sends values.
            if (ctMemSlider.SetAction != null)
            {
                slider.ProgressChanged += (object sender, SeekBar.ProgressChangedEventArgs e) =>
                {
                    // Shows the live value next to the name while dragging, for example "Volume
                    // 42".
                    sliderLabel.Text = name + @" " + slider.Progress;
                };

                slider.StopTrackingTouch += (object sender, SeekBar.StopTrackingTouchEventArgs e) =>
                {
                    // Sends only when the finger is lifted, so a drag produces one request with
                    // the final progress.
                    ctMemSlider.SetAction.InvokeAsync(slider.Progress).ConfigureAwait(false);
                };
            }

            return dic;
        }

        void OnTouchEvent(object sender, View.TouchEventArgs ev)
        {
            // Subscribing to Touch in Xamarin.Android marks the event handled by default, so the
            // seekbar would not move by itself. That is why the event is passed on below after the
            // intercept flag is changed.
            switch (ev.Event.Action)
            {
                case MotionEventActions.Down:
                    {
                        // Disallow RootLayer to intercept touch events.
                        ((View)sender).Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(true);
                        break;
                    }
                case MotionEventActions.Up:
                    {
                        // Allow RootLayer to intercept touch events.
                        ((View)sender).Parent.Parent.Parent.Parent.RequestDisallowInterceptTouchEvent(false);
                        break;
                    }
            }
            // Handle seekbar touch events.
            ((View)sender).OnTouchEvent(ev.Event);

        }

        /// <summary>
        /// Adds the value label and, from the comma list in the second ';' field of option, one
        /// TextView per entry under "LabelString0", "LabelString1", and so on. Those labels hold
        /// text only and are never added to the layout.
        /// </summary>
        internal Dictionary<string, View> AddMemoryStringTable(string name, string option, int gridPos, int hAlignment, int vAlignment)
        {
            Dictionary<string, View> dic = new Dictionary<string, View>();

            Color textcolor = new Color(ThemeHelper.GetTextColor());
            var localView = GetViewFromPos(gridPos);

            string[] stringData = option.Split(';');

            string[] labelsOfValue = stringData[1].Split(',');

            TextView textView = new TextView(_context);
            textView.Text = "";
            textView.SetTextSize(ComplexUnitType.Sp, DEFAULT_TEXT_SIZE);
            textView.SetTextColor(textcolor);
            textView.SetMaxLines(2);
            textView.Ellipsize = TextUtils.TruncateAt.End;
            textView.SetTypeface(typefaceMedium, TypefaceStyle.Normal);
            dic.Add("ValueLabel", textView);
            localView.AddView(textView);

            DoBasicAlign(localView, textView, hAlignment, vAlignment);

            for (int i = 0; i < labelsOfValue.Length; i++)
            {
                TextView labelTextString = new TextView(_context);
                labelTextString.Text = labelsOfValue[i];
                labelTextString.SetTextColor(textcolor);
                dic.Add("LabelString" + i, labelTextString);
            }
            return dic;
        }

        Typeface typefaceMedium;    

        /// <summary>
        /// Reads option as ';' fields: [1] label text, [2] unit text, and [3] equal to "1" to add
        /// minus and plus buttons. It lays out label, value, unit and the optional buttons in one
        /// horizontal row. The fields must exist up to index 3.
        /// </summary>
        internal Dictionary<string, View> AddMemoryText(string option, int[] shortIds, CustomTileMacro ctMemory, int gridPos, int hAlignment, int vAlignment, int buttonWidth)
        {
            Dictionary<string, View> dic = new Dictionary<string, View>();

            Color textcolor = new Color(ThemeHelper.GetTextColor());

            var localView = GetViewFromPos(gridPos);

            string[] stringData = option.Split(';');

            TextView labelText = new TextView(_context);
            labelText.Text = stringData[1];
            labelText.SetTextSize(ComplexUnitType.Sp, DEFAULT_TEXT_SIZE - 1);
            labelText.SetTextColor(textcolor);

            TextView valueTextView = new TextView(_context);
            valueTextView.Text = "";
            valueTextView.SetTextSize(ComplexUnitType.Sp, DEFAULT_TEXT_SIZE);
            valueTextView.SetTextColor(textcolor);
            valueTextView.SetMaxLines(2);
            valueTextView.Ellipsize = TextUtils.TruncateAt.Marquee;
            valueTextView.SetPadding(10,0,0,0);
            valueTextView.SetTypeface(typefaceMedium, TypefaceStyle.Normal);

            TextView unitText = new TextView(_context);
            unitText.Text = stringData[2];
            unitText.SetTextSize(ComplexUnitType.Sp, DEFAULT_TEXT_SIZE);
            unitText.SetTextColor(textcolor);
            unitText.SetMaxLines(2);
            unitText.SetTypeface(typefaceMedium, TypefaceStyle.Normal);

            dic.Add("TextLabel", labelText);
            dic.Add("ValueLabel", valueTextView);
            dic.Add("UnitLabel", unitText);

            LinearLayout superv = new LinearLayout(_context);
            superv.AddView(labelText);
            superv.AddView(valueTextView);
            superv.AddView(unitText);

            // Minus is added before plus so it sits on the left. Both are added before setup
            // because SetUpVeltelioButton writes their LayoutParameters.
            if (stringData[3] == "1")
            {
                ButtonView plus = new ButtonView(_context,null);
                ButtonView minus = new ButtonView(_context,null);
                dic.Add("PlusButton", plus);
                dic.Add("MinusButton", minus);

                superv.AddView(minus);
                superv.AddView(plus);
                SetUpVeltelioButton(plus, "+", buttonWidth);
                SetUpVeltelioButton(minus, "-", buttonWidth);
                // Plus runs ActionOn and minus runs ActionOff. The buttons get handlers only when
                // both actions exist.
                if (ctMemory.ActionOn != null && ctMemory.ActionOff != null)
                {

                    plus.Click += (object sender, EventArgs e) =>
                    {
                        ctMemory.ActionOn.InvokeAsync();
                    };

                    minus.Click += (object sender, EventArgs e) =>
                    {
                        ctMemory.ActionOff.InvokeAsync();
                    };
                }
            }

            localView.AddView(superv);
            DoBasicAlign(localView, superv, hAlignment, vAlignment);

            // Each text view gets fresh wrap-content LinearLayout params with a 7 px top margin.
            // The value label has a 10 px left padding, set earlier.
            labelText.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            valueTextView.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            unitText.LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

            (labelText.LayoutParameters as LinearLayout.LayoutParams).TopMargin = 7;
            (valueTextView.LayoutParameters as LinearLayout.LayoutParams).TopMargin = 7;
            (unitText.LayoutParameters as LinearLayout.LayoutParams).TopMargin = 7;
            return dic;
        }

        /// <summary>
        /// Applies theme and text to a button, then sizes it. The button must already have
        /// LayoutParameters from its parent. Padding is 7 for sizes of 50 or more and 2 otherwise.
        /// </summary>
        public void SetUpVeltelioButton(ButtonView button, string _name, int size = 0)
        {
            var padding = size >= 50 ? 7 : 2;
            button.SetParams( ThemeHelper, _name, padding, false, false);
            // A positive size makes the button a size×size pixel square with a 4 px left margin
            // and no inner padding. The cast needs the parent to give margin-capable params.
            if (size > 0)
            {
                button.LayoutParameters.Height = size;
                button.LayoutParameters.Width = size;
                (button.LayoutParameters as ViewGroup.MarginLayoutParams).SetMargins(4, 0, 0, 0);
                ((View)button).SetPadding(0, 0, 0, 0);
            }
            else
            {
                int height = ScreenHelper.GetNamedButtonSize(_cellConfig, _context);
                button.LayoutParameters.Height = height;
                // With no size, the width is 7/24 of the cell width in integer math. Example: 480
                // px gives 140 px.
                button.LayoutParameters.Width = _cellConfig.Width * 7 / 24;
            }

            button.RequestLayout();
        }

        /// <summary>
        /// The sibling must be a direct child of a RelativeLayout. Alignment values are 0, 1 and 2
        /// for top/left, centre and bottom/right, and any other value adds no rule on that axis.
        /// </summary>
        public void DoBasicAlign(
            View superv,
            View sibling,
            int _hAlign,
            int _vAlign)
        {
            RelativeLayout.LayoutParams rel_btn = (RelativeLayout.LayoutParams)sibling.LayoutParameters;

            switch (_vAlign)
            {
                case 0: // top  
                    rel_btn.AddRule(LayoutRules.AlignParentTop);
                    break;
                case 1: // center 
                    rel_btn.AddRule(LayoutRules.CenterVertical);
                    break;
                case 2:
                    rel_btn.AddRule(LayoutRules.AlignParentBottom);
                    break;
            }

            switch (_hAlign)
            {
                case 0:
                    rel_btn.AddRule(LayoutRules.AlignParentLeft);
                    break;
                case 1:
                    rel_btn.AddRule(LayoutRules.CenterHorizontal);
                    break;
                case 2:
                    rel_btn.AddRule(LayoutRules.AlignParentRight);
                    break;
            }

            sibling.LayoutParameters = rel_btn;
        }

        /// <summary>
        /// Maps grid positions 0–8 to the bound cells; any other value falls back to cell 0.
        /// </summary>
        public RelativeLayout GetViewFromPos(int _gridPos)
        {
            switch (_gridPos)
            {
                case 0:
                    return View0;
                case 1:
                    return View1;
                case 2:
                    return View2;
                case 3:
                    return View3;
                case 4:
                    return View4;
                case 5:
                    return View5;
                case 6:
                    return View6;
                case 7:
                    return View7;
                case 8:
                    return View8;
                default:
                    return View0;
            }
        }

        /// <summary>
        /// Hides empty cells and, when all three cells of a row are empty, that row's middle layer.
        /// Cells 0–2, 3–5 and 6–8 form rows, and the counter is reset after cells 2 and 5.
        /// </summary>
        public void RemoveEmptyContainters()
        {
            int emptyRowCounter = 0;
            for (int i = 0; i < 9; i++)
            {
                var superView = GetViewFromPos(i);
                bool anyChildrenWithRelay = false;
                for (int j = 0; j < superView.ChildCount; j++)
                {
                    var child = superView.GetChildAt(j);
                    if (child.Tag?.ToString() == "hasRelay")
                    {
                        anyChildrenWithRelay = true;
                        break;
                    }
                    // A macro button in a cell of the second or third column makes the earlier
                    // cells of its row visible again. This can undo a Gone set on them earlier in
                    // the loop, but it does not lower the row counter.
                    if (child.Tag?.ToString() == "skipViewVisibility")
                    {
                        switch (i)
                        {
                            case 1:
                            case 4:
                            case 7:
                                GetViewFromPos(i - 1).Visibility = ViewStates.Visible;
                                break;
                            case 2:
                            case 5:
                            case 8:
                                GetViewFromPos(i - 1).Visibility = ViewStates.Visible;
                                GetViewFromPos(i - 2).Visibility = ViewStates.Visible;
                                break;
                        }
                        anyChildrenWithRelay =true;
                        break;
                    }
                }
                if (superView.ChildCount == 0 && !anyChildrenWithRelay)
                { 
                    superView.Visibility = ViewStates.Gone;
                    emptyRowCounter++;
                }
                // The counter can reach 3 only at the last cell of a row. Example: cells 3, 4 and
                // 5 are empty, so the counter is 3 at i = 5 and MidLayer2 is hidden.
                if (emptyRowCounter == 3)
                {
                    if (i == 2)
                    {
                        MidLayer1.Visibility = ViewStates.Gone;
                    }
                    if (i == 5)
                    {
                        MidLayer2.Visibility = ViewStates.Gone;
                    }
                    if (i == 8)
                    {
                        MidLayer3.Visibility = ViewStates.Gone;
                    }
                }

                if (i == 2 || i == 5)
                {
                    emptyRowCounter = 0;
                }
            }
        }

        /// <summary>
        /// Needs a client and the memory list. For each controller object it attaches OnUpdate,
        /// removing it first so repeated calls do not double-subscribe, and starts registration
        /// without awaiting. It then calls OnUpdate once to show values already present.
        /// </summary>
        public void Subscribe()
        {
            if (_client == null || MemoryObjects == null)
            {
                return;
            }

			foreach (var item in MemoryObjects)
			{
				if (item?.ControllerObject != null)
				{
					item.ControllerObject.Update -= OnUpdate;
					item.ControllerObject.Update += OnUpdate;
                    _client?.RegisterAndSubscribeToObjectAsync(item.ControllerObject, false).ConfigureAwait(false);

				}
			}


            OnUpdate(null, new UpdateEventArgs());

        }

        /// <summary>
        /// Dispatches each item by its current values. One double goes to Update and one string
        /// goes to UpdateString. An empty list, several values or another type goes to Update with
        /// null.
        /// </summary>
        void OnUpdate(Object sender, UpdateEventArgs e)
        {
            if (MemoryObjects == null)
            {
                return;
            }

            foreach (var item in MemoryObjects)
            {
                if (item?.ControllerObject?.Values != null)
                {
                    var values = item.ControllerObject.Values;
                    double? numericValue = null;
                    string stringValue = "";
                    if (values != null && values.Count() == 1 && values[0] is double)
                    {
                        numericValue = (double)values[0];
                        Update(numericValue, item);
                    }
                    else if (values != null && values.Count() == 1 && values[0] is String)
                    {
                        stringValue = (string)values[0];
                        UpdateString(stringValue, item);
                    }
                    else
                    {
                        numericValue = null;
                        Update(numericValue, item);
                    }
                }
            }
        }

		/// <summary>
		/// Only memory text, group, slider and string table react to numeric values. MemoryString
		/// and other types are ignored here.
		/// </summary>
		public void Update(double? ImmediateValue, CustomTileParameters parameters)
        {
            switch (parameters.Type)
            {
                case TileElementSetup.ElementType.MemoryText:
                    UpdateMemoryText(ImmediateValue, parameters);
                    break;
                case TileElementSetup.ElementType.MemoryGroup:
                    UpdateMemoryGroup(ImmediateValue, parameters);
                    break;
                case TileElementSetup.ElementType.MemorySlider:
                    UpdateMemorySlider(ImmediateValue, parameters);
                    break;
                case TileElementSetup.ElementType.MemoryStringTable:
                    UpdateMemoryStringTable(ImmediateValue, parameters);
                    break;
            }
        }

		/// <summary>
		/// Only MemoryString elements react to string values.
		/// </summary>
		public void UpdateString(string ImmediateValue, CustomTileParameters parameters)

        {
            switch (parameters.Type)
            {
                case TileElementSetup.ElementType.MemoryString:
                    UpdateMemoryString(ImmediateValue, parameters);
                    break;
            }
        }

        /// <summary>
        /// Detaches OnUpdate from every controller object so later updates no longer reach this
        /// view.
        /// </summary>
        public void OnDestroyView()
        {
            if (MemoryObjects == null)
            {
                return;
            }

            foreach (var item in MemoryObjects)
            {
                if (item?.ControllerObject != null)
                {
                    item.ControllerObject.Update -= OnUpdate;
                }
            }
        }

        /// <summary>
        /// A null value shows as 0. The double is formatted with the current culture, so 21.5 may
        /// read "21.5" or "21,5".
        /// </summary>
        public void UpdateMemoryText(double? ImmediateValue, CustomTileParameters parameters)
        {
			WidgetTileElementMemoryTextView tileElementView = (WidgetTileElementMemoryTextView)parameters.MemoryView;
			if (tileElementView == null) { return; }
			_context.RunOnUiThread(() =>
			{
				double value = ImmediateValue.GetValueOrDefault();
				tileElementView.ValueLabel.Text = value.ToString();
			});
		}

		/// <summary>
		/// A null value leaves the selection unchanged. Otherwise all buttons are cleared and those
		/// matching the value are selected; the cast truncates, so 2.9 selects 2.
		/// </summary>
		public void UpdateMemoryGroup(double? ImmediateValue, CustomTileParameters parameters)
        {
			WidgetTileElementMemoryGroupView tileElementView = (WidgetTileElementMemoryGroupView)parameters.MemoryView;
			if (tileElementView == null) { return; }
            _context.RunOnUiThread(() =>
            {
                if (ImmediateValue != null)
                {
					tileElementView.unselectAll();
					int value = (int)ImmediateValue;
                    tileElementView.selectAllByValue(value);
                }
            });
        }

		/// <summary>
		/// Maps integer values 0–5 to the matching table label or, without one, to the number plus
		/// the "off" string. Any other value shows the number plus the error string, so 7 reads "7
		/// " followed by that text. A null value changes nothing.
		/// </summary>
		public void UpdateMemoryStringTable(double? ImmediateValue, CustomTileParameters parameters)
        {


            WidgetTileElementMemoryStringTableView tileElementView = (WidgetTileElementMemoryStringTableView)parameters.MemoryView;
            if (tileElementView == null) { return; }

            _context.RunOnUiThread(() =>
            {
                if (ImmediateValue != null)
                {
                    int value = (int)ImmediateValue;
                    switch (value)
                    {
                        case 0:
                            if (tileElementView.LabelString0 != null)
                            {
                                tileElementView.ValueLabel.Text = tileElementView.LabelString0.Text;
                            }
                            else
                            {
                                tileElementView.ValueLabel.Text = @"0 " + _context.GetString(Resource.String.type_off);
                            }
                            break;
                        case 1:
                            if (tileElementView.LabelString1 != null)
                            {
                                tileElementView.ValueLabel.Text = tileElementView.LabelString1.Text;
                            }
                            else
                            {
                                tileElementView.ValueLabel.Text = @"1 " + _context.GetString(Resource.String.type_off);
                            }
                            break;
                        case 2:
                            if (tileElementView.LabelString2 != null)
                            {
                                tileElementView.ValueLabel.Text = tileElementView.LabelString2.Text;
                            }
                            else
                            {
                                tileElementView.ValueLabel.Text = @"2 " + _context.GetString(Resource.String.type_off);
                            }
                            break;
                        case 3:
                            if (tileElementView.LabelString3 != null)
                            {
                                tileElementView.ValueLabel.Text = tileElementView.LabelString3.Text;
                            }
                            else
                            {
                                tileElementView.ValueLabel.Text = @"3 " + _context.GetString(Resource.String.type_off);
                            }
                            break;
                        case 4:
                            if (tileElementView.LabelString4 != null)
                            {
                                tileElementView.ValueLabel.Text = tileElementView.LabelString4.Text;
                            }
                            else
                            {
                                tileElementView.ValueLabel.Text = @"4 " + _context.GetString(Resource.String.type_off);
                            }
                            break;
                        case 5:
                            if (tileElementView.LabelString5 != null)
                            {
                                tileElementView.ValueLabel.Text = tileElementView.LabelString5.Text;
                            }
                            else
                            {
                                tileElementView.ValueLabel.Text = @"5 " + _context.GetString(Resource.String.type_off);
                            }
                            break;
                        default:
                            tileElementView.ValueLabel.Text = value + " " + _context.GetString(Resource.String.type_error);
                            break;
                    }
                }
            });
        }

		/// <summary>
		/// A null value moves the slider to 0. The label shows StoredValue1 and the value truncated
		/// to an int, so 37.8 gives progress 37.
		/// </summary>
		public void UpdateMemorySlider(double? ImmediateValue, CustomTileParameters parameters)
        {
			WidgetTileElementMemorySliderView tileElementView = (WidgetTileElementMemorySliderView)parameters.MemoryView;
			if (tileElementView == null) { return; }
			_context.RunOnUiThread(() =>
            {
                double value = ImmediateValue.GetValueOrDefault();
                tileElementView.Slider.Progress = (int)value;
                tileElementView.SliderLabel.Text = parameters.StoredValue1 + " " + (int)value;
            });
        }

        /// <summary>
        /// Writes the received string to the value label on the UI thread.
        /// </summary>
        public void UpdateMemoryString(string ImmediateValue, CustomTileParameters parameters)
        {
			WidgetTileElementMemoryStringView tileElementView = (WidgetTileElementMemoryStringView)parameters.MemoryView;
			if (tileElementView == null) { return; }
			_context.RunOnUiThread(() =>
			{
				tileElementView.ValueLabel.Text = ImmediateValue;
			});
		}
	}
}
