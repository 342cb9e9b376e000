/*
 * A debug console that shows the logger's debug log as text and lets the user pause or resume
 * logging, toggle debug bits per source, clear, search and copy the log. LoadData paints the
 * toggles and the start/stop button from the logger, renders the log and subscribes to log
 * changes, which re-render it on the UI thread. OnBackPressed drops that subscription. Search runs
 * from the keyboard's search action and highlights a single match.
 */
using Android.Content;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Veltelio;
using System;
using System.Collections.Specialized;
using Xamarin.Essentials;

namespace EvneRex
{
    public class ConsoleView : BaseNavigationView
    {
        private Logger _logger;

        #region Bindings

        [Bind(Resource.Id.ConsoleView_Search)]
        public EditText SearchTextInput { get; private set; }

        [Bind(Resource.Id.ConsoleView_Cmd)]
        public ToggleButton CmdButton { get; private set; }

        [Bind(Resource.Id.ConsoleView_Api)]
        public ToggleButton ApiButton { get; private set; }

        [Bind(Resource.Id.ConsoleView_SIP)]
        public ToggleButton SipButton { get; private set; }

        [Bind(Resource.Id.ConsoleView_Socket)]
        public ToggleButton SocketButton { get; private set; }

        [Bind(Resource.Id.ConsoleView_App)]
        public ToggleButton AppButton { get; private set; }

        [Bind(Resource.Id.ConsoleView_Log)]
        public TextView LogText { get; private set; }

        [Bind(Resource.Id.ConsoleView_Start_Stop)]
        public Button StartStopButton { get; private set; }

        [Bind(Resource.Id.ConsoleView_Clear)]
        public TextView ClearText { get; private set; }

        #endregion

        public ConsoleView(AutomationActivity activity) : base(
            activity, 
            Resource.Layout.console)
        {
            _logger = Logger.Instance;
            LogText.MovementMethod = new ScrollingMovementMethod();
            // A long press copies the whole log text to the clipboard.
            LogText.LongClick += OnLogTextLongClick;
            SearchTextInput.EditorAction += OnSearchTextInputEditorAction;
            StartStopButton.Click += OnStartStop;
            ClearText.Click += OnClear;
            CmdButton.Click += OnButtonClick;
            ApiButton.Click += OnButtonClick;
            SipButton.Click += OnButtonClick;
            SocketButton.Click += OnButtonClick;
            AppButton.Click += OnButtonClick;
        }

        private void OnLogTextLongClick(object sender, View.LongClickEventArgs e)
        {
            // The copy is not awaited, so the toast appears at once.
            Clipboard.SetTextAsync(LogText.Text);
            Utils.ShowToast(Context, Resource.String.console_log_copied);
        }

        private void OnStartStop(object sender, EventArgs e)
        {
            // Tag 'pause' means logging is running and the button offers pause; any other tag
            // starts logging.
            if ((string)StartStopButton.Tag == "pause")
            {
                _logger.DeactivateLog();
                Utils.ShowToast(Context, Resource.String.console_log_stopped);
                // true puts the button into its 'resume' state, which offers start.
                UpdateStartStopButton(true);
            }
            else
            {
                _logger.ActivateLog();
                Utils.ShowToast(Context, Resource.String.console_log_started);
                UpdateStartStopButton(false);
            }
            // Every toggle is repainted from the logger's bits after each start or stop.
            UpdateBitButtons();
        }

        private void OnClear(object sender, EventArgs e)
        {
            _logger.ClearRepo();
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            // The bit comes from the Tag that UpdateButton stored, so the toggles must be painted
            // (in LoadData) before clicks work. The colour is then read back from the logger, not
            // from the toggle's checked state.
            var button = (ToggleButton)sender;
            var bit = (DebugOptions)(int)button.Tag;
            _logger.SetDebugBit(bit);
            UpdateButton(button, bit);
        }

        private void OnDebugLogCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // RefreshLog touches views, so it is posted to the UI thread whatever thread raised
            // the change.
            Activity.RunOnUiThread(RefreshLog);
        }

