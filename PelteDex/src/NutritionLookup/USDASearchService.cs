/*
 * Looks foods up through three form-posting pages of the USDA nutrient search and scrapes their
 * HTML into USDAFood, USDAServiceMeasurement and NutritionData objects. The calls form a chain:
 * GetFoods turns a keyword and category into foods, GetMeasurements turns one food into its
 * serving weights, and GetNutrition posts one chosen measurement with an amount and reads the
 * nutrient table back. Each step rebuilds the form fields the next page expects from values
 * scraped by the step before, such as the xyz-joined food ID string, the checkbox index and the
 * amount field name, so a measurement given to GetNutrition should come from GetMeasurements. Rows
 * that fail to parse are written to the console and skipped rather than failing the whole call.
 * The static testing flag makes every method parse a literal page held in the method instead of
 * making a request.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Xml.XPath;
using System.Xml.Linq;
using Galrador;
using PelteDex.Core;
using PelteDex.DAL;

namespace PelteDex.NutritionLookup
{
    ///<summary>
    ///Retrieves nutritional facts from the USDA's online database. Recipe analysis is built on top of this information.
    ///</summary>
    public class USDASearchService
    {
        /// <summary>
        /// Endpoint GetFoods posts its Keywords and FOOD_GROUPS fields to; the reply lists radio
        /// buttons whose values are xyz-joined food ID strings.
        /// </summary>
        public const string ServiceUrlFoods = @"http://www.nal.usda.gov/fnic/foodcomp/cgi-bin/nut_search_new.pl";
        /// <summary>
        /// Endpoint GetMeasurements posts one MSRE_NO food ID string to; the reply is a form
        /// listing serving weights for that food.
        /// </summary>
        public const string ServiceUrlMeasures = @"http://www.nal.usda.gov/fnic/foodcomp/cgi-bin/measure.pl";
        /// <summary>
        /// Endpoint GetNutrition posts the selected measurement's form fields to; the reply is the
        /// nutrient table parsed into NutritionData.
        /// </summary>
        public const string ServiceUrlNutrition = @"http://www.nal.usda.gov/fnic/foodcomp/cgi-bin/list_nut_edit.pl";

        /// <summary>
        /// Read by all three lookups: when true, each method parses its literal page string instead
        /// of calling HttpRequestUtility.MakeRequest, so no network request is made. Being static,
        /// it applies to every caller in the process at once.
        /// </summary>
        static bool testing = false;

        /// <summary>
        /// Searches the USDA database for foods matching a keyword within a category and returns
        /// them as USDAFood objects sorted by SearchMatchComparer for that keyword. The keyword
        /// must be at least three characters long; a null keyword throws NullReferenceException at
        /// the length check, since it is dereferenced before any test.
        /// </summary>
        public static IEnumerable<USDAFood> GetFoods(string food, int categoryId)
        {
            // An empty keyword gets its own message, checked before the length rule, so the user
            // sees which of the two problems applies.
            if (food.Length == 0)
            {
                throw new PelteDexException(I18nUtils.GetString("ErrorStrings", "FoodNameRequired"));
            }
            else if (food.Length < 3)
            {
                // The localized field label is passed into the format message together with the
                // minimum of 3, so a two-letter keyword such as "ab" produces the too-short
                // message and no request is sent.
                string itemName = I18nUtils.GetString("Strings", "NameOfFood");
                throw new PelteDexException(I18nUtils.GetString("ErrorStrings", "StringTooShortFmt", itemName, "3"));
            }

            // Form fields of the search page: Keywords carries the raw typed text and FOOD_GROUPS
            // the category number as decimal text.
            Dictionary<string, string> parms = new Dictionary<string, string>
            {
                {"Keywords", food },
                {"FOOD_GROUPS", categoryId.ToString()}
            };

            // Search result page in the shape the service returns; it is parsed only while testing
            // is true.
            string data = @"<HTML>
<HEAD><TITLE>
Search result from the USDA National Nutrient Database for Standard Reference
</TITLE></HEAD>
<BODY BGCOLOR=""#EAF4FF"" ><H2>Search result from the USDA National Nutrient Database for Standard Reference</H2>
<font size = +1><p>Click on the round ""button"" next to the item of interest. Then click on the Submit button.<br>Click <a href = ""../search/index.html"">here</a> to enter a new query.</p><form name=""checklist""  method=""POST"" action=""measure.pl""><TABLE ALIGN=""Left"" VALIGN=""center"" bgcolor=""#EAF4FF"" WIDTH=""800"" BORDER=0 CELLSPACING=0 CELLPADDING=1><I>Found 53 items about : <B>Banana <tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""43550xyz0300xyzBabyfood%2c%20banana%20apple%20dessert%2c%20strainedxyzxyz""><font color = ""black"" size = -1>Babyfood, banana apple dessert, strained </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""42119xyz0300xyzBabyfood%2c%20banana%20juice%20with%20low%20fat%20yogurtxyzxyz""><font color = ""black"" size = -1>Babyfood, banana juice with low fat yogurt </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""43546xyz0300xyzBabyfood%2c%20banana%20no%20tapioca%2c%20strainedxyzxyz""><font color = ""black"" size = -1>Babyfood, banana no tapioca, strained </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03188xyz0300xyzBabyfood%2c%20cereal%2c%20mixed%2c%20with%20applesauce%20and%20bananas%2c%20juniorxyzxyz""><font color = ""black"" size = -1>Babyfood, cereal, mixed, with applesauce and bananas, junior </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03187xyz0300xyzBabyfood%2c%20cereal%2c%20mixed%2c%20with%20applesauce%20and%20bananas%2c%20strainedxyzxyz""><font color = ""black"" size = -1>Babyfood, cereal, mixed, with applesauce and bananas, strained </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03186xyz0300xyzBabyfood%2c%20cereal%2c%20mixed%2c%20with%20bananas%2c%20dryxyzxyz""><font color = ""black"" size = -1>Babyfood, cereal, mixed, with bananas, dry </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03686xyz0300xyzBabyfood%2c%20cereal%2c%20mixed%2c%20with%20bananas%2c%20prepared%20with%20whole%20milkxyzxyz""><font color = ""black"" size = -1>Babyfood, cereal, mixed, with bananas, prepared with whole milk </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03192xyz0300xyzBabyfood%2c%20cereal%2c%20oatmeal%2c%20with%20applesauce%20and%20bananas%2c%20juniorxyzxyz""><font color = ""black"" size = -1>Babyfood, cereal, oatmeal, with applesauce and bananas, junior </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03191xyz0300xyzBabyfood%2c%20cereal%2c%20oatmeal%2c%20with%20applesauce%20and%20bananas%2c%20strainedxyzxyz""><font color = ""black"" size = -1>Babyfood, cereal, oatmeal, with applesauce and bananas, strained </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03190xyz0300xyzBabyfood%2c%20cereal%2c%20oatmeal%2c%20with%20bananas%2c%20dryxyzxyz""><font color = ""black"" size = -1>Babyfood, cereal, oatmeal, with bananas, dry </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03690xyz0300xyzBabyfood%2c%20cereal%2c%20oatmeal%2c%20with%20bananas%2c%20prepared%20with%20whole%20milkxyzxyz""><font color = ""black"" size = -1>Babyfood, cereal, oatmeal, with bananas, prepared with whole milk </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03195xyz0300xyzBabyfood%2c%20cereal%2c%20rice%2c%20with%20applesauce%20and%20bananas%2c%20strainedxyzxyz""><font color = ""black"" size = -1>Babyfood, cereal, rice, with applesauce and bananas, strained </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03212xyz0300xyzBabyfood%2c%20cereal%2c%20rice%2c%20with%20bananas%2c%20dryxyzxyz""><font color = ""black"" size = -1>Babyfood, cereal, rice, with bananas, dry </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03712xyz0300xyzBabyfood%2c%20cereal%2c%20rice%2c%20with%20bananas%2c%20prepared%20with%20whole%20milkxyzxyz""><font color = ""black"" size = -1>Babyfood, cereal, rice, with bananas, prepared with whole milk </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""43004xyz0300xyzBabyfood%2c%20dessert%2c%20banana%20pudding%2c%20strainedxyzxyz""><font color = ""black"" size = -1>Babyfood, dessert, banana pudding, strained </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""43539xyz0300xyzBabyfood%2c%20dessert%2c%20banana%20yogurt%2c%20strainedxyzxyz""><font color = ""black"" size = -1>Babyfood, dessert, banana yogurt, strained </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03147xyz0300xyzBabyfood%2c%20fruit%2c%20applesauce%20with%20banana%2c%20juniorxyzxyz""><font color = ""black"" size = -1>Babyfood, fruit, applesauce with banana, junior </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03156xyz0300xyzBabyfood%2c%20fruit%2c%20bananas%20and%20pineapple%20with%20tapioca%2c%20juniorxyzxyz""><font color = ""black"" size = -1>Babyfood, fruit, bananas and pineapple with tapioca, junior </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03157xyz0300xyzBabyfood%2c%20fruit%2c%20bananas%20and%20pineapple%20with%20tapioca%2c%20strainedxyzxyz""><font color = ""black"" size = -1>Babyfood, fruit, bananas and pineapple with tapioca, strained </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03163xyz0300xyzBabyfood%2c%20fruit%2c%20bananas%20with%20apples%20and%20pears%2c%20strainedxyzxyz""><font color = ""black"" size = -1>Babyfood, fruit, bananas with apples and pears, strained </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03280xyz0300xyzBabyfood%2c%20fruit%2c%20bananas%20with%20tapioca%2c%20juniorxyzxyz""><font color = ""black"" size = -1>Babyfood, fruit, bananas with tapioca, junior </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03129xyz0300xyzBabyfood%2c%20fruit%2c%20bananas%20with%20tapioca%2c%20strainedxyzxyz""><font color = ""black"" size = -1>Babyfood, fruit, bananas with tapioca, strained </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03174xyz0300xyzBabyfood%2c%20juice%2c%20orange%20and%20apple%20and%20bananaxyzxyz""><font color = ""black"" size = -1>Babyfood, juice, orange and apple and banana </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03176xyz0300xyzBabyfood%2c%20juice%2c%20orange%20and%20bananaxyzxyz""><font color = ""black"" size = -1>Babyfood, juice, orange and banana </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""03293xyz0300xyzBabyfood%2c%20plums%2c%20bananas%20and%20rice%2c%20strainedxyzxyz""><font color = ""black"" size = -1>Babyfood, plums, bananas and rice, strained </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""08472xyz0800xyzCereals%20ready-to-eat%2c%20KELLOGG%27S%2c%20CORN%20FLAKES%20With%20Real%20Bananasxyzxyz""><font color = ""black"" size = -1>Cereals ready-to-eat, KELLOGG'S, CORN FLAKES With Real Bananas </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""08470xyz0800xyzCereals%20ready-to-eat%2c%20KELLOGG%27S%2c%20FRUIT%20HARVEST%20Banana%20Berryxyzxyz""><font color = ""black"" size = -1>Cereals ready-to-eat, KELLOGG'S, FRUIT HARVEST Banana Berry </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""08320xyz0800xyzCereals%20ready-to-eat%2c%20KRAFT%2c%20POST%20BANANA%20NUT%20CRUNCH%20Cerealxyzxyz""><font color = ""black"" size = -1>Cereals ready-to-eat, KRAFT, POST BANANA NUT CRUNCH Cereal </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""08110xyz0800xyzCereals%2c%20CREAM%20OF%20WHEAT%2c%20mix%27n%20eat%2c%20apple%2c%20banana%20and%20maple%20flavored%2c%20dryxyzxyz""><font color = ""black"" size = -1>Cereals, CREAM OF WHEAT, mix'n eat, apple, banana and maple flavored, dry </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""08111xyz0800xyzCereals%2c%20CREAM%20OF%20WHEAT%2c%20mix%27n%20eat%2c%20apple%2c%20banana%20and%20maple%20flavored%2c%20preparedxyzxyz""><font color = ""black"" size = -1>Cereals, CREAM OF WHEAT, mix'n eat, apple, banana and maple flavored, prepared </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""08417xyz0800xyzCereals%2c%20QUAKER%2c%20Instant%20Oatmeal%2c%20Banana%20Bread%2c%20dryxyzxyz""><font color = ""black"" size = -1>Cereals, QUAKER, Instant Oatmeal, Banana Bread, dry </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""09041xyz0900xyzBananas%2c%20dehydrated%2c%20or%20banana%20powderxyzxyz""><font color = ""black"" size = -1>Bananas, dehydrated, or banana powder </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""09040xyz0900xyzBananas%2c%20rawxyzMusa%20acuminata%20Collaxyz""><font color = ""black"" size = -1>Bananas, raw </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""09325xyz0900xyzFruit%20salad%2c%20%28pineapple%20and%20papaya%20and%20banana%20and%20guava%29%2c%20tropical%2c%20canned%2c%20heavy%20syrup%2c%20solids%20and%20liquidsxyzxyz""><font color = ""black"" size = -1>Fruit salad, (pineapple and papaya and banana and guava), tropical, canned, <BR>heavy syrup, solids and liquids </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""11976xyz1100xyzPepper%2c%20banana%2c%20rawxyzCapsicum%20anuumxyz""><font color = ""black"" size = -1>Pepper, banana, raw </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""14617xyz1400xyzCAMPBELL%20Soup%20Company%2c%20V8%20SPLASH%20Juice%20Drinks%2c%20Strawberry%20Bananaxyzxyz""><font color = ""black"" size = -1>CAMPBELL Soup Company, V8 SPLASH Juice Drinks, Strawberry Banana </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""14087xyz1400xyzCAMPBELL%20Soup%20Company%2c%20V8%20SPLASH%20Smoothies%2c%20Strawberry%20Bananaxyzxyz""><font color = ""black"" size = -1>CAMPBELL Soup Company, V8 SPLASH Smoothies, Strawberry Banana </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""14621xyz1400xyzCAMPBELL%20Soup%20Company%2c%20V8%20V.%20FUSION%20Juices%2c%20Strawberry%20Bananaxyzxyz""><font color = ""black"" size = -1>CAMPBELL Soup Company, V8 V. FUSION Juices, Strawberry Banana </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""16259xyz1600xyzSILK%20Banana-Strawberry%20soy%20Yogurtxyzxyz""><font color = ""black"" size = -1>SILK Banana-Strawberry soy Yogurt </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""18019xyz1800xyzBread%2c%20banana%2c%20prepared%20from%20recipe%2c%20made%20with%20margarinexyzxyz""><font color = ""black"" size = -1>Bread, banana, prepared from recipe, made with margarine </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""18500xyz1800xyzKELLOGG%2c%20KELLOGG%27S%20EGGO%2c%20Banana%20Bread%20Wafflesxyzxyz""><font color = ""black"" size = -1>KELLOGG, KELLOGG'S EGGO, Banana Bread Waffles </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""18303xyz1800xyzPie%2c%20banana%20cream%2c%20prepared%20from%20mix%2c%20no-bake%20typexyzxyz""><font color = ""black"" size = -1>Pie, banana cream, prepared from mix, no-bake type </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""18304xyz1800xyzPie%2c%20banana%20cream%2c%20prepared%20from%20recipexyzxyz""><font color = ""black"" size = -1>Pie, banana cream, prepared from recipe </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""19318xyz1900xyzPuddings%2c%20banana%2c%20dry%20mix%2c%20instantxyzxyz""><font color = ""black"" size = -1>Puddings, banana, dry mix, instant </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""19121xyz1900xyzPuddings%2c%20banana%2c%20dry%20mix%2c%20instant%2c%20prepared%20with%202%25%20milkxyzxyz""><font color = ""black"" size = -1>Puddings, banana, dry mix, instant, prepared with 2% milk </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""19319xyz1900xyzPuddings%2c%20banana%2c%20dry%20mix%2c%20instant%2c%20prepared%20with%20whole%20milkxyzxyz""><font color = ""black"" size = -1>Puddings, banana, dry mix, instant, prepared with whole milk </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""19705xyz1900xyzPuddings%2c%20banana%2c%20dry%20mix%2c%20instant%2c%20with%20added%20oilxyzxyz""><font color = ""black"" size = -1>Puddings, banana, dry mix, instant, with added oil </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""19320xyz1900xyzPuddings%2c%20banana%2c%20dry%20mix%2c%20regularxyzxyz""><font color = ""black"" size = -1>Puddings, banana, dry mix, regular </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""19122xyz1900xyzPuddings%2c%20banana%2c%20dry%20mix%2c%20regular%2c%20prepared%20with%202%25%20milkxyzxyz""><font color = ""black"" size = -1>Puddings, banana, dry mix, regular, prepared with 2% milk </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""19321xyz1900xyzPuddings%2c%20banana%2c%20dry%20mix%2c%20regular%2c%20prepared%20with%20whole%20milkxyzxyz""><font color = ""black"" size = -1>Puddings, banana, dry mix, regular, prepared with whole milk </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""19706xyz1900xyzPuddings%2c%20banana%2c%20dry%20mix%2c%20regular%2c%20with%20added%20oilxyzxyz""><font color = ""black"" size = -1>Puddings, banana, dry mix, regular, with added oil </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""19400xyz2500xyzSnacks%2c%20banana%20chipsxyzxyz""><font color = ""black"" size = -1>Snacks, banana chips </font>
</tr></td><tr><td><Input type=radio NAME= ""MSRE_NO"" VALUE=""35132xyz3500xyzMelon%2c%20banana%20%28Navajo%29xyzxyz""><font color = ""black"" size = -1>Melon, banana (Navajo) </font>
</tr></td><tr><td><center><INPUT TYPE=""submit"" VALUE=""Submit"" alt = ""Submit form button"">
</center></td></tr></table></form></BODY>
</HTML>
";

            // Either the literal page above or the body of the live POST of the two form fields.
            string foodPage = testing ? data : HttpRequestUtility.MakeRequest(ServiceUrlFoods, parms, HttpRequestUtility.RequestType.POST, true);


            // Collects only entries that parse, so one malformed radio button does not stop the
            // rest from being returned.
            List<USDAFood> items = new List<USDAFood>();

            // The markers pick out each radio button from just after its VALUE=" opener up to
            // </font>, e.g. 09040xyz0900xyzBananas%2c%20rawxyzMusa%20acuminata%20Collaxyz"><font
            // color = "black" size = -1>Bananas, raw .
            IEnumerable<string> itemStrings = StringParser.ParseItemsList(@"<Input type=radio NAME= ""MSRE_NO"" VALUE=""", "</font>", foodPage);
            foreach (string itemString in itemStrings)
            {
                try
                {
                    // Keeps the part before the first "> , which is the quoted VALUE, and drops
                    // the font markup and display name that follow it.
                    string needed = StringParser.ExtractLeft("\">", itemString);
                    // The VALUE is HTML-decoded here and again inside ParseFoodIDString before its
                    // percent escapes are undone, so both entities and %XX escapes in the name
                    // come back as plain characters.
                    USDAFood item = ParseFoodIDString(HtmlUtils.HtmlDecode(needed));
                    items.Add(item);
                }
                catch (Exception e)
                {
                    // A value with fewer than three xyz-separated parts or a non-numeric ID throws
                    // inside ParseFoodIDString; the raw item and the error go to the console and
                    // that food is left out.
                    Console.WriteLine(itemString + "\n" + e.Message);
                }
            }
            // Sorting runs after all parsing, so the result order is SearchMatchComparer's ranking
            // for the typed keyword, not the page's order.
            items.Sort(new SearchMatchComparer(food));
            // The list can be empty when nothing matched or nothing parsed; no error is raised for
            // that case.
            return items;
        }

        /// <summary>
        /// Fetches the serving sizes the USDA lists for one food. The result always starts with a
        /// fixed grams entry (ResultNumber 0, IDString "100grams"), followed by one
        /// USDAServiceMeasurement per parsed table row, each carrying the checkbox value and
        /// amount-field index that GetNutrition later posts back.
        /// </summary>
        public static IEnumerable<USDAServiceMeasurement> GetMeasurements(USDAFood food)
        {
            // Rebuilds the ID string the search page used: ID padded to five digits, category to
            // four, name percent-escaped, joined by xyz and closed with xyzxyz. For ID 9040,
            // category 900 and name "Bananas, raw" this gives
            // 09040xyz0900xyzBananas%2C%20rawxyzxyz, the layout ParseFoodIDString reads.
            Dictionary<string, string> parms = new Dictionary<string, string>
            {
                {"MSRE_NO", string.Format("{0:00000}xyz{1:0000}xyz{2}xyzxyz", food.ID, food.Category, Uri.EscapeDataString(food.Name)) }
            };

            // Measures page in the shape the service returns; it is parsed only while testing is
            // true.
            string data = @"<HTML><HEAD><h1>Babyfood, banana no tapioca, strained</h1></HEAD>
<BODY BGCOLOR=""#EAF4FF""><br>
<font face=""Arial""><B>NDB No:</B>&nbsp;43546</font><br><font size = ""+1""><p> Click on the check boxes preceding the weights to be reported. If you select 100 grams, then standard error and number of data points
        will also be displayed. You may select up to 5 weights.  Nutrient values can be calculated for
        any desired gram weight by clicking on the amount field for the weight to be reported and entering a decimal multiplier to calculate the 
        desired weight. Then click on the Submit button. Click <a href = ""../search/index.html"">here</a> to enter a new query.</p> <p> For example: if the gram weight is 100 and you would like a report of the 
        nutrient values for 75 grams, simply enter .75 in the amount field for 100 grams. For help with the decimal values for some common 
        fractions click here for <a href = ""#fractions"">tips on Fractions.</a></font><FORM ACTION=""list_nut_edit.pl"" METHOD=POST >
<table size=500 summary = ""Table of food measures and gram weights"">
<tr><th id=""header1""><font color = ""black"" size=-1>Select</font></td><th id=""header2""><font color = ""black"" size=-1>Amount</font></td><th id=""header3""><font color = ""black"" size=-1>Description</font></td><th id=""header4""><font color = ""black"" size=-1>Gram Weight</font></td></tr>
<INPUT TYPE=""hidden"" NAME=""NDB_NO"" VALUE=""43546"">
<INPUT TYPE=""hidden"" NAME=""FDGP_CD"" VALUE=""0300"">
<INPUT TYPE=""hidden"" NAME=""FOOD_NAME"" VALUE=""Babyfood%2c%20banana%20no%20tapioca%2c%20strained"">
<INPUT TYPE=""hidden"" NAME=""SCI_NAME"" VALUE="""">
<INPUT TYPE=""hidden"" NAME=""COM_NAME"" VALUE="""">
<B>
<tr><td headers=""header1""><INPUT type=""checkbox"" NAME=""MSRE_NO0"" VALUE=""100grams"" checked></td><td headers=""header2""><INPUT name = ""GRAMS_100"" value=1.00 size=5 alt = ""Enter gram weight multiplier here.""></td><td headers=""header3""><font color = ""black"" size=-1>100 grams</font></td><td headers=""header4""><font color = ""black"" size=-1><center>100</center></font> </td></tr><tr><td>
<tr><td headers=""header1""><INPUT type=""checkbox"" NAME=""MSRE_NO1"" VALUE=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20tbsp%20%3d%2015%20g"" alt=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20tbsp%20%3d%2015%20g"" ></td><td headers=""header2""><INPUT NAME=""1"" value=1.00 size=5></td><td headers=""header3""><font color = ""black"" size=-1>1 tbsp</font></td><td headers=""header4""><font color = ""black"" size=-1><center>15</center></font> </td></tr><tr><td>
<tr><td headers=""header1""><INPUT type=""checkbox"" NAME=""MSRE_NO2"" VALUE=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20jar%20NFS%20%3d%20113%20g"" alt=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20jar%20NFS%20%3d%20113%20g"" ></td><td headers=""header2""><INPUT NAME=""2"" value=1.00 size=5></td><td headers=""header3""><font color = ""black"" size=-1>1 jar NFS</font></td><td headers=""header4""><font color = ""black"" size=-1><center>113</center></font> </td></tr><tr><td>
<tr><td headers=""header1""><INPUT type=""checkbox"" NAME=""MSRE_NO3"" VALUE=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20jar%20Beech-Nut%20Baby%27s%20First%20%282.5%20oz%29%20%3d%2071%20g"" alt=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20jar%20Beech-Nut%20Baby%27s%20First%20%282.5%20oz%29%20%3d%2071%20g"" ></td><td headers=""header2""><INPUT NAME=""3"" value=1.00 size=5></td><td headers=""header3""><font color = ""black"" size=-1>1 jar Beech-Nut Baby's First (2.5 oz)</font></td><td headers=""header4""><font color = ""black"" size=-1><center>71</center></font> </td></tr><tr><td>
<tr><td headers=""header1""><INPUT type=""checkbox"" NAME=""MSRE_NO4"" VALUE=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20jar%20Beech-Nut%20Stage%20I%20%284%20oz%29%20%3d%20113%20g"" alt=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20jar%20Beech-Nut%20Stage%20I%20%284%20oz%29%20%3d%20113%20g"" ></td><td headers=""header2""><INPUT NAME=""4"" value=1.00 size=5></td><td headers=""header3""><font color = ""black"" size=-1>1 jar Beech-Nut Stage I (4 oz)</font></td><td headers=""header4""><font color = ""black"" size=-1><center>113</center></font> </td></tr><tr><td>
<tr><td headers=""header1""><INPUT type=""checkbox"" NAME=""MSRE_NO5"" VALUE=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20jar%20Gerber%20First%20Foods%20%282.5%20oz%29%20%3d%2071%20g"" alt=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20jar%20Gerber%20First%20Foods%20%282.5%20oz%29%20%3d%2071%20g"" ></td><td headers=""header2""><INPUT NAME=""5"" value=1.00 size=5></td><td headers=""header3""><font color = ""black"" size=-1>1 jar Gerber First Foods (2.5 oz)</font></td><td headers=""header4""><font color = ""black"" size=-1><center>71</center></font> </td></tr><tr><td>
<tr><td headers=""header1""><INPUT type=""checkbox"" NAME=""MSRE_NO6"" VALUE=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20jar%20Earth%27s%20Best%20%284.5%20oz%29%20%3d%20128%20g"" alt=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20jar%20Earth%27s%20Best%20%284.5%20oz%29%20%3d%20128%20g"" ></td><td headers=""header2""><INPUT NAME=""6"" value=1.00 size=5></td><td headers=""header3""><font color = ""black"" size=-1>1 jar Earth's Best (4.5 oz)</font></td><td headers=""header4""><font color = ""black"" size=-1><center>128</center></font> </td></tr><tr><td>
<tr><td headers=""header1""><INPUT type=""checkbox"" NAME=""MSRE_NO7"" VALUE=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20jar%20Heinz%20Beginner-1%20%282.5%20oz%29%20%3d%2071%20g"" alt=""43546xyz0300xyzBabyfood, banana no tapioca, strainedxyzxyz*1%20jar%20Heinz%20Beginner-1%20%282.5%20oz%29%20%3d%2071%20g"" ></td><td headers=""header2""><INPUT NAME=""7"" value=1.00 size=5></td><td headers=""header3""><font color = ""black"" size=-1>1 jar Heinz Beginner-1 (2.5 oz)</font></td><td headers=""header4""><font color = ""black"" size=-1><center>71</center></font> </td></tr><tr><td>
<INPUT type=""hidden"" NAME=""NUMBER_OF_CHECKBOXES"" VALUE=""7"">
</B>
<tr><td colspan=4><center><INPUT TYPE=""Submit"" VALUE=""Submit"" ALT = ""Submit form button""></center></td></tr>
</table>
</FORM>
</center><br><br><br><br><br><br><hr><center>
<table cellpadding=0 cellspacing=1 border=0>
<tr>
<th colspan = 2>
<Center>
<a name = ""fractions"">
<H1>Common Fractional Values</H1>
</center>
</td>
</tr>
<tr>
<td>
<center>
<font face=""times roman"" size = +1>
<b>
 1/8 = .125
</b>
</font>
</center>
</td>
</tr>
<tr>
<td>
<center>
<font face=""times roman"" size = +1>
<b>
 1/4 =.25
 </b>
 </font>
</center>
</td>
</tr>
<tr>
<td>
<center>
<font face=""times roman"" size = +1>
<b>
 1/3 =.33
 </b>
 </font>
</center>
</td>
</tr>
<tr>
<td>
<center>
<font face=""times roman"" size = +1>
<b>
 1/2 =.50
 </b>
 </font>
</center>
</td>
</tr>
<tr>
<td>
<center>
<font face=""times roman"" size = +1>
<b>
 2/3 =.66
 </b>
 </font>
</center>
</td>
</tr>
<tr>
<td>
<center>
<font face=""times roman"" size = +1>
<b>
 3/4 =.75
 </b>
 </font>
</center>
</td>
</tr>
</table>
<table>
<tr>
<td>
<center>
<font face=""times roman"" size = +1>
Click the ""Back"" button on your browser to return to the previous page.
 </font>
</center>
</td>
</tr>
<tr>
<td>
<center>
<font face=""times roman"" size = +1>
Click <a href = ""../search/index.html"">here</a> to enter a new query.
 </font>
</center>
</td>
</tr>
<tr>
<td>
<center>
<font face=""times roman"" size = +1>
<a href =""#home"">Return to ""Weights and Measures""</a>
 </font>
</center>
</td>
</tr>
</table>
</center>
</BODY BGCOLOR=""#FFFFFF"">
</HTML>
";

            // Live POST of the rebuilt MSRE_NO field, unless testing selects the literal page
            // above.
            string pageSource = testing ? data : HttpRequestUtility.MakeRequest(ServiceUrlMeasures, parms, HttpRequestUtility.RequestType.POST, true);

            List<USDAServiceMeasurement> measurements = new List<USDAServiceMeasurement>();
            // Added by hand ahead of the parsed rows. On the page the 100 grams checkbox has VALUE
            // 100grams and an amount input spelled NAME = "GRAMS_100" rather than a number, which
            // does not match the per-row markers below; here it is modelled as a 1 gram unit with
            // ResultNumber 0, the index GetNutrition treats as the grams case.
            measurements.Add(new USDAServiceMeasurement
            {
                Amount = 1.0,
                Food = food,
                Description = "grams",
                GramWeightPerServing = 1.0,
                IDString = "100grams",
                ResultNumber = 0
            });

            // Limits parsing to the measures form, so the fractions table further down the page,
            // which also uses <tr> rows, is not read as measures.
            string tableSource = StringParser.Parse(@"<FORM ACTION=""list_nut_edit.pl"" METHOD=POST >", "</FORM>", pageSource);
            // Each table row becomes one entry; header rows use <th> cells and contain no <td
            // openers, so they yield no cells below.
            IEnumerable<string> entries = StringParser.ParseItemsList("<tr>", "</tr>", tableSource);
            foreach (string entry in entries)
            {
                try
                {
                    // Cells of one row; a measure row has exactly four: checkbox, amount input,
                    // description and gram weight.
                    var rows = StringParser.ParseItemsList("<td", "</td>", entry).ToArray();
                    // Rows with any other cell count, such as the header or the single-cell row
                    // holding the submit button, are skipped without logging.
                    if (rows.Length == 4)
                    {
                        // The checkbox VALUE, sliced between its opening quote and the alt
                        // attribute, e.g. 43546xyz0300xyzBabyfood, banana no tapioca,
                        // strainedxyzxyz*1%20tbsp%20%3d%2015%20g; it is stored as IDString and
                        // sent back unchanged as the MSRE_NO field.
                        string value = StringParser.Parse(@""" VALUE=""", @""" alt=""", rows[0]).Trim();
                        // The amount input's NAME, e.g. 1 for the tbsp row; it becomes
                        // ResultNumber and is both the suffix of the MSRE_NO checkbox name and the
                        // form key GetNutrition uses for the amount.
                        int resultNumber = int.Parse(StringParser.Parse(@"NAME=""", @""" value",rows[1]));
                        // Visible description with the cell's opening tag cut off, remaining tags
                        // removed and entities decoded, e.g. 1 tbsp; a leftover &quot without its
                        // semicolon is also turned into a quote mark.
                        string name = HtmlUtils.HtmlDecode(StringParser.RemoveAll("<", ">", StringParser.ExtractRight(">", rows[2])).Trim()).Replace("&quot","\"");
                        // Gram weight from the fourth cell, e.g. 15 for the 1 tbsp row, parsed
                        // with the invariant culture so a decimal point reads the same on any
                        // locale; a non-numeric cell throws and the catch drops the row.
                        double grams = double.Parse(StringParser.RemoveAll("<",">",StringParser.ExtractRight(">", rows[3])), CultureInfo.InvariantCulture);
                        // Amount starts at 1; ResultNumber is assigned again in the initializer,
                        // which runs after the constructor, so the stored index is always the
                        // parsed one.
                        USDAServiceMeasurement meas = new USDAServiceMeasurement(1, name, grams, value, resultNumber)
                        {
                            Food = food,
                            ResultNumber = resultNumber
                        };
                        measurements.Add(meas);
                    }
                }
                catch (Exception e)
                {
                    // A failure in one row only logs that row and the error; the grams entry and
                    // the other rows are still returned.
                    Console.WriteLine(entry + "\n" + e.Message);
                }
            }
            // Never empty when the request succeeds: the grams entry is present even if no row
            // parses.
            return measurements;
        }

        /// <summary>
        /// Posts one chosen measurement with an amount to the nutrition page and builds
        /// NutritionData from the returned table. For the grams entry the amount is a gram count,
        /// for other rows it is sent as the count of that measure; the measurement is changed in
        /// place because its Amount is set to this value.
        /// </summary>
        public static NutritionData GetNutrition(USDAServiceMeasurement food, double amount)
        {
            // A null measurement and a zero or negative amount are rejected before any request;
            // the null case uses a fixed English message while the amount case is localized.
            if (food == null)
            {
                throw new PelteDexException("Food must be specified");
            }
            else if (amount <= 0)
            {
                throw new PelteDexException(I18nUtils.GetString("ErrorStrings", "QuantityRequired"));
            }

            // The index from GetMeasurements: 0 for the grams entry, otherwise the number shared
            // by the page's checkbox and amount input.
            int selectIndex = food.ResultNumber;

            // food.Food must be a USDAFood; any other type makes the as-cast yield null and the ID
            // access below throws NullReferenceException.
            USDAFood usdaFood = food.Food as USDAFood;
            // Stores the requested amount on the caller's measurement, so after the call it holds
            // the last amount asked for.
            food.Amount = amount;
            // Mirrors the measures form: NDB_NO and FDGP_CD from the food, the checked box
            // MSRE_NO<index> carrying its IDString, and the amount under the input named by the
            // index, formatted with the invariant culture. For the tbsp row (index 1) and amount 2
            // this posts MSRE_NO1 with the tbsp IDString and 1=2.
            Dictionary<string, string> parms = new Dictionary<string, string>
            {
                { "NDB_NO", usdaFood.ID.ToString() },
                { "FDGP_CD", usdaFood.Category.ToString() },
                { "MSRE_NO" + selectIndex, food.IDString },
                { food.ResultNumber.ToString(), food.Amount.ToString(CultureInfo.InvariantCulture)},
                { "NUMBER_OF_CHECKBOXES", food.ResultNumber.ToString() }
            };
            // Index 0 is the grams entry built in GetMeasurements, whose page input is GRAMS_100
            // and takes a multiple of 100 grams.
            if (selectIndex == 0)
            {
                // Converts grams to that multiple: 250 grams becomes 2.5 and 50 grams becomes 0.5.
                parms.Add("GRAMS_100", (food.Amount / 100.0).ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                // Other rows also send chosenResult with the measurement's ToString text.
                parms.Add("chosenResult", food.ToString());
            }

            //Ignore the following data. It is only present for testing.
            string data = @"<HTML><BODY BGCOLOR=""#FFFFFF""><HEAD><TITLE>
</TITLE></HEAD>
<H2></H2><DIV ALIGN='right'><font face='Arial'><a href='http://www.nal.usda.gov/fnic/foodcomp/search/'>New Search</a></DIV><B><font face=""Arial"">Refuse:</font></B> <font face=""Arial"">0&#37;&nbsp;&nbsp;</font><br><font face=""Arial""><B>NDB No:</B>&nbsp;03187&nbsp;(Nutrient values and weights are for edible portion)</font><br><br><table border=4 summary = ""Table of Nutrient values"">
<th scope = ""col"" >
Nutrient
<th scope = ""col"">
Units
<th scope = ""col"" width=80>
1 X 1 jar NFS <Br>-------<Br>113g
<tr><td><B>Proximates</B>
<tr>
<td >
Water
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  90.40</DIV>
<tr>
<td >
Energy
<td >
<DIV ALIGN=""center"">kcal</DIV>
<td >
<DIV ALIGN=""right"">     93</DIV>
<tr>
<td >
Energy
<td >
<DIV ALIGN=""center"">kJ</DIV>
<td >
<DIV ALIGN=""right"">    388</DIV>
<tr>
<td >
Protein
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">   1.36</DIV>
<tr>
<td >
Total lipid (fat)
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">   0.56</DIV>
<tr>
<td >
Ash
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">   0.34</DIV>
<tr>
<td >
Carbohydrate, by difference
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  20.23</DIV>
<tr>
<td >
Fiber, total dietary
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">    1.4</DIV>
<tr>
<td >
Sugars, total
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">   8.80</DIV>
<tr>
<td >
Sucrose
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">   1.72</DIV>
<tr>
<td >
Glucose (dextrose)
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">   3.58</DIV>
<tr>
<td >
Fructose
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">   3.49</DIV>
<tr>
<td >
Lactose
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">   0.00</DIV>
<tr>
<td >
Maltose
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">   0.00</DIV>
<tr>
<td >
Galactose
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">   0.00</DIV>
<tr><td><B>Minerals</B>
<tr>
<td >
Calcium, Ca
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">      7</DIV>
<tr>
<td >
Iron, Fe
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">   7.48</DIV>
<tr>
<td >
Magnesium, Mg
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">      9</DIV>
<tr>
<td >
Phosphorus, P
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">     26</DIV>
<tr>
<td >
Potassium, K
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">     46</DIV>
<tr>
<td >
Sodium, Na
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">      2</DIV>
<tr>
<td >
Zinc, Zn
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">   0.21</DIV>
<tr>
<td >
Copper, Cu
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">  0.061</DIV>
<tr>
<td >
Fluoride, F
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">    1.2</DIV>
<tr>
<td >
Selenium, Se
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">    2.9</DIV>
<tr><td><B>Vitamins</B>
<tr>
<td >
Vitamin C, total ascorbic acid
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">   28.8</DIV>
<tr>
<td >
Thiamin
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">  0.316</DIV>
<tr>
<td >
Riboflavin
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">  0.395</DIV>
<tr>
<td >
Niacin
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">  4.478</DIV>
<tr>
<td >
Pantothenic acid
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">  0.220</DIV>
<tr>
<td >
Vitamin B-6
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">  0.155</DIV>
<tr>
<td >
Folate, total
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">      5</DIV>
<tr>
<td >
Folic acid
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">      0</DIV>
<tr>
<td >
Folate, food
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">      5</DIV>
<tr>
<td >
Folate, DFE
<td >
<DIV ALIGN=""center"">mcg_DFE</DIV>
<td >
<DIV ALIGN=""right"">      5</DIV>
<tr>
<td >
Choline, total
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">    4.0</DIV>
<tr>
<td >
Vitamin B-12
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">   0.00</DIV>
<tr>
<td >
Vitamin B-12, added
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">   0.00</DIV>
<tr>
<td >
Vitamin A, RAE
<td >
<DIV ALIGN=""center"">mcg_RAE</DIV>
<td >
<DIV ALIGN=""right"">      1</DIV>
<tr>
<td >
Retinol
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">      0</DIV>
<tr>
<td >
Carotene, beta
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">      9</DIV>
<tr>
<td >
Carotene, alpha
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">      1</DIV>
<tr>
<td >
Cryptoxanthin, beta
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">      6</DIV>
<tr>
<td >
Vitamin A, IU
<td >
<DIV ALIGN=""center"">IU</DIV>
<td >
<DIV ALIGN=""right"">     20</DIV>
<tr>
<td >
Lycopene
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">      0</DIV>
<tr>
<td >
Lutein + zeaxanthin
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">     11</DIV>
<tr>
<td >
Vitamin E (alpha-tocopherol)
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">   0.03</DIV>
<tr>
<td >
Vitamin E, added
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">   0.00</DIV>
<tr>
<td >
Vitamin K (phylloquinone)
<td >
<DIV ALIGN=""center"">mcg</DIV>
<td >
<DIV ALIGN=""right"">    0.3</DIV>
<tr><td><B>Lipids</B>
<tr>
<td >
Fatty acids, total saturated
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.102</DIV>
<tr>
<td >
4:0
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.000</DIV>
<tr>
<td >
6:0
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.000</DIV>
<tr>
<td >
8:0
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.001</DIV>
<tr>
<td >
10:0
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.000</DIV>
<tr>
<td >
12:0
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.001</DIV>
<tr>
<td >
14:0
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.001</DIV>
<tr>
<td >
16:0
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.086</DIV>
<tr>
<td >
18:0
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.006</DIV>
<tr>
<td >
Fatty acids, total monounsaturated
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.153</DIV>
<tr>
<td >
16:1 undifferentiated
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.001</DIV>
<tr>
<td >
18:1 undifferentiated
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.150</DIV>
<tr>
<td >
20:1
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.000</DIV>
<tr>
<td >
22:1 undifferentiated
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.000</DIV>
<tr>
<td >
Fatty acids, total polyunsaturated
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.216</DIV>
<tr>
<td >
18:2 undifferentiated
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.205</DIV>
<tr>
<td >
18:3 undifferentiated
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.006</DIV>
<tr>
<td >
18:4
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.000</DIV>
<tr>
<td >
20:4 undifferentiated
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.000</DIV>
<tr>
<td >
20:5 n-3
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.000</DIV>
<tr>
<td >
22:5 n-3
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.000</DIV>
<tr>
<td >
22:6 n-3
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.000</DIV>
<tr>
<td >
Cholesterol
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">      0</DIV>
<tr><td><B>Amino acids</B>
<tr>
<td >
Tryptophan
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.015</DIV>
<tr>
<td >
Threonine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.040</DIV>
<tr>
<td >
Isoleucine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.050</DIV>
<tr>
<td >
Leucine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.099</DIV>
<tr>
<td >
Lysine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.041</DIV>
<tr>
<td >
Methionine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.028</DIV>
<tr>
<td >
Cystine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.031</DIV>
<tr>
<td >
Phenylalanine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.071</DIV>
<tr>
<td >
Tyrosine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.050</DIV>
<tr>
<td >
Valine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.067</DIV>
<tr>
<td >
Arginine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.076</DIV>
<tr>
<td >
Histidine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.032</DIV>
<tr>
<td >
Alanine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.053</DIV>
<tr>
<td >
Aspartic acid
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.094</DIV>
<tr>
<td >
Glutamic acid
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.350</DIV>
<tr>
<td >
Glycine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.059</DIV>
<tr>
<td >
Proline
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.097</DIV>
<tr>
<td >
Serine
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">  0.058</DIV>
<tr><td><B>Other</B>
<tr>
<td >
Alcohol, ethyl
<td >
<DIV ALIGN=""center"">g</DIV>
<td >
<DIV ALIGN=""right"">    0.0</DIV>
<tr>
<td >
Caffeine
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">      0</DIV>
<tr>
<td >
Theobromine
<td >
<DIV ALIGN=""center"">mg</DIV>
<td >
<DIV ALIGN=""right"">      0</DIV>
</table>
<H6>USDA National Nutrient Database for Standard Reference, Release 21 (2008)</H6><DIV ALIGN='right'><font face='Arial'><a href='http://www.nal.usda.gov/fnic/foodcomp/search/'>New Search</a></DIV>";

            // Live nutrition page from the POST, or the literal page above while testing is true.
            string nutritionPage = testing ? data : HttpRequestUtility.MakeRequest(ServiceUrlNutrition, parms, HttpRequestUtility.RequestType.POST, true);
            // The result is tied to the requested measurement; its nutrient values are filled in
            // by the loop below.
            NutritionData foodNutrition = new NutritionData(food);

            // Starts after the Proximates heading and ends at the table close, so the header cells
            // naming the nutrient, unit and serving column are never read as data.
            string values = StringParser.Parse("<B>Proximates</B>", "</table>", nutritionPage);

            // The page does not close its rows, so splitting on <tr> gives one piece per row; the
            // first piece is the remainder of the Proximates heading row and has no data cells.
            string[] rows = values.Split(new string[] {"<tr>"}, StringSplitOptions.None);
            // Data cells are written as <td > with a space, while group headings such as Minerals
            // use <td> without one, so headings do not split and fall out at the count check.
            string[] tdSplit = new string[] { "<td >" };

            foreach (string row in rows)
            {
                try
                {
                    // RemoveEmptyEntries drops only empty strings; the newline before the first
                    // cell survives as columns[0], so name, unit and amount sit at indexes 1, 2
                    // and 3.
                    string[] columns = row.Split(tdSplit, StringSplitOptions.RemoveEmptyEntries);
                    // Rows with fewer pieces, such as the group headings and the first piece, are
                    // passed over here.
                    if (columns.Length >= 3)
                    {
                        // Nutrient name with tags removed, trimmed and entity-decoded, e.g. Total
                        // lipid (fat); the switch below compares it exactly, case and punctuation
                        // included.
                        string name = HtmlUtils.HtmlDecode(StringParser.RemoveAll("<", ">", columns[1]).Trim());
                        // Unit from the centered DIV, e.g. g, mg, mcg, kcal or kJ.
                        string unit = StringParser.RemoveAll("<", ">", columns[2]).Trim();
                        // Value from the right-aligned DIV; double.Parse with its default number
                        // style accepts the surrounding spaces and newlines, and the invariant
                        // culture reads 90.40 the same on any locale. A non-numeric value throws
                        // and the catch skips the row.
                        double amt = double.Parse(StringParser.RemoveAll("<", ">", columns[3]), CultureInfo.InvariantCulture);

                        // Each nutrient keeps its own unit next to its amount, since units differ
                        // from row to row.
                        NutrientUnit nut = new NutrientUnit(unit, amt);

                        // Names with a dedicated NutritionData property are stored only there;
                        // every other name goes into NutritionProperties.
                        switch (name)
                        {
                            // Energy appears twice on the page, once in kcal and once in kJ, and
                            // both rows reach this case.
                            case "Energy":
                                // Only the kcal row sets Calories; on the sample page that value
                                // is 93.
                                if (unit.ToLowerInvariant() == "kcal")
                                {
                                    foodNutrition.Calories = amt;
                                }
                                // Both Energy rows are kept with the unit in the key, "Energy
                                // (kcal)" and "Energy (kJ)", so the two rows never share a key.
                                foodNutrition.NutritionProperties.Add(String.Format("{0} ({1})", name, unit), nut);
                                break;
                            case "Protein":
                                foodNutrition.Protein = nut;
                                break;
                            case "Total lipid (fat)":
                                foodNutrition.Fat = nut;
                                break;
                            // Only the saturated total gets a property; the individual fatty-acid
                            // rows such as 16:0 fall to the default case.
                            case "Fatty acids, total saturated":
                                foodNutrition.SaturatedFat = nut;
                                break;
                            // Carbohydrate is taken from the by-difference row, the only
                            // carbohydrate row the page lists.
                            case "Carbohydrate, by difference":
                                foodNutrition.Carbohydrate = nut;
                                break;
                            case "Sugars, total":
                                foodNutrition.Sugars = nut;
                                break;
                            case "Fiber, total dietary":
                                foodNutrition.Fiber = nut;
                                break;
                            // Sodium is the one mineral with its own property; others such as
                            // Potassium, K go to NutritionProperties.
                            case "Sodium, Na":
                                foodNutrition.Sodium = nut;
                                break;
                            default:
                                // All remaining nutrients, such as other minerals, vitamins and
                                // amino acids, are keyed by their plain name.
                                foodNutrition.NutritionProperties.Add(name, nut);
                                break;
                        }
                    }
                }
                catch (Exception e)
                {
                    // A row that fails to parse is logged with its error and skipped; the rest of
                    // the table is still read.
                    Console.WriteLine(row + "\n" + e.Message);
                }
            }

            // Values are those the page reports for the posted measurement and amount; nothing is
            // rescaled here.
            return foodNutrition;
        }

        /// <summary>
        /// Parses a USDAFood object from an id String in the format returned by USDA's servers
        /// </summary>
        /// <param name="idString"></param>
        /// <returns></returns>
        public static USDAFood ParseFoodIDString(string idString)
        {
            // The service separates fields with the literal text xyz, e.g.
            // 43546xyz0300xyzBabyfood%2c%20banana%20no%20tapioca%2c%20strainedxyzxyz.
            string[] stringSep = new string[]{"xyz"};
            // None keeps the empty trailing pieces from the closing xyzxyz; only the first three
            // parts are read, so a fourth part such as Musa%20acuminata%20Colla in the Bananas,
            // raw entry is ignored.
            string[] idParts = idString.Split(stringSep, StringSplitOptions.None);

            // Leading zeros are dropped, so 09040 becomes 9040, which GetMeasurements pads back to
            // five digits; a non-numeric part throws FormatException.
            int id = int.Parse(idParts[0]);
            // The category is parsed the same way, 0900 becoming 900, and GetMeasurements pads it
            // back to four digits.
            int catId = int.Parse(idParts[1]);
            // HTML entities are decoded first and percent escapes second, so
            // Babyfood%2c%20banana%20no%20tapioca%2c%20strained becomes Babyfood, banana no
            // tapioca, strained.
            string name = Uri.UnescapeDataString(HtmlUtils.HtmlDecode(idParts[2]));
            // An ID string with fewer than three parts throws IndexOutOfRangeException before this
            // point; GetFoods catches that and skips the item.
            return new USDAFood(id, name, catId);
        }
    }
}
