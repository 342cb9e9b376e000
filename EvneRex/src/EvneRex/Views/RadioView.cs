/*
 * Shows a radio tuner tile: a horizontally snapping channel list, play and pause, volume as either
 * a slider or up and down buttons, and optional buttons for a second app and an aux input.
 * Initialize wires the click and scroll handlers, which act on the tuner and aux objects that only
 * SetParams stores, so SetParams must run before the controls are used. SetParams posts the rest
 * of the setup to the UI thread: subscriptions, the adapter, visibility rules and an initial
 * scroll to the tuner's current channel. lastPosition tracks the channel the list shows and is
 * updated both by scrolling and by tuner updates. OnDestroyView removes the tuner handlers that
 * SetParams adds.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using EvneRex.Adapters;
using EvneRex.Helpers;

namespace EvneRex.Views
{
    public class RadioView : RelativeLayout, ViewTreeObserver.IOnScrollChangedListener, IDestroyable
    {
        private Activity _context;
        private RadioAdapter adapter;
        private Veltelio.Tuner _tuner;
        private Veltelio.SonosAux _sonosAux;
        private LinearLayoutManager _layoutManager;
        /// <summary>
        /// Adapter position the list is showing; set from scroll callbacks and from the tuner's
        /// current channel, and compared in OnChannelChanged to skip scrolling that is not needed.
        /// </summary>
        private int lastPosition;

        [Bind(Resource.Id.radio_card)]
        public CardView Card { get; private set; }

        [Bind(Resource.Id.radio_button_play)]
        public ImageView PlayButton { get; private set; }

        [Bind(Resource.Id.radio_button_pause)]
        public ImageView PauseButton { get; private set; }

        [Bind(Resource.Id.radio_recyclerview_list)]
        public RecyclerView RadioChannelList { get; private set; }

        [Bind(Resource.Id.radio_imageview_speaker_logo)]
        public ImageView SpeakerLogo { get; private set; }

        [Bind(Resource.Id.radio_progressbar_volume)]
        public SeekBar SoundSlider { get; private set; }

        [Bind(Resource.Id.tilesetradiopi_sonos_button)]
        public ButtonView SonosButton { get; private set; }

        [Bind(Resource.Id.tilesetradiopi_aux_button)]
        public ButtonView AuxButton { get; private set; }

        [Bind(Resource.Id.radio_volume_down_button)]
        public ImageView VolumeDownButton { get; private set; }

        [Bind(Resource.Id.radio_volume_up_button)]
        public ImageView VolumeUpButton { get; private set; }

        [Bind(Resource.Id.radio_layout_playback)]
        public LinearLayout PlaybackLayout { get; private set; }

        public RadioView(Context context) : base(context)
        {
            this.Initialize(context);
        }

        public RadioView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.Initialize(context);
        }

        public RadioView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.radio_view, this);
            Utils.InitializeBindings(this);

            this._context = context as Activity;

            // Tunes to the first item fully visible in the list, then starts playback; the start
            // call is made only after tuning completes.
            this.PlayButton.Click += async (sender, e) =>
            {
                await _tuner.TunerChannelAsync(_layoutManager.FindFirstCompletelyVisibleItemPosition()).ConfigureAwait(false);
                await _tuner.StartActionAsync().ConfigureAwait(false);
            };
            this.PauseButton.Click += (sender, e) =>
            {
                _tuner.StopActionAsync().ConfigureAwait(false);
            };
            this.VolumeUpButton.Click += (sender, e) =>
            {
                _tuner.VolIncAsync().ConfigureAwait(false);
            };
            this.VolumeDownButton.Click += (sender, e) =>
            {
                _tuner.VolDecAsync().ConfigureAwait(false);
            };
            // Volume is sent only when the finger is lifted, and only if the value differs from
            // the tuner's current volume, so dragging does not send a stream of updates.
            this.SoundSlider.StopTrackingTouch += (sender, e) =>
            {
                if (this.SoundSlider.Progress != _tuner.CurrentTunerVolume)
                {
                    _tuner.SetTunerVolumeActionAsync(this.SoundSlider.Progress).ConfigureAwait(false);
                }
            };
            CellConfig config = ScreenHelper.PopulateCellConfig(_context);

            // The layout manager is given half the cell width, the same value the adapter receives
            // in SetParams.
            _layoutManager = new TransformationLinearLayoutManager(context, config.Width / 2);
            RadioChannelList.SetLayoutManager(_layoutManager);
            RadioChannelList.SetItemAnimator(null);

            // Snapping settles the list with one item aligned in the centre after a drag or fling.
            new LinearSnapHelper().AttachToRecyclerView(RadioChannelList);

            // View.ScrollChange exists only from API 23 onward; older versions use the view tree
            // scroll listener instead. Both paths end in OnScrollChanged.
            if (Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.M)
                RadioChannelList.ScrollChange += OnScrolled;
            else
                RadioChannelList.ViewTreeObserver.AddOnScrollChangedListener(this);
            this.SonosButton.Click += SonosButton_Click;
            this.AuxButton.Click += AuxButton_Click;
        }

        public void OnScrollChanged()
        {
            this.lastPosition = _layoutManager.FindFirstCompletelyVisibleItemPosition();
        }

        public void OnScrolled(object sender, View.ScrollChangeEventArgs e)
        {
            OnScrollChanged();
        }

        /// <summary>
        /// client may be null, in which case no subscriptions are made; isTablet affects only the
        /// padding chosen in the posted block.
        /// </summary>
        public void SetParams(Veltelio.Tuner tuner, Veltelio.SonosAux sonosAux, MultiplexingControllerClientManager client, ThemeHelper ThemeHelper, bool isTablet)
        {
            this._tuner = tuner;
            this._sonosAux = sonosAux;
            PlayButton.SetColorFilter(Color.White);
            PauseButton.SetColorFilter(Color.White);
            VolumeDownButton.SetColorFilter(Color.White);
            VolumeUpButton.SetColorFilter(Color.White);
            SpeakerLogo.SetColorFilter(new Color(ThemeHelper.GetThemeColor()));
            this.PlayButton.SetBackgroundResource(ThemeHelper.GetThemeCircle());
            this.PauseButton.SetBackgroundResource(ThemeHelper.GetThemeCircle());
            this.VolumeDownButton.SetBackgroundResource(ThemeHelper.GetThemeCircle());
            this.VolumeUpButton.SetBackgroundResource(ThemeHelper.GetThemeCircle());
            this.Card.SetParams(_context.GetString(Resource.String.tile_title_sonos), ThemeHelper, Resource.Drawable.radio_icon);
            this.SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));

            Post(() =>
            {
                Drawable thumb = ContextCompat.GetDrawable(_context, Resource.Drawable.seekbar_thumb);
                thumb.SetColorFilter(new Android.Graphics.PorterDuffColorFilter(ThemeHelper.MainColor, PorterDuff.Mode.SrcIn));
                SoundSlider.SetThumb(thumb);

                // Subscriptions are started and not awaited; the current channel is subscribed
                // only when the tuner has one.
                client?.RegisterAndSubscribeToObjectAsync(tuner, false).ConfigureAwait(false);
                if (tuner.CurrentChannel != null)
                {
                    client?.RegisterAndSubscribeToObjectAsync(tuner.CurrentChannel, false).ConfigureAwait(false);
                }
                client?.RegisterAndSubscribeToObjectAsync(tuner.TunerVolume, false).ConfigureAwait(false);

                CellConfig config = ScreenHelper.PopulateCellConfig(_context);

                adapter = new RadioAdapter(_context, tuner.TunerChannels, config.Width / 2);
                // The adapter gets half the cell width, and a quarter of padding on each side lets
                // a half-width item sit centred even at either end of the list. Example: a width
                // of 800 px gives 400 px items with 200 px padding, and 200 + 400 + 200 = 800.
                int value = config.Width / 4;
                RadioChannelList.SetPadding(value, 0, value, 0);
                RadioChannelList.SetAdapter(adapter);
                double currentTunerChannel = _tuner.CurrentTunerChannel;
                // A CurrentTunerChannel of -1 means no channel, and the list then starts at
                // position 0.
                this.lastPosition = currentTunerChannel != -1 ? (int)currentTunerChannel : 0;
                adapter.SetAutoScrollPosition(lastPosition);

                this.SoundSlider.Progress = (int)_tuner.CurrentTunerVolume;

                if (_tuner.TunerVolume != null)
                {
                    // Removing before adding keeps one subscription per handler when SetParams
                    // runs again on the same tuner.
                    _tuner.TunerVolume.Update -= this.OnVolumeChanged;
                    _tuner.TunerVolume.Update += this.OnVolumeChanged;
                }
                _tuner.Update -= this.OnChannelChanged;
                _tuner.Update += this.OnChannelChanged;

                var topBottomPadding = 0;
                var leftRightPadding = 0;

                // With no absolute volume action, the slider is replaced by step buttons and the
                // playback controls get padding. On tablets the top padding is the cell height
                // minus 140 dp and the bottom padding is 0; on phones both are 80 dp.
                if (_tuner.SetTunerVolumeAction == null)
                {
                    SpeakerLogo.Visibility = ViewStates.Gone;
                    SoundSlider.Visibility = ViewStates.Gone;
                    VolumeUpButton.Visibility = ViewStates.Visible;
                    VolumeDownButton.Visibility = ViewStates.Visible;
                    var volumeControlsSize = ScreenHelper.DpToPixels(80, config.Density);
                    var volumeChannelAreaHeight = ScreenHelper.DpToPixels(140, config.Density);
                    var remainingAreaHeight = config.Height - volumeChannelAreaHeight;
                    topBottomPadding = isTablet ? remainingAreaHeight : volumeControlsSize;
                    leftRightPadding = isTablet ? 0 : volumeControlsSize;
                }
                else
                {
                    VolumeUpButton.Visibility = ViewStates.Gone;
                    VolumeDownButton.Visibility = ViewStates.Gone;
                    SpeakerLogo.Visibility = ViewStates.Visible;
                    SoundSlider.Visibility = ViewStates.Visible;
                }
                PlaybackLayout.SetPadding(0, topBottomPadding, 0, leftRightPadding);

                // Runs 300 ms later and re-reads the current channel at that time, so a channel
                // change in between is picked up before scrolling.
                this.RadioChannelList.PostDelayed(() =>
                {
                    double currentChannel = _tuner.CurrentTunerChannel;
                    this.lastPosition = currentChannel != -1 ? (int)currentChannel : 0;
                    this.RadioChannelList.SmoothScrollToPosition(lastPosition);
                }
                , 300);

                // The app and aux buttons appear only when an aux object is given, and that object
                // is subscribed the same way as the tuner.
                if (sonosAux != null)
                {
                    client?.RegisterAndSubscribeToObjectAsync(_sonosAux, false).ConfigureAwait(false);
                    SonosButton.SetParams(ThemeHelper, _context.GetString(Resource.String.tilesetradiopi_sonos_button_name).ToUpper(), 0, false);
                    SonosButton.SetFontSize(14f);
                    AuxButton.SetParams(ThemeHelper, _context.GetString(Resource.String.tilesetradiopi_aux_button_name).ToUpper(), 0, false);
                    AuxButton.SetFontSize(14f);
                    AuxButton.Visibility = ViewStates.Visible;
                    SonosButton.Visibility = ViewStates.Visible;
                }
                else
                {
                    AuxButton.Visibility = ViewStates.Gone;
                    SonosButton.Visibility = ViewStates.Gone;
                }

                // This block runs last and overrides the volume visibility chosen above. With no
                // current channel, the list, playback and slider controls are hidden; otherwise
                // the slider pair follows whether SetTunerVolumeAction exists. The step buttons
                // are not changed here.
                if (tuner.CurrentChannel == null)
                {
                    PlayButton.Visibility = ViewStates.Gone;
                    PauseButton.Visibility = ViewStates.Gone;
                    RadioChannelList.Visibility = ViewStates.Gone;
                    SpeakerLogo.Visibility = ViewStates.Gone;
                    SoundSlider.Visibility = ViewStates.Gone;
                }
                else
                {
                    PlayButton.Visibility = ViewStates.Visible;
                    PauseButton.Visibility = ViewStates.Visible;
                    RadioChannelList.Visibility = ViewStates.Visible;
                    SpeakerLogo.Visibility = _tuner.SetTunerVolumeAction != null ? ViewStates.Visible : ViewStates.Gone;
                    SoundSlider.Visibility = _tuner.SetTunerVolumeAction != null ? ViewStates.Visible : ViewStates.Gone;
                }
            });
        }

        /// <summary>
        /// Rebinds every list item on the UI thread so channel images are redrawn; nothing happens
        /// while the list has no adapter.
        /// </summary>
        public void InvalidateImages()
        {
            _context.RunOnUiThread(() => RadioChannelList?.GetAdapter()?.NotifyDataSetChanged());
        }

        /// <summary>
        /// Removes the handlers SetParams attached to the tuner and its volume object; while they
        /// stay attached, the tuner keeps a reference to this view. Nothing happens if SetParams
        /// never ran.
        /// </summary>
        public void OnDestroyView()
        {
            if (_tuner != null)
            {
                _tuner.Update -= this.OnChannelChanged;
            }
            if (_tuner != null)
            {
                if (_tuner.TunerVolume != null)
                {
                    _tuner.TunerVolume.Update -= this.OnVolumeChanged;
                }
            }
        }

        /// <summary>
        /// Writes to the slider only when its value differs from the tuner's volume.
        /// </summary>
        void OnVolumeChanged(object sender, Veltelio.UpdateEventArgs e)
        {
            if (this.SoundSlider.Progress != _tuner.CurrentTunerVolume)
            {
                this.SoundSlider.Progress = (int)_tuner.CurrentTunerVolume;
            }
        }

        void OnChannelChanged(object sender, Veltelio.UpdateEventArgs e)
        {
            // The channel is read before switching to the UI thread. The list scrolls only when
            // this is a real channel (-1 means none) that differs from lastPosition, so a channel
            // the list already shows is not scrolled to again.
            double currentTunerChannel = _tuner.CurrentTunerChannel;
            _context.RunOnUiThread(() =>
            {
                if (currentTunerChannel != -1 && this.lastPosition != currentTunerChannel)
                {
                    this.lastPosition = (int)currentTunerChannel;
                    CellConfig config = ScreenHelper.PopulateCellConfig(_context);
                    (this.RadioChannelList.GetAdapter() as RadioAdapter).SetAutoScrollPosition(lastPosition);
                    this.RadioChannelList.SmoothScrollToPosition(lastPosition);
                }
            });
        }

        private void SonosButton_Click(object sender, EventArgs e)
        {
            startNewActivity("com.sonos.acr");
        }
        private void AuxButton_Click(object sender, EventArgs e)
        {
            // The aux request is started and not awaited.
            _sonosAux.AuxAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the installed app for the package; if it is missing, opens the package's store
        /// listing through a market: link, and if no app handles that link, retries with the
        /// store's web address. The NewTask flag is set on every path.
        /// </summary>
        private void startNewActivity(string packageName)
        {
            Intent intent = _context.PackageManager.GetLaunchIntentForPackage(packageName);
            if (intent == null)
            {
                intent = new Intent(Intent.ActionView);
                intent.SetData(Android.Net.Uri.Parse("market://details?id=" + packageName));
            }
            intent.AddFlags(ActivityFlags.NewTask);
            try
            {
                _context.StartActivity(intent);
            }
            catch (ActivityNotFoundException)
            {
                intent.SetData(Android.Net.Uri.Parse("https://play.google.com/store/apps/details?id=" + packageName));
                _context.StartActivity(intent);
            }
        }
    }
}
