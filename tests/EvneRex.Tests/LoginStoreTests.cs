/*
 * Saves a login through one LoginManager, lets that manager be collected, then reads the login
 * back through a new LoginManager to show it was stored and not only held in memory.
 */
using System;
using System.Runtime.CompilerServices;
using Android.App;
using Android.Runtime;
using Veltelio;
using Xunit;

namespace EvneRex.Tests
{
    public class LoginStoreTests
    {
        [Fact]
        public void LoginIsFoundAgainAfterTheRealmIsReopened()
        {
            HostEnvironment.StartApplication(new EvneRexlication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));
            var id = SaveLogin();
            // No Realm is left open on the file, so the next one reads it back, as after a restart.
            GC.Collect();
            GC.WaitForPendingFinalizers();

            var login = new LoginManager().GetFirst();

            Assert.Equal(id.ToString(), login?.Id);
            Assert.Equal("panel-user", login.Username);
        }

        /// <summary>
        /// NoInlining keeps the manager in SaveLogin's own frame, so once it returns nothing in the
        /// test method holds it and GC.Collect can finalize it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Guid SaveLogin()
        {
            var manager = new LoginManager();
            // DeleteAll runs first, so GetFirst can only return the login saved here.
            manager.DeleteAll();
            var token = new Token("localhost", "panel-user", Guid.NewGuid(), "secret", "home", "panel");
            manager.Add(token, null);
            return token.Id;
        }
    }
}
