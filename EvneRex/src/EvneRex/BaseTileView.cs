/*
 * Tile layout that holds a card, a zone and a modal flag. The flag picks the background color and
 * the card's details icon. The card's settings action is re-raised as ExpandClick, with the tile
 * as sender.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace EvneRex
{
	public class BaseTileView : BasePagerView
	{
		[Bind(Resource.Id.Card)]
		public CardView Card { get; protected set; }

		public string Title
		{
			get { return Card.CardTitle.Text; }
			// Setting the title re-applies the card parameters with the current theme; reading it
			// returns the card's title text.
			set { Card.SetParams(value, Theme); }
		}

		public Boolean IsModal { get; private set; }

		public event EventHandler ExpandClick;

		public Veltelio.Zone Zone { get; private set; }

		public BaseTileView(Context context, int layoutResourceId, ThemeHelper theme, Boolean isModal, Boolean enablePaging, Veltelio.Zone zone) : base(context, layoutResourceId, theme, enablePaging)
		{
			Zone = zone;
			IsModal = isModal;

			if (IsModal)
			{
				this.SetBackgroundColor(Theme.ModalBackgroundColor);
				Card.SetDetailsIcon(context.GetString(Resource.String.FA_EXPAND));
			}
			else
			{
				this.SetBackgroundColor(Theme.TileBackgroundColor);
				Card.SetDetailsIcon(context.GetString(Resource.String.FA_CHEVRON_RIGHT));
			}

			Card.SetSettings(OnExpandClick);
		}

		private void OnExpandClick(Object sender, EventArgs e)
		{
			ExpandClick?.Invoke(this, EventArgs.Empty);
		}
	}
}