        private void OnSearchTextInputEditorAction(object sender, TextView.EditorActionEventArgs e)
        {
            if (e.ActionId == ImeAction.Search)
            {
                Activity.HideKeyboard();
                RefreshLog();
            }
        }

        private void RefreshLog()
        {
            // Entries are joined with a blank line between them.
            var logText = string.Join("\n\n", _logger.DebugLog.GetAllItems());
            var searchText = SearchTextInput.Text;

            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // Only the last occurrence is highlighted, and the search is case-sensitive.
                // Searching 'err' in 'err a\n\nerr b' marks the second 'err', at index 7.
                var indexOfSearchedString = logText.LastIndexOf(searchText);
                if (indexOfSearchedString > -1)
                {
                    var endIndex = indexOfSearchedString + searchText.Length;
                    Android.Text.SpannableString spanned = new Android.Text.SpannableString(logText);
                    spanned.SetSpan(new BackgroundColorSpan(Theme.MainColor), indexOfSearchedString, endIndex, SpanTypes.ExclusiveExclusive);
                    spanned.SetSpan(new ForegroundColorSpan(Theme.TextColor), indexOfSearchedString, endIndex, SpanTypes.ExclusiveExclusive);
                    // Puts the selection at the start of the match.
                    Selection.SetSelection(spanned, indexOfSearchedString);
                    LogText.SetText(spanned, TextView.BufferType.Spannable);
                }
                else
                {
                    // When nothing matches, the plain log is shown without highlights.
                    LogText.Text = logText;
                }
            }
            else
            {
                LogText.Text = logText;
            }
        }

        /// <summary>
        /// The background is the main colour when the logger has the bit set, otherwise the tile
        /// colour. The bit is stored in Tag for OnButtonClick.
        /// </summary>
        private void UpdateButton(Button button, DebugOptions bit)
        {
            if (_logger.IsDebugBitSet(bit))
                button.SetBackgroundColor(Theme.MainColor);
            else
                button.SetBackgroundColor(Theme.TileBackgroundColor);
            button.SetTextColor(Theme.TextColor);
            if (button is ToggleButton)
                button.Tag = (int)bit;
        }

        private void UpdateBitButtons()
        {
            UpdateButton(CmdButton, DebugOptions.Cmd);
            UpdateButton(ApiButton, DebugOptions.Api);
            UpdateButton(SipButton, DebugOptions.Sip);
            UpdateButton(SocketButton, DebugOptions.Socket);
            UpdateButton(AppButton, DebugOptions.App);
        }

        /// <summary>
        /// true (the log is inactive) sets Tag 'resume' and the start caption; false sets Tag
        /// 'pause' and the pause caption, which OnStartStop reads back.
        /// </summary>
        private void UpdateStartStopButton(bool isStarted)
        {
            if (isStarted)
            {
                StartStopButton.Tag = "resume";
                StartStopButton.Text = Context.GetString(Resource.String.console_start);
            }
            else
            {
                StartStopButton.Tag = "pause";
                StartStopButton.Text = Context.GetString(Resource.String.console_pause);
            }
        }

        protected override void SetTheme()
        {
            base.SetTheme();
            StartStopButton.SetBackgroundColor(Theme.MainColor);
            ClearText.SetTextColor(Theme.TextColor);
            LogText.SetTextColor(Theme.TextColor);
            LogText.SetTextSize(Android.Util.ComplexUnitType.Sp, ScreenSizing.Body);
        }

        protected override void OnBackPressed()
        {
            _logger.DebugLog.CollectionChanged -= OnDebugLogCollectionChanged;
            base.OnBackPressed();
        }

        public void LoadData()
        {
            UpdateBitButtons();
            UpdateStartStopButton(!_logger.IsDebugLogActive);
            RefreshLog();
            // Removing before adding keeps a single subscription when LoadData runs more than
            // once.
            _logger.DebugLog.CollectionChanged -= OnDebugLogCollectionChanged;
            _logger.DebugLog.CollectionChanged += OnDebugLogCollectionChanged;
        }
    }
}
