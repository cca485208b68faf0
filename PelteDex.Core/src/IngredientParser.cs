using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Galrador;

using PelteDex.Shared;

namespace PelteDex.Core {
	public static class IngredientParser {
		private static readonly Regex rgxQuantityRange = new Regex(@"\d *- *\d");

		private static readonly Regex rgxSectionHeader = new Regex(@"^\s*--(.+)--\s*$");

		/// <summary>
		/// Parses ingredients written one a line, as ExporterBase.ToPlainText writes them: a line
		/// "--Name--" starts a section, blank lines are skipped.
		/// </summary>
		public static IngredientParseResult ParseFromText(string plainText)
		{
			return ParseFromText(plainText, null);
		}

		public static IngredientParseResult ParseFromText(string plainText, StatusChangedEventHandler logHandler)
		{
			IngredientParseResult result = new IngredientParseResult();
			IRecipeSection section = null;
			string[] lines = plainText.Replace("\r\n", "\n").Split('\n');
			Regex regex = new Regex(@"^\s*\*?#?\s*((?:\d+ )?(?:\d+?/\d{1,2})|(?:\d+\.\d{1,2}?)|(?:\d+))?\s*(?:(drop|tsp|tbsp|teaspoon|tablespoon|ml|l|cup|cups|pint|pinch|g|gram|kg|lb|oz)?\.?s? )?\s*(.*)", RegexOptions.IgnoreCase);

			int sortOrder = -1;
			foreach (string line in lines) {
				if (line.Trim().Length == 0) {
					continue;
				}
				Match header = rgxSectionHeader.Match(line);
				if (header.Success) {
					section = new RecipeSectionBase(string.Empty, header.Groups[1].Value.Trim()) { SortOrder = result.Sections.Count };
					result.Sections.Add(section);
					continue;
				}
				if (section == null) {
					section = new RecipeSectionBase() { SortOrder = result.Sections.Count };
					result.Sections.Add(section);
				}
				Match m = regex.Match(line.Trim());
				if (m.Success) {
					try {
						string units = m.Groups[2].Value.Trim();
						string name = m.Groups[3].Value.Replace("  ", " ").Trim().Trim(';');
						string ingGuid = string.Empty;
						int sortOrderTmp = sortOrder = sortOrder + 1;
						double qty = m.Groups[1].Success ? ParseQuantity(m.Groups[1].Value) : 1;
						IngredientBase ing = new IngredientBase(string.Empty, name, units, ingGuid, qty, sortOrderTmp, section.SectionID);
						section.Ingredients.Add(ing);
					} catch {
						string error = I18nUtils.GetString("Errors", "InvalidIngredientFmt", line);
						result.Errors.Add(error);
						if (logHandler != null) {
							logHandler(new StatusMessage(error, StatusMessage.StatusMessageType.Warning));
						}
					}
				}
			}
			return result;
		}

		public static double ParseQuantity(string qtyString)
		{
			double qty = 0;
			// check for non-fraction format (No quantity is also permissible)
			if (!double.TryParse(qtyString, out qty) && qtyString.Length > 0) {
				// check for quantity range
				Match rgxMatch = rgxQuantityRange.Match(qtyString);
				if (rgxMatch.Success) {
					try {
						string[] array = qtyString.Replace(" ", string.Empty).Split('-');
						double min = Fraction.ToFraction(array[0]).ToDouble();
						double max = Fraction.ToFraction(array[1]).ToDouble();
						qty = (min + max) / 2;
						return qty;
					} catch {
						// this method errors if string contains a non-fraction character
						// in which case, the following code must be used instead
					}
				}

				// proceed to check each part of the qtyString for a fraction, additively
				string[] qtyParts = qtyString.Split(' ');
				foreach (string part in qtyParts) {
					if (part.Length > 0) {
						if (part.Contains('-')) {
							try {
								// get quantity range and average it
								string[] array = part.Split('-');
								double min = Fraction.ToFraction(array[0]).ToDouble();
								double max = Fraction.ToFraction(array[1]).ToDouble();
								qty += (min + max) / 2;
							} catch {
								qty += Fraction.ToFraction(part).ToDouble();
							}
						} else {
							qty += Fraction.ToFraction(part).ToDouble();
						}
					}
				}
			}
			return qty;
		}


	}
}
