/*
 * Shows and edits a weekly schedule as seven day timelines tied to a Scheduler. SetParams themes
 * the view, configures each day container with this view as its delegate and subscribes
 * OnUpdateScheduler; OnDestroyView removes that subscription. On each update the scheduler's slots
 * are rebuilt into Rule objects, one per slot, whose seven Days strings hold a time for each
 * active day, and every non-blank day gets a timeline in its container. Edits from the day
 * containers and from the parent delegate come back through AddNewRule, SaveExistingRule,
 * OnDeleteAction and TimelineEndMoving. These update Rules, the timelines and, where the rule's
 * Index allows, the server.
 */
namespace EvneRex.Views
{
    using System.Collections.Generic;
    using System.Linq;

    using Android.App;
    using Android.Content;
    using Android.Graphics;
    using Android.Runtime;
    using Android.Util;
    using Android.Views;
    using Android.Widget;

    using AndroidX.AppCompat.Widget;

    using Veltelio;
    using EvneRex;

    [Register("com.veltelio.ManagementView")]
    public class ManagementView : RelativeLayout, ITimeSchedulerDayView
    {
        private ThemeHelper ThemeHelper;

        /// <summary>
        /// Receives timeline clicks together with the add, save and delete callbacks; when it is
        /// null, OnTimelineClick does nothing.
        /// </summary>
        internal IManagementView parentDelegate;

        private Activity _context;
        private bool _isTablet;
        private Scheduler _scheduler;

        /// <summary>
        /// Slots last read from the scheduler in OnUpdateScheduler.
        /// </summary>
        private List<SchedulerSlot> Slots = new List<SchedulerSlot>();
        /// <summary>
        /// One Rule per timeline group, matched to timelines by Id. Rule.Index decides server
        /// traffic: AddSlotToServer proceeds only when it is -1, while ChangeSlotInServer and
        /// DeleteSlotFromServer proceed only when it is not.
        /// </summary>
        public List<Rule> Rules = new List<Rule>();
        /// <summary>
        /// Group id of the timeline whose details were last shown; the edit button opens the rule
        /// with this id.
        /// </summary>
        private string selectedGroupId;
        private ManagementType managementType;

        [Bind(Resource.Id.SchedulerLayout)]
        public ScrollView SchedulerLayout { get; private set; }

        [Bind(Resource.Id.ManagmentSwitch)]
        public SwitchCompat ManagmentSwitch { get; private set; }

        [Bind(Resource.Id.MondayContainer)]
        public TimeSchedulerDayView MondayContainer { get; private set; }

        [Bind(Resource.Id.TuesdayContainer)]
        public TimeSchedulerDayView TuesdayContainer { get; private set; }

        [Bind(Resource.Id.WednesdayContainer)]
        public TimeSchedulerDayView WednesdayContainer { get; private set; }

        [Bind(Resource.Id.ThursdayContainer)]
        public TimeSchedulerDayView ThursdayContainer { get; private set; }

        [Bind(Resource.Id.FridayContainer)]
        public TimeSchedulerDayView FridayContainer { get; private set; }

        [Bind(Resource.Id.SaturdayContainer)]
        public TimeSchedulerDayView SaturdayContainer { get; private set; }

        [Bind(Resource.Id.SundayContainer)]
        public TimeSchedulerDayView SundayContainer { get; private set; }

        [Bind(Resource.Id.BubbleView)]
        public BubbleView BubbleView { get; private set; }

        [Bind(Resource.Id.AddButton)]
        public ImageView AddButton { get; private set; }

        [Bind(Resource.Id.AddText)]
        public TextView AddText { get; private set; }

        [Bind(Resource.Id.ManagmentTitle)]
        public TextView ManagmentTitle { get; private set; }

        [Bind(Resource.Id.AddContainer)]
        public View AddContainer { get; private set; }

        [Bind(Resource.Id.EditButton)]
        public ImageView EditButton { get; private set; }

