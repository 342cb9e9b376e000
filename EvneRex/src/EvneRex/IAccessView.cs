/*
 * Two callbacks: one carries a UserAccessControl value, the other takes nothing.
 */
namespace EvneRex
{
    public interface IAccessView
    {
        void OnUserDetailsClicked(UserAccessControl role);

        void OnUserInviteClicked();
    }
}
