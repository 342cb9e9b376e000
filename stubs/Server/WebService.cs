// Stand-in for the vendor web service (HTTPS, /api/v1/...): filled by issue [C].
namespace StandIn.Server
{
    public class WebService
    {
        public static WebService Start(string host, string dataDir) => new WebService();
    }
}
