/*
 * Holds a glossary term and its meaning under a numeric ID, writing each property through to the
 * base class and raising PropertyChanged on every change. It can be built from another definition,
 * from a term and meaning pair, or from an XML element with id, term and meaning children.
 */
using System;
using System.Xml.Linq;
using Galrador;
using Shared = PelteDex.Shared;

namespace PelteDex
{
	public class ObservableDefinition : Shared.DefinitionBase, System.ComponentModel.INotifyPropertyChanged
	{
		public override int DefinitionID
		{
			get { return base.DefinitionID; }
			set
			{
				base.DefinitionID = value;
				OnPropertyChanged("DefinitionID");
			}
		}

		public override string Term
		{
			get { return base.Term; }
			set
			{
				base.Term = value;
				OnPropertyChanged("Term");
			}
		}

		public override string Definition
		{
			get { return base.Definition; }
			set
			{
				base.Definition = value;
				OnPropertyChanged("Definition");
			}
		}

		public ObservableDefinition()
			: base()
		{
		}

		public ObservableDefinition(Shared.IDefinition def)
			: this()
		{			
			DefinitionID = def.DefinitionID;
			Term = def.Term;
			Definition = def.Definition;
		}

		/// <summary>
		/// Passes -1 as the DefinitionID.
		/// </summary>
		public ObservableDefinition(string term, string definition)
			: base(-1, term, definition)
		{
		}

		public ObservableDefinition(XElement element)
			: this()
		{
			// A missing child element or an id that is not an integer throws inside this block and
			// is reported as PelteDexException "Invalid Definition". Term and meaning are
			// HTML-decoded as they are read.
			try
			{
				DefinitionID = Convert.ToInt32(element.Element("id").Value);
				Term = HtmlUtils.HtmlDecode(element.Element("term").Value);
				Definition = HtmlUtils.HtmlDecode(element.Element("meaning").Value);
			}
			catch
			{
				throw new Shared.PelteDexException("Invalid Definition");
			}
		}

		public ObservableDefinition Clone()
		{
			// Starts from the term and meaning constructor, which gives an ID of -1, then
			// overwrites DefinitionID with this definition's ID.
			var d = new ObservableDefinition(Term, Definition) { DefinitionID = DefinitionID };
			return d;
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged(string strPropertyName)
		{
			if(PropertyChanged != null)
			    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(strPropertyName));
		}
	}
}
