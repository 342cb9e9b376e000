/*
 * Turns the theme chosen in the user's preferences into concrete colours, Android resource ids and
 * drawables for the rest of the UI. The constructor first resolves a set of base colours from
 * resources. For each known ThemeColor it then overrides some of them, setting a main colour, an
 * eight-entry chart palette and title and segment colours in public properties, which the
 * int-returning getters hand back. Every other getter branches on the stored ThemeColor each time
 * it is called and returns either a resolved ARGB int or a raw resource id that the caller must
 * still resolve. The shape helpers at the end build GradientDrawable and StateListDrawable objects
 * in code from those colours. The theme and the tablet flag are fixed when the helper is built, so
 * a theme change needs a new instance.
 */
namespace EvneRex
{
    using Android.Content;
    using Android.Graphics;
    using Android.Graphics.Drawables;
    using Android.Runtime;
    using Android.Util;

    using AndroidX.Core.Content;

    using Google.Android.Material.Navigation;

    using System.Collections.Generic;

    /// <summary>
    /// One instance serves one theme: _themeColor, _context and _isTablet are assigned only in the
    /// constructor. The colour properties with public setters can still be changed by callers, and
    /// the getters that return them pass on whatever they currently hold.
    /// </summary>
    public class ThemeHelper
    {
        /**
         * Holds theme color from user preferences.
         */

        private ThemeColor _themeColor;

        /**
         * App context.
         */

        private Context _context;

        /**
         * Are the current device a tablet?
         */

        private bool _isTablet;

        /**
         * Basic text color for the theme.
         */

        public Color TextColor { get; set; }

        /**
         * Main Theme color.
         */

        public Color MainColor { get; set; }

        /**
         * Text color of footnote.
         */

        public Color FootnoteColor { get; set; }

        /**
         * Background color for Modals.
         */

        public Color ModalBackgroundColor { get; set; }

        /**
         * Secondary background color for Modals.
         */

        public Color ModalBackgroundSecondaryColor { get; set; }

        /**
         * Tile background-color
         */

        public Color TileBackgroundColor { get; set; }

        /**
         * SelectedColor for List Items
         */
        public Color SelectedListItemBackgroundColor { get; private set; }

        /**
         * Array with colors for the chart
         */
        public IList<Color> VeltelioChartSeriesColors { get; set; }

        /**
         * Color for selected chart segments
         */

        public Color VeltelioSelectedChartSegment { get; set; }

        /**
         * Color for the header title in a view
         */

        public Color VeltelioTitle { get; set; }

        /**
         * Color for cool and heat in heat view. Always the same for now.
         */

        public Color VeltelioCoolHeatGrey2 { get; private set; }

        /**
         * Red error color for build void indicator.
         */

        public Color VeltelioRedError { get; set; }

        /**
         * Orange info color for build void indicator.
         */

        public Color VeltelioOrangeInfo { get; set; }

        /**
         * General white color from EvneRexs style guide.
         */

        public Color VeltelioWhite { get; set; }

