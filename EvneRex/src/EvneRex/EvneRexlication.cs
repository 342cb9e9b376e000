using System.Text;
using Android.App;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Crashes;
using Veltelio.UnityWebService.Client;
using Syncfusion.Licensing;

namespace EvneRex
{
    [Application(LargeHeap = true)]
    public class EvneRexlication : Application
    {
        #region Constructors

        public EvneRexlication(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        #endregion


        #region Event handlers

        public override void OnCreate()
        {
            base.OnCreate();

#if !DEBUG
            AppCenter.Start("YOUR_APPCENTER_APP_SECRET", typeof(Crashes));
            Crashes.GetErrorAttachments = report =>
            {
                var properties = new StringBuilder();
                var loginId = "n/a";
                var projectId = "n/a";
                var projectName = "n/a";
                var zoneId = "n/a";
                string errorOnRetrievingProperties = null;
                try
                {
                    var login = new LoginManager().GetFirst();
                    if (login != null)
                    {
                        loginId = login.Id;
                        var project = UserProjectsProject.FromJson(login.Serialization);
                        if (project != null)
                        {
                            projectId = project.ProjectId.ToString();
                            projectName = project.Name;
                        }
                    }
                    var profilePreferences = new ProfilePreferences();
                    var lastZoneId = profilePreferences.GetLastZoneId();
                    if (lastZoneId != null)
                        zoneId = lastZoneId;
                }
                catch (System.Exception ex)
                {
                    errorOnRetrievingProperties = ex.ToString();
                }
                properties.Append("Login ID: ");
                properties.AppendLine(loginId);
                properties.Append("Project ID: ");
                properties.AppendLine(projectId);
                properties.Append("Project name: ");
                properties.AppendLine(projectName);
                properties.Append("Zone ID: ");
                properties.AppendLine(zoneId);
                if (errorOnRetrievingProperties != null)
                {
                    properties.AppendLine();
                    properties.AppendLine("Error on getting properties: ");
                    properties.AppendLine(errorOnRetrievingProperties);
                }
                return new[] { ErrorAttachmentLog.AttachmentWithText(properties.ToString(), "properties.txt") };
            };
#endif

            //Syncfusion license
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            Firebase.FirebaseApp.InitializeApp(this);
        }

        #endregion
    }
}
