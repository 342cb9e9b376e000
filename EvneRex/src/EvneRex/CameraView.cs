/*
 * Shows a camera tile in one of two modes: still snapshots drawn onto one TextureView, or a live
 * stream played through LibVLC onto a second TextureView. SetParams stores the camera, client,
 * project and token. It then posts work to the UI thread that works out which stream kinds exist,
 * creates a wake lock, starts a thread that polls the player state, and starts the snapshot loop.
 * The play button switches modes, using the view's WillNotDraw flag as the marker: false means
 * snapshots and true means playback. Snapshots come from a cancellable async loop and from the
 * camera's timestamp update events. OnDestroyView stops the polling thread, the loop and the
 * player, and unsubscribes from the event.
 */
using System.Net.Http;
using System.Text.RegularExpressions;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltelio;
using static Veltelio.ControllerClient;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using VideoLAN;
using Camera = Veltelio.Camera;
using Uri = Android.Net.Uri;

namespace EvneRex
{
    public class CameraView : RelativeLayout, IVLCVoutCallback, IDestroyable
    {
        /// <summary>
        /// Compared against MediaPlayer.PlayerState in StartCleaningIteration; only these two
        /// states trigger a UI reaction there.
        /// </summary>
        private const int ErrorPlayerState = 6;
        private const int PlayingPlayerState = 3;

        /// <summary>
        /// Loop flag for the polling thread. OnDestroyView clears it, and the loop ends after its
        /// current 3-second sleep.
        /// </summary>
        private bool cleaning = true;

        private Activity _context;

        private Camera _camera;
        private Project _project;
        private Token _token;
        private MultiplexingControllerClientManager _client;

        /// <summary>
        /// Controls the snapshot loop. StartAutoUpdate cancels the old source and replaces it, so
        /// the old loop exits at its next token check.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Each new tap cancels the pending auto-hide wait and starts a fresh 2-second wait.
        /// </summary>
        private CancellationTokenSource _clickCancellationTokenSource;

        private LibVLC _libVLC;
        private MediaPlayer _mediaPlayer;

        /// <summary>
        /// Set in SetParams' posted action, true when VideoStreams (or ImageStreams) holds at least
        /// one non-blank entry.
        /// </summary>
        private bool IsVideoStream;
        private bool IsImageStream;
        /// <summary>
        /// After the first successful snapshot the next fetch comes after 4 seconds; after later
        /// snapshots it comes after 3 minutes.
        /// </summary>
        private bool _isFirstTime = true;
        /// <summary>
        /// Set by OnDestroyView and read by Draw and refreshAutoUpdates, so late async results do
        /// not paint or act on a torn-down tile. SetParams resets it so the tile can be reused.
        /// </summary>
        private bool destroyed = false;

        /// <summary>
        /// URL last chosen by StartPlaying, which the polling thread also quotes in its error
        /// message.
        /// </summary>
        private string _url;

        private PowerManager.WakeLock wl;

        internal ICameraView ParentDelegate;

        /// <summary>
        /// True from StartPlaying until StopPlaying. MakeTimeStampAction_Update skips snapshot
        /// fetches while it is true.
        /// </summary>
        private bool isPlaying=false;

        /// <summary>
        /// Milliseconds. The fade-in uses 3/5 of it (150 ms); the fade-out and the delayed switch
        /// to Gone use the full 250 ms.
        /// </summary>
        int CONTAINER_DURATION = 250;

        [Bind(Resource.Id.cameraCard)]
        public CardView Card { get; private set; }

        [Bind(Resource.Id.play)]
        public ImageView PlayButton { get; private set; }

        [Bind(Resource.Id.refresh)]
        public ImageView RefreshButton { get; private set; }

        [Bind(Resource.Id.cameraImage)]
        public TextureView CameraImage { get; private set; }

        [Bind(Resource.Id.cameraVideo)]
        public TextureView CameraVideo { get; private set; }

        [Bind(Resource.Id.show_more)]
        public TextView CameraMore { get; private set; }

