using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Runtime;
using Firebase.Messaging;
using Xunit;

namespace EvneRex.Tests
{
    // A push message that the messaging service hands the app is posted as a notification, and
    // opening it starts the app (the launcher, which goes on to the login screen without a login).
    [Collection("controller link")]
    public class PushNotificationTests
    {
        [Fact]
        public void PushMessageIsPostedAndItsNotificationOpensTheApp()
        {
            HostEnvironment.Reset();
            HostEnvironment.DataDirectory = Path.Combine(Path.GetTempPath(), "evnerex-push-" + Guid.NewGuid());
            HostEnvironment.StartApplication(new EvneRexlication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer));

            new FirebaseNotificationService().OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["message"] = "The garage door is open" }));

            var notification = NotificationManager.Posted.Values.Single(n => n.Text == "The garage door is open");
            notification.ContentIntent.Send();
            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.CurrentActivity is LoginActivity));
            HostEnvironment.Reset();
        }
    }
}
