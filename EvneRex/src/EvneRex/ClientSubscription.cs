/*
 * Pairs a client manager with a count that starts at one when the subscription is created.
 */
namespace EvneRex
{
    internal class ClientSubscription
    {
        public int Count = 1;

        public MultiplexingControllerClientManager Client;

        public ClientSubscription(MultiplexingControllerClientManager client)
        {
            Client = client;
        }
    }
}
