/*
 * String helpers for building recipe site addresses. They include a hand-written form encoder and
 * decoder, a slug sanitizer that turns separator characters into hyphens, and builders for recipe,
 * category, ingredient search and template links. Each encode, decode and sanitize step is a
 * single Regex.Replace whose MatchEvaluator maps every one-character or percent-escape match to
 * its replacement.
 */
using System;
using System.Text.RegularExpressions;
using Galrador;

namespace PelteDex.Shared
{
    public class UrlHelper
    {
        public static string UrlEncode(String str)
        {
            // The allowed set is ASCII letters, digits and the escaped marks -_.!~*'(). Every
            // other single character matches the negated class and is replaced.
            string s = String.Format("0-9a-zA-Z{0}", System.Text.RegularExpressions.Regex.Escape("-_.!~*'()"));

            return System.Text.RegularExpressions.Regex.Replace(str, String.Format("[^{0}]", s),
                        new MatchEvaluator(EncodeEvaluator));
        }

        public static string EncodeEvaluator(Match match)
        {
            // A space becomes '+'. Any other character becomes '%' plus its UTF-16 code unit in
            // hex, so '/' gives %2F. X2 only pads to at least two digits, so code units above 0xFF
            // give three or four digits.
            if (match.Value == " ")
                return "+";
            else
                return String.Format("%{0:X2}", Convert.ToInt32(match.Value[0]));
        }

        public static string DecodeEvaluator(Match match)
        {
            // Reads the two hex digits after '%' as one character code, so %2F gives '/'.
            return Convert.ToChar(int.Parse(match.Value.Substring(1),
                 System.Globalization.NumberStyles.HexNumber)).ToString();
        }

        public static string UrlDecode(string str)
        {
            // Plus signs become spaces before the escapes are decoded, so an encoded %2B still
            // comes out as a literal '+'.
            return System.Text.RegularExpressions.Regex.Replace(str.Replace('+',
                    ' '), "%[0-9a-fA-F][0-9a-fA-F]",
                        new MatchEvaluator(DecodeEvaluator));
        }

        public static String SanitizationEvaluator(Match match)
        {
            return "-";
        }

        public static String SanitizeUrlComponent(String component)
        {
            // First '+' becomes a space, then each of %, /, @, _, : and space becomes '-', so "Mac
            // & Cheese" gives "Mac-&-Cheese". A null component throws on the Replace call.
            return System.Text.RegularExpressions.Regex.Replace(component.Replace('+',
                    ' '), @"[\%/@_: ]",
                        new MatchEvaluator(SanitizationEvaluator));
        }

        public static String GetViewRecipeUrl(String recipeId)
        {
            return GetViewRecipeUrl(recipeId, null);
        }

        public static String GetViewRecipeUrl(String recipeId, string name)
        {
            // With a non-empty name, the sanitized name is added as a final path segment ending in
            // '/'; otherwise the address ends at the id.
            if (!String.IsNullOrEmpty(name))
                return String.Format("http://recipes.example/recipe/{0}/{1}/", recipeId, SanitizeUrlComponent(name));
            else
                return String.Format("http://recipes.example/recipe/{0}", recipeId);
        }

        public static String GetCategoryUrl(String categoryId)
        {
            return GetCategoryUrl(categoryId, null);
        }

        public static String GetCategoryUrl(String categoryId, String categoryName)
        {
            // Same shape as the recipe address: the sanitized name and a trailing '/' are added
            // only when the name is non-empty.
            if (!String.IsNullOrEmpty(categoryName))
                return String.Format("http://recipes.example/recipecategorycategory/{0}/{1}/", categoryId, SanitizeUrlComponent(categoryName));
            else
                return String.Format("http://recipes.example/recipecategorycategory/{0}", categoryId);
        }

        public static String GetSearchIngredientUrl(String ingredientName)
        {
            // The ingredient name goes through HtmlUtils.UrlEncode rather than this class's
            // UrlEncode, and is not sanitized.
            return String.Format("http://recipes.example/ingredient/{0}", HtmlUtils.UrlEncode(ingredientName));
        }

        public static String GetMoreTemplates()
        {
            return "http://www.templates.example/Templates/";
        }
    }
}
