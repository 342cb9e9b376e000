/*
 * Row holder for one chart, finding its tab strip, chart area, progress indicator and error text
 * once from the inflated view so binding does not search the layout again. ChartsAdapter toggles
 * the visibility of the last three to show loading, a drawn chart or an error message.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace EvneRex
{
    public class ChartItemHolder : RecyclerView.ViewHolder
    {
        public View Container { get; private set; }
        public LinearLayout TabsContainer { get; private set; }
        public LinearLayout ChartContainer { get; private set; }
        public ProgressBar Progress { get; private set; }
        public TextView EmptyText { get; private set; }

        public ChartItemHolder(View view) : base(view)
        {
            Container = view.FindViewById(Resource.Id.container);
            TabsContainer = view.FindViewById<LinearLayout>(Resource.Id.tabs_container);
            ChartContainer = view.FindViewById<LinearLayout>(Resource.Id.chart_container);
            Progress = view.FindViewById<ProgressBar>(Resource.Id.progress);
            EmptyText = view.FindViewById<TextView>(Resource.Id.empty_text);
        }
    }
}