        /// <summary>
        /// Colours are resolved with ContextCompat.GetColor against the given context, so its
        /// resources must be available at construction. Order matters here: the base values are
        /// assigned first and the switch below overwrites some of them. As a result Dark ends up
        /// with its own text, modal and tile colours, while the four light themes keep the base
        /// ones.
        /// </summary>
        public ThemeHelper(Context context, ThemeColor themeColor)
        {
            _context = context;
            _themeColor = themeColor;
            // The tablet flag is copied once. The Dark modal colours below and
            // GetVerticalButtonDrawable both read this snapshot, not the current ScreenHelper
            // value.
            _isTablet = ScreenHelper.IsTablet;
            VeltelioWhite = new Color(ContextCompat.GetColor(context, Resource.Color.veltelioWhite));
            TextColor = new Color(ContextCompat.GetColor(context, Resource.Color.textMain));
            FootnoteColor = new Color(ContextCompat.GetColor(context, Resource.Color.textLightGrey));
            // The modal and tile backgrounds start equal to veltelioWhite; only the Dark case
            // below replaces them.
            ModalBackgroundColor = new Color(ContextCompat.GetColor(context, Resource.Color.veltelioWhite));
            ModalBackgroundSecondaryColor = new Color(ContextCompat.GetColor(context, Resource.Color.backgroundGrey));
            TileBackgroundColor = new Color(ContextCompat.GetColor(context, Resource.Color.veltelioWhite));
            // Equal red, green and blue components of 202 with full alpha. This property and
            // VeltelioCoolHeatGrey2 have private setters, so they keep this value for every theme.
            SelectedListItemBackgroundColor = new Color(202,202,202);
            VeltelioCoolHeatGrey2 = new Color(202, 202, 202);
            // Fixed RGB values, the same for every theme; unlike the resource-backed colours
            // above, they do not depend on the context.
            VeltelioRedError = new Android.Graphics.Color(235,12,12);
            VeltelioOrangeInfo = new Android.Graphics.Color(255,152,1);

            // A ThemeColor not listed here leaves MainColor at its default value,
            // VeltelioChartSeriesColors null, and the segment and title colours unset.
            switch (themeColor)
            {
                // Dark is the only case that also overrides TextColor and the modal, secondary
                // modal and tile backgrounds set above.
                case ThemeColor.Dark:
                    {
                        MainColor = new Color(ContextCompat.GetColor(context, Resource.Color.grey));
                        // Eight entries ordered from lightest to darkest, with no channel
                        // increasing down the list. Every listed theme builds a palette of the
                        // same length and ordering, so indexes 0 to 7 are valid whichever listed
                        // theme is active.
                        VeltelioChartSeriesColors = new List<Color>()
                        {
                            Color.Rgb(255, 214, 179),
                            Color.Rgb(255, 186, 128),
                            Color.Rgb(255, 158, 77),
                            Color.Rgb(255, 131, 26),
                            Color.Rgb(230, 105, 0),
                            Color.Rgb(179, 82, 0),
                            Color.Rgb(128, 58, 0),
                            Color.Rgb(77, 35, 0)
                        };

                        // In Dark, text switches to veltelioWhite, the same resource used as the
                        // modal background in the light themes.
                        TextColor = new Color(ContextCompat.GetColor(context, Resource.Color.veltelioWhite));
                        // The primary modal background depends on the device: tablets get
                        // darkModeTablet and phones get darkModeBackgroundPhone.
                        ModalBackgroundColor = new Color(ContextCompat.GetColor(context, _isTablet ?  Resource.Color.darkModeTablet : Resource.Color.darkModeBackgroundPhone));
                        // The secondary modal colour also depends on the device: tablets use
                        // textMain and phones use darkModeTablet. A phone's secondary colour
                        // therefore equals a tablet's primary one.
                        ModalBackgroundSecondaryColor = new Color(ContextCompat.GetColor(context, _isTablet ? Resource.Color.textMain : Resource.Color.darkModeTablet));
                        // Tiles use darkModeTablet on both phones and tablets.
                        TileBackgroundColor = new Color(ContextCompat.GetColor(context, Resource.Color.darkModeTablet));

                        // Selected chart segments use equal RGB components of 117 in Dark against
                        // 180 in each light theme. Titles are plain white here and use equal
                        // components of 69 in the light themes.
                        VeltelioSelectedChartSegment = Color.Rgb(117, 117, 117);
                        VeltelioTitle = Color.White;
                        break;
                    }

                // The four light cases share one shape: only MainColor and the chart palette
                // differ, while the selected-segment and title colours are identical across them.
                case ThemeColor.LightBlue:
                    {
                        // MainColor reads lightBlue, the same resource that
                        // GetNavigationThemeColor and GetThemeColorString pick for this theme.
                        MainColor = new Color(ContextCompat.GetColor(context, Resource.Color.lightBlue));
                        VeltelioChartSeriesColors = new List<Color>()
                        {
                            Color.Rgb(179, 242, 255),
                            Color.Rgb(128, 234, 255),
                            Color.Rgb(77, 226, 255),
                            Color.Rgb(26, 217, 255),
                            Color.Rgb(0, 192, 230),
                            Color.Rgb(0, 149, 179),
                            Color.Rgb(0, 107, 128),
                            Color.Rgb(0, 64, 77)
                        };

                        VeltelioSelectedChartSegment = Color.Rgb(180, 180, 180);
                        VeltelioTitle = Color.Rgb(69, 69, 69);
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        // MainColor reads lightOrange, matching GetNavigationThemeColor and
                        // GetThemeColorString for this theme.
                        MainColor = new Color(ContextCompat.GetColor(context, Resource.Color.lightOrange));
                        VeltelioChartSeriesColors = new List<Color>()
                        {
                            Color.Rgb(243, 206, 190),
                            Color.Rgb(235, 174, 147),
                            Color.Rgb(227, 141, 104),
                            Color.Rgb(219, 109, 61),
                            Color.Rgb(194, 84, 36),
                            Color.Rgb(151, 65, 28),
                            Color.Rgb(108, 46, 20),
                            Color.Rgb(65, 28, 12)
                        };

                        VeltelioSelectedChartSegment = Color.Rgb(180, 180, 180);
                        VeltelioTitle = Color.Rgb(69, 69, 69);
                        break;
                    }

                case ThemeColor.LightGreen:
                    {
                        // MainColor reads lightGreen, matching GetNavigationThemeColor and
                        // GetThemeColorString for this theme.
                        MainColor = new Color(ContextCompat.GetColor(context, Resource.Color.lightGreen));
                        VeltelioChartSeriesColors = new List<Color>()
                        {
                            Color.Rgb(200, 234, 218),
                            Color.Rgb(163, 220, 194),
                            Color.Rgb(126, 206, 169),
                            Color.Rgb(89, 192, 145),
                            Color.Rgb(63, 166, 120),
                            Color.Rgb(49, 129, 93),
                            Color.Rgb(35, 92, 66),
                            Color.Rgb(21, 55, 40)
                        };

                        VeltelioSelectedChartSegment = Color.Rgb(180, 180, 180);
                        VeltelioTitle = Color.Rgb(69, 69, 69);
                        break;
                    }

                case ThemeColor.LightPink:
                    {
                        // MainColor reads lightPink, matching GetNavigationThemeColor and
                        // GetThemeColorString for this theme.
                        MainColor = new Color(ContextCompat.GetColor(context, Resource.Color.lightPink));
                        VeltelioChartSeriesColors = new List<Color>()
                        {
                            Color.Rgb(255, 179, 217),
                            Color.Rgb(255, 128, 192),
                            Color.Rgb(255, 77, 166),
                            Color.Rgb(255, 26, 141),
                            Color.Rgb(230, 0, 115),
                            Color.Rgb(179, 0, 90),
                            Color.Rgb(128, 0, 64),
                            Color.Rgb(77, 0, 38)
                        };

                        VeltelioSelectedChartSegment = Color.Rgb(180, 180, 180);
                        VeltelioTitle = Color.Rgb(69, 69, 69);
                        break;
                    }
            }
          
        }

