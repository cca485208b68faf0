/*
 * Turns one product element of an XML response into a wine record. Text fields are copied
 * directly, price and vintage are parsed leniently, and optional nested sections fill the region,
 * label, category and supplier collections. The XML constructor runs the parameterless one first
 * so the three lists exist before anything is added, and absent optional sections leave those
 * lists empty.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using PelteDex.Shared;

namespace PelteDex.Services.WineCom
{
    public class WineComWine : IServiceWine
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

        public WineComWine()
        {
            Labels = new List<OnlineWineLabel>();
            CategoryNames = new List<string>();
            Suppliers = new List<ISupplier>();
        }

        /// <summary>
        /// Id, Name, Description, Url, PriceRetail and Vintage are read without null checks, so
        /// each must be present in the element.
        /// </summary>
        public WineComWine(XContainer serialized)
            : this()
        {
            this.ID = serialized.Element("Id").Value;
            this.Name = serialized.Element("Name").Value;
            this.Description = serialized.Element("Description").Value;
            this.Url = serialized.Element("Url").Value;

            double cost = 0;
            // Parsing uses the invariant culture and allows thousands separators, so "1,299.50"
            // gives 1299.5; unparseable text leaves BottleCost at 0.
            if (double.TryParse(serialized.Element("PriceRetail").Value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out cost)) {
                this.BottleCost = cost;
            }

            int year = 0;
            // The range check keeps the DateTime constructor from throwing: "2015" becomes 1
            // January 2015, while text that is not a number or falls outside 1 to 9999 leaves
            // Vintage at its default.
            if (int.TryParse(serialized.Element("Vintage").Value, out year) && year >= 1 && year <= 9999) {
                this.Vintage = new DateTime(year, 1, 1);
            }

            XElement appellation = serialized.Element("Appellation");
            if (appellation != null) {
                XElement region = appellation.Element("Region");
                if (region != null) {
                    this.Region = new WineRegionBase { RegionName = region.Element("Name").Value };
                }
            }

            XElement labels = serialized.Element("Labels");
            if (labels != null) {
                foreach (XElement e in labels.Elements("Label")) {
                    var label = new OnlineWineLabel {
                        ID = e.Element("Id").Value,
                        Name = e.Element("Name").Value,
                        Url = e.Element("Url").Value
                    };

                    // Labels with an empty or whitespace Url are skipped.
                    if (!string.IsNullOrWhiteSpace(label.Url)) {
                        this.Labels.Add(label);
                    }
                }
            }

            XElement awards = serialized.Element("ProductAttributes");
            if (awards != null) {
                // Each attribute's Name is added, so duplicates are kept.
                foreach (XElement e in awards.Elements("ProductAttribute")) {
                    this.CategoryNames.Add(e.Element("Name").Value);
                }
            }

            // A vineyard element adds at most one supplier.
            XElement vineyard = serialized.Element("Vineyard");
            if (vineyard != null) {
                var supplier = new SupplierBase {
                    SupplierID = vineyard.Element("Id").Value,
                    Company = vineyard.Element("Name").Value,
                    Url = vineyard.Element("Url").Value
                };

                this.Suppliers.Add(supplier);
            }
        }
    }
}
