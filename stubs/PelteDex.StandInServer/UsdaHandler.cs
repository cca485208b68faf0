using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// The USDA nutrient database pages (ndb.nal.usda.gov, release 25 layout): the food search list
    /// /ndb/search/list?qlookup=TERM&amp;fg=GROUP&amp;offset=N&amp;max=N and the food page /ndb/foods/show/ID,
    /// whose table lists each nutrient per 100 g and per household measure.
    /// </summary>
    public class UsdaHandler : IHostHandler
    {
        private const string ShowPath = "/ndb/foods/show/";
        private readonly UsdaData data = UsdaData.Load();

        public bool Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            if (path == "/ndb/search/list")
                StandInServer.Write(context, 200, "text/html", SearchList(context.Request));
            else if (path.StartsWith(ShowPath))
            {
                string page = FoodPage(path.Substring(ShowPath.Length));
                StandInServer.Write(context, page == null ? 404 : 200, "text/html", page ?? "No such food");
            }
            else
                return false;
            return true;
        }

        private string SearchList(HttpListenerRequest request)
        {
            string term = request.QueryString["qlookup"] ?? string.Empty;
            // a group the database does not hold (such as "All Food Groups") filters nothing
            string group = request.QueryString["fg"];
            if (!data.Tables["FD_GROUP"].Any(g => g[1] == group))
                group = null;
            int max = StandInServer.IntParam(request, "max", 25);
            int offset = StandInServer.IntParam(request, "offset", 0);

            var foods = data.Tables["FOOD_DES"]
                .Where(f => StandInServer.Matches(f[2], term))
                .Where(f => string.IsNullOrEmpty(group) || data.GroupName(f[1]) == group)
                .ToList();

            string query = string.Format("fg={0}&amp;man=&amp;lfacet=&amp;format=&amp;count=&amp;max={1}&amp;offset=&amp;sort=&amp;qlookup={2}",
                HttpUtility.UrlEncode(group), max, HttpUtility.UrlEncode(term));
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html>\n<html>\n<head><title>Foods List</title></head>\n<body class=\"yui-skin-sam\">\n")
                .Append("<div id='site-slogan'>National Nutrient Database for Standard Reference<br>Release 25</div>\n")
                .Append("<div class=\"list\">\n<table>\n<thead>\n<tr>\n<th>NDB No.</th>\n<th>Description</th>\n<th>Food Group</th>\n</tr>\n</thead>\n<tbody>\n");
            int row = 0;
            foreach (string[] food in foods.Skip(offset).Take(max))
            {
                string link = string.Format("{0}{1}?{2}", ShowPath, food[0], query);
                html.AppendFormat("<tr class=\"{0}\">\n<td><a href=\"{1}\" title=\"Click to view reports for this food\">{2}</a></td>\n", row++ % 2 == 0 ? "odd" : "even", link, food[0])
                    .AppendFormat("<td>\n<a href=\"{0}\" title=\"Click to view reports for this food\">{1}</a>\n</td>\n", link, Text(food[2]))
                    .AppendFormat("<td>{0}</td>\n</tr>\n", Text(data.GroupName(food[1])));
            }
            html.Append("</tbody>\n</table>\n</div>\n<div class=\"paginateButtons\">\n");
            for (int page = 0; page * max < foods.Count; page++)
            {
                if (page * max == offset)
                    html.AppendFormat("<span class=\"currentStep\">{0}</span>", page + 1);
                else
                    html.AppendFormat("<a href=\"/ndb/search/list?{0}&amp;offset={1}\" class=\"step\">{2}</a>", query, page * max, page + 1);
            }
            return html.Append("\n</div>\n</body>\n</html>\n").ToString();
        }

        /// <summary>
        /// Escapes text as the pages do: ampersands and angle brackets, not quotes.
        /// </summary>
        private static string Text(string text)
        {
            return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        private string FoodPage(string id)
        {
            string[] food = data.Tables["FOOD_DES"].FirstOrDefault(f => f[0] == id);
            if (food == null)
                return null;

            var weights = data.Tables["WEIGHT"].Where(w => w[0] == id).ToList();
            var html = new StringBuilder();
            html.Append("<!DOCTYPE html>\n<html>\n<head><title>Show Foods</title></head>\n<body class=\"yui-skin-sam\">\n")
                .AppendFormat("<table style=\"border:none;margin-left:250px;\"><tr><td>Nutrient data for: {0}, {1}</td></tr></table>\n", food[0], Text(food[2]))
                .Append("<form action=\"/ndb/foods/show\" method=\"post\">\n<div class=\"nutlist\">\n<table>\n<thead>\n")
                .Append("<th style=\"vertical-align:middle\">Nutrient</th>\n<th style=\"vertical-align:middle\" >Unit</th>\n")
                .Append("<th style=\"vertical-align:middle\"><input type=\"text\" name=\"Qv\" maxlength=\"5\" value=\"1\" id=\"Qv\" /><br/>Value per 100.0g</th>\n");
            foreach (string[] w in weights)
            {
                html.AppendFormat("<th style=\"width:130px;line-height:1.2em;text-align:center\">\n<input type=\"text\" name=\"Q{0}\" maxlength=\"5\" value=\"{1}\" id=\"Q{0}\" />\n<br>\n{2}\n<br>{3}g\n<!--\n-->\n</th>\n",
                    w[1], w[2], Text(w[3]), w[4]);
            }
            // Every nutrient row goes under this single "Proximates" heading, whereas the public
            // NDB food report splits its nutrients under several group headings (proximates,
            // minerals, vitamins, lipids and others).
            html.AppendFormat("</thead>\n<tbody>\n<tr class=\"even\" >\n<td style=\"font-weight:bold\" colspan=\"{0}\" bgcolor=\"#dddddd\" >Proximates</td>\n</tr>\n", weights.Count + 3);

            int row = 0;
            foreach (string[] nutrient in data.Tables["NUTR_DEF"])
            {
                string[] value = data.Tables["NUT_DATA"].FirstOrDefault(n => n[0] == id && n[1] == nutrient[0]);
                if (value == null)
                    continue;
                double per100g = UsdaData.Number(value[2]);
                html.AppendFormat("<tr class=\"{0}\">\n<td >{1}\n</td>\n<td style=\"text-align:center;\">{2}</td>\n<td style=\"text-align:right;\">{3}</td>\n",
                    row++ % 2 == 0 ? "odd" : "even", Text(nutrient[2]), nutrient[1], per100g.ToString(CultureInfo.InvariantCulture));
                foreach (string[] w in weights)
                {
                    double grams = UsdaData.Number(w[4]);
                    html.AppendFormat("<td style=\"text-align:right;\">{0}</td>\n", Math.Round(per100g * grams / 100, 2).ToString(CultureInfo.InvariantCulture));
                }
                html.Append("</tr>\n");
            }
            return html.Append("</tbody>\n</table>\n</div>\n</form>\n</body>\n</html>\n").ToString();
        }
    }
}
