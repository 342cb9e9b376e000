/*
 * Shows a card for one set of blinds with open, stop and close buttons, sized from the screen
 * configuration and coloured from the theme. Construction inflates the layout, binds the child
 * views and hooks the button events. SetParams then supplies the blinds object and the context
 * used when expanding, and subscribes the blinds through the client. Every button handler and the
 * BlindsType property read _blinds, so SetParams must run before the buttons can be used. An
 * expand click hands the stored state to ParentDelegate.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Veltelio;
using EvneRex.Views;

namespace EvneRex
{
    public class BlindsView : RelativeLayout
    {
        /// <summary>
        /// Set in SetParams. It decides whether the card shows its settings entry and is passed on
        /// when the card is expanded.
        /// </summary>
        bool _houseMode;
        Context _context;
        private Blinds _blinds;
        private UBlindsScheduler _scheduler;
        private BlindsLightSensor _lightSensor;
        private Zone _zone;

        [Bind(Resource.Id.card)]
        public CardView Card { get; private set; }

        [Bind(Resource.Id.blindsImageContainer)]
        public LinearLayout ImageContainer { get; private set; }

        [Bind(Resource.Id.imageView)]
        public ImageView MainImage { get; private set; }

        [Bind(Resource.Id.openButton)]
        public CircleButtonView ButtonOpen { get; private set; }

        [Bind(Resource.Id.stopButton)]
        public CircleButtonView ButtonStop { get; private set; }

        [Bind(Resource.Id.closeButton)]
        public CircleButtonView ButtonClose { get; private set; }

        [Bind(Resource.Id.openText)]
        public TextView ButtonOpenText { get; private set; }

        [Bind(Resource.Id.stopText)]
        public TextView ButtonStopText { get; private set; }

        [Bind(Resource.Id.closeText)]
        public TextView ButtonCloseText { get; private set; }

        [Bind(Resource.Id.container)]
        public View Container { get; private set; }

        /// <summary>
        /// Receives expand clicks. When it is null, OnExpandClick does nothing.
        /// </summary>
        internal IBlindsView ParentDelegate;

        /// <summary>
        /// Reads through _blinds, so it throws until SetParams has assigned the blinds.
        /// </summary>
        internal BlindsType BlindsType { get { return _blinds.BlindsType; } }

        public BlindsView(Context context) : base(context)
        {
            Initialize(context);
        }

        public BlindsView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public BlindsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        /// <summary>
        /// Shared by all three constructors. It inflates the layout into this view first, because
        /// the binding step looks up the child views inside it.
        /// </summary>
        void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.blinds_view, this);
            _context = context;
            bool isTablet = ScreenHelper.IsTablet;

            Utils.InitializeBindings(this);

            // A short tap on an arrow moves the blinds up or down. A long press on the same button
            // calls OpenAsync or CloseAsync instead. Stop has only a tap.
            ButtonOpen.Click += OnArrowUpClick;
            ButtonOpen.LongClick += OnButtonOpenClick;
            ButtonStop.Click += OnButtonStopClick;
            ButtonClose.Click += OnArrowDownClick;
            ButtonClose.LongClick += OnButtonCloseClick;

            // The image column is hidden by default and shown only on tablets.
            ImageContainer.Visibility = ViewStates.Gone;
            if (isTablet)
            {
                ImageContainer.Visibility = ViewStates.Visible;
            }

            ScreenSizingConfig screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);

            ButtonOpenText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            ButtonStopText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            ButtonCloseText.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);

            var cellConfig = ScreenHelper.PopulateCellConfig(_context as Activity);
            var buttonSizeInPx = ScreenHelper.GetNamedButtonSize(cellConfig, _context);
            var buttonPaddingInPx = ScreenHelper.GetButtonMargin(cellConfig, _context, 3);

            // Each of the three round buttons gets the same size and the same left and right
            // padding, so the row stays even.
            ButtonOpen.ChangeSize(buttonSizeInPx);
            ButtonOpen.SetPadding(buttonPaddingInPx, 0, buttonPaddingInPx, 0);
            ButtonStop.ChangeSize(buttonSizeInPx);
            ButtonStop.SetPadding(buttonPaddingInPx, 0, buttonPaddingInPx, 0);
            ButtonClose.ChangeSize(buttonSizeInPx);
            ButtonClose.SetPadding(buttonPaddingInPx, 0, buttonPaddingInPx, 0);
        }

        /// <summary>
        /// Stores the blinds and the context passed on when the card expands, then applies the
        /// title, colours and buttons. The themeHelper, client and houseMode arguments are used
        /// here and not kept, apart from the houseMode flag.
        /// </summary>
        public void SetParams(Blinds blinds, MultiplexingControllerClientManager client, ThemeHelper ThemeHelper, bool houseMode, UBlindsScheduler scheduler, BlindsLightSensor lightSensor, Zone zone)
        {
            _houseMode = houseMode;
            _blinds = blinds;
            _scheduler = scheduler;
            _lightSensor = lightSensor;
            _zone = zone;

            // In house mode the card gets a settings action wired to OnExpandClick. Otherwise any
            // earlier settings action is removed, so a reused view does not keep it.
            if (houseMode)
            {
                Card.SetSettings(OnExpandClick);
            }
            else
            {
                Card.RemoveSettings();
            }

            // The title depends on the type: motorized blinds get one string and every other type
            // gets the roller-blinds string.
            Card.SetParams(_context.GetString(this.BlindsType == BlindsType.Motorized ? Resource.String.motorized_blinds : Resource.String.roller_blinds),
                ThemeHelper, Resource.Drawable.ic_blinds);

            this.SetBackgroundColor(new Color(ThemeHelper.GetTileBackgroundColor()));

            var textColor = new Color(ThemeHelper.GetTextColor());
            var themeColor = new Color(ThemeHelper.GetThemeColor());

            ButtonOpenText.SetTextColor(textColor);
            ButtonStopText.SetTextColor(textColor);
            ButtonCloseText.SetTextColor(textColor);

            MainImage.SetColorFilter(themeColor);

            // Button theming and the subscription are queued on the view's message queue, so they
            // run after the current layout pass and not inside SetParams.
            this.Post(() =>
            {
                ButtonOpen.SetParams(ThemeHelper, Resource.Drawable.ic_arrow_up, false);
                ButtonStop.SetParams(ThemeHelper, Resource.Drawable.ic_dots, false);
                ButtonClose.SetParams(ThemeHelper, Resource.Drawable.ic_arrow_down, false);
                // With no client the blinds are not subscribed. The returned task is not awaited,
                // so SetParams returns before registration finishes.
                client?.RegisterAndSubscribeToObjectAsync(_blinds, false).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// None of the click handlers await their task, so the UI thread is not blocked while the
        /// command is sent.
        /// </summary>
        public void OnArrowUpClick(object sender, EventArgs e)
        {
            _blinds.UpAsync().ConfigureAwait(false);
        }

        public void OnArrowDownClick(object sender, EventArgs e)
        {
            _blinds.DownAsync().ConfigureAwait(false);
        }

        public void OnButtonStopClick(object sender, EventArgs e)
        {
            _blinds.StopAsync().ConfigureAwait(false);
        }

        public void OnButtonOpenClick(object sender, EventArgs e)
        {
            _blinds.OpenAsync().ConfigureAwait(false);
        }

        public void OnButtonCloseClick(object sender, EventArgs e)
        {
            _blinds.CloseAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Passes the state stored by SetParams, together with the blinds type, to the parent,
        /// which decides what the expanded view shows.
        /// </summary>
        public void OnExpandClick(object sender, EventArgs e)
        {
            ParentDelegate?.OnBlindsExpandClick(_houseMode, _scheduler, _lightSensor, _zone, BlindsType);
        }
    }
}
