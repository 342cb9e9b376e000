/*
 * Draws a horizontal ruler of 24 white tick views inside a container and rebuilds it whenever the
 * view's size changes. DrawRuler first removes the ticks it added earlier, then spaces new ones
 * evenly from the left edge. The two end ticks are full height; the inner ones are half height and
 * centred vertically against them. SetParams must provide the activity before a draw runs, because
 * ticks are created with it and added through its UI thread.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using System.Collections.Generic;

namespace EvneRex
{
    [Register("com.veltelio.HeatingScaleView")]
    public class HeatingScaleView : RelativeLayout
    {
        Activity _context;

        [Bind(Resource.Id.Container)]
        public RelativeLayout Container { get; private set; }

        /// <summary>
        /// Holds the tick views DrawRuler creates, so RemoveViews can detach them from the
        /// container before a redraw.
        /// </summary>
        List<Android.Views.View> views = new List<Android.Views.View>();

        public HeatingScaleView(Context context) : base(context)
        {
            Initialize(context);
        }

        public HeatingScaleView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public HeatingScaleView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            Inflate(context, Resource.Layout.heating_scale_view, this);
            Utils.InitializeBindings(this);
        }

        public void SetParams(Activity activity)
        {
            _context = activity;
        }

        public void RemoveViews()
        {
            views.ForEach(obj => Container.RemoveView(obj));
        }

        public void DrawRuler()
        {
            RemoveViews();

            int size = 24;
            int tickWidthPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 1f, Context.Resources.DisplayMetrics);
            int tickHeightPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 15f, Context.Resources.DisplayMetrics);
            // The gap uses integer division. With Width 470 and a 2px tick, (470-2)/23 gives 20,
            // so the last tick lands at 460.
            int _marginPixel = (Width - tickWidthPx) / (size - 1);

            for (int i = 0; i < size; i++)
            {
                Android.Views.View view = new Android.Views.View(_context); ;

                RelativeLayout.LayoutParams layoutParams;

                // With a 30px full height, an inner tick is 15px tall and starts 7px down, which
                // centres it against the end ticks.
                if (i != 0 && i != size - 1)
                {
                    layoutParams = new RelativeLayout.LayoutParams(tickWidthPx, tickHeightPx / 2);
                    layoutParams.SetMargins(_marginPixel * i, tickHeightPx / 4, 0, 0);
                }
                else
                {
                    layoutParams = new RelativeLayout.LayoutParams(tickWidthPx, tickHeightPx);
                    layoutParams.SetMargins(_marginPixel * i, 0, 0, 0);
                }

                view.LayoutParameters = layoutParams;
                view.RequestLayout();

                view.SetBackgroundColor(Color.White);
                views.Add(view);

                // Attaching the tick to the container is posted through the activity's UI thread.
                _context.RunOnUiThread(() =>
                {
                    Container.AddView(view);
                });
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            // The tick spacing depends on Width, so every size change rebuilds the ruler.
            DrawRuler();

            Invalidate();
        }
    }
}
