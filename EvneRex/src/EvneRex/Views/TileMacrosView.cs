/*
 * Edits the user-defined macro tile among the saved favorite tiles. LoadData fills a title box and
 * a nine-slot MacroView from the stored tile, and pressing next, a MacroView button or back writes
 * the title back. Favorite tiles are read and saved per project prefix through ProfilePreferences,
 * and only the first tile of type UserDefinedMacro is used.
 */
using System;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using Veltelio;

namespace EvneRex.Views
{
    public class TileMacrosView : BaseNavigationView
    {
        private ProfilePreferences _profilePreferences;

        [Bind(Resource.Id.selectTileText)]
        public TextView SelectTileText { get; private set; }

        [Bind(Resource.Id.titleTextInput)]
        public EditText TitleTextInput { get; private set; }

        [Bind(Resource.Id.clickSquareToDefineButtonText)]
        public TextView ClickSquareToDefineButtonText { get; private set; }

        [Bind(Resource.Id.macroViewContainer)]
        public LinearLayout MacroViewContainer { get; private set; }

        [Bind(Resource.Id.nextButton)]
        public Button NextButton { get; private set; }

        private MacroView MacroView { get; set; }

        public TileMacrosView(AutomationActivity activity)
            : base(activity, Resource.Layout.TileMacrosView)
        {
            _profilePreferences = new ProfilePreferences();

            // Both the Next button and the MacroView's own button save first and then raise
            // NextClick.
            NextButton.Click += OnNextButtonClick;
            {
                MacroView = new MacroView(activity);
                MacroView.ButtonClick += OnNextButtonClick;
                MacroViewContainer.AddView(MacroView);
            }
        }

        /// <summary>
        /// Saves before raising NextClick, so handlers already see the stored title.
        /// </summary>
        private void OnNextButtonClick(object sender, EventArgs e)
        {
            SaveFavoriteTiles();
            NextClick?.Invoke(sender, e);
        }

        public event EventHandler NextClick;

        private void SaveFavoriteTiles()
        {
            var prefix = AppData.Global.GetProjectPrefix();
            var favoriteTiles = _profilePreferences.GetFavoriteTiles(prefix);
            // A tile is created and appended when none exists yet; only its Title changes before
            // the whole list is saved back.
            var tile = favoriteTiles.FirstOrDefault(x => x.TileType == TileType.UserDefinedMacro) as MacroTile;
            if (tile == null)
            {
                tile = new MacroTile();
                favoriteTiles.Add(tile);
            }
            tile.Title = TitleTextInput.Text;
            _profilePreferences.SaveFavoriteTiles(favoriteTiles, prefix);
        }
        
        protected override void SetTheme()
        {
            base.SetTheme();
            SelectTileText.SetTextColor(Theme.TextColor);
            ClickSquareToDefineButtonText.SetTextColor(Theme.TextColor);
            NextButton.SetBackgroundColor(Theme.MainColor);
        }

        /// <summary>
        /// Back also saves, so a title typed without pressing next is kept.
        /// </summary>
        protected override void OnBackPressed()
        {
            SaveFavoriteTiles();
            base.OnBackPressed();
        }

        public void LoadData()
        {
            var prefix = AppData.Global.GetProjectPrefix();
            // A missing tile gets a fresh one here only for display; nothing is stored until one
            // of the save paths runs.
            var tile = _profilePreferences.GetFavoriteTiles(prefix).FirstOrDefault(x => x.TileType == TileType.UserDefinedMacro) as MacroTile;
            if (tile == null)
            {
                tile = new MacroTile();
            }
            // An empty title is replaced by the DefineMacro string, which then shows in the input
            // and is saved unless edited.
            if (string.IsNullOrEmpty(tile.Title))
            {
                tile.Title = Context.GetString(Resource.String.DefineMacro);
            }
            TitleTextInput.Text = tile.Title;

            var count = tile.Macros.Count;
            // Pads the tile's own macro list to nine slots with empty actions: a tile with 4
            // macros gets 5 more, and with 9 or more nothing is added.
            for (var i = 0; i < 9 - count; i++)
            {
                tile.Macros.Add(new Veltelio.MacroControllerObjectAction(0, string.Empty, string.Empty, string.Empty, string.Empty));
            }
            MacroView.SetParams(tile.Macros.ToList(), null, Theme);
            // Hides the MacroView's card and removes the top margin above its buttons container.
            MacroView.Card.Visibility = ViewStates.Gone;
            MacroView.SetBackgroundColor(Theme.ModalBackgroundColor);
            var buttonsContainerLayoutParams = MacroView.ButtonsContainer.LayoutParameters as ViewGroup.MarginLayoutParams;
            buttonsContainerLayoutParams.TopMargin = 0;
            MacroView.ButtonsContainer.LayoutParameters = buttonsContainerLayoutParams;
        }
    }
}
