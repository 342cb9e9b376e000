namespace EvneRex
{
    /// <summary>
    /// Text sizes (sp) and paddings and navigation sizes (pixels) that ScreenHelper works out once
    /// for the screen.
    /// </summary>
    public class ScreenSizingConfig
    {
        public int PaddingSize { get; set; }

        public int Title { get; set; }

        public int SubTitle { get; set; }

        public int MenuText { get; set; }

        public int Body { get; set; }

        public int Footnote { get; set; }

        public int NavigationHeight { get; set; }

        public int NavigationWidth { get; set; }

        /// <summary>
        /// A phone, as opposed to a tablet or a wall panel.
        /// </summary>
        public bool IsAndroidPhone => !ScreenHelper.IsOldWallPanel && Xamarin.Essentials.DeviceInfo.Idiom == Xamarin.Essentials.DeviceIdiom.Phone;
    }
}
