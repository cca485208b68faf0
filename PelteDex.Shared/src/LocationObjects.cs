/*
 * Defines two named place records. LocationBase is a geographic location with contact details and
 * a seven-day opening-time table, and it round-trips through JSON via SerializationHelper.
 * CellarLocationBase is a named partition that holds a cellar layout, and it round-trips through a
 * "location" XML element. Each type has a default constructor that assigns a new identifier from
 * Utils.GenID and fills empty strings, a field-by-field constructor chained onto it, a copy
 * constructor and a Clone. Both order by lower-cased name with a hash-code tie-break, and
 * CellarLocationComparer sorts cellar locations by name with nulls last.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;
using System.Xml.Linq;
using PelteDex.Shared;
using Galrador;

namespace PelteDex.Shared
{
    /// <summary>
    /// Initialises a new instance of a geographic location with generated GUID identifier.
    /// </summary>
    [Serializable]
    public class LocationBase : ILocation
    {
        public virtual int RowIndex { get; set; }
        [DataMember]
        public virtual string LocationID { get; set; }
        /// <summary>
        /// Alias for LocationID; setting either one changes the value both return.
        /// </summary>
        public string ItemID { get { return LocationID; } set { LocationID = value; } }
        [DataMember]
        public virtual string Name { get; set; }
        [DataMember]
        public virtual string Description { get; set; }
        [DataMember]
        public virtual string Url { get; set; }
        [DataMember]
        public virtual string Phone { get; set; }
        [DataMember]
        public virtual string Email { get; set; }
        [DataMember]
        public virtual double Latitude { get; set; }
        [DataMember]
        public virtual double Longitude { get; set; }
        [DataMember]
        public virtual string Address { get; set; }
        [DataMember]
        public virtual string County { get; set; }
        [DataMember]
        public virtual string Country { get; set; }
        [DataMember]
        public virtual string PostCode { get; set; }
        /// <summary>
        /// Unlike the other stored properties, OpeningTimes has no DataMember attribute.
        /// </summary>
        public virtual IDictionary<DayOfWeek, OpeningTime> OpeningTimes { get; set; }
        [DataMember]
        public virtual string Image_Url { get; set; }

        /// <summary>
        /// Only Name, Description, Url and Country start as empty strings; Address, County,
        /// PostCode, Phone, Email and Image_Url are left null. OpeningTimes gets a default
        /// OpeningTime for each of the seven days, so a lookup by any DayOfWeek finds a key.
        /// </summary>
        public LocationBase()
        {
            LocationID = Utils.GenID(true);
            Name = String.Empty;
            Description = String.Empty;
            Url = String.Empty;
            Country = String.Empty;

            OpeningTimes = new Dictionary<DayOfWeek, OpeningTime>()
                {
                    { DayOfWeek.Monday, new OpeningTime() },
                    { DayOfWeek.Tuesday, new OpeningTime() },
                    { DayOfWeek.Wednesday, new OpeningTime() },
                    { DayOfWeek.Thursday, new OpeningTime() },
                    { DayOfWeek.Friday, new OpeningTime() },
                    { DayOfWeek.Saturday, new OpeningTime() },
                    { DayOfWeek.Sunday, new OpeningTime() }
                };
        }

        /// <summary>
        /// Chaining to the default constructor keeps the seven default OpeningTimes entries; Phone,
        /// Email and Image_Url stay null.
        /// </summary>
        public LocationBase(string locationId, string name, string description, string url, double lat, double longitude, string address, string county, string country, string postCode)
            : this()
        {
            LocationID = locationId;
            Name = name;
            Description = description;
            Url = url;
            Latitude = lat;
            Longitude = longitude;
            Address = address;
            County = county;
            PostCode = postCode;
            Country = country;
        }

        /// <summary>
        /// Copies the same ten values as the field constructor. RowIndex, Phone, Email, Image_Url
        /// and OpeningTimes are not taken from loc, so the result has default opening times; Clone
        /// is the path that copies those extra fields.
        /// </summary>
        public LocationBase(ILocation loc)
            : this()
        {
            LocationID = loc.LocationID;
            Name = loc.Name;
            Description = loc.Description;
            Url = loc.Url;
            Latitude = loc.Latitude;
            Longitude = loc.Longitude;
            Address = loc.Address;
            County = loc.County;
            PostCode = loc.PostCode;
            Country = loc.Country;
        }

        public override string ToString()
        {
            return Name;
        }

        #region Serialisation

        /// <summary>
        /// Unlike the copy constructor, this also carries RowIndex, Phone, Email and Image_Url.
        /// OpeningTimes becomes a new dictionary with the same keys and values, so adding or
        /// removing a day on the clone leaves the original's dictionary alone. A null table stays
        /// null.
        /// </summary>
        public virtual ILocation Clone()
        {
            LocationBase loc = new LocationBase(LocationID, Name, Description, Url, Latitude, Longitude, Address, County, Country, PostCode);
            loc.RowIndex = RowIndex;
            loc.Phone = Phone;
            loc.Email = Email;
            loc.Image_Url = Image_Url;
            loc.OpeningTimes = OpeningTimes == null ? null : new Dictionary<DayOfWeek, OpeningTime>(OpeningTimes);
            return loc;
        }

        /// <summary>
        /// Deserialises a location to a new instance.
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static LocationBase FromJSON(string json)
        {
            // Any deserialisation failure, whatever its cause, surfaces as
            // PelteDexException("Invalid location").
            try
            {
                return SerializationHelper.Deserialise<LocationBase>(json);
            }
            catch
            {
                throw new PelteDexException("Invalid location");
            }
        }

        /// <summary>
        /// Serialises the object to a string.
        /// </summary>
        /// <returns>String containing serialised location.</returns>
        public virtual string ToJSON()
        {
            return SerializationHelper.Serialize(this);
        }

        #endregion Serialisation

        #region IComparable Implementation

        /// <summary>
        /// Orders by name lower-cased with the invariant culture. A null or non-ILocation argument
        /// returns 1, and equal names fall back to hash codes, which gives 0 for the same instance.
        /// </summary>
        public int CompareTo(object obj)
        {
            ILocation loc = obj as ILocation;
            if (loc == null)
            {
                return 1;
            }

            int temp = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(loc.Name.ToLower(CultureInfo.InvariantCulture));
            if (temp != 0)
            {
                return temp;
            }
            else
            {
                return GetHashCode().CompareTo(obj.GetHashCode());
            }
        }

        public int CompareTo(ILocation other)
        {
            if (other == null)
            {
                return 1;
            }

            int temp = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(other.Name.ToLower(CultureInfo.InvariantCulture));
            if (temp != 0)
            {
                return temp;
            }
            else
            {
                return GetHashCode().CompareTo(other.GetHashCode());
            }
        }

        #endregion IComparable Implementation
    }

    /// <summary>
    /// Initialises a new instance of a cellar location, i.e. partition with generated GUID identifier.
    /// </summary>
    public class CellarLocationBase : ICellarLocation, IPelteDexSerializable
    {
        public virtual int RowIndex { get; set; }
        public virtual string LocationID { get; set; }
        /// <summary>
        /// Layout starts null, and only the copy constructor and Clone set it.
        /// </summary>
        public virtual ICellarLayout Layout { get; set; }
        public virtual string Name { get; set; }
        public virtual string Description { get; set; }

        public CellarLocationBase()
        {
            LocationID = Utils.GenID(true);
            Name = String.Empty;
            Description = String.Empty;
        }

        public CellarLocationBase(string locationId, string name, string description)
            : this()
        {
            LocationID = locationId;
            Name = name;
            Description = description;
        }

        /// <summary>
        /// Unlike Clone, this copies RowIndex too. Layout is cloned rather than shared, and a null
        /// layout stays null.
        /// </summary>
        protected CellarLocationBase(ICellarLocation location)
            : this()
        {
            RowIndex = location.RowIndex;
            LocationID = location.LocationID;
            Name = location.Name;
            Description = location.Description;
            Layout = location.Layout == null ? null : location.Layout.Clone();
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Goes through the public constructor, so RowIndex stays 0 on the copy. The layout is
        /// cloned, not shared.
        /// </summary>
        public virtual ICellarLocation Clone()
        {
            ICellarLocation loc = new CellarLocationBase(LocationID, Name, Description);
            loc.Layout = Layout == null ? null : Layout.Clone();
            return loc;
        }

        /// <summary>
        /// Deserialises an XML element as a cellar.
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static CellarLocationBase FromXElement(XElement element)
        {
            // A missing id, name or description element throws on .Value and is reported as
            // PelteDexException("Invalid location"). The layout element is passed to
            // CellarLayoutBase.FromXElement as it is found.
            try
            {
                CellarLocationBase wine = new CellarLocationBase
                {
                    LocationID = HtmlUtils.HtmlDecode(element.Element("id").Value),
                    Name = HtmlUtils.HtmlDecode(element.Element("name").Value),
                    Description = HtmlUtils.HtmlDecode(element.Element("description").Value),
                    Layout = CellarLayoutBase.FromXElement(element.Element("layout")),
                };
                return wine;
            }
            catch
            {
                throw new PelteDexException("Invalid location");
            }
        }

        /// <summary>
        /// Writes id, name and description, followed by whatever element the layout produces.
        /// Layout is cast to CellarLayoutBase, so another ICellarLayout implementation throws
        /// InvalidCastException; nothing is caught here, so failures reach the caller.
        /// </summary>
        public virtual XElement ToXElement()
        {
            // Serialise
            XElement _element = new XElement("location",
                    new XElement("id", HtmlUtils.HtmlEncode(LocationID.ToString())),
                    new XElement("name", HtmlUtils.HtmlEncode(Name)),
                    new XElement("description", HtmlUtils.HtmlEncode(Description)),
                    ((CellarLayoutBase)Layout).ToXElement()
                    );

            return _element;
        }

        #region IComparable Implementation

        /// <summary>
        /// Uses the same ordering as LocationBase: a non-ICellarLocation or null argument returns
        /// 1, names are compared lower-cased, and equal names fall back to hash codes.
        /// </summary>
        public int CompareTo(object obj)
        {
            ICellarLocation loc = obj as ICellarLocation;
            if (loc == null)
            {
                return 1;
            }

            int temp = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(loc.Name.ToLower(CultureInfo.InvariantCulture));
            if (temp != 0)
            {
                return temp;
            }
            else
            {
                return GetHashCode().CompareTo(obj.GetHashCode());
            }
        }

        public int CompareTo(ICellarLocation other)
        {
            if (other == null)
            {
                return 1;
            }

            int temp = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(other.Name.ToLower(CultureInfo.InvariantCulture));
            if (temp != 0)
            {
                return temp;
            }
            else
            {
                return GetHashCode().CompareTo(other.GetHashCode());
            }
        }

        #endregion IComparable Implementation
    }

    public class CellarLocationComparer : IComparer<ICellarLocation>
    {
        #region IComparer Members

        /// <summary>
        /// When both are present, names are compared case-insensitively with the invariant culture.
        /// Nulls sort last: Compare(null, loc) is 1, Compare(loc, null) is -1, and two nulls are
        /// equal. The final -1 is reached only after a logged exception.
        /// </summary>
        public int Compare(ICellarLocation x, ICellarLocation y)
        {
            if (x != null && y != null)
            {
                try
                {
                    return String.Compare(x.Name, y.Name, true, CultureInfo.InvariantCulture);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            if (x == null)
                return y == null ? 0 : 1;
            if (y == null)
                return -1;
            return -1;
        }

        #endregion IComparer Members
    }
}
