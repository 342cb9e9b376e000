// Stand-in for the traffic server and the home controller (TCP line protocol): filled by issue [B].
namespace StandIn.Server
{
    public class ControllerServer
    {
        public static ControllerServer Start(string host, string dataDir) => new ControllerServer();
    }
}
