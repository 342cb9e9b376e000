/*
 * Builds and tears down a multiplexing controller client for a project. GetClient always creates a
 * traffic-server client, and creates a direct controller client only when the project has a
 * controller. The constructor attaches send-failure logging to both clients and registers only the
 * project's alarm and alarm-countdown objects. Unsubscribe detaches that logging, unsubscribes
 * everything and disconnects; a failure to disconnect is written to the console instead of being
 * thrown.
 */
using System;
using Veltelio;
using Veltelio.UnityWebService.Client;
using static System.Console;

namespace EvneRex
{
    public class MultiplexingControllerClientManager : MultiplexingControllerClient
    {
        public MultiplexingControllerClientManager(Project project, TrafficServerClient trafficServerClient, ControllerClient primaryControllerClient = null)
            : base(trafficServerClient, primaryControllerClient)
        {
            trafficServerClient.FailedToSendMessage += OnSendMessageFailed;
            if (primaryControllerClient != null)
                primaryControllerClient.FailedToSendMessage += OnSendMessageFailed;

            foreach (var pair in project.ControllerObjects)
            {
                // Only the project's Alarm objects and their countdowns are registered with the client.
                if (!(pair.Value is Alarm) && !(pair.Value is Veltelio.AlarmCountdown))
                    continue;

                RegisterObject(pair.Value);
            }
        }

        /// <summary>
        /// Handlers are removed before UnsubscribeAll and Disconnect run, so no logging fires
        /// during teardown. A client whose Value is null is skipped.
        /// </summary>
        public void Unsubscribe()
        {
            var trafficServerClient = TrafficServerClient?.Value;
            if (trafficServerClient != null)
                trafficServerClient.FailedToSendMessage -= OnSendMessageFailed;

            var primaryControllerClient = PrimaryControllerClient?.Value;
            if (primaryControllerClient != null)
                primaryControllerClient.FailedToSendMessage -= OnSendMessageFailed;

            UnsubscribeAll();

            try
            {
                Disconnect();
            }
            catch (Exception ex)
            {
                WriteLine(ex);
            }
        }

        /// <summary>
        /// Builds a tag such as " [OID:&lt;id&gt; &lt;hash&gt;]", using the all-zero Guid text when
        /// operationId is null. The "FailedToSendMessage - " prefix is added only when isFailed is
        /// true. The sender must be a ControllerClient, or the cast throws.
        /// </summary>
        private void OnSendMessageFailed(object sender, string message, string operationId, bool isFailed = false)
        {
            var cmdOperationId = " [OID:" + (operationId ?? "00000000-0000-0000-0000-000000000000") + " " + ((ControllerClient) sender).ClientHash + "]";
            Logger.Debug((isFailed? "FailedToSendMessage - " : "") + cmdOperationId + " >> " + message, DebugOptions.Cmd);
        }

        /// <summary>
        /// The controller is reached at LocalIp unless that is blank, and at PublicIp otherwise, on
        /// port 10023. Code page 1252 comes from CodePagesEncodingProvider because .NET Core does
        /// not include it by default.
        /// </summary>
        public static MultiplexingControllerClientManager GetClient(Project project, string trafficServerHostAddress)
        {
            ControllerClient primaryControllerClient = null;
            if (project.Controller != null)
            {
                primaryControllerClient = new ControllerClient(string.IsNullOrWhiteSpace(project.Controller.LocalIp) ? project.Controller.PublicIp : project.Controller.LocalIp, new[] {10023}, System.Text.CodePagesEncodingProvider.Instance.GetEncoding(1252), false);
            }

            var trafficServerClient = new TrafficServerClient(trafficServerHostAddress);

            return new MultiplexingControllerClientManager(project, trafficServerClient, primaryControllerClient);
        }
    }
}
