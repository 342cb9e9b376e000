/*
 * One day row of a scheduler: a 24-hour scale on which bubble views are placed and dragged. Each
 * bubble's horizontal position is turned into an "HH:mm" time in five-minute steps, and back
 * again. Touch events on a bubble go through OnBubbleTouch, which tells a tap from a drag and
 * reports start, move, end and click to parentDelegate. Bubbles sharing a group id can be moved or
 * removed together. SetParams must be called before ResetBubbleView, which uses the activity it
 * stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using static Android.Views.View;

namespace EvneRex
{
    [Register("com.veltelio.SchedulerDayView")]
    public class SchedulerDayView : RelativeLayout
    {  
        private ThemeHelper _themeHelper;
        Android.App.Activity _context;
        internal ISchedulerDayView parentDelegate;
        /// <summary>
        /// The bubbles this row manages; removal and redraw go through this list, and a reset
        /// replaces it instead of clearing it.
        /// </summary>
        private List<BubbleView> _bubbles = new List<BubbleView>();

        private bool _isMove;

        [Bind(Resource.Id.title)]
        public TextView Title { get; private set; }
        [Bind(Resource.Id.schedulerDayView)]
        public View Container { get; private set; }
        [Bind(Resource.Id.imageView)]
        public ImageView Scale { get; private set; }
        [Bind(Resource.Id.schedulerDayScale)]
        public RelativeLayout ScaleContainer { get; private set; }

		/// <summary>
		/// Touch position at Down, in coordinates local to the touched bubble.
		/// </summary>
		private float XLastMove;
		private float YLastMove;
		private float Ydiff;
		private float Xdiff;

        public SchedulerDayView(Context context) : base(context)
        {
            Initialize(context);
        }

        public SchedulerDayView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public SchedulerDayView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            var resourceId = ScreenHelper.IsTablet ? Resource.Layout.TabletSchedulerDayView : Resource.Layout.SchedulerDayView;
     
            Inflate(context, resourceId, this);
            Utils.InitializeBindings(this);
        }

        public void SetParams(string title, Android.App.Activity activity, ThemeHelper ThemeHelper)
        {
            _themeHelper = ThemeHelper;
            var color = new Android.Graphics.Color(_themeHelper.GetTextColor());

            _context = activity;
            Title.Text = title;
            Title.SetTextColor(color);
            Scale.SetColorFilter(color);
        }

        public void OnBubbleTouch(object sender, TouchEventArgs e)
        {
            var bubbleView = sender as BubbleView;
            switch (e.Event.Action)
            {
                case MotionEventActions.Move:
                    _isMove = true;
					Xdiff = System.Math.Abs(e.Event.GetX() - XLastMove);
					Ydiff = System.Math.Abs(e.Event.GetY() - YLastMove);
                    // Dragging starts once the finger moves past either threshold from the Down point.
                    if (Xdiff > 3 || Ydiff > 2.5)
                    {
                        ExecuteMoving(bubbleView, e);
                    }
                    break;
                case MotionEventActions.Up:
                    // Up counts as a drag only if a Move arrived and the last distance reached the
                    // threshold. Otherwise, including a Down followed directly by Up, it is
                    // reported as a click.
                    if (_isMove && (Xdiff >= 3 || Ydiff >= 2.5))
                    {
                        ExecuteMoving(bubbleView, e);
                        parentDelegate?.BubbleEndMoving(bubbleView.GroupId, bubbleView.getDetails());
                    }
                    else 
                    {
                        parentDelegate?.OnBubbleClick(bubbleView.GroupId );
                    }
                    break;
                case MotionEventActions.Down:
					Ydiff = 0;
					Xdiff = 0;
					YLastMove = e.Event.GetY();
					XLastMove = e.Event.GetX();
                    _isMove = false;
                    // Start is reported on every Down, even when the touch ends up as a click.
                    parentDelegate?.BubbleStartMoving();
                    break;
            }
        }

        public void ExecuteMoving(BubbleView view, TouchEventArgs e)
        {
            // Works in raw screen coordinates: left is the bubble's layout Left summed over its
            // ancestors. The move is applied only while the finger stays more than half a bubble
            // width inside both ends of that span, and the bubble is then centred under the
            // finger.
            var left = getRelativeLeft(view);

			if ((e.Event.RawX > (left + (view.Width / 2f))) && ((e.Event.RawX + (view.Width / 2f)) < left + ScaleContainer.Width))
			{
				view.SetX(e.Event.RawX - (view.Width / 2f) - getRelativeLeft(view));
				PrepareDetails(view);
                // The delegate receives JniIdentityHashCode to identify the dragged bubble, while
                // MoveBubbles compares its viewId against view Id values.
                parentDelegate?.OnBubbleWasMoved(view.GroupId, view.JniIdentityHashCode, view.GetX());
			}
        }

        public void MoveBubbles(int viewId, string groupId, float x)
        {
            // Moves only bubbles in the same group whose Id differs from viewId, and recomputes
            // their times from the new X.
            _bubbles.FindAll(obj => obj.Id != viewId && groupId == obj.GroupId).ForEach(bubbleView => {
                bubbleView.SetX(x);
                PrepareDetails(bubbleView);
            });
        }

        public void RemoveBubbles(string groupId)
        {
            // The matches are copied with ToList first, so removing from _bubbles inside ForEach
            // does not change the list being iterated.
            _bubbles.Where(b => b.GroupId == groupId).ToList().ForEach(obj => {
                ScaleContainer.RemoveView(obj);
                _bubbles.Remove(obj);
            });
        }

        public void ResetBubbleView()
        {
            // Runs on the UI thread because it removes child views; the list is swapped there too,
            // after the removal.
            _context.RunOnUiThread(() =>
            {
                _bubbles.ForEach(obj => {
                    ScaleContainer.RemoveView(obj);
                });
                _bubbles = null;
                _bubbles = new List<BubbleView>();
            });
        }

        public void RedrawBubbles()
        {
            // Waits 1000 ms before repositioning, so ScaleContainer.Width is read at that later
            // moment. Every bubble must hold an "HH:mm" time string, or int.Parse in SetBubbleX
            // throws.
            PostDelayed(() => {
                _bubbles.ForEach(obj => {
                    SetBubbleX(obj, obj.getDetails());
                });
            }, 1000);
        }

        private int getRelativeLeft(View myView)
        {
            // Walks up the parent chain, adding each Left, until it reaches the view whose parent
            // is the root view.
            if (myView.Parent == myView.RootView)
                return myView.Left;
            else
                return myView.Left + getRelativeLeft((View)myView.Parent);
        }
        private void PrepareDetails(BubbleView bubbleView)
        {
            // Maps X to a time by splitting the usable width into 24 hours and the remainder into
            // minutes, rounded down to a multiple of five. Example: a width of 960 gives 40 px per
            // hour. X 530 is hour 13 with 10 px left, which is 15 minutes, so "13:15". X 527 gives
            // 10.5 minutes, truncated to 10, so "13:10".
            float width = (ScaleContainer.Width - bubbleView.Width);

            var LeftMargin = bubbleView.GetX();

            var hour = 24;
            var min = 60;

            var pixelsForHour = width / hour;
            var calculatedHour = (int)System.Math.Floor(LeftMargin / pixelsForHour);
            var calculatedMin = (int)((LeftMargin % pixelsForHour) * min / pixelsForHour);
            calculatedMin = calculatedMin - (calculatedMin % 5);

            var details = calculatedHour.ToString("00") + ":" + calculatedMin.ToString("00");

            if (bubbleView.getDetails() != details)
            {
                bubbleView.SetDetails(details);
            }
        }

        private void SetBubbleX(BubbleView bubbleView, string details)
        {
            // Inverse of PrepareDetails, but it uses a fixed 84 dp bubble width rather than the
            // measured one. Example: a width of 960 and "13:15" give 40 × 13 + 15 × 40 / 60 = 530.
            var bubbleWidthInPx = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 84, Context.Resources.DisplayMetrics);

            float width = (ScaleContainer.Width - bubbleWidthInPx);

            string[] components = details.Split(':');
            var hours = int.Parse(components[0]);
            var mins = int.Parse(components[1]);

            var hour = 24;
            var min = 60;

            var pixelsForHour = width / hour;
            var pxForMin = (mins * pixelsForHour) / min;

            var xPosition = pixelsForHour * hours + pxForMin;
            bubbleView.SetX(xPosition);
        }
 }
}
