/*
 * Parses a composite food ID string into a USDAFood. The string is split on "xyz" into an integer
 * id, an integer type number, and a name that is HTML-decoded and then URI-unescaped.
 */
using Galrador;
using System;

namespace PelteDex.Shared.Nutrition.USDA
{
    public class USDAUtils
    {
        public static USDAFood ParseFoodIDString(string idString)
        {
            string[] sep = { "xyz" };
            string[] pieces = idString.Split(sep, StringSplitOptions.None);
            int id = int.Parse(pieces[0]);
            int typeNum = int.Parse(pieces[1]);
            string name = Uri.UnescapeDataString(HtmlUtils.HtmlDecode(pieces[2]));
            return new USDAFood(id, name, typeNum);
        }
    }
}
