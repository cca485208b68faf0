/*
 * Builds a wine record from an XML element by reading child elements by name: identity text, a
 * parsed retail price and vintage year, an optional region, web labels, category names and a
 * vineyard supplier. The parameterless constructor creates the three empty lists, and the XML
 * constructor chains to it first so that its loops can append to them. Id, Name, Description, Url,
 * PriceRetail and Vintage are read directly, so a missing one throws, while the Appellation,
 * Labels, ProductAttributes and Vineyard sections are skipped when absent.
 */
using PelteDex.Shared;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace PelteDex.Services {
    public class
        CruveeWine : IServiceWine {
        /// <summary>
        /// Every list starts empty rather than null, so callers and the XML constructor can add to
        /// them straight away.
        /// </summary>
        public CruveeWine() {
            Labels = new List<OnlineWineLabel>();
            CategoryNames = new List<string>();
            Suppliers = new List<ISupplier>();
        }

        public CruveeWine(
            XContainer serialized) : this() {
            ID = serialized.Element
                        ("Id").Value;
            Name = serialized.Element
                        ("Name").Value;
            Description = serialized.Element
                        ("Description").Value;

            Url = serialized.Element("Url")
                        .Value;

            double cost;

            // The price is parsed with the invariant culture, allowing a decimal point, a sign, an
            // exponent and thousands separators, so "1,234.50" gives 1234.5; if parsing fails,
            // BottleCost keeps its default of 0.
            if (double.TryParse
                 (serialized.Element
                     ("PriceRetail").Value,
                  NumberStyles.Float | NumberStyles.AllowThousands,
                  CultureInfo.InvariantCulture, out cost)) {
                BottleCost = cost;
            }

            int vintage;

            // The year is parsed with the current culture and kept only within 1 to 9999, the year
            // range DateTime accepts, so "2015" becomes the first day of that year; any other text
            // leaves Vintage at default(DateTime).
            if (int.TryParse(serialized
                                .Element("Vintage")
                                .Value,
                             out vintage) && vintage >= 1 && vintage <= 9999) {
                Vintage = new DateTime
                                (vintage, 1, 1);
            }

            var appellation = serialized
                                .Element
                                ("Appellation");

            // Region is set only when both Appellation and its Region child exist, and that Region
            // must then have a Name child.
            if (appellation != null) {
                var region = appellation.Element
                                 ("Region");

                if (region != null) {

                    Region = new
                                WineRegionBase {
                                    RegionName =
                                        region
                                            .Element
                                            ("Name")
                                            .Value
                                };
                }
            }

            var labels =
                serialized.Element("Labels");

            if (labels != null) {
                var labelElements = labels
                                        .Elements
                                        ("Label");

                foreach (var element in
                    labelElements) {
                    var label =
                        new OnlineWineLabel
                            {
                                ID =
                                    element.Element
                                    ("Id").Value,
                                Name =
                                    element
                                    .Element
                                    ("Name").Value,
                                Url =
                                    element
                                    .Element
                                    ("Url").Value
                            };

                    // Labels whose Url is empty or whitespace are dropped, but each Label still
                    // needs Id, Name and Url children, or reading Value throws.
                    if (!String.IsNullOrWhiteSpace
                             (label.Url)) {
                        Labels.Add(label);
                    }
                }
            }

            var attributes =
                serialized.Element
                    ("ProductAttributes");

            if (attributes != null) {
                var catElements =
                    attributes.Elements
                        ("ProductAttribute");

                foreach (var element in
                    catElements) {
                    // Every ProductAttribute name is appended in document order, and duplicates
                    // are kept.
                    CategoryNames.Add
                        (
                        element
                            .Element
                            ("Name").Value);
                }
            }

            var vineyard =
                serialized.Element("Vineyard");

            // At most one supplier comes from the XML: the Vineyard element, mapped to SupplierID,
            // Company and Url.
            if (vineyard != null) {
                Suppliers.Add(new
                                SupplierBase {
                                    SupplierID =
                                        vineyard
                                        .Element
                                        ("Id")
                                        .Value,
                                    Company =
                                        vineyard
                                        .Element
                                        ("Name")
                                        .Value,
                                    Url =
                                        vineyard
                                        .Element
                                        ("Url")
                                        .Value
                                }

                                );
            }
        }

        #region Implementation of IWine

        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Zero when the PriceRetail text does not parse.
        /// </summary>
        public double BottleCost { get; set; }

        public IWineRegion Region { get; set; }


        public List<OnlineWineLabel> Labels { get; set;}


        public List<string> CategoryNames { get; set;}


        public List<ISupplier> Suppliers { get; set;}

        public DateTime Vintage { get; set; }

        public string Url { get; set;}

        #endregion
    }
}