        [Bind(Resource.Id.pbController)]
        public ProgressBar Progress { get; private set; }

        [Bind(Resource.Id.videoControllingContainer)]
        public View VideoControllingContainer { get; private set; }

        [Bind(Resource.Id.snapshot_timestamp)]
        public TextView SnapshotTimeStamp { get; private set; }

        public CameraView(Context context)
          : base(context)
        {
            Initialize(context);
        }

        public CameraView(
          Context context,
            IAttributeSet attrs)
          : base(context, attrs)
        {
            Initialize(context);
        }
        public CameraView(
          Context context,
            IAttributeSet attrs,
            int defStyle)
          : base(context, attrs, defStyle)
        {
            Initialize(context);
        }
        /// <summary>
        /// Chooses the tablet or phone layout, inflates it into this view and binds the [Bind]
        /// properties before the click handlers below use them.
        /// </summary>
        private void Initialize(Context context)
        {
            int res = ScreenHelper.IsTablet ? Resource.Layout.CameraLayout : Resource.Layout.CameraLayoutMobile;
            Inflate(context, res, this);
            Utils.InitializeBindings(this);
            //SPECIAL: Override click for camera more
            CameraMore.Click += OnExpandClick;



            _context = context as Activity;
            // Play and refresh clicks only restart the auto-hide timer. Taps on either picture
            // fade the controls in and then arm the timer.
            EventHandler hideControllingContainerWithTransition = (sender, e) =>
            {
                AnimateOut();
            };
            EventHandler playControllingContainerWithTransition = (sender, e) =>
            {
                // If the controls are already showing, the method returns before re-arming the
                // timer, so repeated taps do not extend the 2-second wait.
                if (VideoControllingContainer.Visibility == ViewStates.Visible) return;
                VideoControllingContainer.Alpha = 0;
                VideoControllingContainer.Visibility = ViewStates.Visible;
                VideoControllingContainer.Animate().Alpha(1).SetDuration(CONTAINER_DURATION * 3 / 5).Start();
                AnimateOut();
            };
            PlayButton.Click += hideControllingContainerWithTransition;
            RefreshButton.Click += hideControllingContainerWithTransition;
            CameraImage.Click += playControllingContainerWithTransition;
            CameraVideo.Click += playControllingContainerWithTransition;
            // The controls stay hidden until the first tap on the image or the video.
            VideoControllingContainer.Visibility = ViewStates.Gone;
            ScreenSizingConfig screenSizing = ScreenHelper.PopulateScreenSizingConfig(context);
            SnapshotTimeStamp.SetTextSize(ComplexUnitType.Sp, screenSizing.Body);
        }
        /// <summary>
        /// Waits 2 seconds, then fades the controls out. A later call cancels this wait, and this
        /// call then returns without hiding anything.
        /// </summary>
        private async void AnimateOut()
        {
            _clickCancellationTokenSource?.Cancel();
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
            VideoControllingContainer.Animate().Alpha(0).SetDuration(CONTAINER_DURATION).Start();
            // Visibility becomes Gone only after the full fade duration, so the fade stays visible
            // to the user.
            VideoControllingContainer.PostDelayed(() =>
            {
                VideoControllingContainer.Visibility = ViewStates.Gone;
            }, CONTAINER_DURATION);
        }