        [Bind(Resource.Id.EditText)]
        public TextView EditText { get; private set; }

        /// <summary>
        /// Rule being edited; it is set by OnTimelineClick and AddNewRule and cleared after a
        /// delete.
        /// </summary>
        public Rule ActiveRule { get; set; }

        public ManagementView(Context context) : base(context)
        {
            Initialize(context);
        }

        public ManagementView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public ManagementView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }

        private void Initialize(Context context)
        {
            _isTablet = ScreenHelper.IsTablet;

            var layoutId = Resource.Layout.ManagementView;
            Inflate(context, layoutId, this);

            Utils.InitializeBindings(this);

            _context = context as Activity;

            // A clickable view consumes touches, so taps on empty parts of this view do not reach
            // views behind it.
            Clickable = true;

            ManagmentSwitch.Click += OnManagmentSwitchClick;
            AddButton.Click += OnTimelineAddClick;
            // The button and its label share one handler, so either of them starts adding a rule.
            AddText.Click += OnTimelineAddClick;

            EditButton.Click += OnTimelineEditClick;
            EditText.Click += OnTimelineEditClick;

            ScreenSizingConfig screenProperties = ScreenHelper.PopulateScreenSizingConfig(context);

            AddText.SetTextSize(ComplexUnitType.Sp, screenProperties.Body);
            ManagmentTitle.SetTextSize(ComplexUnitType.Sp, screenProperties.Body);
            EditText.SetTextSize(ComplexUnitType.Sp, screenProperties.Body);
        }

        public void SetParams(MultiplexingControllerClientManager client, Scheduler scheduler, ThemeHelper ThemeHelper)
        {
            // managementType is passed to every day container, to each new Rule and to the tooltip
            // title lookup.
            this.managementType = scheduler.managementType;
            this.ThemeHelper = ThemeHelper;
            _scheduler = scheduler;

            var textColor = new Color(ThemeHelper.GetTextColor());
            var themeColor = new Color(ThemeHelper.GetThemeColor());

            ManagmentTitle.SetTextColor(textColor);
            AddText.SetTextColor(textColor);
            EditText.SetTextColor(textColor);

            AddButton.SetColorFilter(themeColor);
            EditButton.SetColorFilter(themeColor);

            // Only phone layouts get the zone background behind the scroll area.
            if (!_isTablet)
            {
                SchedulerLayout.SetBackgroundColor(new Color(ThemeHelper.GetModalZoneBackgroundColor(true)));
            }

            MondayContainer.SetParams(DayType.Mon, ThemeHelper, managementType);
            MondayContainer.parentDelegate = this;

            TuesdayContainer.SetParams(DayType.Tue, ThemeHelper, managementType);
            TuesdayContainer.parentDelegate = this;

            WednesdayContainer.SetParams(DayType.Wed, ThemeHelper, managementType);
            WednesdayContainer.parentDelegate = this;

            ThursdayContainer.SetParams(DayType.Thu, ThemeHelper, managementType);
            ThursdayContainer.parentDelegate = this;

            FridayContainer.SetParams(DayType.Fri, ThemeHelper, managementType);
            FridayContainer.parentDelegate = this;

            SaturdayContainer.SetParams(DayType.Sat, ThemeHelper, managementType);
            SaturdayContainer.parentDelegate = this;

            SundayContainer.SetParams(DayType.Sun, ThemeHelper, managementType);
            SundayContainer.parentDelegate = this;

            // Both calls are skipped when the scheduler is missing; no updates then arrive, and
            // the timelines stay empty.
            if (_scheduler != null && !_scheduler.IsSchedulerNull())
            {
                _scheduler.SubscribeTo(this.OnUpdateScheduler);
                _scheduler.RegisterTo(client);
            }
        }

        /// <summary>
        /// Removes the handler added in SetParams, under the same null checks.
        /// </summary>
        public void OnDestroyView()
        {
            if (_scheduler != null && !_scheduler.IsSchedulerNull())
            {
                _scheduler.UnsubscribeFrom(this.OnUpdateScheduler);
            }
        }

