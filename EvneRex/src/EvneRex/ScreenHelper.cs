/*
 * Static helpers that derive layout sizes from the display and handle device-specific screen
 * behaviour. PopulateScreenSizingConfig computes padding, text and navigation sizes once and
 * caches them in a static field for every later caller. PopulateCellConfig builds on that config
 * to split the screen width into square grid cells, and the button helpers split a cell width into
 * buttons and margins. The remaining members handle the model that IsOldWallPanel matches
 * (orientation lock, immersive mode, exclusion from tablet detection), wake locks, and dp-to-pixel
 * conversion.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Microsoft.AppCenter.Crashes;
using Newtonsoft.Json;
using Veltelio;
using Application = Android.App.Application;

namespace EvneRex
{
    public class ScreenHelper
    {
        /// <summary>
        /// Preferred column width in dp. PopulateCellConfig overwrites it on tablets, and the new
        /// value stays for later calls.
        /// </summary>
        private static int _preferedColumnWidth = 320;
            
        private static int _defaultColumnGap;
        private static int _defaultXOffset;
        private static int _defaultVerticalPadding;

        private static ScreenSizingConfig _screenSizingConfig;

        /// <summary>
        /// The screen-dim wake lock held between LockScreen and UnlockScreen, or null when none is
        /// held.
        /// </summary>
        private static Android.OS.PowerManager.WakeLock wl;

        public static CellConfig PopulateCellConfig(Android.Content.Context context)
        {
            var isTablet = IsTablet;

            var widthPixels = GetScreenWidth(context);
            var screenSizingConfig = PopulateScreenSizingConfig(context);
            _defaultColumnGap = screenSizingConfig.PaddingSize;
            _defaultXOffset = screenSizingConfig.PaddingSize;
            _defaultVerticalPadding = screenSizingConfig.PaddingSize;

            if (isTablet)
            {
                // A width of exactly 800 px gets 300 dp columns, and any other tablet width gets
                // 330 dp.
                _preferedColumnWidth = widthPixels == 800 ? 300 : 330;
            }

            var density = context.Resources.DisplayMetrics.Density;
            // Densities of 3 or more are reduced by 0.8 before use, so 3.0 becomes 2.2. This
            // narrows the columns, and the adjusted value is what CellConfig.Density holds.
            density = density >= 3 ? density - 0.8f : density;
            var preferedColumnWidthPixels = (int)(_preferedColumnWidth * density);
            // For example, 1080 px at density 3 gives 320 × 2.2 = 704 px per column, and 1080 /
            // 704 = 1 column.
            var columnCount = widthPixels / preferedColumnWidthPixels;

            // A screen narrower than one column, such as 600 px at density 2 (640 px per column),
            // gets a single full-width column.
            if (columnCount == 0) 
            {
                columnCount = 1;
                preferedColumnWidthPixels = widthPixels;
            }

            var cellHorizontalPadding = _defaultXOffset;
            // Both outer paddings and the gaps between columns are removed before dividing. For
            // 1080 px, one column and 30 px padding, the cell is (1080 − 60) / 1 = 1020 px, used
            // for both width and height.
            var cellSize = (widthPixels - 2 * cellHorizontalPadding - (columnCount - 1) * _defaultColumnGap) / columnCount;

            return new CellConfig
            {
                ColumnCount = columnCount,
                Height = cellSize,
                Width = cellSize,
                HorizontalPadding = cellHorizontalPadding,
                VerticalPadding = _defaultVerticalPadding,
                Density = density
            };
        }

        /// <summary>
        /// Returns the width in pixels of the default display.
        /// </summary>
        public static int GetScreenWidth(Context context)
        {
            var windowManager = context.GetSystemService(Context.WindowService).JavaCast<Android.Views.IWindowManager>();
            var display = windowManager.DefaultDisplay;
            var size = new Android.Graphics.Point();
            display.GetSize(size);
            return size.X;
        }

        public static int GetNamedButtonSize(CellConfig config, Context context)
        {
            var halfNavigationHeight = TypedValue.ApplyDimension(ComplexUnitType.Dip, 78, context.Resources.DisplayMetrics);
            // For example, a 1020 px cell at density 2: 78 dp is 156 px, so (1020 − 156) / 4 − 16
            // = 200 px.
            return (int)((config.Width - halfNavigationHeight) / 4 - 16);
        }

        public static int GetButtonMargin(CellConfig config, Context context, int buttonCount)
        {
            var buttonSize = GetNamedButtonSize(config, context);
            // The leftover width is divided into buttonCount × 2 + 2 margins. For 3 buttons of 200
            // px in a 1020 px cell, 420 / 8 = 52 px after integer division.
            return (config.Width - buttonSize * buttonCount) / (buttonCount * 2 + 2);
        }

        /// <summary>
        /// True only when Build.Model equals this fixed string. It also forces IsTablet to false.
        /// </summary>
        public static bool IsOldWallPanel => Android.OS.Build.Model == "SHD_MX6DL";

        public static void LockScreenOrientation(Android.App.Activity activity)
        {
            if (IsOldWallPanel)
                activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
        }

        public static void SetImmersiveMode(Android.Views.Window window)
        {
            if (IsOldWallPanel)
            {
                var uiOptions = (int)Android.Views.SystemUiFlags.ImmersiveSticky | (int)Android.Views.SystemUiFlags.Fullscreen | (int)Android.Views.SystemUiFlags.HideNavigation;
                window.DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)uiOptions;
            }
        }

        public static ScreenSizingConfig PopulateScreenSizingConfig(Context context)
        {
            // The first context decides the result. Later calls ignore their context, so display
            // changes do not cause a recompute.
            if (_screenSizingConfig != null)
                return _screenSizingConfig;

            var paddingSize = 20f;
            var title = 20;
            var subTitle = 18;
            var menuText = 15;
            var body = 15;
            var footnote = 14;
            var navigationHeight = 60;
            var navigationWidth = 100;

            var isTablet = IsTablet;

            var density = context.Resources.DisplayMetrics.Density;

            var widthDp = ScreenHelper.GetScreenWidth(context) / density;
            // Width in dp decides the branch. For example, 1080 px at density 3 is 360 dp; a
            // non-tablet at that width fails the first test and passes the second, so it gets 10
            // dp padding.
            if ((widthDp < 360 && !isTablet) || (widthDp < 720 && isTablet))
            {
                //Valiant ViCo-101
                //101x58  ~ wpcli
                paddingSize = 10;
                navigationWidth = 70;
                if (isTablet)
                    navigationWidth = 80;
            }
            else if ((widthDp < 400 && !isTablet) || (widthDp < 840 && isTablet))
            {
                // Orange pi wall panels 10" 
                // 1280x840
                paddingSize = 10;
                navigationWidth = 70;
                if (isTablet)
                    navigationWidth = 80;
            }
            else if (widthDp > 400 && !isTablet)
            {
                // Non-tablets wider than 400 dp keep the 20 dp padding. A width of exactly 400 dp,
                // and tablets of 840 dp or more, match no branch and keep every default.
                navigationWidth = 70;
            }

            // Text sizes stay as plain sp numbers. Padding and navigation sizes are converted to
            // pixels with the current display metrics, so 10 dp at density 3 becomes 30 px.
            _screenSizingConfig = new ScreenSizingConfig
            {
                PaddingSize = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, paddingSize, context.Resources.DisplayMetrics),
                Title = title,
                SubTitle = subTitle,
                MenuText = menuText,
                Body = body,
                Footnote = footnote,
                NavigationHeight = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, navigationHeight, context.Resources.DisplayMetrics),
                NavigationWidth = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, navigationWidth, context.Resources.DisplayMetrics)
            };

            return _screenSizingConfig;
        }

        public static bool IsTablet
        {
            get
            {
                // The idiom is read again on every access to IsTablet.
                var isTablet = Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Tablet;
                
                if (IsOldWallPanel)
                    isTablet = false;

                return isTablet;
            }
        }

        public static void LockScreen(Context context)
        {
            // Any earlier lock is released first, so the field never drops a lock that is still
            // held.
            UnlockScreen();
            var powerManager = (Android.OS.PowerManager)context.GetSystemService(Context.PowerService);
            wl = powerManager.NewWakeLock(Android.OS.WakeLockFlags.ScreenDim, DebugOptions.App.ToString());
            wl.Acquire();
        }

        public static void UnlockScreen()
        {
            if (wl != null)
            {
                wl.Release();
                wl = null;
            }
        }

        public static void Wakeup()
        {
            var powerManager = (Android.OS.PowerManager)Application.Context.GetSystemService(Context.PowerService);
            // AcquireCausesWakeup turns the screen on when the lock is acquired.
            var Wl = powerManager.NewWakeLock(Android.OS.WakeLockFlags.ScreenBright | Android.OS.WakeLockFlags.AcquireCausesWakeup, DebugOptions.App.ToString());
            Wl.Acquire();
            Wl.Release(); //Won't release entire until after Screen Off
        }

        public static int DpToPixels(int valueDp, float density)
        {
            // Adding 0.5 before truncation rounds positive values to the nearest pixel. For
            // example, 3 dp at 1.5 gives 4.5 + 0.5, which is 5.
            return (int)(valueDp * density + 0.5f);
        }
    }

    /// <summary>
    /// Result of PopulateCellConfig. Sizes are in pixels, and Density is the adjusted density used
    /// for the columns.
    /// </summary>
    public class CellConfig
    {
        public int ColumnCount { get; set; }

        public int HorizontalPadding { get; set; }

        public int VerticalPadding { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public float Density { get; set; }
    }
}
