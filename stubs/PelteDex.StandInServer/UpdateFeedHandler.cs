using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// The program's update feed at Settings.UpdateURL: /update?app=peltedex&amp;version=A.B.C.D answers
    /// applications/application[@name='PelteDex'] with latest (the asked version with its build number one
    /// higher), link (the download), info (a page about it) and notes (HTML release notes);
    /// /update/PelteDex-VERSION.zip is the download, a zip holding a read-me, and /update/info the page.
    /// </summary>
    public class UpdateFeedHandler : IHostHandler
    {
        private const string FeedPath = "/update";

        public bool Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            if (!path.StartsWith(FeedPath))
                return false;

            string host = WineData.HostOf(context);
            if (path == FeedPath)
            {
                var feed = new XElement("applications");
                if (string.Equals(request.QueryString["app"], "peltedex", StringComparison.OrdinalIgnoreCase))
                {
                    Version current;
                    if (!Version.TryParse(request.QueryString["version"] ?? string.Empty, out current))
                        current = new Version(1, 0, 0, 0);
                    var latest = new Version(current.Major, current.Minor, Math.Max(current.Build, 0) + 1, 0);

                    feed.Add(new XElement("application", new XAttribute("name", "PelteDex"),
                        new XElement("latest", latest.ToString(4)),
                        new XElement("link", string.Format("{0}{1}/PelteDex-{2}.zip", host, FeedPath, latest.ToString(4))),
                        new XElement("info", host + FeedPath + "/info"),
                        new XElement("notes", new XElement("p", "PelteDex " + latest.ToString(4) + " mends faults found in " + current.ToString(4) + "."))));
                }
                StandInServer.Write(context, 200, "text/xml", new XDeclaration("1.0", "utf-8", null) + "\n" + feed);
                return true;
            }

            if (path == FeedPath + "/info")
            {
                StandInServer.Write(context, 200, "text/html", "<html><body><h1>PelteDex updates</h1><p>The newest version is offered by the update feed.</p></body></html>");
                return true;
            }

            string file = Path.GetFileName(path);
            if (!file.StartsWith("PelteDex-") || !file.EndsWith(".zip"))
                return false;

            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                using (var writer = new StreamWriter(zip.CreateEntry("readme.txt").Open(), Encoding.UTF8))
                    writer.Write("{0}: the update the stand-in feed offers.", Path.GetFileNameWithoutExtension(file));
                StandInServer.Write(context, 200, "application/zip", stream.ToArray());
            }
            return true;
        }
    }
}