        /// <summary>
        /// SetParams must run before play, refresh or expand, because those read _camera. The theme
        /// colours are applied right away; the stream setup is posted.
        /// </summary>
        public void SetParams(Camera camera, MultiplexingControllerClientManager client, Project project, Token token, ThemeHelper ThemeHelper)
        {
            _client = client;
            _camera = camera;
            _project = project;
            _token = token;
            destroyed = false;
            Color textColor = new Color(ThemeHelper.GetTextColor());
            Color themeColor = new Color(ThemeHelper.GetThemeColor());
            CameraMore.SetTextColor(themeColor);
            SnapshotTimeStamp.SetTextColor(textColor);

            Card.SetParams(camera.Name, ThemeHelper, Resource.Drawable.icon_camera);
            this.SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));
            if (camera.IsSnapShotAvailable)
            {
                SnapshotTimeStamp.Visibility = ViewStates.Visible;
                // The handler is subscribed before registration, so updates that arrive after
                // registering reach it. The registration task is not awaited.
                camera.MakeTimeStampAction.Update += MakeTimeStampAction_Update;
                client?.RegisterAndSubscribeToObjectAsync(camera.MakeTimeStampAction,false).ConfigureAwait(false);
                SnapshotTimeStamp.Text = _camera.Timestamp;
            }
            // Posted to the view's queue, so it runs later on the UI thread; the stream flags are
            // not yet set when SetParams returns.
            this.Post(new Action(() =>
            {
                IsVideoStream = !string.IsNullOrWhiteSpace(_camera.VideoStreams.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s)));
                IsImageStream = !string.IsNullOrWhiteSpace(_camera.ImageStreams.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s)));

                //Start / play button for video streams
                PlayButton.Click += this.OnClick;

                //WakeLock for the screen to stay on when playing video
                PowerManager pm = (PowerManager)_context.GetSystemService(Context.PowerService);
                // Acquired in StartPlaying and released in StopPlaying if still held.
                wl = pm.NewWakeLock(WakeLockFlags.ScreenBright, "Camera");

                // A foreground thread (IsBackground false) that polls every 3 seconds until
                // cleaning is false. Each SetParams call starts one more.
                new Thread(new ThreadStart(this.StartCleaningIteration)) { IsBackground = false }.Start();

                // WillNotDraw false marks snapshot mode for OnClick.
                this.SetWillNotDraw(false);
                // Without a video stream the play button is hidden; the refresh button also hides
                // unless the camera offers snapshots.
                if (!IsVideoStream)
                {
                    PlayButton.Visibility = ViewStates.Gone;
                    if (!camera.IsSnapShotAvailable)
                    {
                        RefreshButton.Visibility = ViewStates.Gone;
                    }
                }
                StartAutoUpdate();
            }));
        }

        /// <summary>
        /// Reads _camera directly, so SetParams must have run first.
        /// </summary>
        public bool IsThisCamera(Camera camera) => camera.Id == _camera.Id;

        /// <summary>
        /// First tears down any earlier player and library. It then builds LibVLC with the options,
        /// picks the URL, attaches output to CameraVideo and starts playback.
        /// </summary>
        private void StartPlaying()
        {
            // StopPlaying always releases _libVLC and sets it to null, so the null check below
            // creates a fresh library with this call's options.
            StopPlaying();

            //Acquire the wakelock
            wl.Acquire();

            List<string> option = new List<string>();
            option.Add("--drop-late-frames");
            option.Add("--ignore-config");
            option.Add("--http-reconnect");

            //VLC options can be found here: https://wiki.videolan.org/VLC_command-line_help/
            //Configuring VLC
            if (IsVideoStream)
            {
                _url = _camera.VideoStreams.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
                if (_url != null)
                {
                    // When there is no client, or the primary controller client is not Connected,
                    // the IPv4 host in the URL is rewritten to the controller's public IP.
                    if (_client?.PrimaryControllerClient?.Value?.ConnectionState != ControllerClientConnectionState.Connected)
                    {
                        _url=changeToPublicIP(_url);
                    }
                }
            }
            else if (IsImageStream)
            {
                _url = _camera.ImageStreams.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
            }

            // An empty URL stops here; no player is created and isPlaying stays false.
            if (_url == "") return;
            option.Add("--aout=opensles");
            option.Add("--audio-time-stretch"); // time stretching
            // The scheme check ignores case; RTSP is then carried over TCP.
            if (_url.StartsWith("rtsp://", StringComparison.OrdinalIgnoreCase))
            {
                option.Add("--rtsp-tcp");
            }
            if (_libVLC == null)
            {
                _libVLC = new LibVLC(_context, option);
            }
            CameraVideo.KeepScreenOn = true;
            _mediaPlayer = new MediaPlayer(_libVLC);
            var vout = _mediaPlayer.VLCVout;
            vout.SetVideoView(CameraVideo);
            vout.AddCallback(this);
            // Attach failures are swallowed and setup continues.
            try
            {
                vout.AttachViews();
            }
            catch (Exception)
            {

            }
            _mediaPlayer.SetVideoTrackEnabled(true);
            VLCMedia media = new VLCMedia(_libVLC, Uri.Parse(_url));
            media.SetHWDecoderEnabled(true, true);
            // Sets 500 ms of network caching and turns off clock jitter handling and clock
            // synchronisation for this media.
            media.AddOption(":network-caching=500");
            media.AddOption(":clock-jitter=0");
            media.AddOption(":clock-synchro=0");
            _mediaPlayer.Media = media;
            media.Release();
            // The spinner stays visible until the polling thread sees the playing state and hides
            // it.
            Progress.Visibility = ViewStates.Visible;
            CameraVideo.Visibility = ViewStates.Visible;
            CameraImage.Visibility = ViewStates.Gone;

            _mediaPlayer.Play();
            isPlaying = true;
        }

        private String changeToPublicIP(string url)
        {
            if (_project.Controller.PublicIp == null) return url;
            string regex = "(\\d+\\.\\d+\\.\\d+\\.\\d+)";
            string targetReplace= _project.Controller.PublicIp;
            return new Regex(regex).Replace(url, targetReplace);
        }

        /// <summary>
        /// Each step checks for null or a held lock, so repeated calls do nothing extra. The player
        /// is cleaned up before the library it was built from is released.
        /// </summary>
        private void StopPlaying()
        {
            Progress.Visibility = ViewStates.Gone;
            isPlaying = false;

            //Release the wakelock
            if (wl != null)
            {
                if (wl.IsHeld)
                    wl.Release();
            }

            //Clean up the player
            cleanMediaPlayer();

            //Clean up the Vlc library
            if (_libVLC != null)
            {
                _libVLC.Release();
                _libVLC = null;
            }
        }

        /// <summary>
        /// Detaches the callback and views before releasing the player. It then clears the field so
        /// the polling thread and the other null checks see that no player exists.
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
        /// A hardware acceleration error tears playback down completely.
        /// </summary>
        public void OnHardwareAccelerationError(IVLCVout p0)
        {
            StopPlaying();
        }

        /// <summary>
        /// Sizes VLC's output to CameraVideo's current pixel size.
        /// </summary>
        public void OnSurfacesCreated(IVLCVout vlcVout)
        {
            vlcVout.SetWindowSize(CameraVideo.Width, CameraVideo.Height);
        }

        public void OnSurfacesDestroyed(IVLCVout p0)
        {

        }

        #region UI

        /// <summary>
        /// When WillNotDraw is true (playback), stops the player and returns to snapshot mode with
        /// the timestamp and play icon. Otherwise it stops the snapshot loop and starts playback.
        /// </summary>
        void OnClick(object sender, EventArgs e)
        {
            if (this.WillNotDraw())
            {
                StopPlaying();
                this.SetWillNotDraw(false);
                this.Invalidate();
                StartAutoUpdate();
                SnapshotTimeStamp.Visibility = ViewStates.Visible;
                PlayButton.SetImageResource(Resource.Drawable.ic_play);
            }
            else
            {
                if (IsVideoStream)
                {
                    // With a video stream but no non-blank entry, the click is ignored and the
                    // mode does not change.
                    if (!_camera.VideoStreams.Any(s => !string.IsNullOrWhiteSpace(s))) return;
                }
                StopAutoUpdate();

                this.SetWillNotDraw(true);
                StartPlaying();
                SnapshotTimeStamp.Visibility = ViewStates.Gone;
                PlayButton.SetImageResource(Resource.Drawable.ic_stop);
            }
        }

        //make image slideshow
        void StartAutoUpdate()
        {
            // Cancels any running loop first. Image-only cameras get the polling loop; cameras
            // with video fetch just one snapshot through the timestamp handler.
            StopAutoUpdate();
            CameraImage.Visibility = ViewStates.Visible;
            if (!IsVideoStream)
            {
                // Fire-and-forget. The new source is stored so that StopAutoUpdate can cancel this
                // loop.
                AutoUpdateAsync((_cancellationTokenSource = new CancellationTokenSource()).Token).ConfigureAwait(false);
            }
            else
            {
                MakeTimeStampAction_Update(this, null);
            }
        }

        /// <summary>
        /// Only requests cancellation. The source is neither nulled nor disposed, so repeated calls
        /// cancel the same one again.
        /// </summary>
        void StopAutoUpdate()
        {
            _cancellationTokenSource?.Cancel();
        }
        /// <summary>
        /// UpdateAsync does its own waiting, so the loop paces itself. It ends when the token is
        /// cancelled or when an exception escapes UpdateAsync.
        /// </summary>
        private async Task AutoUpdateAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
                await UpdateAsync(cancellationToken);
        }
        /// <summary>
        /// Tries the public image first and falls back to the token-authenticated image on 204
        /// NoContent. It then decodes and draws the image and waits before returning.
        /// </summary>
        private async Task UpdateAsync(CancellationToken cancellationToken)
        {
            try
            {
                // Without a client or camera the loop cancels itself.
                if (_client == null) { StopAutoUpdate(); return; }
                if (_camera == null) { StopAutoUpdate(); return; }
                HttpResponseMessage response = await _camera.GetLatestPublicImageAsync(cancellationToken).ConfigureAwait(false);
                if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
                {
                    response = await _camera.GetLatestImageAsync(_token, cancellationToken).ConfigureAwait(false);
                }
                Bitmap snapshot = await BitmapFactory.DecodeStreamAsync(await response.Content.ReadAsStreamAsync()).ConfigureAwait(false);
                if (snapshot != null)
                {
                    Draw(snapshot);
                }
                else
                {
                    // A body that cannot be decoded is treated as an HTTP failure, so it reaches
                    // one of the handlers below.
                    throw new HttpResponseException(response);
                }
                TimeSpan delay = (_isFirstTime) ? TimeSpan.FromSeconds(4) : TimeSpan.FromMinutes(3);
                _isFirstTime = false;
                await Task.Delay(delay, cancellationToken).ConfigureAwait(false);

            }
            catch (OperationCanceledException)
            {

            }
            catch (HttpResponseException e)when (e.Response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
            {
                // A 401 response is logged and the loop is stopped.
                Console.Error.WriteLine($"Could not get latest camera image from camera with device id {_camera.Id} beacuse authorization failed: {e.Message}. Aborting.");
                StopAutoUpdate();
            }
            catch (HttpResponseException e)
            {
                // Any other HTTP failure waits 10 minutes before the loop calls again. A
                // cancellation during this wait is not caught here, so it leaves UpdateAsync and
                // ends the loop.
                Console.Error.WriteLine($"Could not get latest camera image from camera with device id {_camera.Id}: {e}. Retrying in 10 minutes.");
                await Task.Delay(TimeSpan.FromMinutes(10), cancellationToken).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // Any other failure stops the loop.
                StopAutoUpdate();
            }
        }
        
        /// <summary>
        /// Re-encodes the snapshot as JPEG at quality 100 and decodes it again. It then scales the
        /// image to fit CameraImage with its aspect ratio kept and centres it. Example in a 400x300
        /// view: a 640x480 snapshot gives height 400*480/640 = 300 and offset 0; a 480x640 snapshot
        /// gives width 300*480/640 = 225 and horizontal offset (400-225)/2 = 87. Square images take
        /// the landscape branch.
        /// </summary>
        void Draw(Bitmap snapshot)
        {
            if (CameraImage == null || snapshot == null)
                return;

            // When the canvas is unavailable the method returns and nothing is drawn.
            Canvas canvas = CameraImage.LockCanvas();
            if (canvas == null)
                return;

            Paint p = new Paint();
            byte[] bitmapdata;
            using (var ms = new MemoryStream())
            {
                snapshot.Compress(Bitmap.CompressFormat.Jpeg, 100, ms);
                bitmapdata = ms.ToArray();
            }
            Bitmap converted = BitmapFactory.DecodeByteArray(bitmapdata, 0, bitmapdata.Length);

            int width = CameraImage.Width;
            int height = CameraImage.Height;
            int verticalOffset = 0;
            int horizontalOffset = 0;
			if (snapshot.Height > snapshot.Width)
			{
				width = (height * snapshot.Width) / snapshot.Height;
				horizontalOffset = (CameraImage.Width - width) / 2;
			}
			else
			{
				height = (width * snapshot.Height) / snapshot.Width;
                verticalOffset = (CameraImage.Height - height) / 2;
            }

            Bitmap scaledImage = Bitmap.CreateScaledBitmap(converted, width, height, true);
            // After destruction the canvas is still unlocked and posted; only the bitmap draw is
            // skipped.
            if (!destroyed)
            {
                canvas.DrawBitmap(scaledImage, horizontalOffset, verticalOffset, p);
            }

            // All three bitmaps are recycled, so a caller cannot reuse the snapshot it passed in.
            converted.Recycle();
            scaledImage.Recycle();
            snapshot.Recycle();
            CameraImage.UnlockCanvasAndPost(canvas);
        }

        /// <summary>
        /// Stops the polling thread, the snapshot loop, the player and the pending auto-hide, then
        /// marks the tile destroyed so late async work skips drawing.
        /// </summary>
        public void OnDestroyView()
        {
            cleaning = false;
            StopAutoUpdate();
            StopPlaying();
            _clickCancellationTokenSource?.Cancel();
            destroyed = true;
            if (_camera?.MakeTimeStampAction!=null)
                _camera.MakeTimeStampAction.Update -= MakeTimeStampAction_Update;
		}

        /// <summary>
        /// Shows the image view, stops any player, spins the button two turns over 700 ms and
        /// requests a fresh snapshot.
        /// </summary>
        [Bind(Resource.Id.refresh)]
        public void OnRefreshClick(object sender, EventArgs e)
        {
            CameraImage.Visibility = ViewStates.Visible;
            if (_mediaPlayer != null)
                StopPlaying();
            if (IsVideoStream)
            {
                if (!_camera.VideoStreams.Any(s => !string.IsNullOrWhiteSpace(s))) return;
            }
            RefreshButton.Animate()
            .RotationBy(720f)
            .SetDuration(700)
            .Start();
            PlayButton.SetImageResource(Resource.Drawable.ic_play);
            refreshAutoUpdates();
        }

        /// <summary>
        /// Called by timestamp update events and directly. It skips the fetch during playback, and
        /// fetch or decode errors are swallowed, but the timestamp text is still updated.
        /// </summary>
        private async void MakeTimeStampAction_Update(object sender, UpdateEventArgs e)
        {
            if (isPlaying) return;
            try
            {
                var response = await _camera.GetLatestImageAsync(_token, CancellationToken.None).ConfigureAwait(false);
                Bitmap snapshot = await BitmapFactory.DecodeStreamAsync(await response.Content.ReadAsStreamAsync()).ConfigureAwait(false);
                if (snapshot != null)
                {
                    Draw(snapshot);
                }
            }
            catch (Exception)
            {

            }
            // Because of ConfigureAwait(false) this code may run off the UI thread, so the text
            // change is marshalled back to it.
            _context.RunOnUiThread(() =>
            {
                SnapshotTimeStamp.Text = _camera.Timestamp;
            });
        }
        /// <summary>
        /// Asks the camera to take a new snapshot, then fetches and draws it unless the tile was
        /// destroyed in the meantime. Errors are swallowed.
        /// </summary>
        private async void refreshAutoUpdates()
        {
            try
            {
                await _camera.MakeSnapShot().ConfigureAwait(false);
                if (destroyed)
                {
                    return;
                }
                MakeTimeStampAction_Update(this, null);
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Remembers whether playback was running before stopping it, then hands the camera, the
        /// width/height ratio (400x300 gives 1.333) and Top to ParentDelegate, if one is set. A
        /// view of height 0 gives infinity or NaN, because the division is done in double.
        /// </summary>
        public void OnExpandClick(object sender, EventArgs e)
        {
            StopAutoUpdate();
            bool wasPlaying = isPlaying;
            StopPlaying();
            double aspectRatio = (double)CameraImage.Width / (double)CameraImage.Height;
            ParentDelegate?.OnCameraExpandClick(_camera, aspectRatio, wasPlaying, this.Top);
            PlayButton.SetImageResource(Resource.Drawable.ic_play);
            CameraImage.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// Stops both the loop and the player and hides the image.
        /// </summary>
        public void HideView()
        {
            StopAutoUpdate();
            StopPlaying();
            CameraImage.Visibility = ViewStates.Gone;
        }
        /// <summary>
        /// After 200 ms, forces WillNotDraw true so that OnClick takes its stop branch, which puts
        /// the tile back into snapshot mode and restarts updates.
        /// </summary>
        public void StartView()
        {
            this.PostDelayed(new Action(() =>
            {
                this.SetWillNotDraw(true);
                isPlaying = false;
                OnClick(this, null);
            }), 200);
        }
        /// <summary>
        /// Cancels the loop at once; the player teardown is posted to the UI thread.
        /// </summary>
        public void StopVideo()
        {
            StopAutoUpdate();
            this.Post(new Action(() =>
            {
                if (_mediaPlayer != null)
                {
                    StopPlaying();
                }
            }));
        }
        #endregion
        /// <summary>
        /// Runs on its own thread and reads _mediaPlayer from there, doing all UI work through
        /// RunOnUiThread. On the error state it reports the error unless the activity is finishing,
        /// restores the image view and restarts snapshots.
        /// </summary>
        private void StartCleaningIteration()
        {
            while (cleaning)
            {
                if (_mediaPlayer != null)
                {
                    // Error
                    if (_mediaPlayer.PlayerState == ErrorPlayerState)
                    {
                        _context.RunOnUiThread(new Action(() =>
                        {
                            if (!Utils.IsFinishingOrDestroyed(_context)){
                                String errorMessage = "Your input can't be opened. VLC is unable to open the MRL '" + _url + "'. Check the log for details.";
                                // When the network is down, the localized no-internet message
                                // replaces the VLC message.
                                if (!NetworkHelper.IsConnected())
                                {
                                    errorMessage = _context.GetString(Resource.String.no_internet_connection_msg);
                                }
                                (_context as AutomationActivity).OnError(errorMessage);
                            }
                            CameraImage.Visibility = ViewStates.Visible;
                            PlayButton.SetImageResource(Resource.Drawable.ic_play);
                            StartAutoUpdate();
                            StopPlaying();
                        }));
                    }
                    //Playing
                    else if (_mediaPlayer.PlayerState == PlayingPlayerState)
                    {
                        _context.RunOnUiThread(() =>
                        {
                            Progress.Visibility = ViewStates.Gone;
                        });

                    }
                }
                // The 3-second poll interval, which is also the delay before a cleared cleaning
                // flag ends the loop.
                Thread.Sleep(3000);
            }
        }

        /// <summary>
        /// Runs pending Java finalizers and then requests two garbage collection passes.
        /// </summary>
        private void FreeMemory()
        {
            Java.Lang.JavaSystem.RunFinalization();
            Java.Lang.Runtime.GetRuntime().Gc();
            Java.Lang.JavaSystem.Gc();
        }
    }
}
