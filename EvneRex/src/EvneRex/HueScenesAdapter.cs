/*
 * Adapter that shows each Hue scene as a button labelled with its name and re-raises button clicks
 * as ItemClick. The sender passed on is the button itself, whose Tag holds the row position from
 * the last bind, so subscribers can look up the scene in Items.
 */
using System;
using Android.Content;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Android.Widget;
using Veltelio;
using EvneRex.Views;

namespace EvneRex
{
    public class HueScenesAdapter : BaseListAdapter<HueScene>
    {
        #region Events

        public event EventHandler ItemClick;

        #endregion

        #region Constructor

        public HueScenesAdapter(Context context, ThemeHelper theme) : base(context, theme)
        {
        }

        #endregion

        void OnButtonClick(object sender, EventArgs e)
        {
            ItemClick?.Invoke(sender, e);
        }

        #region Overrides

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var itemHolder = holder as HueSceneItemHolder;

            var hueScene = Items[position];

            // Store position
            itemHolder.Button.Tag = position;

            itemHolder.Button.SetParams(hueScene.Name, Theme);
        }

        /// <summary>
        /// The click handler is attached once per holder, and each button's height is set to half
        /// of the named button size computed from the screen's cell configuration.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var view = LayoutInflater.From(Context).Inflate(Resource.Layout.hue_scene_list_item, parent, false);

            var itemHolder = new HueSceneItemHolder(view);

            itemHolder.Button.Click += OnButtonClick;

            var buttonSize = ScreenHelper.GetNamedButtonSize(ScreenHelper.PopulateCellConfig(Context), Context) / 2;
            itemHolder.Button.LayoutParameters.Height = buttonSize;

            return itemHolder;
        }

        #endregion
    }
}
