/*
 * Binds a list of user access entries to RecyclerView rows, each showing the entry's name and,
 * when the row layout has a subtitle, the text for its role. OnCreateViewHolder builds each row
 * once, with themed text sizes, colours and tap handlers. OnBindViewHolder fills a recycled row
 * for a position and stores that position in the item view's Tag, where the handlers read it back.
 * UpdateRoles replaces the whole list and redraws every row.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace EvneRex
{
    /// <summary>
    /// Lists the users and pending invitations with their role. A tap or a long press goes back to
    /// parentDelegate with the row's position.
    /// </summary>
    public class AccessUsersAdapter : RecyclerView.Adapter
    {
        Context _context;
        ThemeHelper ThemeHelper;
        List<UserAccessControl> _roles;
        /// <summary>
        /// Taps and long presses are dropped while this is null, because both handlers call it
        /// through the null-conditional operator.
        /// </summary>
        public IAccessUsersAdapter parentDelegate;

        public AccessUsersAdapter(Context context, ThemeHelper ThemeHelper, List<UserAccessControl> roles)
        {
            _context = context;
            this.ThemeHelper = ThemeHelper;
            _roles = roles;
        }

        public void UpdateRoles(List<UserAccessControl> roles)
        {
            _roles = roles;
            NotifyDataSetChanged();
        }

        /// <summary>
        /// A null list counts as zero rows, so UpdateRoles(null) empties the list without failing.
        /// </summary>
        public override int ItemCount => _roles?.Count ?? 0;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The position comes from RecyclerView and lies within ItemCount, so it is a valid
            // index into the current list.
            var user = _roles[position];
            // Every holder here comes from OnCreateViewHolder, so the cast yields a
            // ListItemHolder.
            var userHolder = holder as ListItemHolder;
            userHolder.Title.Text = user.Name;
            if (userHolder.Subtitle != null)
            {
                // The row layout may have no subtitle view, so the role text is skipped rather
                // than failing.
                userHolder.Subtitle.Text = _context.GetString(GetRoleTextId(user.Role));
            }
            // The handlers read the position from the Tag, so it is renewed on every bind.
            userHolder.ItemView.Tag = position;
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var holder = new ListItemHolder(LayoutInflater.From(_context).Inflate(Resource.Layout.list_item, parent, false));

            // Sizes and colours are applied once per created row, not on each bind; a recycled row
            // keeps them.
            var size = ScreenHelper.PopulateScreenSizingConfig(_context);
            var textColor = new Color(ThemeHelper.GetTextColor());
            holder.Title.SetTextSize(ComplexUnitType.Sp, size.Body);
            holder.Title.SetTextColor(textColor);
            holder.Subtitle?.SetTextSize(ComplexUnitType.Sp, size.Footnote);
            holder.Subtitle?.SetTextColor(textColor);

            // Handlers are attached here, once per holder, because holders are recycled; attaching
            // them in OnBindViewHolder would add another pair on every bind.
            holder.ItemView.Click += (sender, e) => parentDelegate?.OnUserSelected((int)(sender as View).Tag);
            holder.ItemView.LongClick += (sender, e) => parentDelegate?.OnUserLongClick((int)(sender as View).Tag);
            return holder;
        }

        /// <summary>
        /// Pending invitations show the invitation text; other roles show their name.
        /// </summary>
        static int GetRoleTextId(UserRole role)
        {
            // Owner and ResidenceOwner both show the owner text, and Admin and ResidenceAdmin both
            // show the admin text; a role with no case falls to the generic role text.
            switch (role)
            {
                case UserRole.Owner:
                case UserRole.ResidenceOwner:
                    return Resource.String.UserResidenceRoleOwnerText;
                case UserRole.Admin:
                case UserRole.ResidenceAdmin:
                    return Resource.String.RoleAdminText;
                case UserRole.ResidenceResident:
                    return Resource.String.RoleResidentText;
                case UserRole.ResidenceTenant:
                    return Resource.String.RoleTenantText;
                case UserRole.ResidenceGuest:
                    return Resource.String.UserResidenceRoleGuestText;
                case UserRole.Pending:
                    return Resource.String.InviteMessageSent;
                default:
                    return Resource.String.RoleText;
            }
        }
    }
}
