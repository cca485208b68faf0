/*
 * Wraps a temperature value and its unit for binding: Value and UnitType write through
 * TemperatureBase and raise PropertyChanged. FromXElement and FromXDocument parse with
 * ToTemperature, SafeParse wraps the result of Core.Extensions.SafeParseTemperature, and Clone
 * gives an observable copy.
 */
using System.ComponentModel;
using System.Xml.Linq;

using PelteDex.Core;
using PelteDex.Shared;

namespace PelteDex
{
	public class ObservableTemperature : TemperatureBase, INotifyPropertyChanged
	{
		public override double Value {
			get { return base.Value; }
			set { base.Value = value; OnPropertyChanged("Value"); }
		}
		
		public override TemperatureTypes UnitType {
			get { return base.UnitType; }
			set { base.UnitType = value; OnPropertyChanged("UnitType"); }
		}

		public ObservableTemperature() : base()
		{ }
		
		public ObservableTemperature(ITemperature temp) : this()
		{
			Value = temp.Value;
			UnitType = temp.UnitType;
		}

		public ObservableTemperature(double value, TemperatureTypes type) : base(value, type)
		{ }
		
		public static ObservableTemperature FromXElement(XElement element)
		{
			// Unlike the other FromXElement methods, this one has no try/catch, so parsing errors
			// reach the caller as they were thrown.
			ITemperature temp = element.ToTemperature();
			return new ObservableTemperature(temp);
		}
		
		public static ObservableTemperature FromXDocument(XDocument doc)
		{
			// Reads only the root element of the document.
			return ObservableTemperature.FromXElement(doc.Root);
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			if (PropertyChanged != null) {
				PropertyChanged (this, new PropertyChangedEventArgs (strPropertyName));
			}
		}
		
		public override ITemperature Clone()
		{
			ObservableTemperature copy = new ObservableTemperature(Value, UnitType);
			return copy;
		}

		/// <summary>
		/// Returns an observable instance by copying Value and UnitType from the ITemperature that
		/// SafeParseTemperature gives.
		/// </summary>
		new public static ITemperature SafeParse(string value)
		{
			ITemperature temp = Core.Extensions.SafeParseTemperature(value);
			return new ObservableTemperature(temp);
		}
	}
}
