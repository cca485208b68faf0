using System.Text;
using System.Text.RegularExpressions;
using PelteDex.Shared;

namespace PelteDex.DAL
{
    /// <summary>
    /// Finishes the recipe search SQL that SqLiteDal.GetRecipes builds: counts only the searched
    /// ingredients, each once, and keeps the recipes whose count lies between @minIngredients and
    /// @maxIngredients, adds the sort order and the page (@limit, @offset), and wraps the name,
    /// author and global search terms in the LIKE wildcards of their filter types.
    /// </summary>
    public class SqlArgsModifier
    {
        public string Sql { get; private set; }
        public string RecipeName { get; private set; }
        public string Author { get; private set; }
        public string GlobalSearch { get; private set; }

        public SqlArgsModifier(string sql, RecipeSearchEventArgs e, string ingredients, string sortExpression, int offset, int limit)
        {
            var builder = new StringBuilder(sql);

            if (!string.IsNullOrEmpty(ingredients))
            {
                builder.Replace("LEFT JOIN ingredients i ON i.recipe = r.RecipeID ", "LEFT JOIN ingredients i ON i.recipe = r.RecipeID " + ingredients);
                builder.Append(" GROUP BY r.RecipeID HAVING COUNT(DISTINCT i.Ingredient) BETWEEN @minIngredients AND @maxIngredients ");
            }

            if (!string.IsNullOrWhiteSpace(sortExpression) && Regex.IsMatch(sortExpression, @"^[A-Za-z0-9_\., ]+$"))
            {
                builder.Append(" ORDER BY ").Append(sortExpression);
            }

            if (limit > 0)
            {
                builder.Append(" LIMIT @limit OFFSET @offset");
            }

            Sql = builder.ToString();
            RecipeName = GetLikeValue(e.Name, e.NameFilterType);
            Author = GetLikeValue(e.Author, e.AuthorFilterType);
            GlobalSearch = "%" + (e.GlobalSearch ?? string.Empty).ToLowerInvariant() + "%";
        }

        private static string GetLikeValue(string value, SearchEventArgs.FilterType filterType)
        {
            switch (filterType)
            {
                case SearchEventArgs.FilterType.StartsWith:
                    return value + "%";
                case SearchEventArgs.FilterType.EndsWith:
                    return "%" + value;
                default:
                    return "%" + value + "%";
            }
        }
    }
}
