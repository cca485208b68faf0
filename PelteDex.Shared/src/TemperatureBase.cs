/*
 * Holds a cooking temperature as a value plus a unit and caches a display string. Setting either
 * property rebuilds that string, converted to the configured display unit when one is set. Static
 * helpers supply unit abbreviations and localized descriptions. XML is read and written as a
 * "temperature" element, and SafeParse turns bad text into an empty temperature.
 */
using System.Globalization;
using System.Xml.Linq;
using System;

namespace PelteDex.Shared
{
	public class TemperatureBase : ITemperature, IPelteDexSerializable
	{
		#region Protected fields
		/// <summary>
		/// Cached text behind DisplayedTemperature, rebuilt by every setter call. A later change to
		/// the display setting shows only after Value or UnitType is set again.
		/// </summary>
		protected string temperatureString = String.Empty;
		private double _value;
		private TemperatureTypes _unitType;
		#endregion

		#region Public properties
		public virtual double Value
		{
			get {
				return _value;
			}
			set {
				_value = value;
				UpdateTemperatureString();
			}
		}
		
		public virtual TemperatureTypes UnitType
		{
			get {
				return _unitType;
			}
			set {
				_unitType = value;
				UpdateTemperatureString();
			}
		}
		
		public virtual string UnitAbbreviation {
			get {
				return GetUnitAbbreviation(UnitType);
			}
		}
		
		public virtual string DisplayedTemperature {
			get {
				return temperatureString;
			}
		}
		
		public virtual string LongDescription {
			get {
				return GetLongDescription(Value, UnitType);
			}
		}
		#endregion
		
		#region Constructors
		public TemperatureBase()
		{
			// With Value at 0, this leaves the display string empty.
			UpdateTemperatureString();
		}

		public TemperatureBase(double value, TemperatureTypes type)
		{
			Value = value;
			UnitType = type;
			
			UpdateTemperatureString();
		}
		#endregion
		
		#region Private methods
		private void UpdateTemperatureString ()
		{
			try {
				this.temperatureString = String.Empty;
				// Zero or negative values give an empty display string.
				if (Value > 0) {
					// Auto keeps the stored unit; any other setting converts the value into that
					// unit before describing it.
					if (SharedConfigurationManager.TemperatureDisplay == TemperatureTypes.Auto) {
						temperatureString = LongDescription;
					} else {
						var temps = TemperatureConverter.Convert(Value, UnitType);
						double result = 0;
						// The converter returns one value per unit, and the configured unit is
						// looked up among them.
						if (temps.TryGetValue(SharedConfigurationManager.TemperatureDisplay, out result)) {
							temperatureString = GetLongDescription(result, SharedConfigurationManager.TemperatureDisplay);
						} else {
							// If the configured unit is missing from the conversion, the raw value
							// and enum name are joined with no space, for example "180Celcius".
							temperatureString = String.Concat(Value, UnitType.ToString());
						}
					}
				} else {
					temperatureString = string.Empty;
				}
			} catch {
				// Any exception falls back to the value and its abbreviation, for example "180ºC".
				temperatureString = String.Concat(Value, GetUnitAbbreviation(UnitType));
			}
		}
		#endregion
		
		public override string ToString()
		{
			// Always uses the stored unit, unlike DisplayedTemperature, which may be converted.
			return LongDescription;
		}
		
		public virtual ITemperature Clone()
		{
			return new TemperatureBase(Value, UnitType);
		}
		
		public static string GetUnitAbbreviation(TemperatureTypes type)
		{
			switch (type) {
			case TemperatureTypes.GasMark:
				return "GM";
			case TemperatureTypes.Fahrenheit:
				// A char plus a string concatenates, so this yields "ºF". Auto and any other
				// unlisted type fall through to Celcius.
				return 'º' + "F";
			case TemperatureTypes.Celcius:
			default:
				return 'º' + "C";
			}
		}
		
		/// <summary>
		/// The value is formatted with the current culture and inserted into a localized template.
		/// A missing template gives an empty string.
		/// </summary>
		public static string GetLongDescription(double value, TemperatureTypes unitType)
		{
			switch (unitType) {
			case TemperatureTypes.GasMark:
				return I18nUtils.GetString("Strings", "Temp_GasMark", value.ToString());
			case TemperatureTypes.Fahrenheit:
				return I18nUtils.GetString("Strings", "Temp_Fahrenheit", value.ToString());
			case TemperatureTypes.Celcius:
			default:
				return I18nUtils.GetString("Strings", "Temp_Celcius", value.ToString());
			}
		}

		public static TemperatureBase FromXElement(XElement element)
		{
			try {
				// The unit is matched to an enum name ignoring case, and the value is read with
				// the invariant culture. Any missing element or bad text becomes
				// PelteDexException.
				return new TemperatureBase(
					Double.Parse(element.Element("value").Value, CultureInfo.InvariantCulture),
					(TemperatureTypes)Enum.Parse(typeof(TemperatureTypes), element.Element("unit").Value, true));
			} catch {
				throw new PelteDexException("Invalid temperature");
			}
		}

		public virtual XElement ToXElement()
		{
			return new XElement("temperature",
				new XElement("value", Value.ToString(CultureInfo.InvariantCulture)),
				new XElement("unit", UnitType.ToString()));
		}

		/// <summary>
		/// Reads a temperature from the XML text ToXElement writes; empty or unreadable text gives
		/// an empty temperature.
		/// </summary>
		public static TemperatureBase SafeParse(string value)
		{
			if (String.IsNullOrWhiteSpace(value)) {
				return new TemperatureBase();
			}
			// Both XML syntax errors and the PelteDexException from FromXElement end in the catch
			// below.
			try {
				return FromXElement(XElement.Parse(value));
			} catch {
				return new TemperatureBase();
			}
		}
	}
}
