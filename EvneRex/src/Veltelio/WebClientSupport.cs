using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Veltelio
{
    /// <summary>
    /// Support tickets of the signed-in user, sent to the helpdesk through the web service
    /// (https://{host}/api/v1/support/...), with the user's token.
    /// </summary>
    public partial class WebClient
    {
        /// <summary>The helpdesk's ticket form fields (JSON list of FreshdeskField) and the answer's status.</summary>
        public static Task<Tuple<string, HttpStatusCode>> FetchVeltelioFreshdeskTicketFields() =>
            SupportAsync(HttpMethod.Get, "ticketfields", null);

        /// <summary>The custom fields of the form ("cf_..."), by name, with their labels.</summary>
        public static Dictionary<string, string> GetValuesFromFreshdeskFields(List<FreshdeskField> fields) =>
            (fields ?? new List<FreshdeskField>()).Where(f => f.Name?.StartsWith("cf_") == true)
                .GroupBy(f => f.Name).ToDictionary(g => g.Key, g => g.First().Label);

        /// <summary>
        /// Sends a ticket with the log attached; the form's custom fields are filled from the app
        /// information of the same name.
        /// </summary>
        public static Task<Tuple<string, HttpStatusCode>> CreateVeltelioFreshdeskTicketWithAttachmentAndCustomFields(
            string description, string subject, string email, string[] logLines,
            Dictionary<string, string> freshdeskFields, Dictionary<string, string> appInfo)
        {
            var customFields = freshdeskFields.Keys.Where(appInfo.ContainsKey).ToDictionary(k => k, k => appInfo[k]);
            return SupportAsync(HttpMethod.Post, "tickets", new
            {
                description,
                subject,
                email,
                custom_fields = customFields,
                attachments = new[] { new { name = "log.txt", content = string.Join("\n", logLines ?? new string[0]) } }
            });
        }

        private static async Task<Tuple<string, HttpStatusCode>> SupportAsync(HttpMethod method, string path, object body)
        {
            var token = ProjectData.Global.Token;
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(method, "https://" + token.Hostname + "/api/v1/support/" + path))
            {
                request.Headers.Authorization = TokenAuthorization(token);
                if (body != null)
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                using (var response = await client.SendAsync(request).ConfigureAwait(false))
                    return Tuple.Create(await response.Content.ReadAsStringAsync().ConfigureAwait(false), response.StatusCode);
            }
        }
    }
}
