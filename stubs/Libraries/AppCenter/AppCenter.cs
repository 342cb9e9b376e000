// Stand-in for Microsoft App Center (Microsoft.AppCenter, Microsoft.AppCenter.Crashes): crash
// reports. There is no App Center service here. Start checks the app secret's form as the SDK
// does (a placeholder secret starts nothing); once Crashes is started, an unhandled exception's
// report and the app's attachments go to the error output instead of the service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            if (!Guid.TryParse(appSecret, out _))
            {
                Console.Error.WriteLine("AppCenter: the app secret is invalid; no service was started.");
                return;
            }
            if (services.Contains(typeof(Crashes.Crashes)))
                AppDomain.CurrentDomain.UnhandledException += (sender, e) => Crashes.Crashes.Report(e.ExceptionObject as Exception);
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public delegate IEnumerable<ErrorAttachmentLog> GetErrorAttachmentsCallback(ErrorReport report);

    public class ErrorReport
    {
    }

    public class ErrorAttachmentLog
    {
        private string _text, _fileName;

        public static ErrorAttachmentLog AttachmentWithText(string text, string fileName) =>
            new ErrorAttachmentLog { _text = text, _fileName = fileName };

        public override string ToString() => $"--- {_fileName}\n{_text}";
    }

    public static class Crashes
    {
        public static GetErrorAttachmentsCallback GetErrorAttachments { get; set; }

        internal static void Report(Exception exception)
        {
            var report = new StringBuilder($"AppCenter crash report: {exception}");
            foreach (var attachment in GetErrorAttachments?.Invoke(new ErrorReport()) ?? Enumerable.Empty<ErrorAttachmentLog>())
                report.Append('\n').Append(attachment);
            Console.Error.WriteLine(report);
        }
    }
}
