/*
 * Supplies rows for a RecyclerView of binary inputs, showing each as a value line, a status icon
 * with an optional timestamp, or a switch. SetStatuses swaps in a new list: it first detaches from
 * the old items, then subscribes OnUpdate to each item and its optional Delay and Timestamp, and
 * registers them with the client. Any update refreshes the whole list on the UI thread. Switch
 * rows store their position in the view Tag, and both OnSwitchClick and the SwitchClicked callback
 * use it to find the input whose on or off action to run. OnDestroyView must be called to drop the
 * update subscriptions.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using EvneRex.Views;
using System;
using System.Collections.Generic;
using Android.Util;
using EvneRex.Interfaces;

/// <summary>
/// An adapter that handles the population of binary input statues.
/// </summary>
namespace EvneRex
{
    public class StatusesAdapter : RecyclerView.Adapter, ISwitchView
    {
        /// <summary>
        /// An Activity and not just a Context, because OnUpdate needs RunOnUiThread.
        /// </summary>
        Activity _context;
        List<Veltelio.BinaryInput> _statuses = new List<Veltelio.BinaryInput>();
        bool _tabletLayout;
        BinaryType _inputType;
        Android.Graphics.Color textColor;
        Android.Graphics.Color themeColor;

        /// <summary>
        /// Assigned by the owner after construction. When it is null, items are shown but not
        /// registered or subscribed.
        /// </summary>
        internal MultiplexingControllerClientManager client;
        private ThemeHelper ThemeHelper;
        private ScreenSizingConfig screenSizingConfig;

        public StatusesAdapter(Activity context, bool isWidget, BinaryType inputType, ThemeHelper ThemeHelper)
        {
            this.ThemeHelper = ThemeHelper;
            // A widget uses the compact layout with fixed row heights. Any other use gets the wide
            // layout.
            _tabletLayout = !isWidget;
            _context = context;
            _inputType = inputType;
            this.textColor = new Android.Graphics.Color(ThemeHelper.GetTextColor());
            this.themeColor = new Android.Graphics.Color(ThemeHelper.GetThemeColor());
            screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);
        }

        /// <summary>
        /// Calling OnDestroyView first removes OnUpdate from the previous items, so replacing the
        /// list does not leave handlers on objects that are no longer shown.
        /// </summary>
        public void SetStatuses(List<Veltelio.BinaryInput> statuses)
        {
            OnDestroyView();
            _statuses = statuses;

            _statuses.ForEach(obj =>
            {
                obj.Update += OnUpdate;
                client?.RegisterAndSubscribeToObjectAsync(obj, false).ConfigureAwait(false);
                client?.RegisterAndSubscribeToObjectAsync(obj, false).ConfigureAwait(false);

                // Delay and Timestamp are optional child objects. When present they are subscribed
                // too, so a change to either also refreshes the rows.
                if (obj.Delay != null)
                {
                    obj.Delay.Update += OnUpdate;
                    client?.RegisterAndSubscribeToObjectAsync(obj.Delay, false).ConfigureAwait(false);
                    client?.RegisterAndSubscribeToObjectAsync(obj.Delay, false).ConfigureAwait(false);
                }
                if (obj.Timestamp != null)
                {
                    obj.Timestamp.Update += OnUpdate;
                    client?.RegisterAndSubscribeToObjectAsync(obj.Timestamp, false).ConfigureAwait(false);
                    client?.RegisterAndSubscribeToObjectAsync(obj.Timestamp, false).ConfigureAwait(false);
                }
            });

            NotifyDataSetChanged();
        }

        public override int ItemCount
        {
            get { return _statuses.Count; }
        }

        /// <summary>
        /// Holders are recycled, so every optional view is hidden first and then only the ones the
        /// row needs are shown again. Skipping this would let a reused row keep a switch or icon
        /// from another input.
        /// </summary>
        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var status = _statuses[position];

            var statusHolder = holder as StatusHolder;

            statusHolder.Time.Visibility = ViewStates.Gone;
            statusHolder.Image.Visibility = ViewStates.Gone;
            statusHolder.OutputSwitch.Visibility = ViewStates.Gone;
            statusHolder.VeltelioSwitch.Visibility = ViewStates.Gone;

            // Unit and Watt inputs show a flash icon and the value with its unit. FriendlyName
            // "Heater", UnitImmediateValue 1500 and FunctionUnit "W" give "Heater: 1500W".
            if (status.BinaryInputType == Veltelio.BinaryInputType.Unit || status.BinaryInputType == Veltelio.BinaryInputType.Watt)
            {
                statusHolder.Image.Visibility = ViewStates.Visible;
                statusHolder.Image.SetImageResource(Resource.Drawable.ic_flash);
                statusHolder.Title.Text = $"{status.FriendlyName}: {status.UnitImmediateValue}{status.FunctionUnit}";
            }
            else if (status.BinaryInputType == Veltelio.BinaryInputType.OutputStatus)
            {
                statusHolder.Title.Text = status.FriendlyName;

                // Control lists use the custom switch, which reports back through SwitchClicked.
                // Other output lists use a SwitchCompat handled by OnSwitchClick.
                if (_inputType == BinaryType.Control)
                {
                    statusHolder.VeltelioSwitch.Visibility = ViewStates.Visible;
                    // The position stored in Tag is how both click paths find the input in
                    // _statuses.
                    statusHolder.VeltelioSwitch.Tag = position;
                    statusHolder.VeltelioSwitch.Select(status.Value, true);
                    // Delayed outputs show the running countdown when GetCountdownValue returns
                    // anything other than -1, and fall back to the timer value otherwise.
                    if (status.Properties == "Delayed")
                    {
                        if (status.GetCountdownValue() != -1)
                        {
                            statusHolder.VeltelioSwitch.ShowTime(status.GetCountdownValue());
                        }
                        else
                        {
                            statusHolder.VeltelioSwitch.ShowTime(status.GetTimerValue());
                        }
                    }
                    else
                    {
                        statusHolder.VeltelioSwitch.HideTime();
                    }
                }
                else
                {

                    statusHolder.OutputSwitch.Visibility = ViewStates.Visible;
                    statusHolder.OutputSwitch.Tag = position;
                    statusHolder.OutputSwitch.Checked = status.Value;
                    // Removing before adding keeps one handler on a recycled switch, which would
                    // otherwise collect one per bind.
                    statusHolder.OutputSwitch.Click -= OnSwitchClick;
                    statusHolder.OutputSwitch.Click += OnSwitchClick;
                }
            }
            else
            {
                statusHolder.Title.Text = status.FriendlyName;
                statusHolder.Time.Visibility = ViewStates.Gone;
                // The lifted comparison is false when Timestamp or Values is null. The time line
                // therefore appears only for a non-empty array whose first entry is not null, and
                // shows all entries joined by spaces.
                if (status.Timestamp?.Values?.Length > 0)
                {
                    if (status.Timestamp?.Values[0] != null)
                    {
                        statusHolder.Time.Text = string.Join(" ", status.Timestamp.Values);
                        statusHolder.Time.Visibility = ViewStates.Visible;
                    }
                }

                statusHolder.Image.Visibility = ViewStates.Visible;
                // A true value shows a check icon and a false value shows a cross icon.
                statusHolder.Image.SetImageResource(status.Value ? Resource.Drawable.ic_check_circle :
                                                                   Resource.Drawable.ic_cross_circle);
                statusHolder.Time.SetTextColor(textColor);
            }
            statusHolder.Image.SetColorFilter(this.themeColor);
            statusHolder.Title.SetTextColor(textColor);

        }

        /// <summary>
        /// Reads Checked after the tap, so turning the switch on runs ActionOn and turning it off
        /// runs ActionOff. When the matching action is null, nothing is sent and the switch keeps
        /// its new visual state.
        /// </summary>
        void OnSwitchClick(object sender, EventArgs e)
        {
            var switchView = (SwitchCompat)sender;
            if (switchView == null)
                return;

            var input = _statuses[(int)switchView.Tag];

            if (switchView.Checked && input.ActionOn != null)
                input.ActionOnAsync().ConfigureAwait(false);
            else if (!switchView.Checked && input.ActionOff != null)
                input.ActionOffAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Updates may arrive off the UI thread, so the refresh is posted to the UI thread. Every
        /// row is rebound, not only the one that changed.
        /// </summary>
        void OnUpdate(object sender, EventArgs e)
        {
            _context.RunOnUiThread(() =>
            {
                NotifyDataSetChanged();
            });
        }

        /// <summary>
        /// Each holder's custom switch gets this adapter as its delegate, which routes its toggles
        /// to SwitchClicked.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            int layoutId = _tabletLayout ? Resource.Layout.status_wide_view : Resource.Layout.status_view;
            var holder = new StatusHolder(LayoutInflater.From(_context).Inflate(layoutId, parent, false));
            holder.VeltelioSwitch.parentDelegate = this;
            holder.VeltelioSwitch.SetParams(ThemeHelper);

            if (!_tabletLayout)
            {
                // Only the compact layout forces a row height, chosen by input type and converted
                // from dp to pixels. For example, 48 dp on a 2.0-density screen gives 96 px.
                float itemHeight = StatusView.BinaryInputItemHeight;
                if (_inputType == BinaryType.Control)
                {
                    itemHeight = StatusView.ControlsItemHeight;
                }
                else if (_inputType == BinaryType.Consumption)
                {
                    itemHeight = StatusView.ConsumptionItemHeight;
                }
                holder.Container.LayoutParameters.Height = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, itemHeight, _context.Resources.DisplayMetrics);

                holder.Container.RequestLayout();
            }

            holder.Title.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
            holder.Time.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Footnote);
            
            return holder;
        }

        /// <summary>
        /// Unsubscribes from every item in the current list and its Delay and Timestamp. It does
        /// not clear the list or unregister anything from the client.
        /// </summary>
        public void OnDestroyView()
        {
            _statuses.ForEach(obj =>
            {
                obj.Update -= OnUpdate;

                if (obj.Delay != null)
                {
                    obj.Delay.Update -= OnUpdate;
                }
                if (obj.Timestamp != null)
                {
                    obj.Timestamp.Update -= OnUpdate;
                }
            });
        }

        /// <summary>
        /// The callback from the custom switch. The on flag comes from the switch itself, and Tag
        /// gives the position.
        /// </summary>
        public void SwitchClicked(object sender, bool on)
        {
            var switchView = sender as View;
            if (switchView == null)
                return;

            var input = _statuses[(int)switchView.Tag];

            if (on && input.ActionOn != null)
                input.ActionOnAsync().ConfigureAwait(false);
            else if (!on && input.ActionOff != null)
                input.ActionOffAsync().ConfigureAwait(false);
        }

        class StatusHolder : RecyclerView.ViewHolder
        {
            public ImageView Image { get; private set; }
            public TextView Title { get; private set; }
            public TextView Time { get; private set; }
            public SwitchCompat OutputSwitch { get; private set; }
            public SwitchView VeltelioSwitch { get; private set; }
            public View Container { get; private set; }

            public StatusHolder(View view) : base(view)
            {
                Image = view.FindViewById<ImageView>(Resource.Id.statusImage);
                Title = view.FindViewById<TextView>(Resource.Id.statusTitle);
                Time = view.FindViewById<TextView>(Resource.Id.statusTime);
                OutputSwitch = view.FindViewById<SwitchCompat>(Resource.Id.statusSwitch);
                VeltelioSwitch = view.FindViewById<SwitchView>(Resource.Id.veltelioSwitch);
                Container = view.FindViewById(Resource.Id.container);
            }
        }
    }


}
