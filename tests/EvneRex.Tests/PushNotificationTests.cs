using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Runtime;
using Firebase.Messaging;
using Xunit;
using static EvneRex.Tests.AppHost;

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
            StartApp("push");

            new FirebaseNotificationService().OnMessageReceived(new RemoteMessage(new Dictionary<string, string> { ["message"] = "The garage door is open" }));

            var notification = NotificationManager.Posted.Values.Single(n => n.Text == "The garage door is open");
            notification.ContentIntent.Send();
            Assert.True(HostEnvironment.RunUntil(() => HostEnvironment.CurrentActivity is LoginActivity));
            HostEnvironment.Reset();
        }
    }
}
