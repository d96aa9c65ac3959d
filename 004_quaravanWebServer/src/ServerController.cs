/*
 * Holds one globally reachable IServerController; each Register call replaces the previously
 * stored controller.
 */
namespace quaravan.WebServer
{
    public static class ServerController
    {
        public static IServerController Controller { get; private set; }

        public static void Register(IServerController controller)
        {
            Controller = controller;
        }
    }
}
