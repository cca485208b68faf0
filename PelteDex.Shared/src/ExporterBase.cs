/*
 * Renders a recipe as CRLF-delimited plain text. The output runs in this order: title, then an
 * optional author and URL line, categories, preheat, servings, description, an ingredients block
 * built by the section overload, and directions. The section overload writes each section that has
 * ingredients as a "--name--" header followed by one line per ingredient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galrador;

namespace PelteDex.Shared
{
	public class ExporterBase
	{
		public static string ToPlainText(RecipeBase recipe){
			var sbOut = new System.Text.StringBuilder(recipe.Name).Append("\r\n");
			if (!String.IsNullOrEmpty(recipe.Author)) {
				sbOut.AppendFormat("By {0}", recipe.Author);
			}
			if (!String.IsNullOrEmpty(recipe.Url)) {
				sbOut.AppendFormat(", {0}", recipe.Url);
			}
			sbOut.Append("\r\n\r\n");
			sbOut.AppendFormat("Categories: {0}\r\n",
				recipe.Categories.Any() ? Utils.Implode(recipe.Categories.Select(c => c.Name), ", ", true, " and ") : "None");
			sbOut.AppendFormat("Oven preheat: {0}\r\n",
				recipe.Preheat.UnitType == TemperatureTypes.Auto ? "Not required" : recipe.Preheat.LongDescription);

			if (recipe.Servings > 0) {
				sbOut.AppendFormat("Serves: {0}\r\n", recipe.Servings);
			}

			if (!String.IsNullOrEmpty(recipe.Description)) {
				sbOut.Append(recipe.Description).Append("\r\n\r\n");
			}

			// Passing false makes the condition at the header check always true, so section
			// headers always appear here, even for a single section.
			sbOut.Append("----Ingredients----\r\n").Append(ToPlainText(recipe.Sections, false)).Append("\r\n");

			if (!String.IsNullOrEmpty(recipe.Directions)) {
				sbOut.Append(recipe.Directions).Append("\r\n\r\n");
			}

			return sbOut.ToString();
		}

		public static string ToPlainText(IList<IRecipeSection> sections) {
			return ToPlainText(sections, true);
		}

		public static string ToPlainText(IList<IRecipeSection> sections, bool omitFirstSectionHeader) {
			var sb = new System.Text.StringBuilder();
			foreach (var section in sections)
			{
				if (section.Ingredients.Any())
				{
					// Separates sections with a blank line only once something has been written,
					// so skipped empty sections leave no gap.
					if (sb.Length > 0) {
						sb.AppendLine();
					}

					// With omission on, one section gets no header while two or more all get one;
					// Count includes sections with no ingredients.
					if (!omitFirstSectionHeader || sections.Count > 1)
					{
						sb.AppendFormat("--{0}--\r\n", section.Name);
					}

					foreach (var ingredient in section.Ingredients)
					{
						// The comment is appended directly after the name with no space, e.g. "2
						// cups flour(sifted)".
						sb.AppendFormat("{0} {1} {2}{3}\r\n",
							ingredient.Quantity,
							ingredient.Measurement,
							ingredient.Name,
							String.IsNullOrEmpty(ingredient.Comment)
								? String.Empty : '(' + ingredient.Comment + ')');
					}
				}

			}
			return sb.ToString();
		}
	} // End ExporterBase
}
