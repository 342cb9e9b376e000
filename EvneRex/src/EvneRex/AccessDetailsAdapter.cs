/*
 * Lists every zone of the current project, indented by depth, with a switch showing whether the
 * wrapped user can reach it; toggling a switch edits that user's access in place.
 * OnCreateViewHolder attaches one change handler per row. That handler finds its zone through the
 * position OnBindViewHolder stores in the switch's Tag. Enabling or disabling one zone can add or
 * remove roles for its parent, siblings and children, so every toggle rebinds the whole list.
 * GetChangedUser returns the same edited object.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.AppCompat.App;
using AndroidX.DrawerLayout.Widget;
using Veltelio.UnityWebService.Client;

namespace EvneRex
{
    public class AccessDetailsAdapter : RecyclerView.Adapter
    {
        Context _context;
        ThemeHelper ThemeHelper;
        UserAccessControl user;
        List<ZoneNavigation> zones;
        int initPaddding;
        /// <summary>
        /// Set for administrator roles; every switch is then dimmed and unclickable, so the access
        /// is shown but cannot be edited here.
        /// </summary>
        bool disabled;

        public AccessDetailsAdapter(Context context, ThemeHelper ThemeHelper, UserAccessControl user)
        {
            this.user = user;
            // Row positions, and the Tag values set in OnBindViewHolder, index into this list,
            // which is taken once at construction.
            zones = ZonesHelper.OrderedZones(Veltelio.ProjectData.Global.Project.Zone, true, false);
            _context = context;
            this.ThemeHelper = ThemeHelper;
            initPaddding = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 10, _context.Resources.DisplayMetrics);

            if (user.Role == UserRole.Admin || user.Role == UserRole.ResidenceAdmin)
            {
                disabled = true;
            }
        }

        public UserAccessControl GetChangedUser()
        {
            // The same instance passed to the constructor, now carrying every role change made
            // through the switches.
            return user;
        }

        public override int ItemCount => zones.Count;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var zoneNav = zones[position];

            var zoneHolder = holder as AccessDetailsHolder;

            zoneHolder.Name.Text = zoneNav.zone.Name;
            // Activated is raised around setting Checked. The CheckedChange handler returns early
            // while it is true, so it ignores this change; otherwise binding a row would add or
            // remove roles.
            zoneHolder.AccessSwitch.Activated = true;
            zoneHolder.AccessSwitch.Checked = user.HasAccessToZone(zoneNav.zone);
            zoneHolder.AccessSwitch.Activated = false;

            // Indent of 25 dp per depth level, so a zone at depth 2 gets 50 dp on the left.
            var margin = (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, zoneNav.depth * 25, _context.Resources.DisplayMetrics);
            (zoneHolder.AccessSwitch.LayoutParameters as LinearLayout.LayoutParams).SetMargins(margin, 0, 0, 0);
            // Holders are reused for other positions, so the handler reads the position from here
            // on each change instead of capturing it.
            zoneHolder.AccessSwitch.Tag = position;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new AccessDetailsHolder(LayoutInflater.From(_context).Inflate(Resource.Layout.surveyCommunicateItemLayout, parent, false));

            var size = ScreenHelper.PopulateScreenSizingConfig(_context);
            holder.Name.SetTextSize(ComplexUnitType.Sp, size.Body);
            var textColor = new Color(ThemeHelper.GetTextColor());
            holder.Name.SetTextColor(textColor);
            holder.AccessSwitch.CheckedChange += (sender, e) =>
            {
                var switchElement = sender as SwitchCompat;
                if (switchElement.Activated)
                    return;

                var position = (int)switchElement.Tag;
                var zoneNav = zones[position];

                if (switchElement.Checked)
                {
                    user.AccessWasEnabled(zoneNav.zone);
                }
                else
                {
                    user.AccessWasDisabled(zoneNav.zone);
                }
                // Rebinds all rows because the user's roles for other zones may have changed as
                // well.
                NotifyDataSetChanged();
            };

            if (disabled)
            {
                holder.AccessSwitch.Alpha = 0.5f;
                holder.AccessSwitch.Clickable = false;
            }
            else
            {
                holder.AccessSwitch.Alpha = 1f;
                holder.AccessSwitch.Clickable = true;
            }

            return holder;
        }

        class AccessDetailsHolder : RecyclerView.ViewHolder
        {
            public AccessDetailsHolder(View view) : base(view)
            {
                Name = view.FindViewById<TextView>(Resource.Id.name);
                AccessSwitch = view.FindViewById<SwitchCompat>(Resource.Id.checkBox);
            }

            public TextView Name { get; private set; }
            public SwitchCompat AccessSwitch { get; private set; }
        }
    }
}
