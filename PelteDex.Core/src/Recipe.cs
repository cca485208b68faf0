/*
 * Models one recipe with its text, categories, ingredients, photo snapshots, rating and timing
 * fields. The parameterless constructor fills every field with defaults and creates the lists. The
 * full constructor chains to it before overwriting the scalar fields, so snapshots and ingredients
 * always start as empty lists. HasIngredient searches ingredient names, Clone builds a copy, and
 * CompareTo orders recipes by name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace PelteDex.Core
{

  public class Recipe
  {

    #region Variables

    protected string id;
    protected string name;
    protected string description;
    protected string note;
    protected string directions;
    protected string icon;
    /// <summary>
    /// Backing field for both Author and the obsolete Username, so setting either changes the
    /// other.
    /// </summary>
    protected string user;

    protected List<string> categories;
    protected List<Snapshot> snapshots;

    protected double servings;
    protected int rating;
    protected int preheat;
    protected int prepTime;
    
    protected List<Ingredient> ingredients;

    protected DateTime lastModified;

    #endregion // Variables

    #region Properties

    public string ID
    { get { return id; } set { id = value; } }

    public string Name
    { get { return name; } set { name = value; } }

    public string Description
    { get { return description; } set { description = value; } }

    public string Note
    { get { return note; } set { note = value; } }

    public int PrepTime
    { get { return prepTime; } set { prepTime = value; } }

    public string Directions
    { get { return directions; } set { directions = value; } }

    public List<string> Categories
    { get { return categories; } set { categories = value; } }

    public List<Snapshot> Snapshots
    { get { return snapshots; } set { snapshots = value; } }

    public double Servings
    { get { return servings; } set { servings = value; } }

    public int Rating
    { get { return rating; } set { rating = value; } }

    public int Preheat
    { get { return preheat; } set { preheat = value; } }

    public virtual List<Ingredient> Ingredients
    { get { return ingredients; } set { ingredients = value; } }

    public string Icon
    { get { return icon; } set { icon = value; } }

    public DateTime LastModified
    { get { return lastModified; } set { lastModified = value; } }

    public string Author
    { get { return user; } set { user = value; } }

    [Obsolete("User Author property instead")]
    [Browsable(false)]
    public string Username
    { get { return user; } set { user = value; } }

    #endregion // Properties

    public Recipe()
    {
      // Each new recipe gets a generated ID; the full constructor replaces it with the one it is
      // given.
      ID = Utils.GenID(true);
      Name = String.Empty;
      Description = String.Empty;
      note = String.Empty;
      prepTime = 0;
      directions = String.Empty;
      Categories = new List<string>();
      Snapshots = new List<Snapshot>();
      Servings = 1.0;
      Rating = 3;
      Preheat = 0;
      Ingredients = new List<Ingredient>();
      Icon = "drumstick";
      LastModified = DateTime.Now;
      Author = String.Empty;
    }

    /// <summary>
    /// Initializes a new Recipe.
    /// </summary>
    /// <param name="id">The recipe ID.</param>
    /// <param name="name">The name.</param>
    /// <param name="description">The description.</param>
    /// <param name="note">The recipe note.</param>
    /// <param name="prepTime">The estimated prep time.</param>
    /// <param name="categories">The categories.</param>
    /// <param name="directions">The directions.</param>
    /// <param name="servings">The servings.</param>
    /// <param name="rating">The rating.</param>
    /// <param name="preheat">The degrees to preheat the oven to, or 0 for no preheat.</param>
    /// <param name="icon">The icon (from list of supported icons).</param>
    /// <param name="lastModified">Last modified time.</param>
    /// <param name="author">The author name.</param>
    public Recipe(string id, string name, string description, string note, int prepTime, IEnumerable<string> categories, string directions, double servings,
       int rating, int preheat, string icon, DateTime lastModified, string author) : this()
    {
      ID = id;
      Name = name;
      Description = description;
      Note = note;
      PrepTime = prepTime;
      // Categories is copied into a new list, so later changes to the caller's sequence do not
      // reach the recipe; a null sequence throws here.
      Categories = new List<string>(categories);
      Directions = directions;
      Servings = servings;
      Rating = rating;
      Preheat = preheat;
      Icon = icon;
      LastModified = lastModified;
      Author = author;
    }

    public bool HasIngredient(string ingredientName)
    {
      // Matching is a case-insensitive substring test on each ingredient name, e.g. "egg" matches
      // "Eggplant"; an empty search string matches once there is at least one ingredient, and a
      // null one throws.
      ingredientName = ingredientName.ToLower(CultureInfo.InvariantCulture);
      foreach(Ingredient ingredient in Ingredients)
        if(ingredient.Name.ToLower(CultureInfo.InvariantCulture).Contains(ingredientName))
          return true;

      return false;
    }

    public override string ToString()
    {
      return Name;
    }

    public Recipe Clone()
    {
      Recipe r = new Recipe(ID, Name, Description, Note, prepTime, Categories.ToArray(), Directions, Servings, Rating, Preheat, Icon, LastModified, Author);
      // Snapshots are shared by reference with the source, while ingredients below are rebuilt
      // from name, measurement, comment and quantity and categories are copied, so changing the
      // clone's ingredient or category lists leaves the source's lists unchanged. The clone keeps
      // the same ID.
      foreach(Snapshot snapshot in Snapshots)
        r.Snapshots.Add(snapshot);

      foreach(Ingredient ingredient in Ingredients)
        r.Ingredients.Add(new Ingredient(ingredient.Name, ingredient.Measurement, ingredient.Comment, ingredient.Quantity));

      return r;
    }
    public int CompareTo(object obj)
    {
      Recipe temp = obj as Recipe;
      if(temp == null)
        return 1;

      // Names compare case-insensitively first, e.g. "apple pie" and "Apple Pie" tie; anything
      // that is not a Recipe, including null, sorts before this one.
      int compNameVal = Name.ToLower(CultureInfo.InvariantCulture).CompareTo(temp.Name.ToLower(CultureInfo.InvariantCulture));
      if(compNameVal != 0)
        return compNameVal;

      // Ties fall back to hash codes, so two same-named recipes usually get a non-zero order;
      // equal hash codes, as when a recipe is compared with itself, give 0.
      int compIdVal = GetHashCode().CompareTo(obj.GetHashCode());
      return compIdVal;
    }
  } // Recipe

} // PelteDex.Core
