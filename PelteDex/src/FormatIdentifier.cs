/*
 * Guesses an import file's format from its contents and returns DataType.Unknown when nothing
 * matches. DetectFileType first looks for the MX2 DTD name in the opening 150 characters, then
 * loads the whole text as XML and checks its root element. Only when the text is not XML, or has
 * an unknown root, does it look for MasterCook or Meal-Master text banners in those opening
 * characters.
 */
using System;
using System.Xml;
using PelteDex.Core;
using PelteDex.Shared;
using static PelteDex.Shared.Constants;
using Importer;

namespace PelteDex
{
    public class FormatIdentifier
    {
        public static DataType DetectFileType(ImportFile file)
        {
            var resultType = DataType.Unknown;

            // Contents shorter than 150 characters are Unknown, which also keeps the Substring(0,
            // 150) calls below in range.
            if (file.FileContents.Length < 150)
                return resultType;

            // check for the MX2 document type
            if (file.FileContents.Substring(0, 150).ToLower().Contains("mx2.dtd"))
            {
                resultType = DataType.MasterCookMX2;
            }
            else
            {
                // check for known XML files
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.XmlResolver = null;
                    doc.LoadXml(file.FileContents);

                    XmlNode mastercook = doc.SelectSingleNode("mx2");
                    XmlNode recipeml = doc.SelectSingleNode("recipeml");
                    XmlNode fdx = doc.SelectSingleNode("fdx");
                    XmlNode reml = doc.SelectSingleNode("reml");
                    XmlNode peltedex = doc.SelectSingleNode("peltedex");

                    // An unrecognized root throws, so it reaches the same text checks as malformed
                    // XML.
                    if (mastercook != null)
                        resultType = DataType.MasterCookMX2;
                    else if (recipeml != null)
                        resultType = DataType.RecipeMl;
                    else if (fdx != null)
                        resultType = DataType.FoodDataExchange;
                    else if (reml != null)
                        resultType = DataType.REML;
                    else if (peltedex != null)
                        resultType = DataType.PelteDexXML;
                    else
                        throw new PelteDexException();
                }
                catch
                {
                    // check for text format
                    var sampleText = file.FileContents.Substring(0, 150).ToLowerInvariant();

                    // mastercook
                    if (sampleText.Contains("*  exported from  mastercook  *"))
                        resultType = DataType.MasterCookPlainText;
                    // mealmaster
                    else if (sampleText.Contains("meal-master"))
                        resultType = DataType.MealMaster;
                }
            }

            return resultType;
        }
    }
}
