/*
 * Draws one weekday row of a schedule: a 24-hour scale with marker bubbles (CircleButtonView)
 * positioned horizontally by an "HH:mm" time. SetParams must run before AddTimeline, because
 * markers use the stored theme and management type. A quick tap on a marker reports its details.
 * Holding it for 400 ms without drifting more than 70 px lets it slide, and the new x is turned
 * back into a time rounded down to 5 minutes. Markers sharing a GroupId can be moved or removed
 * together, and every change is reported to parentDelegate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
	/// <summary>
	/// Time scheduler day view based on <see cref="RelativeLayout" />.
	/// </summary>
	[Register("com.veltelio.TimeSchedulerDayView")]
	public class TimeSchedulerDayView : RelativeLayout
    {
		/// <summary>
		/// The context cast to Activity. It is null when the view's context is not an Activity, and
		/// only ResetTimelineView checks for that.
		/// </summary>
		private Activity _context;

		[Bind(Resource.Id.title)] public TextView Title { get; private set; }
		[Bind(Resource.Id.lineContainer)] public View Container { get; private set; }
		[Bind(Resource.Id.rulerLogoImageView)] public ImageView Scale { get; private set; }
		[Bind(Resource.Id.scaleContainer)] public RelativeLayout ScaleContainer { get; private set; }
		[Bind(Resource.Id.scaleTimeContainer)] public View ScaleTimeContainer { get; private set; }
		[Bind(Resource.Id.scaleZeroPoint)] public TextView Zero { get; private set; }
		[Bind(Resource.Id.scaleThreePoint)] public TextView Three { get; private set; }
		[Bind(Resource.Id.scaleSixPoint)] public TextView Six { get; private set; }
		[Bind(Resource.Id.scaleNinePoint)] public TextView Nine { get; private set; }
		[Bind(Resource.Id.scaleTwelvePoint)] public TextView Twelve { get; private set; }
		[Bind(Resource.Id.scaleThreePmPoint)] public TextView ThreePm { get; private set; }
		[Bind(Resource.Id.scaleSixPmPoint)] public TextView SixPm { get; private set; }
		[Bind(Resource.Id.scaleNinePmPoint)] public TextView NinePm { get; private set; }
		[Bind(Resource.Id.scaleTwelvePmPoint)] public TextView TwelvePm { get; private set; }

		/// <summary>
		/// These four fields hold the state of one touch sequence and are reset on each Down.
		/// </summary>
		private bool slidingMode = false;
		private bool cancel = false;
		private long downTimestamp = 0;
		private float XLastMove = 0;
		/// <summary>
		/// Markers added by AddTimeline. The list mirrors the views added to ScaleContainer and is
		/// used for group moves, removal and redraws.
		/// </summary>
		private List<CircleButtonView> _timelines = new List<CircleButtonView>();
		private ThemeHelper themeHelper;
		private DayType _type;
		private bool _isTablet;
		private ManagementType managementType;

		public ITimeSchedulerDayView parentDelegate = null;

		public TimeSchedulerDayView(Context context) : base(context)
		{
			Initialize(context);
		}

		public TimeSchedulerDayView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize(context);
		}

		public TimeSchedulerDayView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize(context);
		}

		private void Initialize(Context context)
		{
			_context = context as Activity;
			_isTablet = ScreenHelper.IsTablet;
			// Tablets use a separate layout.
			var resource = _isTablet ? Resource.Layout.time_line_day_tab_view : Resource.Layout.time_line_day_view;
			Inflate(context, resource, this);

			Utils.InitializeBindings(this);

			var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(context);

			Title.SetTextSize(ComplexUnitType.Sp, screenSizingConfig.Body);
		}

		public void SetParams(DayType type, ThemeHelper themeHelper, ManagementType managementType)
		{
			// One theme text colour tints the title, the ruler image and every hour label.
			var color = new Android.Graphics.Color(themeHelper.GetTextColor());
			this.themeHelper = themeHelper;
			this.managementType = managementType;
			this._type = type;
			var tv = "";
			// Tablets get the short day names and phones get the full ones. A DayType outside
			// Mon–Sun leaves the title empty.
			if (_isTablet)
				switch (type)
				{
					case DayType.Mon:
						tv = _context.GetString(Resource.String.d_mon);
						break;
					case DayType.Tue:
						tv = _context.GetString(Resource.String.d_tue);
						break;
					case DayType.Wed:
						tv = _context.GetString(Resource.String.d_wed);
						break;
					case DayType.Thu:
						tv = _context.GetString(Resource.String.d_thu);
						break;
					case DayType.Fri:
						tv = _context.GetString(Resource.String.d_fri);
						break;
					case DayType.Sat:
						tv = _context.GetString(Resource.String.d_sat);
						break;
					case DayType.Sun:
						tv = _context.GetString(Resource.String.d_sun);
						break;
				}
			else
				switch (type)
				{
					case DayType.Mon:
						tv = _context.GetString(Resource.String.d_monday);
						break;
					case DayType.Tue:
						tv = _context.GetString(Resource.String.d_tuesday);
						break;
					case DayType.Wed:
						tv = _context.GetString(Resource.String.d_wednesday);
						break;
					case DayType.Thu:
						tv = _context.GetString(Resource.String.d_thursday);
						break;
					case DayType.Fri:
						tv = _context.GetString(Resource.String.d_friday);
						break;
					case DayType.Sat:
						tv = _context.GetString(Resource.String.d_saturday);
						break;
					case DayType.Sun:
						tv = _context.GetString(Resource.String.d_sunday);
						break;
				}
			Title.Text = tv;
			Title.SetTextColor(color);
			Scale.SetColorFilter(color);
			Zero.SetTextColor(color);
			Three.SetTextColor(color);
			ThreePm.SetTextColor(color);
			Six.SetTextColor(color);
			SixPm.SetTextColor(color);
			Nine.SetTextColor(color);
			NinePm.SetTextColor(color);
			Twelve.SetTextColor(color);
			TwelvePm.SetTextColor(color);

			// On phones the hour labels are shrunk to 7 dp.
			if (!_isTablet)
			{
				Zero.SetTextSize(ComplexUnitType.Dip, 7f);
				Three.SetTextSize(ComplexUnitType.Dip, 7f);
				ThreePm.SetTextSize(ComplexUnitType.Dip, 7f);
				Six.SetTextSize(ComplexUnitType.Dip, 7f);
				SixPm.SetTextSize(ComplexUnitType.Dip, 7f);
				Nine.SetTextSize(ComplexUnitType.Dip, 7f);
				NinePm.SetTextSize(ComplexUnitType.Dip, 7f);
				Twelve.SetTextSize(ComplexUnitType.Dip, 7f);
				TwelvePm.SetTextSize(ComplexUnitType.Dip, 7f);
			}
		}

		/// <summary>
		/// A null type gives a blank marker with no group, no touch handler and no position.
		/// Otherwise type is cast to the thermostat, light or blinds modus enum, and any management
		/// type other than Thermostat or Lights is treated as blinds.
		/// </summary>
		public void AddTimeline(int? type, string groupId, string details)
		{
			var timeline = new CircleButtonView(_context);
			if (type != null)
			{
				timeline.GroupId = groupId;
				if (managementType == ManagementType.Thermostat)
				{
					timeline.SetParams(themeHelper, HeatHelper.ConvertToImage((ThermostatModusType) type), false);
					timeline.NonTouchableBubbleMode(HeatHelper.ConvertToCircleButtonType((ThermostatModusType) type), details);
				} else if(managementType == ManagementType.Lights)
				{
					timeline.SetParams(themeHelper, HeatHelper.ConvertToImage((RoomLightModusType)type), false);
					timeline.NonTouchableBubbleMode(HeatHelper.ConvertToCircleButtonType((RoomLightModusType)type), details);
				} else
				{
					timeline.SetParams(themeHelper, HeatHelper.ConvertToImage((BlindsModusType)type), false);
					timeline.NonTouchableBubbleMode(HeatHelper.ConvertToCircleButtonType((BlindsModusType)type), details);
				}
				
				// Markers are 34 dp wide, which matches the markerSize that SetTimelineX assumes.
				timeline.ChangeSize((int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 34, _context.Resources.DisplayMetrics));
				timeline.Touch += OnTimelineTouch;
			}
			if (timeline.LayoutParameters != null)
			{
				var p = (LayoutParams) timeline.LayoutParameters;
				p.Width = ViewGroup.LayoutParams.MatchParent;
				timeline.LayoutParameters = p;
				timeline.RequestLayout();
			}
			_timelines.Add(timeline);
			// The marker is positioned and added on the UI thread. SetTimelineX reads
			// ScaleContainer.Width, so RedrawTimelines repositions every marker one second later
			// from its stored details.
			_context.RunOnUiThread(() =>
			{
				if (type != null)
					SetTimelineX(timeline, details);
				ScaleContainer.AddView(timeline);
			});
		}

		/// <summary>
		/// A long press and drag slides the marker. Anything else is a tap when the finger lifts.
		/// </summary>
		public void OnTimelineTouch(object sender, View.TouchEventArgs e)
		{
			var view = sender as CircleButtonView;
			switch (e.Event.Action)
			{
				case MotionEventActions.Move:
					// Sliding starts once 400 ms have passed since Down, unless the finger has
					// already drifted more than 70 px. Once sliding, later drift does not stop it.
					if (DateTimeOffset.Now.ToUnixTimeMilliseconds() - downTimestamp >= 400 && !cancel)
						slidingMode = true;
					if (slidingMode)
						ExecuteMoving(view, e);
					// XLastMove is only set on Down, so this measures drift from the touch-down
					// point. A drift before 400 ms still ends as a tap on Up.
					if (Math.Abs(XLastMove - e.Event.GetX()) > 70)
						cancel = true;
					break;
				// Sliding reports the final position and ends the move. A tap formats the current
				// time and asks the delegate to show the group's details.
				case MotionEventActions.Up:
					if (slidingMode)
					{
						ExecuteMoving(view, e);
						parentDelegate?.TimelineEndMoving(view.GroupId, view.getDetails());
					}
					else
					{
						PrepareDetails(view);
						parentDelegate?.ShowTimelineDetails(view.GroupId);
					}
					break;
				case MotionEventActions.Down:
					slidingMode = false;
					cancel = false;
					XLastMove = e.Event.GetX();
					downTimestamp = DateTimeOffset.Now.ToUnixTimeMilliseconds();
					parentDelegate?.TimelineStartMoving();
					break;
			}
		}

		/// <summary>
		/// Puts the marker's centre under the finger, but only while the whole marker stays inside
		/// ScaleContainer. Example: relative left 100, marker 40, container 500 accepts RawX
		/// between 120 and 580, giving x from 0 to 460, which is the container width minus the
		/// marker.
		/// </summary>
		public void ExecuteMoving(CircleButtonView view, Android.Views.View.TouchEventArgs e)
		{
			var relatedLeft = getRelativeLeft(view);
			if (e.Event.RawX > relatedLeft + view.Width / 2f && e.Event.RawX + view.Width / 2f < relatedLeft + ScaleContainer.Width)
			{
				view.SetX(e.Event.RawX - view.Width / 2f - getRelativeLeft(view));
				PrepareDetails(view);
				parentDelegate?.OnTimelineWasMoved(view.GroupId, view.JniIdentityHashCode, view.GetX());
			}
		}

		/// <summary>
		/// Gives every other marker of the group the same x. Markers are matched by GroupId and
		/// skipped when their Id equals viewId.
		/// </summary>
		public void MoveTimelines(int viewId, string groupId, float x)
		{
			_timelines.FindAll(obj => obj.Id != viewId && groupId == obj.GroupId).ForEach(obj => obj.SetX(x));
		}

		public void RemoveTimelines(string groupId)
		{
			// ToList takes a copy, so removing from _timelines inside the loop does not change the
			// sequence being enumerated.
			_timelines.Where(b => b.GroupId == groupId).ToList().ForEach(obj =>
			{
				ScaleContainer.RemoveView(obj);
				_timelines.Remove(obj);
			});
		}

		/// <summary>
		/// Clears all markers on the UI thread. Nothing happens when the context was not an
		/// Activity.
		/// </summary>
		public void ResetTimelineView()
		{
			if (_context == null)
				return;
			_context.RunOnUiThread(() =>
			{
				_timelines.ForEach(obj => ScaleContainer.RemoveView(obj));
				_timelines = null;
				_timelines = new List<CircleButtonView>();
			});
		}

		public void RedrawTimelines()
		{
			PostDelayed(() => { _timelines.ForEach(obj => SetTimelineX(obj, obj.getDetails())); }, 1000);
		}

		/// <summary>
		/// Adds up Left values from the view up to the child of the root view, giving a left offset
		/// relative to the root.
		/// </summary>
		private int getRelativeLeft(View myView)
		{
			if (myView.Parent == myView.RootView)
				return myView.Left;
			return myView.Left + getRelativeLeft((View) myView.Parent);
		}

		/// <summary>
		/// Turns the marker's x into a time rounded down to 5 minutes. Example: container 500,
		/// marker 40 gives 460 / 24 ≈ 19.17 px per hour. x = 100 gives hour 5, remaining 4.17 px ≈
		/// 13 min, which becomes "05:10". The epsilon keeps a value exactly on an hour from
		/// flooring to the hour before.
		/// </summary>
		private void PrepareDetails(CircleButtonView timelineView)
		{
			var maxWidth = ScaleContainer.Width - timelineView.Width;
			var calculatedX = timelineView.GetX();
			float totalHours = 24;
			var totalMin = 60;
			var epsilon = 0.0001;
			var pixelsPerHour = maxWidth / totalHours;

			var hour = (int) Math.Floor((calculatedX + epsilon) / pixelsPerHour);
			var minute = (int) ((calculatedX - pixelsPerHour * hour) * totalMin / pixelsPerHour);
			minute -= minute % 5;
			var det = hour.ToString("00") + ":" + minute.ToString("00");
			timelineView.SetDetails(det);
			var marginTooltip = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 5, Resources.DisplayMetrics);
			// The tooltip x is shifted by the title width and a 5 dp margin, because the scale
			// starts after the title.
			parentDelegate?.ShowTooltip(timelineView.Type, det, calculatedX + Title.Width + marginTooltip, timelineView.Width, this);
		}

		/// <summary>
		/// The inverse of PrepareDetails, using the 34 dp marker size in place of the view's actual
		/// width. Details must be two integer parts joined by ':', or int.Parse throws. With width
		/// 460, "05:10" gives 95.83 + 3.19 ≈ 99 px.
		/// </summary>
		private float SetTimelineX(CircleButtonView timelineView, string details)
		{
			var markerSize = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 34, Context.Resources.DisplayMetrics);
			var width = ScaleContainer.Width - markerSize;

			float totalHours = 24;
			var totalMin = 60;
			var epsilon = 0.0001f;
			var pixelsPerHour = width / totalHours + epsilon;
			var det = details.Split(':');
			var hour = int.Parse(det[0]);
			var min = int.Parse(det[1]) * pixelsPerHour / totalMin;
			var x = pixelsPerHour * hour + min;
			timelineView.SetX(x);
			return x;
		}
	}
}
