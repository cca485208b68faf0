/*
 * Each search reparses wines.xml and matches the term against each wine's name, winery, region,
 * varietal and type. Label requests draw the wine's name on a dark red card for types starting
 * "Red", else beige, or answer 404 for an unknown id.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// The stand-in's wine catalogue (Data/wines.xml), shared by the Snooth and Wine.com stand-ins, and
    /// the bottle label pictures /labels/ID.png they link to.
    /// </summary>
    public class WineData : IHostHandler
    {
        private const string LabelPath = "/labels/";

        public static IEnumerable<XElement> Search(string term)
        {
            return XDocument.Parse(StandInServer.ReadData("wines.xml")).Root.Elements("wine")
                .Where(w => StandInServer.Matches(string.Join(" ", (string)w.Element("name"), (string)w.Attribute("winery"),
                    (string)w.Attribute("region"), (string)w.Attribute("varietal"), (string)w.Attribute("type")), term))
                .ToList();
        }

        public static string HostOf(HttpListenerContext context)
        {
            return context.Request.Url.GetLeftPart(System.UriPartial.Authority);
        }

        public static string LabelUrl(HttpListenerContext context, XElement wine)
        {
            return HostOf(context) + LabelPath + (string)wine.Attribute("id") + ".png";
        }

        /// <summary>
        /// Draws the label of a catalogue wine: its name on a coloured card.
        /// </summary>
        public bool Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (!path.StartsWith(LabelPath))
                return false;

            string id = Path.GetFileNameWithoutExtension(path.Substring(LabelPath.Length));
            XElement wine = Search(string.Empty).FirstOrDefault(w => (string)w.Attribute("id") == id);
            if (wine == null)
            {
                StandInServer.Write(context, 404, "text/plain", "No such label");
                return true;
            }

            using (var label = new Bitmap(160, 220))
            using (Graphics g = Graphics.FromImage(label))
            using (var font = new Font(FontFamily.GenericSerif, 11))
            using (var stream = new MemoryStream())
            {
                g.Clear(((string)wine.Attribute("type")).StartsWith("Red") ? Color.DarkRed : Color.Beige);
                g.DrawString((string)wine.Element("name"), font, Brushes.Black, new RectangleF(10, 60, 140, 100));
                label.Save(stream, ImageFormat.Png);
                StandInServer.Write(context, 200, "image/png", stream.ToArray());
            }
            return true;
        }
    }
}
