/*
 * Hosts the heating mode modal: a themed ModalView frame, a header row and a vertical list of
 * heating zones fed by HeatingmodusModalAdapter. After a constructor inflates and binds the views,
 * SetParams supplies the client, data and theme, builds the adapter and then subscribes to every
 * zone's thermostat, its KNX object and its heat relay. Each Update event from those objects
 * redraws the whole list on the UI thread. OnDestroyView detaches the same handlers, and row taps
 * are forwarded through parentDelegate to expand a single zone.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using EvneRex.Interfaces;
using Veltelio;
using EvneRex.Adapters;
using System.Linq;
using EvneRex.Views;
using static Android.Widget.AbsListView;

namespace EvneRex
{
    [Register("com.veltelio.HeatingmodusModalView")]
    public class HeatingmodusModalView : RelativeLayout, IHeatingmodusModalAdapter
    {
        Activity _context;
        HeatingmodusModalAdapter _heatingmodusModalAdapter;
        MultiplexingControllerClientManager _client;
        HeatingHouseModus _heatingHouseModus;

        internal IHeatingmodusModalView parentDelegate;

        [Bind(Resource.Id.modal_view)]
        public ModalView Modal { get; private set; }
        [Bind(Resource.Id.heating_list)]
        public RecyclerView HeatingList { get; private set; }
        [Bind(Resource.Id.container_heating_item)]
        public View Container { get; private set; }
        [Bind(Resource.Id.status)]
        public TextView Status { get; private set; }
        [Bind(Resource.Id.zone)]
        public TextView Zone { get; private set; }
        [Bind(Resource.Id.wished)]
        public TextView Wished { get; private set; }
        [Bind(Resource.Id.actual)]
        public TextView Actual { get; private set; }

        public HeatingmodusModalView(Context context) : base(context) { this.Initialize(context); }
        public HeatingmodusModalView(Context context, IAttributeSet attrs) : base(context, attrs) { this.Initialize(context); }
        public HeatingmodusModalView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { this.Initialize(context); }

        void Initialize(Context context)
        {
            // Tablets get their own layout; both layouts must define every id bound below.
            int resource_file = ScreenHelper.IsTablet ? Resource.Layout.modal_heating_tablet : Resource.Layout.modal_heating;

            Inflate(context, resource_file, this);
            // Fills the [Bind] properties from the inflated layout, so it must run before any of
            // them is used.
            Utils.InitializeBindings(this);

            var layoutManager = new LinearLayoutManager(this._context);
            HeatingList.SetLayoutManager(layoutManager);

            // Header texts use the same body size as the rows.
            var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);

            Status.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            Zone.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            Wished.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            Actual.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
        }

        public void SetParams(EventHandler onExitClick, Activity activity, MultiplexingControllerClientManager client, Veltelio.HeatingHouseModus heatingHouseModus, ThemeHelper ThemeHelper)
        {
            _client = client;
            _context = activity;
            _heatingHouseModus = heatingHouseModus;

            // The adapter reads ThermostatGroups directly, so each redraw shows the current state
            // of those objects.
            _heatingmodusModalAdapter = new HeatingmodusModalAdapter(activity, client, _heatingHouseModus.ThermostatGroups, ThemeHelper)
            {
                parentDelegate = this
            };
            HeatingList.SetAdapter(_heatingmodusModalAdapter);

            // onExitClick is handed to the modal frame unchanged.
            Modal.SetParams(ThemeHelper, _context.GetString(Resource.String.heating_mode), Resource.Drawable.icon_heating_mode_large, onExitClick, null);

            var text_color = new Color(ThemeHelper.GetTextColor());
            this.Container.SetBackgroundColor(new Color(ThemeHelper.GetModalBackgroundColor()));
            Status.SetTextColor(text_color);
            Zone.SetTextColor(text_color);
            Wished.SetTextColor(text_color);
            Actual.SetTextColor(text_color);

            // Subscribing last means the adapter exists before any update handler calls
            // NotifyDataSetChanged.
            this.Subscribe();
        }

        public void Subscribe()
        {
            // No zones means nothing to observe.
            if (_heatingHouseModus.ThermostatGroups == null || _heatingHouseModus.ThermostatGroups.Count() == 0) return;

            foreach (var heatingHouse in _heatingHouseModus.ThermostatGroups)
            {
                if (heatingHouse.Thermostat != null)
                {
                    // Redraws once with the current values before waiting for the first event.
                    this.OnUpdateThermostat(null, new UpdateEventArgs());
                    heatingHouse.Thermostat.Update += this.OnUpdateThermostat;
                    // Registration runs without being awaited; a null client skips it.
                    _ = this._client?.RegisterAndSubscribeToObjectAsync(heatingHouse.Thermostat);

                    if (heatingHouse.Thermostat.Knx != null)
                    {
                        this.OnUpdateThermostat(null, new UpdateEventArgs());
                        heatingHouse.Thermostat.Knx.Update += this.OnUpdateThermostat;
                        // KNX updates use the same handler, since any change redraws the full
                        // list.
                        _ = this._client?.RegisterAndSubscribeToObjectAsync(heatingHouse.Thermostat.Knx, true);
                    }
                }

                if (heatingHouse.HeatRelay != null)
                {
                    this.OnUpdateHeatRelay(null, new UpdateEventArgs());
                    heatingHouse.HeatRelay.Update += this.OnUpdateHeatRelay;
                    _ = this._client?.RegisterAndSubscribeToObjectAsync(heatingHouse.HeatRelay);
                }
            }
        }

        public void OnDestroyView()
        {
            // Returns at once if SetParams was never called or the group list is null; otherwise
            // removes exactly the handlers Subscribe added.
            if (_heatingHouseModus?.ThermostatGroups == null) return;

            foreach (var heatingHouse in _heatingHouseModus.ThermostatGroups)
            {
                if (heatingHouse.Thermostat != null)
                {
                    heatingHouse.Thermostat.Update -= this.OnUpdateThermostat;

                    if (heatingHouse.Thermostat.Knx != null)
                    {
                        heatingHouse.Thermostat.Knx.Update -= this.OnUpdateThermostat;
                    }
                }

                if (heatingHouse.HeatRelay != null)
                {
                    heatingHouse.HeatRelay.Update -= this.OnUpdateHeatRelay;
                }
            }
        }
        void OnUpdateThermostat(object sender, UpdateEventArgs e)
        {
            // Update events may arrive off the UI thread, and adapter notifications must be made
            // on it.
            _context.RunOnUiThread(() =>
            {
                _heatingmodusModalAdapter.NotifyDataSetChanged();
            });
        }

        void OnUpdateHeatRelay(object sender, UpdateEventArgs e)
        {
            _context.RunOnUiThread(() =>
            {
                _heatingmodusModalAdapter.NotifyDataSetChanged();
            });
        }

        public void ExpandHeatingModalFromHeatingmodus(HeatingHouseGroup heatingHouseGroup)
        {
            // Passes the tapped zone from the adapter on to the owner.
            this.parentDelegate?.ExpandHeatingModalFromHeatingmodus(heatingHouseGroup);
        }
    }
}
