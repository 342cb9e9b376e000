/*
 * Tile that mirrors one car charger's state and lets the user switch charging on or off. LoadData
 * maps ChargeStateStatus onto one of six SetStatus methods. Each sets the action button's text and
 * enabled flag, picks which of three car images shows, and decides whether a notification bar
 * appears. StartAutoUpdate attaches update handlers and subscribes the charger, its ChargePower
 * and its ChargeOn objects through the client; the handlers hop to the UI thread to redraw the
 * state or the power text. StopAutoUpdate, also run by OnDestroyView, detaches those handlers.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Veltelio;
using EvneRex.Views;
using Java.Interop;
using System.Threading.Tasks;

namespace EvneRex
{
    public class CarChargerView : BaseTileView, IDestroyable
    {
   
        /// <summary>
        /// A null charger makes LoadData, LoadPowerData and both auto-update methods return without
        /// doing anything.
        /// </summary>
        private CarCharger _carCharger;

        private MultiplexingControllerClientManager _client;

        [Bind(Resource.Id.NotChargingImage)]
        public ImageView CarNotChargingImage { get; private set; }

        [Bind(Resource.Id.ChargingImage)]
        public ImageView CarChargingImage { get; private set; }

        [Bind(Resource.Id.ChargingErrorImage)]
        public ImageView CarChargingErrorImage { get; private set; }

        [Bind(Resource.Id.PowerText)]
        public TextView PowerText { get; private set; }

        [Bind(Resource.Id.ActionButton)]
        public HorizontalButtonView ActionButton { get; private set; }

        [Bind(Resource.Id.NotificationBar)]
        public LinearLayout NotificationBar { get; private set; }

        [Bind(Resource.Id.NotificationIconText)]
        public TextView NotificationIconText { get; private set; }

        [Bind(Resource.Id.NotificationText)]
        public TextView NotificationText { get; private set; }


        /// <summary>
        /// Passes isModal false and enablePaging false, so the tile gets the tile background and
        /// the chevron icon; RemoveSettings then runs on the card the base has set up. LoadData
        /// draws the initial state, but no updates arrive until StartAutoUpdate is called.
        /// </summary>
        public CarChargerView(Context context, ThemeHelper theme, Zone zone, CarCharger carCharger, MultiplexingControllerClientManager client) : base(context, Resource.Layout.car_charger_view, theme, false, false, zone)
        {
            _carCharger = carCharger;

            _client = client;

            Title = Context.Resources.GetString(Resource.String.CarChargerViewTitle);
            Card.RemoveSettings();

            ActionButton.Click += OnActionButtonClick;

            LoadData();
        }

        /// <summary>
        /// Used for both Unknown and Startup. The button is disabled and the not-charging image is
        /// tinted grey, where SetStatus1 uses the text color.
        /// </summary>
        private void SetStatus0()
        {
            ActionButton.Enabled = false;
            ActionButton.SetParams(Context.Resources.GetString(Resource.String.ChargingButtonUnknown), Theme);

            CarNotChargingImage.Visibility = ViewStates.Visible;
            CarChargingImage.Visibility = ViewStates.Gone;
            CarChargingErrorImage.Visibility = ViewStates.Gone;
        
            CarNotChargingImage.SetColorFilter(Theme.VeltelioCoolHeatGrey2);

            PowerText.Visibility = ViewStates.Gone;

            NotificationBar.Visibility = ViewStates.Gone;
        }

        private void SetStatus1()
        {
            ActionButton.Enabled = false;
            ActionButton.SetParams(Context.Resources.GetString(Resource.String.ChargingButtonNotReady), Theme);

            CarNotChargingImage.Visibility = ViewStates.Visible;
            CarChargingImage.Visibility = ViewStates.Gone;
            CarChargingErrorImage.Visibility = ViewStates.Gone;
        
            CarNotChargingImage.SetColorFilter(Theme.TextColor);

            PowerText.Visibility = ViewStates.Gone;

            NotificationBar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Ready here and Charging in SetStatus3 show the same charging image and differ only in
        /// button text. Both enable the button because OnActionButtonClick sends a request in these
        /// states.
        /// </summary>
        private void SetStatus2()
        {
            ActionButton.Enabled = true;
            ActionButton.SetParams(Context.Resources.GetString(Resource.String.ChargingButtonReady), Theme);

            CarNotChargingImage.Visibility = ViewStates.Gone;
            CarChargingImage.Visibility = ViewStates.Visible;
            CarChargingErrorImage.Visibility = ViewStates.Gone;
        
            CarChargingImage.SetColorFilter(Theme.TextColor);

            PowerText.Visibility = ViewStates.Gone;

            NotificationBar.Visibility = ViewStates.Gone;
        }

        private void SetStatus3()
        {
            ActionButton.Enabled = true;
            ActionButton.SetParams(Context.Resources.GetString(Resource.String.ChargingButtonCharging), Theme);

            CarNotChargingImage.Visibility = ViewStates.Gone;
            CarChargingImage.Visibility = ViewStates.Visible;
            CarChargingErrorImage.Visibility = ViewStates.Gone;
        
            CarChargingImage.SetColorFilter(Theme.TextColor);

            PowerText.Visibility = ViewStates.Gone;

            NotificationBar.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Error here and Interrupted in SetStatus5 both show the error image and a notification
        /// bar; they differ in bar color, icon and message.
        /// </summary>
        private void SetStatus4()
        {
            ActionButton.Enabled = true;
            ActionButton.SetParams(Context.Resources.GetString(Resource.String.ChargingButtonError), Theme);

            CarNotChargingImage.Visibility = ViewStates.Gone;
            CarChargingImage.Visibility = ViewStates.Gone;
            CarChargingErrorImage.Visibility = ViewStates.Visible;
            CarChargingErrorImage.SetColorFilter(Theme.TextColor);

            PowerText.Visibility = ViewStates.Gone;

            ShowNotification(Theme.VeltelioRedError, Resource.String.FA_EXCLAMATION_TRIANGLE, Resource.String.ChargingErrorNotification);
            
        }

        private void SetStatus5()
        {
            ActionButton.Enabled = true;
            ActionButton.SetParams(Context.Resources.GetString(Resource.String.ChargingButtonInterrupted), Theme);

            CarNotChargingImage.Visibility = ViewStates.Gone;
            CarChargingImage.Visibility = ViewStates.Gone;
            CarChargingErrorImage.Visibility = ViewStates.Visible;
            CarChargingErrorImage.SetColorFilter(Theme.TextColor);

            PowerText.Visibility = ViewStates.Gone;

            ShowNotification(Theme.VeltelioOrangeInfo, Resource.String.FA_EXCLAMATION_CIRCLE, Resource.String.ChargingInterruptedNotification);
            
        }

        /// <summary>
        /// Gives the bar background and the icon text the same color. iconId and textId are string
        /// resources, and the icon string is drawn with the typeface set in SetTheme.
        /// </summary>
        private void ShowNotification(Color color, int iconId, int textId)
        {
            NotificationBar.Visibility = ViewStates.Visible;

            NotificationBar.SetBackgroundColor(color);
            NotificationIconText.Text = Context.GetString(iconId);
            NotificationIconText.SetTextColor(color);

            NotificationText.Text = Context.GetString(textId);
        }

        /// <summary>
        /// States not listed in the switch leave the view unchanged; for example, Charging runs
        /// SetStatus3, which enables the button with the charging label. Every SetStatus hides
        /// PowerText, so after a state redraw the reading stays hidden until the next ChargePower
        /// update runs LoadPowerData.
        /// </summary>
        private void LoadData()
        {
            if (_carCharger == null)
                return;

            switch (_carCharger.ChargeStateStatus)
            {
                case CarChargerType.Unknown: SetStatus0(); break;
                case CarChargerType.Startup: SetStatus0(); break;
                case CarChargerType.NotReady: SetStatus1(); break;
                case CarChargerType.Ready: SetStatus2(); break;
                case CarChargerType.Charging: SetStatus3(); break;
                case CarChargerType.Error: SetStatus4(); break;
                case CarChargerType.Interrupted: SetStatus5(); break;
            }
        }

        /// <summary>
        /// ChargePowerValue is divided by 1000 and rounded to two decimals, so 7400 shows as
        /// "7.4kW".
        /// </summary>
        private void LoadPowerData()
        {
            if (_carCharger == null)
                return;

            if (_carCharger.ChargeStateStatus == CarChargerType.Charging)
            {
                PowerText.Visibility = ViewStates.Visible;
                PowerText.Text = Math.Round(_carCharger.ChargePowerValue / 1000.0, 2) + "kW";
            }
            else
            {
                PowerText.Visibility = ViewStates.Gone;
            }
        }

        /// <summary>
        /// The state is read at click time on a thread-pool task. Ready and Interrupted start
        /// charging and Charging stops it; any other state, Error included, sends nothing.
        /// </summary>
        private void OnActionButtonClick(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                switch (_carCharger.ChargeStateStatus)
                {
                    case CarChargerType.Ready: _carCharger.ChargeOnAsync().ConfigureAwait(false); break;
                    case CarChargerType.Charging: _carCharger.ChargeOffAsync().ConfigureAwait(false); break;
                    case CarChargerType.Interrupted: _carCharger.ChargeOnAsync().ConfigureAwait(false); break;
                    
                }
            });          
        }

        /// <summary>
        /// Views are touched only on the UI thread; the cast needs Context to be an Activity.
        /// ChargeOn updates also land here, so a change there redraws the whole state.
        /// </summary>
        private void OnCarChargerUpdate(object sender, UpdateEventArgs e)
        {
            (this.Context as Android.App.Activity).RunOnUiThread(() =>
            {
                LoadData();
            });
        }

        /// <summary>
        /// Power updates refresh only the power text and leave the state views as they are.
        /// </summary>
        private void OnChargePowerUpdate(object sender, UpdateEventArgs e)
        {
            (this.Context as Android.App.Activity).RunOnUiThread(() =>
            {
                LoadPowerData();
            });
        }

        /// <summary>
        /// The action button height is half the named button size under integer division, so a size
        /// of 201 gives 100.
        /// </summary>
        protected override void SetTheme()
        {
            base.SetTheme();
            PowerText.SetTextColor(Theme.TextColor);
            int actionButtonSize = ScreenHelper.GetNamedButtonSize(ScreenHelper.PopulateCellConfig(Context), Context) / 2;
            var sizing = ScreenHelper.PopulateScreenSizingConfig(Context);

            this.ActionButton.LayoutParameters.Height = actionButtonSize;

            PowerText.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)sizing.Body);
            NotificationText.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)sizing.Body);
            NotificationIconText.Typeface = Utils.FontAwesomeLight;
        }

        /// <summary>
        /// With no client, nothing is subscribed, not even the local handlers. C# events keep
        /// duplicates, so calling this twice without StopAutoUpdate makes each update redraw twice.
        /// </summary>
        public void StartAutoUpdate()
        {
            if (_client == null)
                return;

            if (_carCharger != null)
            {
                _carCharger.Update += OnCarChargerUpdate;
                _client.RegisterAndSubscribeToObjectAsync(_carCharger, false).ConfigureAwait(false);

                if (_carCharger.ChargePower != null)
                {
                    _carCharger.ChargePower.Update += OnChargePowerUpdate;
                    _client.RegisterAndSubscribeToObjectAsync(_carCharger.ChargePower, false).ConfigureAwait(false);
                }

                if (_carCharger.ChargeOn != null)
                {
                    _carCharger.ChargeOn.Update += OnCarChargerUpdate;
                    _client.RegisterAndSubscribeToObjectAsync(_carCharger.ChargeOn, false).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Detaches only the handlers and makes no call on _client.
        /// </summary>
        public void StopAutoUpdate()
        {
            if (_carCharger != null)
            {
                _carCharger.Update -= OnCarChargerUpdate;

                if (_carCharger.ChargePower != null)
                {
                    _carCharger.ChargePower.Update -= OnChargePowerUpdate;
                }

                if (_carCharger.ChargeOn != null)
                {
                    _carCharger.ChargeOn.Update -= OnCarChargerUpdate;
                }
            }
        }

        /// <summary>
        /// Stops updates before the base teardown so update handlers stop reaching this view.
        /// </summary>
        public override void OnDestroyView()
        {
            StopAutoUpdate();
            base.OnDestroyView();          
        }
    }
}
