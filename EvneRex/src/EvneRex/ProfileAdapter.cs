/*
 * Backs a RecyclerView of labeled text fields: each row shows one title as the hint of a text
 * input layout and one editable value at the same index. Values start as empty strings and are
 * replaced all at once by SetValues. User edits are written back into the same list that GetValues
 * returns. The first user edit after changesAreMade is cleared raises ItemChanged once, and the
 * owner must reset the flag to rearm it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.TextField;

namespace EvneRex
{
	public class ProfileAdapter : RecyclerView.Adapter
	{
		Context _context;
		List<string> _titles;
		List<string> _values;
		bool _isPasswords;
		/// <summary>
		/// Set on the first user edit and left set; while it is true, further edits still update
		/// values but do not raise ItemChanged again. Only the owner clears it.
		/// </summary>
		internal bool changesAreMade;
		Color textColor;

		public event EventHandler ItemChanged;

		public ProfileAdapter(Context context, List<string> titles, ThemeHelper themeHelper, bool isPasswords = false)
		{
			_isPasswords = isPasswords;
			_titles = titles;
			// One empty value per title, so binding can index _values before SetValues is ever
			// called.
			_values = Enumerable.Repeat("", titles.Count).ToList();
			_context = context;
			textColor = new Color(themeHelper.GetTextColor());
		}

		public void SetValues(List<string> values)
		{
			_values = new List<string>(values);
			NotifyDataSetChanged();
		}

		public List<string> GetValues()
		{
			return _values;
		}

		/// <summary>
		/// Held false while OnBindViewHolder assigns text, so the text-change handler ignores these
		/// updates and only typing counts as a change.
		/// </summary>
		bool _enableItemChanged = false;

		public override int ItemCount
		{
			get { return _titles.Count; }
		}

		public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
		{
			var value = _values[position];
			var title = _titles[position];

			ProfileHolder h = holder as ProfileHolder;
			h.Layout.Hint = title;
			h.Entry.SetTextColor(textColor);
			_enableItemChanged = false;
			h.Entry.Text = value;
			_enableItemChanged = true;
			// The tag carries the row index to the shared text-change handler, because holders are
			// reused across positions.
			h.Entry.Tag = position;

			// The field kind is found by comparing the title to localized strings; zip and phone
			// take priority over the password flag.
			if (_context.GetString(Resource.String.profile_zip) == title)
			{
				h.Entry.InputType = Android.Text.InputTypes.ClassNumber;
			}
			else if (_context.GetString(Resource.String.profile_phone) == title)
			{
				h.Entry.InputType = InputTypes.ClassPhone;
			}
			else if (_isPasswords)
			{
				h.Entry.InputType = InputTypes.ClassText | InputTypes.TextVariationPassword;
			}
			else
			{
				h.Entry.InputType = InputTypes.ClassText;
			}
		}

		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
		{
			View v = LayoutInflater.From(_context)
					.Inflate(Resource.Layout.profile_item, parent, false);

			ProfileHolder vh = new ProfileHolder(v);
			vh.Entry.AfterTextChanged += (sender, e) =>
			{
				if (!_enableItemChanged)
				{
					return;
				}

				bool invokeChanged = !changesAreMade;
				changesAreMade = true;
				// The write-back and the event are deferred to the view's message queue.
				// invokeChanged is captured now, so only the edit that flipped changesAreMade
				// raises the event.
				v.Post(() =>
				{
					if (sender is EditText entry)
					{
						var position = (int)entry.Tag;
						_values[position] = entry.Text;
						if (invokeChanged)
						{
							ItemChanged?.Invoke(this, EventArgs.Empty);
						}
					}
				});
			};

			ScreenSizingConfig config = ScreenHelper.PopulateScreenSizingConfig(_context);
			vh.Entry.SetTextSize(Android.Util.ComplexUnitType.Sp, (float)config.Body);
			return vh;
		}

		private class ProfileHolder : RecyclerView.ViewHolder
		{
			public TextInputEditText Entry { get; private set; }
			public TextInputLayout Layout { get; private set; }

			public ProfileHolder(View view) : base(view)
			{
				Entry = view.FindViewById<TextInputEditText>(Resource.Id.entry);
				Layout = view.FindViewById<TextInputLayout>(Resource.Id.formFieldInput);
			}
		}
	}
}
