/*
 * Shows one camera in a modal, either as still images drawn onto one TextureView or as a live
 * stream played through LibVLC on a second TextureView. SetParams must run after construction; it
 * stores the camera, client and aspect ratio, decides whether video or image streams exist, and
 * then either auto-plays after 200 ms or starts the still-image path. OnClick toggles between the
 * two modes, using WillNotDraw as the mode flag: true means video is playing. ChangeLayout fits
 * both texture views to the camera ratio on each layout pass and starts playback on the tenth pass
 * while playing. A foreground polling thread watches the player state, and Hide and OnDestroyView
 * tear playback and image updates down.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Newtonsoft.Json;
using Veltelio;
using static Veltelio.ControllerClient;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VideoLAN;

namespace EvneRex
{
    /// <summary>
    /// Register exposes the class to Android under this Java name, so layout XML can refer to it.
    /// </summary>
    [Register("com.veltelio.CameraModalView")]
    public class CameraModalView : RelativeLayout, IVLCVoutCallback, TextureView.ISurfaceTextureListener
    {
        /// <summary>
        /// Values compared against MediaPlayer.PlayerState by the polling thread: 3 hides the
        /// spinner, and 6 triggers the error report and the fallback to still images.
        /// </summary>
        private const int PlayerStatePlaying = 3;
        private const int PlayerStateError = 6;

        private Veltelio.Camera _camera;
        private Project _project;
        private Token _token;
        private MultiplexingControllerClientManager _client;
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Base animation time in milliseconds: the fade-in uses 3/5 of it (250 * 3 / 5 = 150 ms),
        /// and the fade-out uses the full 250 ms before the overlay is set to Gone.
        /// </summary>
        private int CONTAINER_DURATION = 250;
        /// <summary>
        /// Kept separate from _cancellationTokenSource so restarting the overlay's auto-hide timer
        /// never cancels image polling.
        /// </summary>
        private CancellationTokenSource _clickCancellationTokenSource;
        private LibVLC _libVLC;
        private MediaPlayer _mediaPlayer;
        private EventHandler _onExitClick;
        /// <summary>
        /// Chooses the wait after a successful fetch in UpdateAsync: 2 seconds while true, 3
        /// minutes afterwards; SetParams resets it to true.
        /// </summary>
        private bool _isFirstTime = true;
        /// <summary>
        /// Set in SetParams: true when the camera lists at least one non-blank video stream URL;
        /// IsImageStream is the same test on image streams.
        /// </summary>
        private bool IsVideoStream;
        private bool IsImageStream;
        /// <summary>
        /// Set by OnDestroyView so refreshAutoUpdates does not fetch and draw after its snapshot
        /// request finishes.
        /// </summary>
        private bool destroyed;
        /// <summary>
        /// Camera width divided by height, used by ChangeLayout to letterbox the texture views.
        /// </summary>
        private double _ratio;
        private Activity activity;
        private string _url;
        /// <summary>
        /// Screen-bright wake lock, created in SetParams only when the context is an Activity;
        /// StartPlaying acquires it and StopPlaying releases it if held.
        /// </summary>
        private PowerManager.WakeLock wl;
        /// <summary>
        /// True from the end of StartPlaying until StopPlaying; it ends the polling thread's loop
        /// and makes MakeTimeStampAction_Update skip fetching.
        /// </summary>
        private bool isPlaying;
        /// <summary>
        /// Last decoded camera image; Draw repaints it whenever the layout or a new fetch calls for
        /// it.
        /// </summary>
        private Bitmap _snapshot;

        /// <summary>
        /// Counts ChangeLayout passes; volatile because LayoutNeeded may reset it while layout
        /// passes are running.
        /// </summary>
        private volatile int _layouted;

        [Bind(Resource.Id.PlayButton)]
        public ImageView PlayButton { get; private set; }

        [Bind(Resource.Id.RefreshButton)]
        public ImageView RefreshButton { get; private set; }

        [Bind(Resource.Id.CameraImage)]
        public TextureView CameraImage { get; private set; }

        [Bind(Resource.Id.CameraVideo)]
        public TextureView CameraVideo { get; private set; }

        [Bind(Resource.Id.ProgressSpinner)]
        public ProgressBar Progress { get; private set; }

        [Bind(Resource.Id.videoControllingContainer)]
        public View VideoControllingContainer { get; private set; }

        [Bind(Resource.Id.Container)]
        public View Container { get; private set; }

        [Bind(Resource.Id.closeButton)]
        public TextView CloseButton { get; private set; }

        [Bind(Resource.Id.parentContainer)]
        public View ParentContainer { get; private set; }

        [Bind(Resource.Id.SnapshotTimeStampText)]
        public TextView SnapshotTimeStamp { get; private set; }



        /// <summary>
        /// All three constructors share Initialize, so the view behaves the same whether built in
        /// code or inflated from XML.
        /// </summary>
        public CameraModalView(Context context) : base(context)
        {
            Initialize(context);
        }

        public CameraModalView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public CameraModalView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        /// <summary>
        /// Inflates the tablet or phone layout into this view and wires the buttons and the
        /// overlay; SetParams depends on the views set up here.
        /// </summary>
        private void Initialize(Context context)
        {
            int layoutResource = ScreenHelper.IsTablet ? Resource.Layout.view_modal_camera_tablet : Resource.Layout.view_modal_camera;
            Inflate(context, layoutResource, this);
            Utils.InitializeBindings(this);

            // Stays null when the context is not an Activity; then no wake lock is created and
            // RunOnUiThread calls guarded with ?. are skipped.
            activity = context as Activity;
            this.PlayButton.Click += OnClick;

            var animateOut = new EventHandler((sender, e) =>
            {
                AnimateOut();
            });

            // Tapping the video area fades the controls in over 150 ms and then starts the
            // auto-hide timer.
            var containerOnClick = new EventHandler((sender, e) =>
            {
                // If it is already visible, do nothing
                if (VideoControllingContainer.Visibility == ViewStates.Visible)
                    return;

                VideoControllingContainer.Alpha = 0.0f;
                VideoControllingContainer.Visibility = ViewStates.Visible;
                VideoControllingContainer.Animate().Alpha(1.0f).SetDuration(CONTAINER_DURATION * 3 / 5).Start();

                // Animate out after 2 seconds
                AnimateOut();
            });

            this.PlayButton.Click -= animateOut;
            this.RefreshButton.Click -= animateOut;

            this.PlayButton.Click += animateOut;
            this.RefreshButton.Click += animateOut;
            this.Container.Click -= containerOnClick;
            this.Container.Click += containerOnClick;

            // The listener methods below are empty; the video surface is driven by LibVLC's vout
            // callbacks.
            this.CameraVideo.SurfaceTextureListener = this;

            // Controls start hidden until the container is tapped.
            this.VideoControllingContainer.Visibility = ViewStates.Gone;

            var config = ScreenHelper.PopulateScreenSizingConfig(context);
            // Text size comes from the Body value of the screen-sizing config, in sp units.
            this.SnapshotTimeStamp.SetTextSize(ComplexUnitType.Sp, (float)config.Body);
        }

        /// <summary>
        /// Restartable 2-second timer: each call cancels the pending one, so only the last call
        /// fades the controls out. Taps at 0 s and 1.5 s hide the controls at about 3.5 s.
        /// </summary>
        private async void AnimateOut()
        {
            // Cancel any pending out animation
            _clickCancellationTokenSource?.Cancel();

            // Cancel older animations
            _clickCancellationTokenSource = new CancellationTokenSource();
            try
            {
                await Task.Delay(2000, _clickCancellationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                return;
            }
            finally
            {
                _clickCancellationTokenSource = null;
            }
            VideoControllingContainer.Animate().Alpha(0.0f).SetDuration(CONTAINER_DURATION).Start();
            // Visibility switches to Gone once the 250 ms fade ends, so containerOnClick's
            // visibility check lets the next tap show the controls again.
            VideoControllingContainer.PostDelayed(() => { VideoControllingContainer.Visibility = ViewStates.Gone; }, CONTAINER_DURATION);
        }

        public void OnSurfaceTextureAvailable(SurfaceTexture surface, int width, int height)
        {
        }

        /// <summary>
        /// Returning true tells Android the SurfaceTexture may be released at once.
        /// </summary>
        public bool OnSurfaceTextureDestroyed(SurfaceTexture surface)
        {
            return true;
        }

        public void OnSurfaceTextureSizeChanged(SurfaceTexture surface, int width, int height)
        {
        }

        public void OnSurfaceTextureUpdated(SurfaceTexture surface)
        {
        }

        /// <summary>
        /// Configures the view for one camera. When snapshots are supported it subscribes to
        /// MakeTimeStampAction updates, so each update fetches and draws a fresh image;
        /// OnDestroyView removes that subscription.
        /// </summary>
        public void SetParams(Veltelio.Camera camera, EventHandler onExitClick, MultiplexingControllerClientManager client, double ratio, bool wasPlaying, Project project, Token token,ThemeHelper ThemeHelper)
        {
            _client = client;
            _camera = camera;
            _ratio = ratio;
            _project = project;
            _token = token;
            _onExitClick = onExitClick;
            _isFirstTime = true;
            destroyed = false;

            this.SnapshotTimeStamp.Visibility = ViewStates.Gone;

            if(camera.IsSnapShotAvailable)
            {
                this.SnapshotTimeStamp.Visibility = ViewStates.Visible;

                camera.MakeTimeStampAction.Update += MakeTimeStampAction_Update;
                // The registration task is not awaited; SetParams carries on at once.
                client?.RegisterAndSubscribeToObjectAsync(camera.MakeTimeStampAction, false).ConfigureAwait(false);
                this.SnapshotTimeStamp.Text = _camera.Timestamp;
            }

            CloseButton.SetTextColor(new Color(ThemeHelper.GetThemeColor()));
            SnapshotTimeStamp.SetTextColor(new Color(ThemeHelper.GetTextColor()));
            ParentContainer.SetBackgroundColor(new Color(ThemeHelper.GetModalBackgroundColor()));

            // Removing first keeps a single handler if SetParams runs again on the same view,
            // because method-group delegates for OnExitLocalClick compare equal.
            this.CloseButton.Click -= OnExitLocalClick;
            this.CloseButton.Click += OnExitLocalClick;

            this.IsVideoStream = !string.IsNullOrWhiteSpace(_camera.VideoStreams.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s)));
            this.IsImageStream = !string.IsNullOrWhiteSpace(_camera.ImageStreams.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s)));

            if (activity != null)
            {
                var powerManager = (PowerManager)activity.GetSystemService(Context.PowerService);
                wl = powerManager.NewWakeLock(WakeLockFlags.ScreenBright, "Camera");
            }

            PlayButton.Visibility = ViewStates.Visible;
            RefreshButton.Visibility = ViewStates.Visible;
            // WillNotDraw false marks image mode; OnClick reads this flag to pick its branch.
            this.SetWillNotDraw(false);

            // Auto-play on modal open if was playing when opening modal
            if (wasPlaying && IsVideoStream)
            {
                // Playback begins 200 ms later through OnClick, which runs ChangeLayout first and
                // then takes its start branch because WillNotDraw is still false.
                this.CameraVideo.PostDelayed(() =>
                {
                    activity.RunOnUiThread(() =>
                    {
                        OnClick(null, new EventArgs());
                    });
                }, 200);
            }
            else
            {
                // Without video the play button is hidden, and refresh stays only if the camera
                // can take snapshots.
                if(!IsVideoStream)
                {
                    this.PlayButton.Visibility = ViewStates.Gone;
                    if (!camera.IsSnapShotAvailable)
                    {
                        this.RefreshButton.Visibility = ViewStates.Gone;
                    }
                }
                // Shows the image view; image-only cameras start the polling loop, while video
                // cameras fetch a single image through MakeTimeStampAction_Update.
                StartAutoUpdate();
            }
        }

        /// <summary>
        /// Resetting the counter lets the next OnLayout resize again and lets playback start once
        /// more on the tenth pass.
        /// </summary>
        public void LayoutNeeded()
        {
            _layouted = 0;
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            ChangeLayout();
        }

        /// <summary>
        /// Fits both texture views to _ratio inside this view. For a 1000x500 view (ratio 2.0) and
        /// a camera ratio of 1.5, the height stays 500 and the width becomes 750; for an 800x800
        /// view the width stays 800 and the height becomes 533. With equal ratios the parameters
        /// are left unchanged.
        /// </summary>
        private void ChangeLayout()
        {
            // Skips unmeasured passes, which also keeps parentRatio from dividing by zero.
            if (Height == 0 || Width == 0)
            {
                return;
            }
            // Each pass calls RequestLayout, which brings another OnLayout; this cap ends the
            // cycle. Counting from 0, eleven passes do work.
            if (_layouted > 10)
            {
                return;
            }

            double parentHeight = Height;
            double parentWidth = Width;
            double parentRatio = parentWidth / parentHeight;

            _layouted++;

            var cameraLayoutParameters = CameraImage.LayoutParameters;
            if (parentRatio > _ratio)
            {
                // parent is wider than camera so we should use full height and sublte width appripriately??

                // constrait to height
                cameraLayoutParameters.Height = (int)parentHeight;
                // calculate width according to ratio
                cameraLayoutParameters.Width = (int)(parentHeight * _ratio);
            }
            else if (_ratio > parentRatio)
            {
                // constrain to width
                cameraLayoutParameters.Width = (int)parentWidth;
                // calculate height according to ratio
                cameraLayoutParameters.Height = (int)(parentWidth / _ratio);
            }

            // Both views get the same LayoutParams object, so they always share one size.
            CameraImage.LayoutParameters = cameraLayoutParameters;
            CameraImage.RequestLayout();

            CameraVideo.LayoutParameters = cameraLayoutParameters;
            CameraVideo.RequestLayout();

            // Repaints the current snapshot at the new size.
            Draw();

            // Starting the player
            if (isPlaying && _mediaPlayer != null && _layouted == 10)
            {
                if (IsVideoStream)
                {
                    if (!_camera.VideoStreams.Any(s => !string.IsNullOrWhiteSpace(s)))
                        return;
                }
                _mediaPlayer.VLCVout.SetWindowSize(cameraLayoutParameters.Width, cameraLayoutParameters.Height);
                SetWillNotDraw(true);
                StartPlaying();
            }
        }

        /// <summary>
        /// Tears playback down before telling the owner, through the callback given to SetParams.
        /// </summary>
        public void OnExitLocalClick(object sender, EventArgs e)
        {
            this.Hide();
            _onExitClick.Invoke(sender, e);
        }

        /// <summary>
        /// Stops both modes, resets the play icon and clears each surface the camera uses to
        /// transparent.
        /// </summary>
        public void Hide()
        {
            this.StopAutoUpdate();
            this.StopPlaying();
            this.PlayButton.SetImageResource(Resource.Drawable.play);

            CameraImage.Visibility = ViewStates.Gone;

            if (IsImageStream)
            {
                // clear canvas on close
                var canvas = CameraImage.LockCanvas();
                if (canvas != null)
                {
                    canvas.DrawColor(Color.Transparent, PorterDuff.Mode.Clear);
                }
                CameraImage.UnlockCanvasAndPost(canvas);
            }
            if (IsVideoStream)
            {
                // clear canvas on close
                var canvas = CameraVideo.LockCanvas();
                if (canvas != null)
                {
                    canvas.DrawColor(Color.Transparent, PorterDuff.Mode.Clear);
                }
                CameraVideo.UnlockCanvasAndPost(canvas);
            }
        }

        /// <summary>
        /// StopPlaying first releases any previous player and LibVLC instance, so each start builds
        /// a new LibVLC with these options, attaches the vout to CameraVideo and starts the polling
        /// thread.
        /// </summary>
        private void StartPlaying()
        {
            StopPlaying();
            wl?.Acquire();

            var options = new List<string>();
            options.Add("--drop-late-frames");
            options.Add("--ignore-config");
            options.Add("--http-reconnect");

            if (IsVideoStream)
            {
                _url = _camera.VideoStreams.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
                if (_url != null)
                {
                    // When the primary controller client is not connected, the stream's IP address
                    // is swapped for the project's public IP.
                    if (_client?.PrimaryControllerClient?.Value?.ConnectionState != ControllerClientConnectionState.Connected)
                    {
                        _url = changeToPublicIP(_url);
                    }
                }
            }
            else if (IsImageStream)
            {
                _url = _camera.ImageStreams.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
            }

            if (_url == "") return;

            options.Add("--aout=opensles");
            options.Add("--audio-time-stretch");

            // RTSP URLs get --rtsp-tcp so the stream is carried over TCP rather than UDP.
            if (_url.StartsWith("rtsp://", StringComparison.OrdinalIgnoreCase))
                options.Add("--rtsp-tcp");

            if (_libVLC == null)
                _libVLC = new LibVLC(Context, options);

            CameraVideo.KeepScreenOn = true;
            _mediaPlayer = new MediaPlayer(_libVLC);

            var vout = _mediaPlayer.VLCVout;
            vout.SetVideoView(CameraVideo);
            vout.AddCallback(this);
            try
            {
                vout.AttachViews();
            }
            catch (Exception)
            {
                //java.lang.IllegalStateException vlcVout has already been attached.Detach first.
            }
            _mediaPlayer.SetVideoTrackEnabled(true);

            var media = new VLCMedia(_libVLC, Android.Net.Uri.Parse(_url));
            media.SetHWDecoderEnabled(true, true);
            media.AddOption(":network-caching=500");
            media.AddOption(":clock-jitter=0");
            media.AddOption(":clock-synchro=0");
            _mediaPlayer.Media = media;
            media.Release();

            // The spinner stays until OnSurfacesCreated runs or the polling thread sees the
            // playing state.
            Progress.Visibility = ViewStates.Visible;
            this.CameraVideo.Visibility = ViewStates.Visible;
            this.CameraImage.Visibility = ViewStates.Gone;
            _mediaPlayer.Play();
            isPlaying = true;

            // IsBackground false makes this a foreground thread; it polls every 2 seconds while
            // isPlaying is true.
            var thread = new System.Threading.Thread(StartMediaPlayerStateIteration)
            {
                IsBackground = false
            };
            thread.Start();
        }

        /// <summary>
        /// On the error state it reports through AutomationActivity.OnError, unless the activity is
        /// finishing, and uses the localized message when the network is down. It then goes back to
        /// image mode, and its StopPlaying call clears isPlaying. The loop tests isPlaying only at
        /// the top, so it ends up to 2 seconds after playback stops.
        /// </summary>
        private void StartMediaPlayerStateIteration()
        {
            while (isPlaying)
            {
                if (_mediaPlayer != null)
                {
                    if (_mediaPlayer.PlayerState == PlayerStateError)
                    {
                        activity?.RunOnUiThread(() =>
                        {
                            if (!Utils.IsFinishingOrDestroyed(activity))
                            {
                                var message = "Your input can't be opened. VLC is unable to open the MRL '" + _url + "'. Check the log for details.";
                                if (!NetworkHelper.IsConnected())
                                {
                                    message = activity.GetString(Resource.String.cannotPlayCamera);
                                }
                                (activity as AutomationActivity).OnError(message);
                            }

                            CameraImage.Visibility = ViewStates.Visible;
                            PlayButton.SetImageResource(Resource.Drawable.play);
                            StopPlaying();
                            SetWillNotDraw(false);
                            StartAutoUpdate();
                        });
                    }
                    else if (_mediaPlayer.PlayerState == PlayerStatePlaying)
                    {
                        activity?.RunOnUiThread(() =>
                        {
                            Progress.Visibility = ViewStates.Gone;
                        });
                    }
                }

                System.Threading.Thread.Sleep(2000);
            }
        }

        /// <summary>
        /// Replaces every dotted four-number group in the URL with the public IP, so a host given
        /// as an IPv4 address keeps its scheme, port and path; the URL is returned unchanged when
        /// no public IP is set.
        /// </summary>
        private string changeToPublicIP(string url)
        {
            if (_project.Controller.PublicIp == null)
                return url;

            string pattern = "(\\d+\\.\\d+\\.\\d+\\.\\d+)";
            string replacement = _project.Controller.PublicIp;
            System.Text.RegularExpressions.Regex rgx = new System.Text.RegularExpressions.Regex(pattern);
            return rgx.Replace(url, replacement);
        }

        /// <summary>
        /// Clears isPlaying first so the polling thread stops. The wake lock is released only while
        /// it is held. The player is released before the LibVLC instance that created it.
        /// </summary>
        private void StopPlaying()
        {
            Progress.Visibility = ViewStates.Gone;

            isPlaying = false;
            if (wl != null && wl.IsHeld)
            {
                wl.Release();
            }
            cleanMediaPlayer();
            if (_libVLC != null)
            {
                _libVLC.Release();
                _libVLC = null;
            }
        }

        /// <summary>
        /// Removes the vout callback and detaches the views before releasing the player, and sets
        /// the field to null so later calls do nothing.
        /// </summary>
        public void cleanMediaPlayer()
        {
            if (_mediaPlayer != null)
            {
                if (_mediaPlayer.IsPlaying)
                {
                    _mediaPlayer.Stop();
                }

                var vout = _mediaPlayer.VLCVout;
                vout.RemoveCallback(this);
                vout.DetachViews();
                _mediaPlayer.Release();
                _mediaPlayer = null;
            }
        }

        /// <summary>
        /// A hardware acceleration error from LibVLC stops playback entirely.
        /// </summary>
        public void OnHardwareAccelerationError(IVLCVout p0)
        {
            StopPlaying();
        }

        /// <summary>
        /// Sizes the LibVLC window to CameraVideo's current pixel size once the surfaces exist.
        /// </summary>
        public void OnSurfacesCreated(IVLCVout vlcVout)
        {
            Progress.Visibility = ViewStates.Gone;
            vlcVout.SetWindowSize(CameraVideo.Width, CameraVideo.Height);
        }

        public void OnSurfacesDestroyed(IVLCVout p0)
        {
        }

        /// <summary>
        /// Toggles the mode after a layout pass. If video is on, it stops, returns to still images,
        /// shows the timestamp and sets the play icon. Otherwise it needs a non-blank video URL,
        /// stops image updates, marks video mode, starts playing and sets the pause icon.
        /// </summary>
        private void OnClick(object sender, EventArgs e)
        {
            ChangeLayout();

            if (this.WillNotDraw())
            {
                this.StopPlaying();
                this.SetWillNotDraw(false);
                Invalidate();
                this.StartAutoUpdate();

                this.SnapshotTimeStamp.Visibility = ViewStates.Visible;

                this.PlayButton.SetImageResource(Resource.Drawable.play);
            }
            else
            {
                if (IsVideoStream)
                {
                    if (!_camera.VideoStreams.Any(s => !string.IsNullOrWhiteSpace(s)))
                        return;
                }

                this.StopAutoUpdate();
                this.SetWillNotDraw(true);
                this.StartPlaying();

                this.SnapshotTimeStamp.Visibility = ViewStates.Gone;

                this.PlayButton.SetImageResource(Resource.Drawable.pause);
            }
        }

        /// <summary>
        /// CameraVideo becomes Invisible rather than Gone, so it keeps its layout space.
        /// </summary>
        private void StartAutoUpdate()
        {
            this.CameraImage.Visibility = ViewStates.Visible;
            this.CameraVideo.Visibility = ViewStates.Invisible;

            // Each call makes a new token source, which the next StopAutoUpdate cancels; the
            // loop's task is not awaited.
            if (!IsVideoStream)
                this.AutoUpdateAsync((_cancellationTokenSource = new CancellationTokenSource()).Token).ConfigureAwait(false);
            else
                this.MakeTimeStampAction_Update(this, null);
        }

        private void StopAutoUpdate()
        {
            _cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// Calls UpdateAsync repeatedly; UpdateAsync does the waiting between fetches. The loop
        /// ends on cancellation, on a missing client or camera, or on the HttpResponseException
        /// rethrown for 401.
        /// </summary>
        private async Task AutoUpdateAsync(CancellationToken cancellationToken)
        {
            while (true)
            {
                if (cancellationToken.IsCancellationRequested || _client == null || _camera == null)
                    return;
                try
                {
                    await UpdateAsync(cancellationToken);
                }
                catch (HttpResponseException)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// After 200 ms it marks the view as in video mode, so OnClick takes its stop branch,
        /// switching to still images and resetting the play icon.
        /// </summary>
        public void StartView()
        {
            PostDelayed(() =>
            {
                SetWillNotDraw(true);
                OnClick(this, null);
            }, 200);
        }

        /// <summary>
        /// Image updates are cancelled at once, while the playback stop is posted to the UI thread.
        /// </summary>
        public void StopVideo()
        {
            // Stopping the frame updates
            StopAutoUpdate();

            // Stopping the playback
            Post(() =>
            {
                if (_mediaPlayer != null)
                    StopPlaying();
            });
        }

        // A new update is triggered as soon as the last one is finished (+2 seconds delay the first time, 3 minutes afterwards)
        private async Task UpdateAsync(CancellationToken cancellationToken)
        {
            // Tries the public image endpoint first and falls back to the token-authenticated
            // request only on 204 No Content. The decoded image is then stored and drawn before
            // the next wait.
            try
            {
                if (_client == null) return;
                if (_camera == null) return;

                System.Net.Http.HttpResponseMessage response = await _camera.GetLatestPublicImageAsync(cancellationToken).ConfigureAwait(false);
                if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
                {
                    response = await _camera.GetLatestImageAsync(_token, cancellationToken).ConfigureAwait(false);
                }

                // A stream that does not decode is turned into an HttpResponseException carrying
                // the response, so it shares the status-based handling below.
                var image = await BitmapFactory.DecodeStreamAsync(await response.Content.ReadAsStreamAsync()).ConfigureAwait(false);
                if (image != null)
                {
                    _snapshot = image;
                    Draw();
                }
                else
                {
                    throw new HttpResponseException(response);
                }
                // Example: the first successful fetch waits 2 seconds, and every later one waits 3
                // minutes.
                var delay = _isFirstTime ? System.TimeSpan.FromSeconds(2) : System.TimeSpan.FromMinutes(3);
                _isFirstTime = false;

                await System.Threading.Tasks.Task.Delay(delay, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                //Ignore
                return;
            }
            catch (HttpResponseException e)
            {
                if (e.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized) // If unauthorized
                {
                    Console.Error.WriteLine($"Could not get latest camera image from camera with device id {_camera.Id} beacuse authorization failed: {e.Message}. Aborting.");
                    // Rethrowing makes AutoUpdateAsync stop polling for good.
                    throw;
                }
                else
                {
                    // Other failures are logged and retried after a cancellable 10-minute wait.
                    Console.Error.WriteLine($"Could not get latest camera image from camera with device id {_camera.Id}: {e}. Retrying in 10 minutes.");
                    await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromMinutes(10), cancellationToken).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Does nothing if the view is not bound.
        /// </summary>
        private void Draw()
        {
            if (CameraImage == null)
                return;
            
            // LockCanvas returns null while no surface is available; then nothing is drawn or
            // posted.
            var canvas = CameraImage.LockCanvas();

            if (canvas != null)
            {
                if (_snapshot != null)
                {
                    canvas.DrawColor(Color.Transparent, PorterDuff.Mode.Clear);

                    Paint paint = new Paint();
                    MemoryStream stream = new MemoryStream();
                    // Re-encodes the snapshot as JPEG at quality 100 and decodes it again, so
                    // scaling works on a fresh bitmap that is recycled afterwards.
                    _snapshot.Compress(Bitmap.CompressFormat.Jpeg, 100, stream);
                    byte[] blob = stream.ToArray();
                    var img2 = BitmapFactory.DecodeByteArray(blob, 0, blob.Length);

                    // resize measurements
                    var targetWidth = this.CameraImage.Width;
                    var targetHeight = this.CameraImage.Height;
                    int left = 0;
                    int top = 0;

                    // Fits the image keeping its shape and centres it. A 1920x1080 snapshot in a
                    // 1000x600 view scales to 1000x562 with top = 19; a 1080x1920 one scales to
                    // 337x600 with left = 331. Integer division truncates.
                    if (_snapshot.Height > _snapshot.Width)
                    {
                        // resized width
                        targetWidth = targetHeight * _snapshot.Width / _snapshot.Height;
                        left = (this.CameraImage.Width - targetWidth) / 2;
                    }
                    else
                    {
                        targetHeight = targetWidth * _snapshot.Height / _snapshot.Width;
                        top = (this.CameraImage.Height - targetHeight) / 2;
                    }

                    Bitmap output = Bitmap.CreateScaledBitmap(img2, targetWidth, targetHeight, true);
                    canvas.DrawBitmap(output, left, top, paint);

                    // memory leaks FTW
                    img2.Recycle();
                    output.Recycle();
                }
                // Posting the canvas puts the new frame on screen.
                CameraImage.UnlockCanvasAndPost(canvas);
            }
        }

        /// <summary>
        /// Final teardown: it also sets destroyed, cancels the overlay timer and unsubscribes from
        /// timestamp updates.
        /// </summary>
        public void OnDestroyView()
        {
            this.StopAutoUpdate();
            this.StopPlaying();
            this.destroyed = true;
            _clickCancellationTokenSource?.Cancel();
            if (_camera?.MakeTimeStampAction != null) { _camera.MakeTimeStampAction.Update -= MakeTimeStampAction_Update; }
        }

        [Bind(Resource.Id.RefreshButton)]
        public void OnRefreshClick(object sender, EventArgs e)
        {
            // Switches back to still images and stops any playback before asking for a new
            // snapshot.
            this.CameraVideo.Visibility = ViewStates.Gone;
            CameraImage.Visibility = ViewStates.Visible;
            if (_mediaPlayer != null)
            {
                StopPlaying();
            }

            if (IsVideoStream)
            {
                if (!_camera.VideoStreams.Any(s => !string.IsNullOrWhiteSpace(s)))
                    return;
            }

            // 720 degrees is two full turns in 700 ms.
            RefreshButton.Animate()
                .RotationBy(720)
                .SetDuration(700)
                .Start();
            // Resets the icon because playback has stopped.
            PlayButton.SetImageResource(Resource.Drawable.play);

            refreshAutoUpdates();
        }

        /// <summary>
        /// Handles MakeTimeStampAction updates and is also called directly with null args. It does
        /// nothing during playback; otherwise it fetches and draws the latest image, swallows any
        /// error and still updates the timestamp label on the UI thread.
        /// </summary>
        private async void MakeTimeStampAction_Update(object sender, UpdateEventArgs e)
        {
            if (isPlaying)
                return;
            try
            {
                System.Net.Http.HttpResponseMessage response = await _camera.GetLatestImageAsync(_token, CancellationToken.None).ConfigureAwait(false);

                var image = await BitmapFactory.DecodeStreamAsync(await response.Content.ReadAsStreamAsync()).ConfigureAwait(false);
                if (image != null)
                {
                    _snapshot = image;
                    Draw();
                }
            }
            catch (Exception)
            {
                //Ignore
            }

            activity?.RunOnUiThread(() =>
            {
                this.SnapshotTimeStamp.Text = _camera.Timestamp;
            });
        }

        /// <summary>
        /// Asks the camera to take a snapshot, then fetches and draws it unless the view was
        /// destroyed while waiting; errors are ignored.
        /// </summary>
        private async void refreshAutoUpdates()
        {
            try
            {
                await _camera.MakeSnapShot().ConfigureAwait(false);
                if (destroyed)
                    return;
                MakeTimeStampAction_Update(this, null);
            }
            catch (Exception)
            {
                //Ignore
            }
        }
    }
}