        /// <summary>
        /// View changes go through RunOnUiThread so that this handler can be raised off the UI
        /// thread; GetSlots is called on the handler's own thread between the two posts.
        /// </summary>
        private void OnUpdateScheduler(object sender, UpdateEventArgs e)
        {
            if (_scheduler == null || _scheduler.IsSchedulerNull())
            {
                return;
            }

            var textHintColor = new Color(this.ThemeHelper.GetTextHintColor());
            var textColor = new Color(this.ThemeHelper.GetTextColor());
            var themeColor = new Color(this.ThemeHelper.GetThemeColor());

            _context.RunOnUiThread(() =>
            {
                ManagmentTitle.Text = _context.GetString(Resource.String.management_title_today);
                // The assignment both sets the switch and yields the enabled state that picks the
                // branch. Disabling also hides the tooltip and the edit controls.
                switch (ManagmentSwitch.Checked = _scheduler.IsEnabled())
                {
                    case true:
                        AddButton.Enabled = true;
                        AddButton.SetColorFilter(themeColor);
                        AddText.SetTextColor(textColor);
                        break;
                    case false:
                        AddButton.Enabled = false;
                        AddButton.SetColorFilter(textHintColor);
                        AddText.SetTextColor(textHintColor);
                        this.BubbleView.Visibility = ViewStates.Invisible;
                        EditButton.Visibility = ViewStates.Gone;
                        EditText.Visibility = ViewStates.Gone;
                        break;
                }
            });

            Slots = _scheduler.GetSlots();

            _context.RunOnUiThread(() =>
            {
                // Existing rules and timelines are cleared before rebuilding; without this, each
                // update would add a second timeline for every slot.
                if (Rules.Count() > 0)
                {
                    OnResetView();
                }

                // When the scheduler is disabled, the timelines stay cleared and no slots are
                // drawn.
                if (!_scheduler.IsEnabled())
                {
                    return;
                }

                UpdateSlots(Slots);
                HideTooltip();
            });
        }

        public void RedrawView()
        {
            MondayContainer.RedrawTimelines();
            TuesdayContainer.RedrawTimelines();
            WednesdayContainer.RedrawTimelines();
            ThursdayContainer.RedrawTimelines();
            FridayContainer.RedrawTimelines();
            SaturdayContainer.RedrawTimelines();
            SundayContainer.RedrawTimelines();
        }

        /// <summary>
        /// Method for resetting the timeline configuration, without tells about that to the server
        /// </summary>
        public void OnResetView()
        {
            MondayContainer.ResetTimelineView();
            TuesdayContainer.ResetTimelineView();
            WednesdayContainer.ResetTimelineView();
            ThursdayContainer.ResetTimelineView();
            FridayContainer.ResetTimelineView();
            SaturdayContainer.ResetTimelineView();
            SundayContainer.ResetTimelineView();

            Rules = null;
            Rules = new List<Rule>();
        }

        public void OnTimelineWasMoved(string groupId, int timelineId, float x)
        {
            MondayContainer.MoveTimelines(timelineId, groupId, x);
            TuesdayContainer.MoveTimelines(timelineId, groupId, x);
            WednesdayContainer.MoveTimelines(timelineId, groupId, x);
            ThursdayContainer.MoveTimelines(timelineId, groupId, x);
            FridayContainer.MoveTimelines(timelineId, groupId, x);
            SaturdayContainer.MoveTimelines(timelineId, groupId, x);
            SundayContainer.MoveTimelines(timelineId, groupId, x);
        }

