/*
 * Loads a project through ControllerLink, puts its token and project in ProjectData.Global, starts
 * the application and an activity, and fills an AccessView with roles built from the service's
 * project users and invitations. It then long-presses the first row, confirms the dialog that
 * opens, and waits for the list to lose that row.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using EvneRex.Views;
using Veltelio;
using Xunit;

namespace EvneRex.Tests
{
    public class AccessTests
    {
        [Fact]
        public async Task DeletedUserLeavesTheAccessListOnceTheServiceHasTheEmptiedRoles()
        {
            var (token, project) = await ControllerLink.LoadProjectAsync();
            ProjectData.Global.Token = token;
            ProjectData.Global.Project = project;
            HostEnvironment.StartApplication(new EvneRexlication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            var activity = HostEnvironment.StartActivity(typeof(Activity));
            var webClient = new Veltelio.WebClient(token.Hostname);
            // Users mapped to roles are merged with pending invitations, so the starting count
            // covers both kinds of row.
            var roles = UserAccessControl.ConvertFrom(UserAccessControl.MapProjectRoles(await webClient.GetProjectUsersAsync(token, project.Id)),
                await webClient.GetUserInvitationsAsync(token, project));
            var count = roles.Count;
            var view = new AccessView(activity);
            view.SetParams(new ThemeHelper(activity, ThemeColor.Dark), webClient, roles);

            // The dialog this long press opens is taken as the last one the host holds.
            view.UserList.FindViewHolderForAdapterPosition(0).ItemView.PerformLongClick();
            ((AlertDialog)HostEnvironment.Dialogs.Last()).ClickButton(DialogButtonType.Positive);
            // The wait's result is not checked here; the assertion below fails if it timed out.
            HostEnvironment.RunUntil(() => view.UserList.GetAdapter().ItemCount == count - 1);

            // The row goes only once the service has taken the emptied roles.
            Assert.Equal(count - 1, view.UserList.GetAdapter().ItemCount);
        }
    }
}
