/*
 * Lists blinds in a RecyclerView, one row per Blinds item, with a title and round up, stop and
 * down buttons. Theme colours are read once in the constructor, and OnCreateViewHolder applies
 * them to each new holder, wires the click handlers and sizes the buttons from ScreenHelper
 * values. OnBindViewHolder only sets the title and stores the row position in each button's Tag.
 * The shared handlers read that Tag back, pick the item from _blinds and start its async command
 * without awaiting it. A long press on up or down calls OpenAsync or CloseAsync instead.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using AndroidX.RecyclerView.Widget;
using EvneRex;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Veltelio;
using System;
using System.Threading.Tasks;

namespace EvneRex.Adapters
{
	public class BlindsModalAdapter : RecyclerView.Adapter
	{
        /// <summary>
        /// Looks up the row's views once, when the holder is created from the modal_item_blinds
        /// layout.
        /// </summary>
        class BlindsHolder : RecyclerView.ViewHolder
        {
			public View Container { get; private set; }
			public View ParentContainer { get; private set; }
			public Views.CircleButtonView ButtonUp { get; private set; }
            public Views.CircleButtonView ButtonStop { get; private set; }
            public Views.CircleButtonView ButtonDown { get; private set; }
            public TextView MainText { get; private set; }
            public TextView ButtonUpText { get; private set; }
            public TextView ButtonStopText { get; private set; }
            public TextView ButtonDownText { get; private set; }

            public BlindsHolder(View view) : base(view)
			{
				Container = view.FindViewById(Resource.Id.main_container);
				ParentContainer = view.FindViewById(Resource.Id.main_container_parent);
				ButtonUp = view.FindViewById<Views.CircleButtonView>(Resource.Id.buttonUp);
				ButtonStop = view.FindViewById<Views.CircleButtonView>(Resource.Id.buttonStop);
				ButtonDown = view.FindViewById<Views.CircleButtonView>(Resource.Id.buttonDown);
				MainText = view.FindViewById<TextView>(Resource.Id.title);
				ButtonUpText = view.FindViewById<TextView>(Resource.Id.buttonUpText);
				ButtonStopText = view.FindViewById<TextView>(Resource.Id.buttonStopText);
				ButtonDownText = view.FindViewById<TextView>(Resource.Id.buttonDownText);
			}
        }

		Context _context;
		/// <summary>
		/// The caller's list is held by reference, so ItemCount and the click handlers both index
		/// into whatever that list holds at the time.
		/// </summary>
		List<Blinds> _blinds;
		private AndroidX.RecyclerView.Widget.RecyclerView mRecyclerView;
        ThemeHelper ThemeHelper;
		Color textColor;
		Color themeColor;
		Color backgroundColor;

        /// <summary>
        /// Theme colours are converted to Color once here, so holders created later still use the
        /// values read at construction.
        /// </summary>
        public BlindsModalAdapter(Context context, ThemeHelper ThemeHelper, List<Blinds> blinds)
		{
			this.ThemeHelper = ThemeHelper;
            _blinds = blinds;
			_context = context;
			textColor = new Color(ThemeHelper.GetTextColor());
			themeColor = new Color(ThemeHelper.GetThemeColor());
			backgroundColor = new Color(ThemeHelper.GetTileBackgroundColor());
		}

        public override void OnAttachedToRecyclerView(RecyclerView recyclerView)
        {
            base.OnAttachedToRecyclerView(recyclerView);
            mRecyclerView = recyclerView;
        }

        public override int ItemCount => _blinds.Count;

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			var blinds = _blinds[position];
			var myHolder = holder as BlindsHolder;

			myHolder.MainText.Text = blinds.FriendlyName;
			// The position is boxed into Tag and cast back to int in the click handlers. It must
			// be set on every bind because RecyclerView reuses holders for other positions.
			myHolder.ButtonUp.Tag = position;
			myHolder.ButtonStop.Tag = position;
			myHolder.ButtonDown.Tag = position;
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			var holder = new BlindsHolder(LayoutInflater.From(_context).Inflate(Resource.Layout.modal_item_blinds, parent, false));

			// Handlers are attached once per holder, not in OnBindViewHolder, so rebinding a
			// recycled holder never adds a second subscription.
			holder.ButtonUp.Click += OnButtonUpClick;
            holder.ButtonStop.Click += OnButtonStopClick;
            holder.ButtonDown.Click += OnButtonDownClick;
			// A long press maps up to OpenAsync and down to CloseAsync, while a normal click gives
			// UpAsync and DownAsync.
			holder.ButtonUp.LongClick += OnButtonOpenClick;
			holder.ButtonDown.LongClick += OnButtonCloseClick;

            holder.MainText.SetTextColor(themeColor);
            holder.ButtonUpText.SetTextColor(textColor);
            holder.ButtonStopText.SetTextColor(textColor);
            holder.ButtonDownText.SetTextColor(textColor);

			holder.ButtonUp.SetParams(ThemeHelper, Resource.Drawable.ic_blinds_up, true);
			holder.ButtonStop.SetParams(ThemeHelper, Resource.Drawable.ic_blinds_stop, true);
			holder.ButtonDown.SetParams(ThemeHelper, Resource.Drawable.ic_blinds_down, true);

			// The `as` cast gives null when _context is not an Activity, and that null is what
			// PopulateCellConfig receives.
			var cellConfig = ScreenHelper.PopulateCellConfig(_context as Activity);
			var buttonWidth = ScreenHelper.GetNamedButtonSize(cellConfig, _context);


			holder.Container.SetBackgroundColor(backgroundColor);
            // Color is a struct, so setting A changes only this copy and leaves textColor
            // untouched. Alpha 150 of 255 gives a semi-transparent background in the text colour.
            var parentContainerColor = textColor;
            parentContainerColor.A = 150;
			holder.ParentContainer.SetBackgroundColor(parentContainerColor);

			if (!ScreenHelper.IsTablet)
			{
				holder.MainText.SetPadding(0, 4, 0, 4);
			}
			else
			{
				// On tablets the buttons shrink to three quarters of the named size. For example,
				// 120 becomes 120 * 3 / 4 = 90, with integer division applied after the
				// multiplication.
				buttonWidth = ScreenHelper.GetNamedButtonSize(cellConfig, _context) * 3 / 4;
			}

			holder.ButtonUp.ChangeSize(buttonWidth);
			holder.ButtonStop.ChangeSize(buttonWidth);
			holder.ButtonDown.ChangeSize(buttonWidth);

			// set font size based on device
			var screenSizingConfig = ScreenHelper.PopulateScreenSizingConfig(_context);
            holder.MainText.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.SubTitle);
			holder.ButtonUpText.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Body);
            holder.ButtonStopText.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Body);
            holder.ButtonDownText.SetTextSize(Android.Util.ComplexUnitType.Sp, screenSizingConfig.Body);

            return holder;
		}

		void OnButtonUpClick(object sender, System.EventArgs e)
		{
			var myHolder = sender as Views.CircleButtonView;
			int i = (int)myHolder.Tag;
			// The command task is started and not awaited, so the click handler returns at once.
			_blinds[i].UpAsync().ConfigureAwait(false);
		}

        void OnButtonStopClick(object sender, System.EventArgs e)
        {
			var myHolder = sender as Views.CircleButtonView;
			int i = (int)myHolder.Tag;
			_blinds[i].StopAsync().ConfigureAwait(false);
        }

        void OnButtonDownClick(object sender, System.EventArgs e)
        {
			var myHolder = sender as Views.CircleButtonView;
			int i = (int)myHolder.Tag;
			_blinds[i].DownAsync().ConfigureAwait(false);
        }

		void OnButtonOpenClick(object sender, System.EventArgs e)
		{
			var myHolder = sender as Views.CircleButtonView;
			int i = (int)myHolder.Tag;
			_blinds[i].OpenAsync().ConfigureAwait(false);
		}

        void OnButtonCloseClick(object sender, System.EventArgs e)
        {
			var myHolder = sender as Views.CircleButtonView;
			int i = (int)myHolder.Tag;
			_blinds[i].CloseAsync().ConfigureAwait(false);
        }
    }
}
