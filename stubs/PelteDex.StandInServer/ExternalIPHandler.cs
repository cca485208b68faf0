using System.Net;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// The page that tells a machine its public address (checkip): /checkip answers the caller's address.
    /// </summary>
    public class ExternalIPHandler : IHostHandler
    {
        public bool Handle(HttpListenerContext context)
        {
            if (context.Request.Url.AbsolutePath != "/checkip")
                return false;

            StandInServer.Write(context, 200, "text/html", string.Format(
                "<html><head><title>Current IP Check</title></head><body>Current IP Address: {0}</body></html>",
                context.Request.RemoteEndPoint.Address));
            return true;
        }
    }
}
