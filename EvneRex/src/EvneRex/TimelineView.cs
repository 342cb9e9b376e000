using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EvneRex
{
	/// <summary>
	/// Timeline view based on <see cref="RelativeLayout" />.
	/// </summary>
	public class TimelineView : RelativeLayout
	{
		private Context _context;

		[Bind(Resource.Id.title)]
		public TextView Title { get; private set; }
		[Bind(Resource.Id.description)]
		public TextView Details { get; private set; }
		[Bind(Resource.Id.container)]
		public RelativeLayout Container { get; private set; }

		internal string GroupId { get; set; }
		internal TimelineType Type { get; set; }
		internal bool Editable = true;
		private string _details;

		internal float lastXPosition;

		public TimelineView(Context context) : base(context)
		{
			Initialize(context);
		}

		public TimelineView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize(context);
		}

		public TimelineView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize(context);
		}

		/// <summary>
		/// Initializes timeline view.
		/// </summary>
		/// <param name="context">View context.</param>
		private void Initialize(Context context)
		{
			Inflate(context, Resource.Layout.time_line_view, this);
			_context = context;
			Utils.InitializeBindings(this);
		}

		/// <summary>
		/// Setups timeline view with specified title and startr/end times.
		/// </summary>
		/// <param name="type">Timeline type.</param>
		/// <param name="title">Timeline title.</param>
		/// <param name="details">Time string.</param>
		/// <param name="showDetails">Should timeline show times.</param>
		public void SetParams(TimelineType type, string title, string details = null, bool showDetails = true)
		{
			// When details are shown, the title is prefixed with " - " so that it reads after the
			// time text.
			var titleRow = title;
			if (details != null)
			{
				_details = details;
				Details.Text = details;
			}
			else
			{
				// With no details, _details keeps its previous value. Only the view is hidden.
				Details.Visibility = ViewStates.Gone;
			}

			// showDetails false hides the times even when details were given, and the title then
			// has no prefix.
			if (showDetails == false)
			{
				Details.Visibility = ViewStates.Gone;
			}
			else if (!string.IsNullOrWhiteSpace(title))
			{
				titleRow = " - " + title;
			}

			Title.Text = titleRow;
			SetType(type);
		}

		/// <summary>
		/// Sets the type.
		/// </summary>
		/// <param name="type">Type.</param>
		public void SetType(TimelineType type)
		{
			Type = type;
			// Work gets the blue shape. Every other type gets the red one.
			if (type == TimelineType.Work)
				Container.SetBackgroundResource(Resource.Drawable.blue_line_shape);
			else
				Container.SetBackgroundResource(Resource.Drawable.red_line_shape);
		}

		/// <summary>
		/// This only stores the value. The Details text view is not updated.
		/// </summary>
		public void SetDetails(string details)
		{
			_details = details;
		}

		public string getDetails()
		{
			return _details;
		}
	}
}