        /**
         * Check if current theme is dark.
         */

        public bool IsDarkTheme()
        {
            // Compares against the value fixed at construction, so the answer never changes for
            // this instance.
            return _themeColor == ThemeColor.Dark;
        }

        /// <summary>
        /// Returns the ThemeColor passed to the constructor, for callers that need to tell the
        /// light variants apart.
        /// </summary>
        public ThemeColor GetThemeColorEnum()
        {
            return _themeColor;
        }

        /**
         * Background color for the main view.
         */

        public int GetBackgroundColor()
        {
            // Returns a resolved ARGB int, not a resource id. The id is chosen first and resolved
            // against the stored context on every call: Dark uses appleTvBackgroundColor and every
            // other theme uses backgroundGrey.
            int color = Resource.Color.backgroundGrey;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.appleTvBackgroundColor;
            }

            return ContextCompat.GetColor(_context, color);
        }

        /**
         * Background color for modals primary.
         */

        public int GetModalBackgroundColor()
        {
            // Uses the implicit Color-to-int conversion, so it returns whatever
            // ModalBackgroundColor holds at the time. That includes a value a caller assigned
            // through the public setter, and for Dark it reflects the phone or tablet choice made
            // in the constructor.
            return ModalBackgroundColor;
        }

        public int GetLegacyModalBackgroundColor()
        {
            // Unlike GetModalBackgroundColor, this ignores the device type: Dark always gives
            // darkModeBackgroundPhone and every other theme gives veltelioWhite.
            int color = Resource.Color.veltelioWhite;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.darkModeBackgroundPhone;
            }

