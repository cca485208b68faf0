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

		public static IEnumerable<IIngredient> ParseFromText(string plainText)
		{
			return ParseFromText(plainText, null);
		}

		public static IEnumerable<IIngredient> ParseFromText(string plainText, StatusChangedEventHandler logHandler)
		{
			List<IIngredient> list = new List<IIngredient>();
			string[] lines = plainText.Replace("\r\n", "\n").Split('\n');
			Regex regex = new Regex(@"^\s*\*?#?\s*((?:\d+ )?(?:\d+?/\d{1,2})|(?:\d+\.\d{1,2}?)|(?:\d+))?\s*(?:(drop|tsp|tbsp|teaspoon|tablespoon|ml|l|cup|cups|pint|pinch|g|gram|kg|lb|oz)?\.?s? )?\s*(.*)", RegexOptions.IgnoreCase);

			int sortOrder = -1;
			foreach (string line in lines) {
				Match m = regex.Match(line.Trim());
				if (m.Success) {
					try {
						string units = m.Groups[2].Value.Trim();
						string name = m.Groups[3].Value.Replace("  ", " ").Trim().Trim(';');
						string ingGuid = string.Empty;
						int sortOrderTmp = sortOrder = sortOrder + 1;
						double qty = m.Groups[1].Success ? ParseQuantity(m.Groups[1].Value) : 1;
						IngredientBase ing = new IngredientBase(string.Empty, name, units, ingGuid, qty, sortOrderTmp, 0);
						list.Add(ing);
					} catch {
						if (logHandler != null) {
							logHandler(new StatusMessage(I18nUtils.GetString("Errors", "InvalidIngredientFmt", line), StatusMessage.StatusMessageType.Warn));
						}
					}
				}
			}
			return list;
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
