// Stand-in for Firebase (Firebase, Firebase.Messaging: the push-message client). There is no
// Firebase server here: the registration token is made on the device and kept in the app's data
// folder until it is deleted; a new token goes to the app's messaging service (OnNewToken), as
// Firebase does. A push message reaches the app when the host hands a RemoteMessage to the
// service's OnMessageReceived, as Android does when one arrives.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.App;
using Android.Content;
using Firebase.Messaging;

namespace Firebase
{
    public class FirebaseApp
    {
        /// <summary>Starts the messaging client, which makes its token on the first start.</summary>
        public static FirebaseApp InitializeApp(Context context)
        {
            FirebaseMessaging.Instance.GetToken();
            return new FirebaseApp();
        }
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessagingService : Service
    {
        public override Android.OS.IBinder OnBind(Intent intent) => null;

        public virtual void OnNewToken(string p0)
        {
        }

        public virtual void OnMessageReceived(RemoteMessage message)
        {
        }
    }

    public class RemoteMessage : Java.Lang.Object
    {
        /// <summary>A message as it arrives, with its data payload.</summary>
        public RemoteMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessaging
    {
        private static readonly object Lock = new object();

        public static FirebaseMessaging Instance { get; } = new FirebaseMessaging();

        private static string TokenFile => Path.Combine(HostEnvironment.DataDirectory, "firebase-messaging-token");

        public Android.Gms.Tasks.Task GetToken()
        {
            string token;
            lock (Lock)
            {
                if (File.Exists(TokenFile))
                    return new Android.Gms.Tasks.Task(File.ReadAllText(TokenFile));
                token = Guid.NewGuid().ToString("N");
                File.WriteAllText(TokenFile, token);
            }
            var serviceType = HostEnvironment.Application?.GetType().Assembly.GetTypes()
                .FirstOrDefault(t => t.IsSubclassOf(typeof(FirebaseMessagingService)));
            if (serviceType != null)
                System.Threading.Tasks.Task.Run(() => ((FirebaseMessagingService)Activator.CreateInstance(serviceType)).OnNewToken(token));
            return new Android.Gms.Tasks.Task(token);
        }

        public Android.Gms.Tasks.Task DeleteToken()
        {
            lock (Lock)
                File.Delete(TokenFile);
            return new Android.Gms.Tasks.Task(null);
        }
    }
}
