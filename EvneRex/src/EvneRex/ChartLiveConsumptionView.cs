/*
 * Shows one meter reader's live power as a number and a unit label. After StartAutoUpdate, the
 * view is redrawn on the UI thread whenever the reader, its PowerCost or its Tariff24h raises
 * Update; StopAutoUpdate detaches the same handlers.
 */
using System;
using Android.Content;
using Android.Widget;
using Veltelio;
using Java.Interop;
using System.Threading.Tasks;

namespace EvneRex
{
	public class ChartLiveConsumptionView : BaseLinearLayout
	{

		private MeterReader _meterReader;

		private MultiplexingControllerClientManager _client;

		private ChartDataManager _chartDataManager;

		[Bind(Resource.Id.LiveConsumptionValueText)]
		public TextView LiveConsumptionValueText { get; private set; }

		[Bind(Resource.Id.LiveConsumptionText)]
		public TextView LiveConsumptionText { get; private set; }

        public ChartLiveConsumptionView(Context context, ThemeHelper theme, MeterReader meterReader, MultiplexingControllerClientManager client, ChartDataManager chartDataManager) : base(context, Resource.Layout.chart_live_consumption, theme)
		{
			_meterReader = meterReader;

			_client = client;

            _chartDataManager = chartDataManager;

			LoadData();
		}

		/// <summary>
		/// Values up to and including 2000 show as whole watts; larger ones show as kilowatts to
		/// two decimals. For example, 1500 shows "1500" with the watt label and 12000 shows "12"
		/// with the kilowatt label. A missing reader shows "--" and leaves the unit label
		/// unchanged; a reader with no value shows "--" with the watt label.
		/// </summary>
		private void LoadData()
		{
			if (_meterReader == null)
			{
				LiveConsumptionValueText.Text = "--";
				return;
			}

			if (_meterReader.Value.HasValue)
			{
                if (_meterReader.Value.Value <= 2000)
                        {
                            LiveConsumptionValueText.Text = Math.Round(_meterReader.Value.Value, 0).ToString();
                            LiveConsumptionText.Text = Context.Resources.GetString(Resource.String.ChartLiveConsumptionViewWattUnit);
                        }
                        else
                        {
                            LiveConsumptionValueText.Text = Math.Round(_meterReader.Value.Value / 1000, 2).ToString();
                            LiveConsumptionText.Text = Context.Resources.GetString(Resource.String.ChartLiveConsumptionViewKilowattUnit);
                        }
            return;
            }

			LiveConsumptionValueText.Text = "--";
			LiveConsumptionText.Text = Context.Resources.GetString(Resource.String.ChartLiveConsumptionViewWattUnit);
		}

		/// <summary>
		/// PowerCost and Tariff24h updates also land here, although LoadData reads only Value. The
		/// cast needs Context to be an Activity.
		/// </summary>
		private void OnMeterReaderUpdate(object sender, UpdateEventArgs e)
		{
			(this.Context as Android.App.Activity).RunOnUiThread(() =>
			{
				LoadData();
			});
		}

		protected override void SetTheme()
		{
			LiveConsumptionValueText.SetTextColor(Theme.MainColor);
			LiveConsumptionText.SetTextColor(Theme.TextColor);
		}

		/// <summary>
		/// Unlike the car charger tile, a null client still gets the local handlers attached; the
		/// null-conditional skips only the subscribe calls. Repeated calls attach the handlers
		/// again.
		/// </summary>
		public void StartAutoUpdate()
		{
			if (_meterReader != null)
			{
				_meterReader.Update += OnMeterReaderUpdate;
				_client?.RegisterAndSubscribeToObjectAsync(_meterReader, false).ConfigureAwait(false);

				if (_meterReader.PowerCost != null)
				{
					_meterReader.PowerCost.Update += OnMeterReaderUpdate;
					_client?.RegisterAndSubscribeToObjectAsync(_meterReader.PowerCost, false).ConfigureAwait(false);
				}

				if (_meterReader.Tariff24h != null)
				{
					_meterReader.Tariff24h.Update += OnMeterReaderUpdate;
					_client?.RegisterAndSubscribeToObjectAsync(_meterReader.Tariff24h, false).ConfigureAwait(false);
				}
			}
		}

		/// <summary>
		/// Detaches the handlers only; no call is made on _client.
		/// </summary>
		public void StopAutoUpdate()
		{
			if (_meterReader != null)
			{
				_meterReader.Update -= OnMeterReaderUpdate;

				if (_meterReader.PowerCost != null)
				{
					_meterReader.PowerCost.Update -= OnMeterReaderUpdate;
				}

				if (_meterReader.Tariff24h != null)
				{
					_meterReader.Tariff24h.Update -= OnMeterReaderUpdate;
				}
			}
		}
	}
}
