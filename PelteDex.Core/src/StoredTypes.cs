/*
 * Holds the stored form of a recipe's ingredient section and the plain records used when syncing
 * files. RecipeSectionBase can be built empty, from field values, from another section or from an
 * XML "section" element, and ToXElement writes the section fields back under the same element
 * names, HTML-encoding the text. The copy constructor, Clone and CopyFrom all fill Ingredients
 * with each source ingredient's Clone() result instead of sharing the source's list. SyncItem
 * describes one local or remote path entry, and SyncItem<T> attaches a typed payload to it.
 */
namespace PelteDex.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    
    using Galrador;
    using Galrador.Xml;
    using PelteDex.Shared;
    using PelteDex.Services;
    using System.Xml.Linq;

    #region Core Types
    public class RecipeSectionBase : IRecipeSection, IPelteDexSerializable
    {
        public virtual string SectionID { get; set; }
        public virtual string RecipeID { get; set; }
        public virtual int SortOrder { get; set; }
        public virtual string Name { get; set; }
        public virtual IList<IIngredient> Ingredients { get; set; }

        public RecipeSectionBase()
        {
            // Every other constructor chains here first, so Ingredients is never null afterwards
            // and a fresh SectionID is generated even when the caller's value then overwrites it.
            SectionID = Utils.GenID(true);
            RecipeID = string.Empty;
            Name = I18nUtils.GetString("Strings", "Main");

            SortOrder = 0;
            Ingredients = new List<IIngredient>();
        }

        public RecipeSectionBase(string recipeId, string name) : this()
        {
            Name = name;
            RecipeID = recipeId;
        }

        public RecipeSectionBase(IRecipeSection baseSection) : this()
        {
            Name = baseSection.Name;
            RecipeID = baseSection.RecipeID;
            // The copy keeps the source's SectionID, so it refers to the same section rather than
            // a new one.
            SectionID = baseSection.SectionID;
            SortOrder = baseSection.SortOrder;

            foreach (var i in baseSection.Ingredients)
            {
                Ingredients.Add(i.Clone());
            }
        }

        public RecipeSectionBase(string recipeId, string sectionId, string name, int sortOrder) : this()
        {
            RecipeID = recipeId;
            Name = name;
            SortOrder = sortOrder;
            SectionID = sectionId;
        }

        public RecipeSectionBase(XElement element) : this()
        {
            // Any failure in this block is rethrown as a PelteDexException without the original
            // exception, for example a missing name, sectionid or recipeid element or a
            // non-numeric sortorder.
            try
            {
                Name = HtmlUtils.HtmlDecode(element.Element("name").Value);
                SectionID = HtmlUtils.HtmlDecode(element.Element("sectionid").Value);
                RecipeID = HtmlUtils.HtmlDecode(element.Element("recipeid").Value);

                var sortOrder = element.Element("sortorder");
                // Only sortorder is optional: when the element is absent the order falls back to
                // 0.
                SortOrder = (sortOrder == null) ? 0 : Convert.ToInt32(sortOrder.Value);

                // Descendants searches at any depth, so ingredient elements are found whether or
                // not they sit inside an "ingredients" wrapper like the one ToXElement writes.
                var ingrEls = element.Descendants("ingredient");

                foreach (var e in ingrEls)
                {
                    var i = new IngredientBase(e);
                    Ingredients.Add(i);
                }
            }
            catch
            {
                throw new PelteDexException("Invalid ingredient section");
            }
        }

        public override string ToString()
        {
            return string.Format("Section {0} ({1} ingredient{2})",
                Name, Ingredients.Count, (Ingredients.Count == 1) ? "" : "s");
        }

        public virtual IRecipeSection Clone()
        {
            // The clone gets the same SectionID as this section, unlike the parameterless
            // constructor, which generates a new one.
            var clone = new RecipeSectionBase(RecipeID, SectionID, Name, SortOrder);

            foreach (var i in Ingredients)
            {
                clone.Ingredients.Add(i.Clone());
            }
            return clone;
        }

        /// <summary>
        /// Ingredients are appended without clearing first, so any ingredients this section already
        /// holds are kept alongside the copied ones.
        /// </summary>
        protected void CopyFrom(IRecipeSection sect)
        {
            RecipeID = sect.RecipeID;
            Name = sect.Name;
            SortOrder = sect.SortOrder;
            SectionID = sect.SectionID;

            foreach (var i in sect.Ingredients)
            {
                Ingredients.Add(i.Clone());
            }
        }

        public virtual XElement ToXElement()
        {
            var ingrEl = new XElement("ingredients");

            // Each ingredient must be an IngredientBase, because the loop variable's type casts
            // every item and another IIngredient implementation would throw.
            foreach (IngredientBase i in Ingredients)
            {
                ingrEl.Add(i.ToXElement());
            }

            var el = new XElement("section",
                new XElement("name", HtmlUtils.HtmlEncode(Name)),
                new XElement("recipeid", HtmlUtils.HtmlEncode(RecipeID)),
                new XElement("sectionid", HtmlUtils.HtmlEncode(SectionID)),
                new XElement("sortorder", SortOrder.ToString()),
                ingrEl);

            return el;
        }

    }

    /// <summary>
    /// Gathers error messages and parsed sections side by side; both lists start empty, so callers
    /// can add to them without null checks.
    /// </summary>
    public class IngredientParseResult
    {
        public List<string> Errors { get; set; }
        public List<IRecipeSection> Sections { get; set; }

        public IngredientParseResult()
        {
            Errors = new List<string>();
            Sections = new List<IRecipeSection>();
        }
    }
    #endregion
}

namespace PelteDex.Services
{
    using System;

    #region Service Types

    public class SyncItem
    {
        public string Path { get; set; }
        public long Size { get; set; }
        public bool IsDirectory { get; set; }

        public bool IsRemote { get; set; }

        public DateTime Modified { get; set; }

        public SyncItem() : base()
        { }

        public SyncItem(string path, bool isDir, bool isRemote,
                        DateTime lastMod, string size)
        {
            Path = path;
            IsDirectory = isDir;
            IsRemote = isRemote;
            Modified = lastMod;

            // Try to convert the size to a valid numeric
            // types.  Remove any non-digits if necessary
            // Valid types: 1,234,567 1234567
            long sz = 0;

            // A size such as "1234567" parses directly. "1,234,567" fails here, then the regex
            // strips the commas to give "1234567", which is 1234567. Text with no digits becomes
            // an empty string, fails both parses and leaves Size at 0.
            if (Int64.TryParse(size, out sz))
            {
                Size = sz;
            }
            else
            {
                if (Int64.TryParse(System.Text.RegularExpressions.Regex.Replace(size, @"[^\d]+", string.Empty,
                    System.Text.RegularExpressions.RegexOptions.CultureInvariant), out sz))
                {
                    Size = sz;
                }
            }
        }


        public override string ToString()
        {
            return Path;
        }
    }

    /// <summary>
    /// The payload-only constructor leaves Path, Size and Modified at their defaults.
    /// </summary>
    public class SyncItem<T> : SyncItem
    {
        public T Data { get; set; }

        public SyncItem() : base()
        { }


        public SyncItem(T data) : this() { Data = data; }

        public SyncItem(string path, bool isDir, bool isRemote,
                        DateTime lastMod, string size, T data)
            : base(path, isDir, isRemote, lastMod, size)
        {
            Data = data;
        }
    }
    #endregion
}
