/*
 * Turns XML elements into the model's item types and back, with a few helpers around them. Each
 * To... method on XElement hands the element straight to the target type's static FromXElement or
 * to its XElement constructor, so parsing rules and failures on bad input live in those types. The
 * HTML template and recipe-share readers pick named child elements, falling back to an empty
 * element so a missing child reads as an empty string. The ToXElement overloads reach
 * serialization by casting the interface to IPelteDexSerializable, and FullSizePath builds a path
 * from a snapshot's item and snapshot IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Galrador;
using PelteDex.Shared;

namespace PelteDex.Core
{
    /// <summary>
    /// Reads the model's items from their XML representation, and writes items reached through
    /// their interfaces.
    /// </summary>
    public static class Extensions
    {
        public static RecipeBase ToRecipe(this XElement element)
        {
            return RecipeBase.FromXElement(element);
        }

        public static RecipeCategoryBase ToRecipeCategory(this XElement element)
        {
            // Recipe categories, ingredients and snapshots are built through an XElement
            // constructor, the other types through a static FromXElement; both receive the element
            // unchanged.
            return new RecipeCategoryBase(element);
        }

        public static IngredientBase ToIngredient(this XElement element)
        {
            return new IngredientBase(element);
        }

        public static SnapshotBase ToSnapshot(this XElement element)
        {
            return new SnapshotBase(element);
        }

        public static TemperatureBase ToTemperature(this XElement element)
        {
            return TemperatureBase.FromXElement(element);
        }

        public static PlannedMealBase ToPlannedMeal(this XElement element)
        {
            return PlannedMealBase.FromXElement(element);
        }

        public static ShoppingListBase ToShoppingList(this XElement element)
        {
            return ShoppingListBase.FromXElement(element);
        }

        public static SubstitutionBase ToSubstitution(this XElement element)
        {
            return SubstitutionBase.FromXElement(element);
        }

        public static DefinitionBase ToDefinition(this XElement element)
        {
            return DefinitionBase.FromXElement(element);
        }

        public static WineBase ToWine(this XElement element)
        {
            return WineBase.FromXElement(element);
        }

        public static WineRegionBase ToWineRegion(this XElement element)
        {
            return WineRegionBase.FromXElement(element);
        }

        public static WineBottleBase ToWineBottle(this XElement element)
        {
            return WineBottleBase.FromXElement(element);
        }

        public static SupplierBase ToSupplier(this XElement element)
        {
            return SupplierBase.FromXElement(element);
        }

        public static CellarLayoutBase ToCellarLayout(this XElement element)
        {
            return CellarLayoutBase.FromXElement(element);
        }

        public static CellarLocationBase ToCellarLocation(this XElement element)
        {
            return CellarLocationBase.FromXElement(element);
        }

        public static CellarCellBase ToCellarCell(this XElement element)
        {
            return CellarCellBase.FromXElement(element);
        }

        public static GlassBase ToGlass(this XElement element)
        {
            return GlassBase.FromXElement(element);
        }

        public static MixComponentBase ToMixComponent(this XElement element)
        {
            return MixComponentBase.FromXElement(element);
        }

        public static MixedComponentBase ToMixedComponent(this XElement element)
        {
            return MixedComponentBase.FromXElement(element);
        }

        public static MixedDrinkBase ToMixedDrink(this XElement element)
        {
            return MixedDrinkBase.FromXElement(element);
        }

        public static CommonFood ToFood(this XElement element)
        {
            return CommonFood.FromXElement(element);
        }

        public static CommonFoodNutrient ToNutrient(this XElement element)
        {
            return CommonFoodNutrient.FromXElement(element);
        }

        public static RDA ToRda(this XElement element)
        {
            return RDA.FromXElement(element);
        }

        public static ItemImage ToItemImage(this XElement element)
        {
            return ItemImage.FromXElement(element);
        }

        /// <summary>
        /// Reads the manifest (template.xml) of an HTML template package.
        /// </summary>
        public static HtmlTemplate ToHtmlTemplate(this XElement element)
        {
            // Each field reads one child of the manifest root; a missing child is swapped for a
            // freshly made empty element whose Value is an empty string, so no field of the
            // template is ever null.
            return new HtmlTemplate
            {
                Name = (element.Element("name") ?? new XElement("name")).Value,
                Description = (element.Element("description") ?? new XElement("description")).Value,
                Author = (element.Element("author") ?? new XElement("author")).Value,
                ImageName = (element.Element("image") ?? new XElement("image")).Value
            };
        }

        /// <summary>
        /// Reads the results the recipe share service gives for the recipes sent to it: one
        /// result element a recipe, with its recipe ID, name, status, URL and message.
        /// </summary>
        public static IEnumerable<AddRecipeResult> ToMultipleAddRecipeResults(this XDocument document)
        {
            // Descendants finds result elements at any depth. A missing status child defaults to
            // Failure, matching ignores case, and a status text that names no ResultStatus member
            // makes Enum.Parse throw ArgumentException. ToList runs the whole query at once, so
            // such an exception surfaces from this call rather than later during enumeration, and
            // the caller gets a materialized list.
            return document.Descendants("result").Select(r => new AddRecipeResult
            {
                RecipeID = (r.Element("recipeid") ?? new XElement("recipeid")).Value,
                Name = (r.Element("name") ?? new XElement("name")).Value.HtmlDecode(),
                Status = (AddRecipeResult.ResultStatus)Enum.Parse(typeof(AddRecipeResult.ResultStatus), (r.Element("status") ?? new XElement("status", "Failure")).Value, true),
                Url = (r.Element("url") ?? new XElement("url")).Value,
                Message = (r.Element("message") ?? new XElement("message")).Value.HtmlDecode()
            }).ToList();
        }

        /// <summary>
        /// The element as an XmlDocument, for the web-service proxies that take XmlNode.
        /// </summary>
        public static System.Xml.XmlDocument ToXmlDocument(this XElement element)
        {
            var document = new System.Xml.XmlDocument();
            // The reader from CreateReader is disposed by the using block once XmlDocument.Load
            // has read the element's content into the new document, so the returned document does
            // not depend on that reader.
            using (var reader = element.CreateReader())
            {
                document.Load(reader);
            }
            return document;
        }

        /// <summary>
        /// Reads a temperature stored as the XML text of its ToXElement; anything unreadable gives
        /// an empty temperature.
        /// </summary>
        public static ITemperature SafeParseTemperature(this string value)
        {
            // The work is done by TemperatureBase.SafeParse; this only makes it callable as a
            // string extension.
            return TemperatureBase.SafeParse(value);
        }

        public static XElement ToXElement(this ITemperature temperature)
        {
            // The interfaces don't expose ToXElement, so each overload casts to
            // IPelteDexSerializable; an implementation that doesn't also implement it makes the
            // cast throw InvalidCastException, and a null argument makes the call throw
            // NullReferenceException.
            return ((IPelteDexSerializable)temperature).ToXElement();
        }

        public static XElement ToXElement(this IShoppingList list)
        {
            return ((IPelteDexSerializable)list).ToXElement();
        }

        public static XElement ToXElement(this IWineRegion region)
        {
            return ((IPelteDexSerializable)region).ToXElement();
        }

        public static XElement ToXElement(this IGlass glass)
        {
            return ((IPelteDexSerializable)glass).ToXElement();
        }

        /// <summary>
        /// The path of the full-size image file of a snapshot.
        /// </summary>
        public static string FullSizePath(this ISnapshot snapshot)
        {
            // Only the snapshot's ItemID and ID feed the path; SnapshotBLL.GetFullsizePath builds
            // it, and a null snapshot throws before that call.
            return SnapshotBLL.GetFullsizePath(snapshot.ItemID, snapshot.ID);
        }
    }
}
