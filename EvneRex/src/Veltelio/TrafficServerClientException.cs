/*
 * Exception type for this client; it passes its message unchanged to ControllerClientException.
 */
using JsonSubTypes;
using Newtonsoft.Json;
using Veltelio.UnityWebService.Client;

namespace Veltelio
{
    public class TrafficServerClientException : ControllerClientException
    {
        public TrafficServerClientException(string message)
            : base(message)
        { }
    }
}