            return ContextCompat.GetColor(_context, color);
        }

        /**
         * Background color for zone navigation.
         */

        public int GetZoneNavigationBackgroundColor()
        {
            // Dark uses darkModeTablet on any device; every other theme uses veltelioWhite.
            int color = Resource.Color.veltelioWhite;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.darkModeTablet;
            }

            return ContextCompat.GetColor(_context, color);
        }

        /**
         * Background color for zone modals.
         */

        public int GetModalZoneBackgroundColor(bool mobile)
        {
            // Two inputs give four outcomes. A light theme on mobile keeps veltelioWhite, and a
            // light theme otherwise gets dashboardTabletModalsBackgroundColor. Dark gives
            // darkModeBackgroundPhone on mobile and darkModeBackgroundColor otherwise. The mobile
            // flag comes from the caller, not from _isTablet.
            int color = Resource.Color.veltelioWhite;

            if (!mobile) 
            {
                color = Resource.Color.dashboardTabletModalsBackgroundColor;
            }

            // The Dark branch runs after the device check and overwrites its result, so
            // dashboardTabletModalsBackgroundColor never reaches Dark.
            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.darkModeBackgroundColor;
                if (mobile)
                {
                    color = Resource.Color.darkModeBackgroundPhone;
                }
            }

            return ContextCompat.GetColor(_context, color);
        }

        /**
         * Background color.
         */

        public int GetTileBackgroundColor()
        {
            // Returns TileBackgroundColor as an ARGB int; it is veltelioWhite for light themes and
            // darkModeTablet for Dark unless a caller has reassigned it.
            return TileBackgroundColor;
        }

        /**
         * Secondary background color for modals.
         */

        public int GetModalBackgroundSecondaryColor()
        {
            // Returns ModalBackgroundSecondaryColor as an ARGB int; for Dark this is already
            // device-specific from the constructor.
            return ModalBackgroundSecondaryColor;
        }

        /**
         * Navigation coloring functions
         */

        public void PopulateNavigation(NavigationView navigationView)
        {
            // The default background applies to every theme except Dark. The default item
            // resources apply to Dark and to any theme not listed below.
            int backgroundColor = Resource.Color.veltelioWhite;
            int itemIconTintList = Resource.Drawable.navigation_icon;
            int itemBackground = Resource.Drawable.navigation_item_background;
            int itemTextColor = Resource.Drawable.navigation_text;

            // Dark changes only the background colour, while each light case changes only the
            // three item resources and leaves the background at veltelioWhite.
            switch(_themeColor)
            {
                case ThemeColor.Dark:
                    backgroundColor = Resource.Color.tileBackgroundColorDashboardmodal;
                    break;
                case ThemeColor.LightBlue:
                    {
                        itemIconTintList = Resource.Drawable.navigation_icon_lightblue;
                        itemBackground = Resource.Drawable.navigation_item_background_lightblue;
                        itemTextColor = Resource.Drawable.navigation_text_lightblue;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        itemIconTintList = Resource.Drawable.navigation_icon_lightgreen;
                        itemBackground = Resource.Drawable.navigation_item_background_lightgreen;
                        itemTextColor = Resource.Drawable.navigation_text_lightgreen;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        itemIconTintList = Resource.Drawable.navigation_icon_lightorange;
                        itemBackground = Resource.Drawable.navigation_item_background_lightorange;
                        itemTextColor = Resource.Drawable.navigation_text_lightorange;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        itemIconTintList = Resource.Drawable.navigation_icon_lightpink;
                        itemBackground = Resource.Drawable.navigation_item_background_lightpink;
                        itemTextColor = Resource.Drawable.navigation_text_lightpink;
                        break;
                    }
            }

            // The chosen ids are resolved here against _context. The icon tint and text colour are
            // loaded as colour state lists, and the item background is handed to the view as a
            // resource id for it to inflate.
            navigationView.SetBackgroundColor(new Color(ContextCompat.GetColor(_context, backgroundColor)));

            navigationView.ItemIconTintList = ContextCompat.GetColorStateList(_context, itemIconTintList);
            navigationView.SetItemBackgroundResource(itemBackground);
            navigationView.ItemTextColor = ContextCompat.GetColorStateList(_context, itemTextColor);
        }

        /**
         * Basic Theme text color.
         */

        public int GetTextColor()
        {
            // Returns TextColor as an ARGB int: textMain in light themes and veltelioWhite in
            // Dark, unless reassigned.
            return TextColor;
        }

        /**
         * Get dark grey
         */

        public int GetDarkGrey()
        {
            // Dark maps to darkModeBackgroundPhone, so in Dark this equals
            // GetLegacyModalBackgroundColor. GetAppleTVCircleDrawable and GetAppleTVSquareDrawable
            // use this as their unpressed fill.
            int color = Resource.Color.textMain;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.darkModeBackgroundPhone;
            }

            return ContextCompat.GetColor(_context, color);
        }

        public int GetHeatingItemHeaderTextColor()
        {
            // Light themes use textMain; Dark switches to heatingHeaderColor.
            int color = Resource.Color.textMain;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.heatingHeaderColor;
            }

            return ContextCompat.GetColor(_context, color);
        }

        /**
         * Theme Text hint color.
         */

        public int GetTextHintColor()
        {
            // Dark uses tileBackgroundColorDashboardmodal, the same resource PopulateNavigation
            // uses for the Dark navigation background.
            int color = Resource.Color.textHintGrey;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.tileBackgroundColorDashboardmodal;
            }

            return ContextCompat.GetColor(_context, color);
        }

        /**
         * Default Image filter color.
         */

        public int GetDefaultImageFilterColor()
        {
            // textMain in light themes and veltelioWhite in Dark, resolved on every call.
            int color = Resource.Color.textMain;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.veltelioWhite;
            }

            return ContextCompat.GetColor(_context, color);
        }

        /**
         * Default Logo Image filter color.
         */

        public int GetDefaultLogoImageFilterColor()
        {
            // Returns the same resolved colour as GetDefaultImageFilterColor for every theme.
            int color = Resource.Color.textMain;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.veltelioWhite;
            }

            return ContextCompat.GetColor(_context, color);
        }

        /**
         * Image filter color for selected buttons.
         */

        public int GetSelectedImageFilterColor()
        {
            // Returns veltelioWhite for every theme; there is no theme branch.
            int color = Resource.Color.veltelioWhite;


            return ContextCompat.GetColor(_context, color);
        }

        /**
         * Get theme as hex value.
         */

        public int GetThemeColor()
        {
            // Returns MainColor as an ARGB int. For a ThemeColor without a constructor case it is
            // the default Color, whose packed value is zero.
            return MainColor;
        }

        /**
         * Get footnote color.
         */

        public int GetFootnoteColor()
        {
            return FootnoteColor;
        }

        /**
         * Get line color.
         */

        public int GetLineColor()
        {
            // Light themes use smallDividerColor; Dark swaps it for veltelioWhite.
            int color = Resource.Color.smallDividerColor;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.veltelioWhite;
            }

            return ContextCompat.GetColor(_context, color);
        }

        public int GetNavigationThemeColor()
        {
            // Dark has no case here and falls back to veltelioWhite, whereas MainColor for Dark is
            // grey. The four light themes map to the same resources as MainColor.
            int color = Resource.Color.veltelioWhite;

            switch(_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        color = Resource.Color.lightBlue;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        color = Resource.Color.lightGreen;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        color = Resource.Color.lightOrange;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        color = Resource.Color.lightPink;
                        break;
                    }
            }

            return ContextCompat.GetColor(_context, color);
        }

        public string GetThemeColorString()
        {
            // Dark and any unlisted theme read grey, matching MainColor for Dark.
            int color = Resource.Color.grey;

            switch (_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        color = Resource.Color.lightBlue;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        color = Resource.Color.lightGreen;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        color = Resource.Color.lightOrange;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        color = Resource.Color.lightPink;
                        break;
                    }
            }

            // Reads the colour resource as text and removes the two characters after the first.
            // For a value shaped like #AARRGGBB, for example #FF1A2B3C, this yields #1A2B3C. A
            // value shorter than three characters makes String.Remove throw
            // ArgumentOutOfRangeException.
            string colorString = _context.Resources.GetString(color);
            return colorString.Remove(1, 2);
        }

        public string GetTextColorString()
        {
            int color = Resource.Color.textMain;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.veltelioWhite;
            }

            // Applies the same trimming as GetThemeColorString, to textMain in light themes or
            // veltelioWhite in Dark.
            string colorString = _context.Resources.GetString(color);
            return colorString.Remove(1, 2);
        }

        public int GetTheme()
        {
            // Returns a style resource id, not a colour. Dark and any unlisted theme fall back to
            // AppTheme.
            int theme = Resource.Style.AppTheme;

            switch(_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        theme = Resource.Style.AppTheme_LightBlue;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        theme = Resource.Style.AppTheme_LightGreen;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        theme = Resource.Style.AppTheme_LightOrange;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        theme = Resource.Style.AppTheme_LightPink;
                        break;
                    }
            }

            return theme;
        }

        /**
         * Get correct button drawable for vertical buttons.
         */

        public int GetVerticalButtonDrawable(bool darkTheme, bool modal)
        {
            // Starts from the themed white small-radius button. The Dark branch further down
            // overrides both this and the modal choice.
            int drawable = GetWhiteDesignSmallRadius();

            // The darkTheme flag comes from the caller and is independent of _themeColor. In a
            // light theme, darkTheme set to true keeps the white drawable even inside a modal;
            // only darkTheme false with modal true switches to light grey.
            if (!darkTheme && modal)
            {
                drawable = GetLightGreySmallRadius();
            }

            // In Dark, a phone with darkTheme true gets appleTvModalSmallRadius. A tablet, or
            // darkTheme false, gets GetGreyBackgroundSamllRadiusDesign, which for Dark returns
            // buttonGreySmallRadius.
            if (_themeColor == ThemeColor.Dark)
            {
                // Only use different drawable on phones. 
                if (darkTheme && !_isTablet)
                {
                    drawable = Resource.Drawable.appleTvModalSmallRadius;
                } else
                {
                    drawable = GetGreyBackgroundSamllRadiusDesign();
                }
            }

            return drawable;
        }

        public Drawable GetVerticalButtonParentDrawable(bool selected)
        {
            // 5 dp converted to pixels and truncated by the cast: at a density of 2.0 this is 10
            // px, and at 1.5 it is 7 px.
            int radius = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, _context.Resources.DisplayMetrics);
            // The unselected parent is a rectangle rounded on all corners, filled with textMain,
            // or with darkModeBackgroundColor in Dark.
            Drawable drawable = CreateSquareShape(ContextCompat.GetColor(_context, Resource.Color.textMain), RoundCornerType.All, radius);
            if (_themeColor == ThemeColor.Dark)
            {
                drawable = CreateSquareShape(ContextCompat.GetColor(_context, Resource.Color.darkModeBackgroundColor), RoundCornerType.All, radius);
            }

            if (selected)
            {
                // Selected replaces the shape in every theme with the themed small-radius
                // resource. Its corner radius comes from that resource, not from the 5 dp computed
                // above.
                drawable = ContextCompat.GetDrawable(_context, GetSmallRadiusThemeBackground());
            }

            return drawable;
        }

        /**
         * Get correct button legacy drawable depending on theme and dark theme.
         */

        public int GetLegacyButtonDrawable(bool darktheme)
        {
            // Light themes ignore the darktheme flag and always get their themed white button.
            // Only Dark picks between appleTvModal and greyBackgroundSmallRadius based on the
            // flag.
            int drawable = GetWhiteDesign();

            if (_themeColor == ThemeColor.Dark)
            {
                if (darktheme)
                {
                    drawable = Resource.Drawable.appleTvModal;
                } else
                {
                    drawable = Resource.Drawable.greyBackgroundSmallRadius;
                }   
            }

            return drawable;
        }

        /**
         * Background for the circle slider.
         */

        public int GetCircleSliderBackground()
        {
            // Returns a resource id; Dark is the only theme with its own circle background.
            int res = Resource.Drawable.background_circle_sensiogrey2;

            if (_themeColor == ThemeColor.Dark)
            {
                res = Resource.Drawable.background_circle_appletv;
            }

            return res;
        }

        /**
         * return correct L-Shape depending on the Theme and device.
         */

        public int GetLShape(bool tablet)
        {
            // The tablet flag matters only in Dark. Light themes always return l_shape, while Dark
            // returns the white big-radius shape on phones and its dark variant on tablets. The
            // flag comes from the caller, not from _isTablet.
            int shape = Resource.Drawable.l_shape;

            if (_themeColor == ThemeColor.Dark)
            {
                shape = Resource.Drawable.l_shape_big_radius_white;

                if (tablet)
                {
                    shape = Resource.Drawable.l_shape_big_radius_white_dark;
                }
                
            }

            return shape;
        }

        /**
         * Background drawable for the heatingPump modal header item.
         */

        public int GetHeatingPumpItemHeaderBackground(bool tablet)
        {
            // A light theme on a phone gets lightgrey2, and on a tablet it gets the per-theme
            // selected tab design. Dark overwrites both with grey1 or its tablet variant, so the
            // tab design is fetched but never returned in Dark.
            int res = Resource.Drawable.roundLeftCornerTileRVItem_lightgrey2;

            if (tablet)
            {
                res = GetHeatingPumpModalTabBackgroundSelectedDesign();
            }

            if (_themeColor == ThemeColor.Dark)
            {
                res = Resource.Drawable.roundLeftCornerTileRVItem_grey1;

                if (tablet)
                {
                    res = Resource.Drawable.roundLeftCornerTileRVItem_grey1_tablet;
                }
            }

            return res;
        }

        /**
         * Background drawable for the heatingPump modal header unselected item.
         */

        public int GetHeatingPumpItemUnselectedHeaderBackground(bool tablet)
        {
            // Same branching as the selected variant but with fixed resources: lightgrey1 on a
            // light phone, roundTiles_grey2 on a light tablet, and grey2 or grey2_tablet in Dark.
            // No light theme gets its own colour here.
            int res = Resource.Drawable.roundLeftCornerTileRVItem_lightgrey1;

            if (tablet)
            {
                res = Resource.Drawable.roundTiles_grey2;
            }

            if (_themeColor == ThemeColor.Dark)
            {
                res = Resource.Drawable.roundLeftCornerTileRVItem_grey2;

                if (tablet)
                {
                    res = Resource.Drawable.roundLeftCornerTileRVItem_grey2_tablet;
                }
            }

            return res;
        }

        /**
         * Background drawable for small radius in the selected theme color.
         */

        public int GetSmallRadiusThemeBackground()
        {
            // The theme-coloured getters from here on share one pattern. A default resource serves
            // Dark and any unlisted theme, and each of the four light variants replaces it with
            // its own resource. They return drawable ids; the caller must load the drawable.
            int drawable = Resource.Drawable.smallRadiusThemeBackground;

            switch(_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        drawable = Resource.Drawable.smallRadiusLightBlueThemeBackground;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        drawable = Resource.Drawable.smallRadiusLightGreenThemeBackground;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        drawable = Resource.Drawable.smallRadiusLightOrangeThemeBackground;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        drawable = Resource.Drawable.smallRadiusLightPinkThemeBackground;
                        break;
                    }
            }

            return drawable;
        }

        public int GetProgresStepLeftBackground()
        {
            // The left, right and mid progress-step getters use the same per-theme suffixes, so
            // the three pieces come from one colour family for any theme.
            int drawable = Resource.Drawable.progress_step_left_veltelio;

            switch(_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        drawable = Resource.Drawable.progress_step_left_veltelio_light_blue;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        drawable = Resource.Drawable.progress_step_left_veltelio_light_green;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        drawable = Resource.Drawable.progress_step_left_veltelio_light_orange;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        drawable = Resource.Drawable.progress_step_left_veltelio_light_pink;
                        break;
                    }
            }

            return drawable;
        }

        public int GetProgresStepRightBackground()
        {
            int drawable = Resource.Drawable.progress_step_right_veltelio;

            switch(_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        drawable = Resource.Drawable.progress_step_right_veltelio_light_blue;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        drawable = Resource.Drawable.progress_step_right_veltelio_light_green;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        drawable = Resource.Drawable.progress_step_right_veltelio_light_orange;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        drawable = Resource.Drawable.progress_step_right_veltelio_light_pink;
                        break;
                    }
            }

            return drawable;
        }

        public int GetProgresStepMidBackground()
        {
            int drawable = Resource.Drawable.progress_step_mid_veltelio;

            switch (_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        drawable = Resource.Drawable.progress_step_mid_veltelio_light_blue;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        drawable = Resource.Drawable.progress_step_mid_veltelio_light_green;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        drawable = Resource.Drawable.progress_step_mid_veltelio_light_orange;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        drawable = Resource.Drawable.progress_step_mid_veltelio_light_pink;
                        break;
                    }
            }

            return drawable;
        }

        public int GetThemeCircle()
        {
            // The themed default circle serves Dark and any unlisted theme; each light theme has
            // its own circle resource.
            int drawable = Resource.Drawable.background_circle_themed;

            switch (_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        drawable = Resource.Drawable.background_circle_blue;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        drawable = Resource.Drawable.background_circle_green;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        drawable = Resource.Drawable.background_circle_orange;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        drawable = Resource.Drawable.background_circle_pink;
                        break;
                    }
            }

            return drawable;
        }

        public int GeOpenDoorButton()
        {
            // Window variant of GetThemeCircle, with the same theme-to-resource mapping.
            int drawable = Resource.Drawable.background_circle_themed_window;

            switch (_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        drawable = Resource.Drawable.background_circle_blue_window;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        drawable = Resource.Drawable.background_circle_green_window;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        drawable = Resource.Drawable.background_circle_orange_window;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        drawable = Resource.Drawable.background_circle_pink_window;
                        break;
                    }
            }

            return drawable;
        }

        public int GetLegacyButtonBackground()
        {
            // Returns a circle resource id, with bg_circle for Dark and any unlisted theme.
            int res = Resource.Drawable.bg_circle;

            switch (_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        res = Resource.Drawable.bg_circle_lightblue;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        res = Resource.Drawable.bg_circle_lightgreen;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        res = Resource.Drawable.bg_circle_lightorange;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        res = Resource.Drawable.bg_circle_lightpink;
                        break;
                    }
            }

            return res;
        }

        /**
         * Desgin for small radient drawable with grey background.
         */
        public int GetGreyBackgroundSamllRadiusDesign()
        {
            // Dark falls through to buttonGreySmallRadius, which is what GetVerticalButtonDrawable
            // returns in Dark on a tablet or when darkTheme is false.
            int res = Resource.Drawable.buttonGreySmallRadius;

            switch (_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        res = Resource.Drawable.buttonLightBlueSmallRadius;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        res = Resource.Drawable.buttonLightGreenSmallRadius;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        res = Resource.Drawable.buttonLightOrangeSmallRadius;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        res = Resource.Drawable.buttonLightPinkSmallRadius;
                        break;
                    }
            }

            return res;
        }

        public int GetHeatingPumpModalTabBackgroundSelectedDesign()
        {
            // Dark and unlisted themes get roundedButtonLightBlue, not a roundLeftCornerTileRVItem
            // resource. GetHeatingPumpItemHeaderBackground overwrites this result in Dark, so
            // there it is never used.
            int res = Resource.Drawable.roundedButtonLightBlue;

            switch (_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        res = Resource.Drawable.roundLeftCornerTileRVItem_grey2_lightblue;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        res = Resource.Drawable.roundLeftCornerTileRVItem_grey2_lightgreen;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        res = Resource.Drawable.roundLeftCornerTileRVItem_grey2_lightorange;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        res = Resource.Drawable.roundLeftCornerTileRVItem_grey2_lightpink;
                        break;
                    }
            }

            return res;
        }

        public int GetWhiteDesignSmallRadius()
        {
            // Default for GetVerticalButtonDrawable in the light themes.
            int res = Resource.Drawable.buttonWhiteSmallRadius;

            switch (_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        res = Resource.Drawable.buttonWhiteSmallRadius_lightblue;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        res = Resource.Drawable.buttonWhiteSmallRadius_lightgreen;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        res = Resource.Drawable.buttonWhiteSmallRadius_lightorange;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        res = Resource.Drawable.buttonWhiteSmallRadius_lightpink;
                        break;
                    }
            }

            return res;
        }

        public int GetWhiteDesign()
        {
            // Default for GetLegacyButtonDrawable, which returns it unchanged in every light
            // theme.
            int res = Resource.Drawable.buttonWhite;

            switch (_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        res = Resource.Drawable.buttonWhite_lightblue;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        res = Resource.Drawable.buttonWhite_lightgreen;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        res = Resource.Drawable.buttonWhite_lightorange;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        res = Resource.Drawable.buttonWhite_lightpink;
                        break;
                    }
            }

            return res;
        }

        public int GetLightGreySmallRadius()
        {
            // GetVerticalButtonDrawable uses this in light-theme modals when darkTheme is false.
            int res = Resource.Drawable.buttonLightGreySmallRadius;

            switch (_themeColor)
            {
                case ThemeColor.LightBlue:
                    {
                        res = Resource.Drawable.buttonLightGreySmallRadius_lightblue;
                        break;
                    }
                case ThemeColor.LightGreen:
                    {
                        res = Resource.Drawable.buttonLightGreySmallRadius_lightgreen;
                        break;
                    }
                case ThemeColor.LightOrange:
                    {
                        res = Resource.Drawable.buttonLightGreySmallRadius_lightorange;
                        break;
                    }
                case ThemeColor.LightPink:
                    {
                        res = Resource.Drawable.buttonLightGreySmallRadius_lightpink;
                        break;
                    }
            }

            return res;
        }

        /**
         *  Secondary text color for dashboard tablet and phone view. Used in settings page left menu titles.
         */

        public int GetTextSecondaryColor()
        {
            // Light themes use tileBackgroundColorDashboardmodal as a text colour; Dark uses
            // veltelioWhite.
            int color = Resource.Color.tileBackgroundColorDashboardmodal;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.veltelioWhite;
            }

            return ContextCompat.GetColor(_context, color);
        }

        /**
         * Return Green color for Info Toolbar.
         */

        public int GetToolbarGreenString()
        {
            // Returns a resolved ARGB int; Dark swaps the toolbar colour for its _dark resource.
            int color = Resource.Color.toolbar_green;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.toolbar_green_dark;
            }

            return ContextCompat.GetColor(_context, color);
        }

        /**
         * Return Red color for Info Toolbar.
         */

        public int GetToolbarRedString()
        {
            // Same pattern as the green toolbar colour: toolbar_red, or toolbar_red_dark in Dark.
            int color = Resource.Color.toolbar_red;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.toolbar_red_dark;
            }

            return ContextCompat.GetColor(_context, color);
        }

        /**
         * Return Yellow color for Info Toolbar.
         */

        public int GetToolbarYellowString()
        {
            // Same pattern: toolbar_yellow, or toolbar_yellow_dark in Dark.
            int color = Resource.Color.toolbar_yellow;

            if (_themeColor == ThemeColor.Dark)
            {
                color = Resource.Color.toolbar_yellow_dark;
            }

            return ContextCompat.GetColor(_context, color);
        }

        public StateListDrawable GetCircleImageBackground(int selectedColor, int backgroundColor, int? frameColor = null)
        {
            // StateListDrawable uses the first entry whose state set matches the view. The empty
            // set matches every state, so the pressed entry must be added before it; in the
            // reverse order the pressed look would never show.
            StateListDrawable stateDrawable      = new StateListDrawable();
            // When pressed, the fill and the ring are both selectedColor, so the ring blends into
            // the fill.
            stateDrawable.AddState(new int[]     { Android.Resource.Attribute.StatePressed }, CreateOvalShape(selectedColor, frameColor: selectedColor));
            // In the normal state, the fill is backgroundColor and the ring is frameColor, or
            // selectedColor when none is given. The ring width is CreateOvalShape's 2 dp default.
            stateDrawable.AddState(new int[0]    { }                   , CreateOvalShape(backgroundColor, frameColor: frameColor ?? selectedColor));
            return stateDrawable;
        }

        public StateListDrawable GetAppleTVCircleDrawable(bool tileColor = false)
        {
            // tileColor picks TileBackgroundColor, otherwise GetDarkGrey is used. The pressed
            // state uses MainColor, and neither state has a ring because no frame colour is
            // passed.
            int unselectedColor = tileColor ? GetTileBackgroundColor() : GetDarkGrey();
            StateListDrawable stateDrawable = new StateListDrawable();
            stateDrawable.AddState(new int[] { Android.Resource.Attribute.StatePressed }, CreateOvalShape(GetThemeColor()));
            stateDrawable.AddState(new int[0] { }, CreateOvalShape(unselectedColor));
            return stateDrawable;
        }

        public StateListDrawable GetAppleTVSquareDrawable(RoundCornerType type, bool useDarkGrey = true)
        {
            // Color.Transparent converts to an ARGB int of 0, so with useDarkGrey false only the
            // pressed state is visible.
            int unselectedColor = useDarkGrey ? GetDarkGrey() : (int)Color.Transparent;
            StateListDrawable stateDrawable = new StateListDrawable();
            // The corner radius of 25 is in raw pixels, not converted from dp like the radius in
            // GetVerticalButtonParentDrawable.
            stateDrawable.AddState(new int[] { Android.Resource.Attribute.StatePressed }, CreateSquareShape(GetThemeColor(), type, 25));
            stateDrawable.AddState(new int[0] { }, CreateSquareShape(unselectedColor, type, 25));
            return stateDrawable;
        }

        public GradientDrawable CreateOvalShape(int backgroundColor, int? frameColor = null, int? strokeSize = null)
        {
            GradientDrawable drawable       = new GradientDrawable();
            drawable.SetShape(ShapeType.Oval);

            if (frameColor != null)
            {
                // A ring is drawn only when frameColor is given. Its width is strokeSize in
                // pixels, or 2 dp converted and truncated, which is 4 px at density 2.0.
                drawable.SetStroke(strokeSize ?? (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 2, _context.Resources.DisplayMetrics), new Color(frameColor.Value));
            }

            drawable.SetColor(backgroundColor);
            return drawable;
        }

        public GradientDrawable CreateSquareShape(int backgroundColor, RoundCornerType type, int round, int? frameColor = null, int? strokeSize = null)
        {
            GradientDrawable drawable       = new GradientDrawable();
            // SetCornerRadii takes eight values as x and y pairs for the top-left, top-right,
            // bottom-right and bottom-left corners.
            drawable.SetShape(ShapeType.Rectangle);
            drawable.SetColor(backgroundColor);

            if (type == RoundCornerType.Top)
            {
                // Top rounds the first two corners; with round 25 the array is
                // {25,25,25,25,0,0,0,0}.
                drawable.SetCornerRadii(new float[] { round, round, round, round, 0, 0, 0, 0 });
            }
            else if(RoundCornerType.Bottom == type)
            {
                drawable.SetCornerRadii(new float[] { 0, 0, 0, 0, round, round, round, round });
            }
            else if (RoundCornerType.Left == type)
            {
                // Left rounds the first and last pairs, top-left and bottom-left. Any
                // RoundCornerType not matched by this chain leaves all four corners square.
                drawable.SetCornerRadii(new float[] { round, round, 0, 0, 0, 0, round, round });
            }
            else if (RoundCornerType.All == type)
            {
                drawable.SetCornerRadii(new float[] { round, round, round, round, round, round, round, round });
            }


            if (frameColor != null)
            {
                // Same ring rule as CreateOvalShape: no stroke without frameColor, otherwise
                // strokeSize in pixels or 2 dp.
                drawable.SetStroke(strokeSize ?? (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 2, _context.Resources.DisplayMetrics), new Color(frameColor.Value));
            }

            return drawable;
        }

        public StateListDrawable GetDotSelector()
        {
            StateListDrawable stateDrawable = new StateListDrawable();
            // This selector reacts to state_selected, not to pressed, so the view's Selected flag
            // decides which dot is filled with MainColor.
            stateDrawable.AddState(new int[] { global::Android.Resource.Attribute.StateSelected }, CreateOvalShape(this.GetThemeColor()));
            // Unselected dots get a 3-pixel ring in darkModeBackgroundColor.
            stateDrawable.AddState(new int[0] { }, CreateOvalShape(backgroundColor: global::Android.Resource.Color.Transparent, frameColor: ContextCompat.GetColor(_context, EvneRex.Resource.Color.darkModeBackgroundColor), strokeSize: 3));
            return stateDrawable;
        }
    }
}
