using System;
using System.Linq;
using System.Text.RegularExpressions;
using PelteDex.Shared.USDA;

namespace PelteDex.Services.USDA
{
    public class USDAUtils
    {
        private static readonly Regex RgxShowLink = new Regex(@"/ndb/foods/show/(\d+)", RegexOptions.CultureInvariant);
        private static readonly Regex RgxCell = new Regex(@"<td[^>]*>(.*?)</td>", RegexOptions.Singleline | RegexOptions.CultureInvariant);
        private static readonly Regex RgxTag = new Regex(@"<[^>]*>", RegexOptions.CultureInvariant);

        /// <summary>
        /// Reads one row of the release 25 foods list (NDB No., description, food group, the first two
        /// linking to the food's page) into a food whose ID is the one that page is shown by. The group
        /// name is turned back into its code; an unknown group leaves the category empty.
        /// </summary>
        public static USDAFood ParseFoodIDStringv25(string rowHtml)
        {
            Match link = RgxShowLink.Match(rowHtml);
            string[] cells = RgxCell.Matches(rowHtml).Cast<Match>()
                .Select(m => RgxTag.Replace(m.Groups[1].Value, string.Empty).Trim())
                .ToArray();
            if (!link.Success || cells.Length < 3)
                throw new FormatException("Not a food row: " + rowHtml);

            string category = USDADatabaseBase.FoodGroupsByID.Where(g => g.Value == cells[2]).Select(g => g.Key).FirstOrDefault();
            return new USDAFood(link.Groups[1].Value, cells[1], category ?? string.Empty);
        }
    }
}
