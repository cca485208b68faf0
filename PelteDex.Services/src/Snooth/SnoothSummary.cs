/*
 * Turns one wine element of a Snooth XML response into a summary that SnoothSearch lists and later
 * copies into a wine record. The parsing constructor first runs the default one so the lists
 * exist. It then reads required fields directly and optional ones only when present, keeping
 * defaults when a number fails to parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using PelteDex.Shared;
using Galrador;

using HtmlAgilityPack;
using PelteDex.Core;
using System.Xml.Linq;

namespace PelteDex.Services.Snooth
{
    public class SnoothSummary : IServiceWine
    {

        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double BottleCost { get; set; }

        public IWineRegion Region { get; set; }

        public List<OnlineWineLabel> Labels { get; set; }
        public List<string> CategoryNames { get; set; }
        public List<ISupplier> Suppliers { get; set; }

        public DateTime Vintage { get; set; }
        public string Url { get; set; }
        public bool IsRated { get; set; }
        public int Rating { get; set; }

        #region constructors

        /// <summary>
        /// Lists start empty, never null, so callers can loop over them even when the XML lacks
        /// tags, image or winery.
        /// </summary>
        public SnoothSummary()
        {
            this.Name = string.Empty;
            this.Description = string.Empty;
            this.Labels = new List<OnlineWineLabel>();
            this.CategoryNames = new List<string>();
            this.Suppliers = new List<ISupplier>();
        }

        public SnoothSummary(XContainer serialized)
            : this()
        {
            // code, name, link, price and vintage must be present; a missing one throws on .Value.
            this.ID = serialized.Element("code").Value;
            this.Name = serialized.Element("name").Value;
            this.Url = serialized.Element("link").Value;
            double price = 0;
            int vintage = 0;

            // An unparseable price leaves BottleCost at 0, while "12.99" gives 12.99.
            if (double.TryParse(serialized.Element("price").Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out price))
            {
                this.BottleCost = price;
            }

            // A vintage of "2005" becomes 1 January 2005; text that is not a number leaves the
            // default DateTime.
            if (int.TryParse(serialized.Element("vintage").Value, out vintage) && vintage >= 1 && vintage <= 9999)
            {
                this.Vintage = new DateTime(vintage, 1, 1);
            }

            var snoothranke = serialized.Element("snoothrank");
            if (snoothranke != null)
            {
                int nsr = 0;
                // IsRated is set only when snoothrank parses as an integer.
                if (int.TryParse(snoothranke.Value, out nsr))
                {
                    this.IsRated = true;
                    this.Rating = nsr;
                }
            }

            var wineimage = serialized.Element("image");
            if (wineimage != null)
            {
                try
                {
                    // An empty or whitespace image adds no label.
                    if (!string.IsNullOrWhiteSpace(wineimage.Value))
                        this.Labels.Add(new OnlineWineLabel { Url = wineimage.Value });
                }
                catch
                {

                }
            }

            var tags = serialized.Element("tags");
            if (tags != null)
            {
                // Empty pieces are dropped and each tag is trimmed: "Red, Dry,," yields Red and
                // Dry.
                var splited = tags.Value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var s in splited)
                {
                    this.CategoryNames.Add(s.Trim());
                }
            }

            var region = serialized.Element("region");
            if (region != null)
            {
                // The region text is HTML-decoded before it is stored.
                this.Region = new WineRegionBase { RegionName = HtmlUtils.HtmlDecode(region.Value) };
            }

            var winery = serialized.Element("winery");
            if (winery != null)
            {


                // winery_id must accompany winery, or .Value throws.
                this.Suppliers.Add(new SupplierBase
                {
                    SupplierID = serialized.Element("winery_id").Value,
                    Company = winery.Value
                });

            }
        }

        #endregion
    }
}