        /// <summary>
        /// Centres the bubble over the circle and lifts it above the touched view. With a bubble
        /// width of 200 and a circleWidth of 40, delta is 80, so the bubble starts 80 left of x.
        /// The lift is three fifths of the bubble height on tablets and four fifths on phones
        /// (integer math: a height of 100 gives 60 or 80). Visibility is set separately by
        /// ShowTimelineDetails.
        /// </summary>
        public void ShowTooltip(NonTouchableCircleButtonTypes type, string details, float x, int circleWidth, View view)
        {
            var h = this.BubbleView.Height * 3 / 5;
            if (!_isTablet)
            {
                h = this.BubbleView.Height * 4 / 5;
            }
            int delta = (this.BubbleView.Width - circleWidth) / 2;

            this.BubbleView.SetX(x - delta);
            this.BubbleView.SetY(view.GetY() - h);
            this.BubbleView.SetParams(
                BubbleTypes.Black,
                this.ThemeHelper,
                HeatHelper.ConvertModeToTitle(type, _context, managementType),
                details);
        }

        public void HideTooltip()
        {
            this.BubbleView.Visibility = ViewStates.Invisible;
            EditText.Visibility = ViewStates.Gone;
            EditButton.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Stops the scroll view from taking over the drag while a timeline moves;
        /// TimelineEndMoving and OnTimelineClick release it.
        /// </summary>
        public void TimelineStartMoving()
        {
            SchedulerLayout.RequestDisallowInterceptTouchEvent(true);
        }

        public void TimelineEndMoving(string groupId, string details)
        {
            SchedulerLayout.RequestDisallowInterceptTouchEvent(false);

            // Every day of the group that had a value takes the new details, and blank days become
            // empty; for example, Days {"08:00","",...} with details "09:30" becomes
            // {"09:30","",...}.
            foreach (var selectedRules in Rules.Where(r => r.Id == groupId))
            {
                for (int j = 0; j < selectedRules.Days.Count(); j++)
                {
                    selectedRules.Days[j] = string.IsNullOrWhiteSpace(selectedRules.Days[j]) ? "" : details;
                }
            }

            // Only the first rule with this id is sent, and rules with Index -1 are skipped.
            var rule = Rules.Where(r => r.Id == groupId).FirstOrDefault();
            if (rule != null && rule.Index != -1)
            {
                ChangeSlotInServer(rule);
            }
        }

        public void OnTimelineAddClick(object sender, System.EventArgs e)
        {
            // The add button is disabled while the scheduler is off; this check also covers the
            // text label, whose own Enabled state is never changed.
            if (!this.AddButton.Enabled)
            {
                return;
            }

            HideTooltip();
            OnTimelineClick();
        }

        public void OnTimelineEditClick(object sender, System.EventArgs e)
        {
            HideTooltip();
            OnTimelineClick(selectedGroupId);
        }

        public void OnManagmentSwitchClick(object sender, System.EventArgs e)
        {
            // Checked has already toggled by the time Click fires, so it holds the requested
            // state. The async calls are not awaited.
            if (_scheduler != null && !_scheduler.IsSchedulerNull())
            {
                if (ManagmentSwitch.Checked)
                {
                    _scheduler.EnableAsync();
                }
                else
                {
                    _scheduler.DisableAsync();
                }
            }
        }

        public void ShowTimelineDetails(string groupId)
        {
            this.selectedGroupId = groupId;

            this.BubbleView.Visibility = ViewStates.Visible;
            EditText.Visibility = ViewStates.Visible;
            EditButton.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// An id that matches a rule opens that rule for editing, with the save and delete
        /// callbacks. The default empty id opens an add that only receives AddNewRule. A non-empty
        /// id with no matching rule does nothing.
        /// </summary>
        public void OnTimelineClick(string groupId = "")
        {
            SchedulerLayout.RequestDisallowInterceptTouchEvent(false);

            var rule = Rules.Where(r => r.Id == groupId).FirstOrDefault();
            if (rule != null)
            {
                ActiveRule = null;
                ActiveRule = rule;
                parentDelegate?.OnTimelineClick(this.AddNewRule, rule, this.OnDeleteAction, this.SaveExistingRule);
            }
            else
            {
                if (groupId == "")
                {
                    parentDelegate?.OnTimelineClick(this.AddNewRule, null, null, null);
                }
            }
        }

        /// <summary>
        /// Removes the active rule's timelines from every day, asks the server to delete it
        /// (skipped when Index is -1), and then drops it from Rules.
        /// </summary>
        private void OnDeleteAction(object sender, System.EventArgs e)
        {
            if (this.ActiveRule == null)
            {
                return;
            }

            this.MondayContainer.RemoveTimelines(this.ActiveRule.Id);
            this.TuesdayContainer.RemoveTimelines(this.ActiveRule.Id);
            this.WednesdayContainer.RemoveTimelines(this.ActiveRule.Id);
            this.ThursdayContainer.RemoveTimelines(this.ActiveRule.Id);
            this.FridayContainer.RemoveTimelines(this.ActiveRule.Id);
            this.SaturdayContainer.RemoveTimelines(this.ActiveRule.Id);
            this.SundayContainer.RemoveTimelines(this.ActiveRule.Id);

            DeleteSlotFromServer(this.ActiveRule);
            Rules.Remove(this.ActiveRule);
            ActiveRule = null;
        }

        /// <summary>
        /// sender must be a SaveRule. The rule is built from its type and seven day slots, drawn
        /// into the containers and stored. interactionToServer is false when rebuilding from
        /// scheduler slots, so those rules are not sent back.
        /// </summary>
        public void AddNewRule(object sender, System.EventArgs e)
        {
            var rule = sender as SaveRule;
            this.ActiveRule = null;
            this.ActiveRule = new Rule(rule.type, rule.slots, managementType);
            this.ActiveRule.Index = rule.index;
            this.AddBublesFromActiveRule();

            Rules.Add(this.ActiveRule);

            if (rule.interactionToServer) this.AddSlotToServer(this.ActiveRule);
        }

        /// <summary>
        /// Replaces the active rule's type and days, then removes and redraws its timelines, so
        /// days that were cleared lose their timeline.
        /// </summary>
        public void SaveExistingRule(object sender, System.EventArgs e)
        {
            if (ActiveRule == null)
            {
                return;
            }

            var rule = sender as SaveRule;
            ActiveRule.Type = rule.type;
            ActiveRule.Days = rule.slots;

            MondayContainer.RemoveTimelines(ActiveRule.Id);
            TuesdayContainer.RemoveTimelines(ActiveRule.Id);
            WednesdayContainer.RemoveTimelines(ActiveRule.Id);
            ThursdayContainer.RemoveTimelines(ActiveRule.Id);
            FridayContainer.RemoveTimelines(ActiveRule.Id);
            SaturdayContainer.RemoveTimelines(ActiveRule.Id);
            SundayContainer.RemoveTimelines(ActiveRule.Id);

            AddBublesFromActiveRule();

            ChangeSlotInServer(ActiveRule);
        }

        /// <summary>
        /// Slots with no time of day are skipped. Every other slot becomes seven strings ordered
        /// Monday to Sunday, holding the time on flagged days; for example, a 07:30 slot flagged
        /// Monday and Friday gives {"07:30","","","","07:30","",""}.
        /// </summary>
        private void UpdateSlots(List<SchedulerSlot> slots)
        {
            foreach (var slot in slots)
            {
                string time = slot.GetTimeOfDay() is null ? null : slot.GetTimeOfDay().Value.ToString(@"hh\:mm");
                if (time == null)
                {
                    continue;
                }

                var times = new List<string> { "", "", "", "", "", "", "" };

                WeekDays weekDays = (WeekDays)slot.GetWeekDays();

                times[0] = weekDays.HasFlag(WeekDays.Monday) ? time : "";
                times[1] = weekDays.HasFlag(WeekDays.Tuesday) ? time : "";
                times[2] = weekDays.HasFlag(WeekDays.Wednesday) ? time : "";
                times[3] = weekDays.HasFlag(WeekDays.Thursday) ? time : "";
                times[4] = weekDays.HasFlag(WeekDays.Friday) ? time : "";
                times[5] = weekDays.HasFlag(WeekDays.Saturday) ? time : "";
                times[6] = weekDays.HasFlag(WeekDays.Sunday) ? time : "";

                // The slot's index is kept so that later edits and deletes reach the server, and
                // the false flag stops the rule from being added there again.
                AddNewRule(new SaveRule(slot.GetModusType(), times, slot.GetIndex(), false), new System.EventArgs());
            }
        }

        /// <summary>
        /// Skips the call when there is no scheduler or rule, or when the rule's Index is -1.
        /// </summary>
        public void DeleteSlotFromServer(Rule deleteRule)
        {
            if (_scheduler == null || _scheduler.IsSchedulerNull() || deleteRule == null || deleteRule.Index == -1)
            {
                return;
            }

            _scheduler.DeleteSlotFromServer(deleteRule);
        }

        /// <summary>
        /// Only rules with Index -1 and non-null Days are sent. The error message is shown when the
        /// scheduler's AddSlotToServer returns true, and only while the activity is still alive.
        /// </summary>
        public void AddSlotToServer(Rule addRule)
        {
            if (_scheduler == null || _scheduler.IsSchedulerOrSlotsNull() || addRule?.Days == null || addRule.Index != -1)
            {
                return;
            }

            if (_scheduler.AddSlotToServer(addRule))
            {
                if (Utils.IsFinishingOrDestroyed(this._context))
                {
                    return;
                }

                (this._context as AutomationActivity).OnError(_context.GetString(Resource.String.response_error_description));
            }
        }

        /// <summary>
        /// Same guards as the delete: no scheduler, no rule or Index -1 means nothing is sent.
        /// </summary>
        public void ChangeSlotInServer(Rule changeRule)
        {
            if (_scheduler == null || _scheduler.IsSchedulerNull() || changeRule == null || changeRule.Index == -1)
            {
                return;
            }

            _scheduler.ChangeSlotInServer(changeRule);
        }

        /// <summary>
        /// Reads Days by position, 0 to 6 as Monday to Sunday, the order UpdateSlots builds, so
        /// Days needs at least seven entries. Blank days get no timeline.
        /// </summary>
        private void AddBublesFromActiveRule()
        {
            int i = 0;
            if (!string.IsNullOrWhiteSpace(ActiveRule.Days[i]))
            {
                MondayContainer.AddTimeline(ActiveRule.Type, ActiveRule.Id, ActiveRule.Days[i]);
            }

            i++;
            if (!string.IsNullOrWhiteSpace(ActiveRule.Days[i]))
            {
                TuesdayContainer.AddTimeline(ActiveRule.Type, ActiveRule.Id, ActiveRule.Days[i]);
            }

            i++;
            if (!string.IsNullOrWhiteSpace(ActiveRule.Days[i]))
            {
                WednesdayContainer.AddTimeline(ActiveRule.Type, ActiveRule.Id, ActiveRule.Days[i]);
            }

            i++;
            if (!string.IsNullOrWhiteSpace(ActiveRule.Days[i]))
            {
                ThursdayContainer.AddTimeline(ActiveRule.Type, ActiveRule.Id, ActiveRule.Days[i]);
            }

            i++;
            if (!string.IsNullOrWhiteSpace(ActiveRule.Days[i]))
            {
                FridayContainer.AddTimeline(ActiveRule.Type, ActiveRule.Id, ActiveRule.Days[i]);
            }

            i++;
            if (!string.IsNullOrWhiteSpace(ActiveRule.Days[i]))
            {
                SaturdayContainer.AddTimeline(ActiveRule.Type, ActiveRule.Id, ActiveRule.Days[i]);
            }

            i++;
            if (!string.IsNullOrWhiteSpace(ActiveRule.Days[i]))
            {
                SundayContainer.AddTimeline(ActiveRule.Type, ActiveRule.Id, ActiveRule.Days[i]);
            }
        }
    }
}
