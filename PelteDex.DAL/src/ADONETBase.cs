using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using Galrador;
using PelteDex.Shared;
using System.Xml.Linq;
using PelteDex.Core;
using System.Data.Common;

public class ADONETBase : IDisposable
{
    private SQLiteConnection _conn;

    public string FileName { get; set; }

    protected virtual void Execute(Action<SQLiteConnection> action)
    {
        try
        {
            if (_conn == null)
            {
                _conn = GetConnection();
            }

            if (_conn.State != ConnectionState.Open)
            {
                _conn.Open();
            }

            action(_conn);
        }
        finally
        {
            if (_conn != null && _conn.State == ConnectionState.Open)
            {
                try { _conn.Close(); }
                catch { }
            }
        }


    }

    ~ADONETBase()
    {
        Close();
    }

    public void Dispose()
    {
        Close();
    }

    private void Close()
    {
        if (_conn != null)
        {
            _conn.Dispose();
            _conn = null;
        }
    }

    /// <summary>
    /// Determines whether a column exists in a datareader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <param name="columnName"></param>
    /// <returns></returns>
    public bool ColumnExists(IDataReader reader, string columnName)
    {
        for (int c = 0; c < reader.FieldCount; c++)
        {
            if (reader.GetName(c) == columnName) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns a list of column names a datareader object
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    public IEnumerable<string> GetColumns(IDataReader reader)
    {
        List<string> columns = new List<string>();

        for (int c = 0; c < reader.FieldCount; c++)
        {
            columns.Add(reader.GetName(c));
        }

        return columns;
    }

    /// <summary>
    /// Returns the value passed if the passed object is System.DBNull.Value
    /// </summary>
    /// <param name="obj"></param>
    /// <param name="valueIfNull"></param>
    /// <returns></returns>
    protected static object SafeNull(object obj, object valueIfNull)
    {
        if (obj == null) return valueIfNull;
        if (obj == DBNull.Value) return valueIfNull;
        return obj;
    }


    protected IRecipeCategory GetCategory(DbDataReader reader)
    {
        IRecipeCategory category = new RecipeCategoryBase
        {
            CategoryID = Convert.ToString(reader["CategoryID"]),
            Name = Convert.ToString(reader["Name"]),
        };

        var parent = Convert.ToString(reader["ParentID"]);

        if (!string.IsNullOrEmpty(parent)) category.ParentID = parent;

        return category;
    }

    /// <summary>
    /// Reads a recipe from the passed reader object
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected IRecipe GetRecipe(DbDataReader reader)
    {
        object note = reader["Note"];
        object url = reader["Url"];

        RecipeBase recipe = new RecipeBase
            (
             Convert.ToString(SafeNull(reader["RecipeID"], string.Empty)),
             Convert.ToString(SafeNull(reader["Name"], string.Empty)),
             Convert.ToString(SafeNull(reader["Description"], string.Empty)),
             (note == DBNull.Value) ? string.Empty : Convert.ToString(note),
             Convert.ToInt32(SafeNull(reader["PrepTime"], 0)),
             Convert.ToString(SafeNull(reader["Directions"], string.Empty)),
             Convert.ToDouble(SafeNull(reader["Servings"], 1)),
             Convert.ToInt32(SafeNull(reader["Rating"], 0)),
             Convert.ToString(SafeNull(reader["Preheat"], string.Empty)).SafeParseTemperature(),
             Convert.ToString(SafeNull(reader["Icon"], string.Empty)),
             Convert.ToDateTime(SafeNull(reader["Created"], "2000-01-01")),
             Convert.ToDateTime(SafeNull(reader["LastMod"], "2000-01-01")),
             Convert.ToString(SafeNull(reader["UserName"], string.Empty)),
             (IngredientSortingOptions)Enum.Parse(typeof(IngredientSortingOptions), Convert.ToString(SafeNull(reader["IngredientSorting"], 0)) ?? "0", true),
             (url == DBNull.Value) ? string.Empty : Convert.ToString(url),
             Convert.ToBoolean(SafeNull(reader["IsRated"], false)),
             false,
             (Allergens)Enum.Parse(typeof(Allergens), Convert.ToString(SafeNull(reader["Allergens"], 0)) ?? "0", true)
            );

        if (ColumnExists(reader, "IsFavorite"))
        {
            recipe.IsFavorite = Convert.ToBoolean(reader["IsFavorite"]);
        }

        return recipe;
    }

    /// <summary>
    /// Reads a recipe section from the passed reader object
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected IRecipeSection GetRecipeSection(DbDataReader reader)
    {
        RecipeSectionBase section = new RecipeSectionBase
        (
            Convert.ToString(reader["RecipeID"]),
            Convert.ToString(reader["SectionID"]),
            Convert.ToString(reader["Name"]),
            Convert.ToInt32(reader["SortOrder"])
        );

        return section;
    }

    /// <summary>
    /// Reads an ingredient object from the passed reader object
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected IIngredient GetIngredient(DbDataReader reader)
    {
        IngredientBase ingredient = new IngredientBase
        (
            Convert.ToString(reader["Recipe"]),
            Convert.ToString(reader["Ingredient"]),
            Convert.ToString(reader["Measurement"]),
            Convert.ToString(reader["Comment"]),
            Convert.ToDouble(reader["Quantity"]),
            Convert.ToInt32(reader["SortOrder"]),
            Convert.ToString(reader["SectionID"])
        )
        {
            RowIndex = Convert.ToInt32(reader["rowidx"])
        };

        return ingredient;
    }

    /// <summary>
    /// Reads a shopping list item object from the passed reader object
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected IShoppingListItem GetShoppingListItem(DbDataReader reader)
    {
        ShoppingListItemBase item = new ShoppingListItemBase
        (
            Convert.ToString(reader["ListID"]),
            string.Empty,
            Convert.ToString(reader["Ingredient"]),
            Convert.ToString(reader["Measurement"]),
            Convert.ToDouble(reader["Quantity"]),
            Convert.ToString(reader["Comment"]),
            Convert.ToDateTime(reader["LastMod"]),
            Convert.ToBoolean(reader["IsInBasket"])
        )
        {
            RowIndex = Convert.ToInt32(reader["rowidx"])
        };

        if (ColumnExists(reader, "IngredientID")) item.IngredientID = Convert.ToString(reader["IngredientID"]);

        return item;
    }

    /// <summary>
    /// reads a shopping list from the passed reader object
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected IShoppingList GetShoppingList(DbDataReader reader)
    {
        ShoppingListBase list = new ShoppingListBase
        (
            Convert.ToString(reader["ListID"]),
            Convert.ToString(reader["name"]),
            Convert.ToDateTime(reader["LastMod"])
        )
        {
            RowIndex = Convert.ToInt32(reader["rowidx"])
        };

        return list;
    }

    /// <summary>
    /// Retrieves a favorite object from the passed reader object
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected FavoriteItem GetFavorite(DbDataReader reader)
    {
        FavoriteItem item = new FavoriteItem(Convert.ToString(reader["ItemID"]), (PairingTypes)Enum.Parse(typeof(PairingTypes), Convert.ToString(reader["ItemType"]), true))
        {
            FavoriteID = Convert.ToInt32(reader["FavoriteID"]),
        };

        return item;
    }

    /// <summary>
    /// Retrieves a snapshot object from the passed reader object
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected ISnapshot GetSnapshot(DbDataReader reader)
    {
        ISnapshot snapshot = new SnapshotBase
        (
            Convert.ToString(reader["RecipeID"]),
            Convert.ToString(reader["FileName"]),
            Convert.ToString(reader["caption"]),
            Convert.ToString(reader["flickrID"]),
            Convert.ToString(reader["picasauri"])
        )
        {
            RowIndex = Convert.ToInt32(reader["rowidx"])
        };

        return snapshot;
    }

    /// <summary>
    /// Retrieves an itemimage object from the passed reader object
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected ItemImage GetItemImage(SQLiteDataReader reader)
    {
        ItemImage snapshot = new ItemImage()
        {
            Caption = Convert.ToString(reader["Caption"]),
            Filename = Convert.ToString(reader["Filename"]),
            ImageID = Convert.ToString(reader["ImageID"]),
            ItemID = Convert.ToString(reader["ItemID"]),
            ItemType = (ItemTypes)Enum.Parse(typeof(ItemTypes), Convert.ToString(reader["ItemType"]), true)
        };

        return snapshot;
    }

    /// <summary>
    /// Retrieves a planned meal from the passed reader object
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected PlannedMealBase GetPlannedMeal(DbDataReader reader)
    {
        PlannedMealBase meal = new PlannedMealBase
        {
            MealID = Convert.ToString(reader["MealID"]),
            Servings = Convert.ToInt32(reader["Servings"]),
            Date = DateTime.Parse((reader["date"] ?? "2000-01-01").ToString()),
            MealTime = (Constants.MealTimes)Enum.Parse(typeof(Constants.MealTimes), Convert.ToString(reader["MealTime"]), true),
            RowIndex = Convert.ToInt32(reader["rowidx"])
        };

        return meal;
    }

    /// <summary>
    /// Retrieves a definition from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected IDefinition GetDefinition(DbDataReader reader)
    {
        DefinitionBase definition = new DefinitionBase(
            Convert.ToInt32(reader["DefinitionID"]),
            Convert.ToString(reader["term"]),
            Convert.ToString(reader["Definition"])
        );

        return definition;
    }

    /// <summary>
    /// Retrieves a substitution from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected ISubstitution GetSubstitution(DbDataReader reader)
    {
        object quantity = reader["Quantity"];

        SubstitutionBase sub = new SubstitutionBase
        (
            Convert.ToInt32(reader["rowidx"]),
            Convert.ToString(reader["Ingredient"]),
            (quantity == DBNull.Value) ? new double?() : Convert.ToDouble(quantity),
            Convert.ToString(reader["Measurement"]),
            Convert.ToString(reader["Substitutes"])
        );

        return sub;
    }

    /// <summary>
    /// Retrieves a wine object from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected IWine GetWine(DbDataReader reader)
    {
        WineBase wine = new WineBase
        (
            Convert.ToString(reader["WineID"]),
            Convert.ToString(reader["Name"]),
            (WineAttributes)Convert.ToInt32(reader["Attributes"]),
            Convert.ToString(reader["BestWith"]),
            Convert.ToDouble(reader["BottleSize"]),
            Convert.ToDouble(reader["BottleCost"]),
            Convert.ToDouble(reader["StockQuantity"]),
            Convert.ToDateTime(reader["DrinkFrom"]),
            Convert.ToDateTime(reader["DrinkTo"]),
            Convert.ToDateTime(reader["Vintage"]),
            Convert.ToString(reader["HowToServe"]),
            Convert.ToDouble(reader["Servings"]),
            Convert.ToInt32(reader["Rating"]),
            (WineTemperature)Convert.ToInt32(reader["Temperature"]),
            Convert.ToString(reader["Icon"]),
            Convert.ToDateTime(reader["Created"]),
            Convert.ToDateTime(reader["LastMod"]),
            Convert.ToString(reader["Notes"]),
            null,
            Convert.ToString(reader["Country"]),
            Convert.ToString(reader["Style"]),
            Convert.ToString(reader["Url"]),
            Convert.ToBoolean(reader["IsRated"]),
            (WineTypes)Enum.Parse(typeof(WineTypes), Convert.ToString(reader["Type"]), true)
        ) { RowIndex = Convert.ToInt32(reader["rowidx"]) };

        string regionID = Convert.ToString(reader["Region"]);
        if (!string.IsNullOrWhiteSpace(regionID))
        {
            wine.Region = new WineRegionBase() { RegionID = regionID };
        }

        return wine;
    }

    /// <summary>
    /// Retrieves a wine region object from the passed reader object
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected IWineRegion GetRegion(DbDataReader reader)
    {
        WineRegionBase region = new WineRegionBase
        (
            Convert.ToString(reader["RegionID"]),
            Convert.ToString(reader["RegionName"]).Trim(),
            Convert.ToString(reader["SubRegionName"]).Trim(),
            Convert.ToString(reader["Country"]).Trim(),
            Convert.ToString(reader["CountryCode"])
        )
        {
            RowIndex = Convert.ToInt32(reader["rowidx"])
        };

        return region;
    }

    /// <summary>
    /// Retrieves a Supplier object from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected ISupplier GetSupplier(DbDataReader reader)
    {
        SupplierBase item = new SupplierBase
        (
            Convert.ToString(reader["SupplierID"]),
            Convert.ToString(reader["Company"]),
            Convert.ToString(reader["Address1"]),
            Convert.ToString(reader["Address2"]),
            Convert.ToString(reader["City"]),
            Convert.ToString(reader["PostCode"]),
            Convert.ToString(reader["Country"]),
            Convert.ToString(reader["Phone"]),
            Convert.ToString(reader["Email"]),
            Convert.ToString(reader["Notes"]),
            Convert.ToString(reader["Url"])
        ) { RowIndex = Convert.ToInt32(reader["rowidx"]) };

        return item;
    }

    /// <summary>
    /// Retrieves a stub of a supplied item from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected ISuppliedItem GetSuppliedItemStub(DbDataReader reader)
    {
        PairingTypes type = (PairingTypes)Enum.Parse(typeof(PairingTypes), Convert.ToString(reader["ItemType"]), true);
        string itemID = Convert.ToString(reader["ItemID"]);

        ISuppliedItem item = null;

        switch (type)
        {
            case PairingTypes.Wine:
                item = new WineBase { ItemID = itemID };
                break;

            case PairingTypes.Recipe:
                item = new RecipeBase { ItemID = itemID };
                break;
        }

        return item;
    }

    protected IWineImage GetWineImage(DbDataReader reader)
    {
        WineImageBase image = new WineImageBase
        (
            Convert.ToString(reader["WineID"]),
            Convert.ToString(reader["FileName"]),
            Convert.ToString(reader["caption"]),
            Convert.ToBoolean(reader["IsBottleLabel"])
        );

        return image;
    }

    /// <summary>
    /// Retrieves a cell object from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected ICellarCell GetCellarCell(SQLiteDataReader reader)
    {
        CellarCellBase cell = new CellarCellBase
        (
            Convert.ToString(reader["CellID"]),
            Convert.ToString(reader["LayoutID"]),
            Convert.ToDouble(reader["X"]),
            Convert.ToDouble(reader["Y"]),
            Convert.ToDouble(reader["Rotation"]),
            Convert.ToDouble(reader["Width"]),
            Convert.ToDouble(reader["Height"])
        )
        {
            RowIndex = Convert.ToInt32(reader["rowidx"])
        };

        if (ColumnExists(reader, "BottleType"))
        {
            string bottleType = Convert.ToString(reader["BottleType"]);
            if (!string.IsNullOrWhiteSpace(bottleType))
            {
                cell.BottleType = GetWineBottle(reader);
            }
        }

        return cell;
    }

    /// <summary>
    /// Retrieves a location object from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected ICellarLocation GetCellarLocation(SQLiteDataReader reader)
    {
        CellarLocationBase location = new CellarLocationBase
        (
            Convert.ToString(reader["LocationID"]),
            Convert.ToString(reader["Name"]),
            Convert.ToString(reader["Description"])
        )
        { 
            RowIndex = Convert.ToInt32(reader["rowidx"])
        };

        object layoutID = reader["LayoutID"];

        if (layoutID != DBNull.Value) location.Layout = new CellarLayoutBase
        {
            LayoutID = Convert.ToString(layoutID)
        };

        return location;
    }

    /// <summary>
    /// Retrieves a layout object from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected ICellarLayout GetCellarLayout(SQLiteDataReader reader)
    {
        CellarLayoutBase layout = new CellarLayoutBase
        (
            Convert.ToString(reader["LayoutID"]),
            Convert.ToString(reader["Name"]),
            Convert.ToString(reader["Description"]),
            Convert.ToDouble(reader["Width"]),
            Convert.ToDouble(reader["Height"])
        ) { RowIndex = Convert.ToInt32(reader["rowidx"]) };

        return layout;
    }

    /// <summary>
    /// Retrieves a wine bottle from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected IWineBottle GetWineBottle(SQLiteDataReader reader)
    {
        WineBottleBase bottle = new WineBottleBase
        (
            Convert.ToString(reader["BottleID"]),
            Convert.ToString(reader["Name"]),
            Convert.ToString(reader["Image"]),
            Convert.ToDouble(reader["Rotation"]),
            Convert.ToDouble(reader["Width"]),
            Convert.ToDouble(reader["Height"])
        )
        {
            RowIndex = Convert.ToInt32(reader["rowidx"])
        };

        return bottle;
    }

    /// <summary>
    /// Retrieves a glass from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected IGlass GetGlass(SQLiteDataReader reader)
    {
        IGlass glass;

        if (ColumnExists(reader, "GlassName"))
        {
            glass = new GlassBase
            (
                Convert.ToString(reader["GlassID"]),
                Convert.ToString(reader["GlassName"]),
                Convert.ToString(reader["GlassDescription"]),
                Convert.ToString(reader["GlassImage"])
            );
        }
        else
        {
            glass = new GlassBase
            (
                Convert.ToString(reader["GlassID"]),
                Convert.ToString(reader["Name"]),
                Convert.ToString(reader["Description"]),
                Convert.ToString(reader["ImageName"])
            );
        }

        return glass;
    }

    /// <summary>
    /// Retrieves a mixed drink from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected IMixedDrink GetMixedDrink(SQLiteDataReader reader)
    {
        MixedDrinkBase drink = new MixedDrinkBase
        (
            Convert.ToString(reader["DrinkID"]),
            Convert.ToString(reader["Name"]),
            Convert.ToString(reader["Description"]),
            Convert.ToString(reader["Notes"]),
            Convert.ToString(reader["ImageName"]),
            (MixMethod)Enum.Parse(typeof(MixMethod), Convert.ToString(reader["MixMethod"]), true),
            Convert.ToString(reader["Extras"])
        )
        {
            RowIndex = Convert.ToInt32(reader["rowidx"])
        };

        if (ColumnExists(reader, "GlassName"))
        {
            drink.Glass = GetGlass(reader);
        }

        return drink;
    }

    /// <summary>
    /// Retrieves a mixing component from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected IMixComponent GetMixComponent(SQLiteDataReader reader)
    {
        MixComponentBase item = new MixComponentBase
        (
            Convert.ToString(reader["ComponentID"]),
            Convert.ToString(reader["Name"]),
            Convert.ToString(reader["Description"]),
            Convert.ToString(reader["ImageName"]),
            Convert.ToDouble(reader["Proof"])
        )
        {
            RowIndex = Convert.ToInt32(reader["rowidx"])
        };

        return item;
    }

    /// <summary>
    /// Retrieves a common food from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected CommonFood GetFood(SQLiteDataReader reader)
    {
        CommonFood food = new CommonFood
        (
             Convert.ToString(reader["FoodID"]),
             Convert.ToString(reader["Name"]),
             Convert.ToString(reader["CategoryID"]),
             Convert.ToString(reader["Description"]),
             Convert.ToString(reader["URL"])
        );

        return food;
    }

    /// <summary>
    /// Retrieves a common food serving from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected CommonFoodServing GetFoodServing(SQLiteDataReader reader)
    {
        CommonFoodServing food = new CommonFoodServing
        (
            0,
            Convert.ToString(reader["Name"]),
            Convert.ToDouble(reader["GramWeightPerServing"])
        )
        {
            Calories = Convert.ToDouble(reader["Calories"]),
            Food = new CommonFood { FoodID = Convert.ToString(reader["FoodID"]) },
            ServingID = Convert.ToString(reader["ServingID"]),
            URL = Convert.ToString(reader["URL"]),
            Unit = Convert.ToString(reader["Unit"])
        };

        return food;
    }

    /// <summary>
    /// Retrieves a common food nutrient from the passed reader object
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected CommonFoodNutrient GetNutrient(SQLiteDataReader reader)
    {
        CommonFoodNutrient nutrient = new CommonFoodNutrient
        {
            Description = Convert.ToString(reader["Description"]),
            Name = Convert.ToString(reader["Name"]),
            NutrientID = Convert.ToString(reader["NutrientID"]),
            Sources = Convert.ToString(reader["Sources"]),
            URL = Convert.ToString(reader["URL"])
        };

        return nutrient;
    }

    /// <summary>
    /// Retrieves a serving nutrient from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected ServingNutrient GetServingNutrient(SQLiteDataReader reader)
    {
        ServingNutrient nutrient = new ServingNutrient(GetNutrient(reader))
        {
            Amount = Convert.ToDouble(reader["Amount"]),
            Unit = Convert.ToString(reader["Unit"]),
            Serving = new CommonFoodServing { ServingID = Convert.ToString(reader["ServingID"]) }
        };

        return nutrient;
    }

    /// <summary>
    /// Retrieves an RDA object from the passed reader object.
    /// </summary>
    /// <param name="reader"></param>
    /// <returns></returns>
    protected RDA GetRDA(SQLiteDataReader reader)
    {
        RDA rda = new RDA()
        {
            PersonType = (PersonTypes)Enum.Parse(typeof(PersonTypes), Convert.ToString(reader["PersonType"]), true),
            Nutrient = new CommonFoodNutrient { NutrientID = Convert.ToString(reader["NutrientID"])},
            Unit = Convert.ToString(reader["Unit"]),
            RDAID = Convert.ToString(reader["RDAID"])
        };

        object minAge = reader["MinAge"];
        if (minAge != DBNull.Value)
        {
            rda.MinAge = Convert.ToDouble(minAge);
        }

        object maxAge = reader["MaxAge"];
        if (maxAge != DBNull.Value)
        {
            rda.MaxAge = Convert.ToDouble(maxAge);
        }

        object ear = reader["EAR"];
        if (ear != DBNull.Value)
        {
            rda.EAR = Convert.ToDouble(ear);
        }

        object rda1 = reader["RDA"];
        if (rda1 != DBNull.Value)
        {
            rda.RecommendedDailyAllowance = Convert.ToDouble(rda1);
        }

        object ul = reader["UL"];
        if (ul != DBNull.Value)
        {
            rda.UpperLimit = Convert.ToDouble(ul);
        }

        return rda;
    }

    /// <summary>
    /// Retrieves a SQLiteConnection object that is pointing to the database file.
    /// </summary>
    /// <returns></returns>
    protected virtual SQLiteConnection GetConnection()
    {
        return GetConnection(FileName);
    }

    protected SQLiteConnection GetConnection(string databasePath)
    {
        if (_conn == null)
        {
            _conn = new SQLiteConnection(string.Format("Data Source={0}", databasePath));
        }

        if (_conn.State != ConnectionState.Open)
        {
            _conn.Open();
        }

        return _conn;
    }

    /// <summary>
    /// Verifies the existence of the database and returns true if it exists, false if it could not be created.
    /// </summary>
    /// <returns></returns>
    public bool EnsureExists()
    {
        bool retVal = false;
        if (File.Exists(FileName))
        {
            retVal = true;
        }
        else if (CreateDatabase(false)) { retVal = true; }

        return retVal;
    }


    /// <summary>
    /// Creates the database in the default location
    /// </summary>
    /// <param name="addDummyData">Whether or not to add dummy data</param>
    /// <returns></returns>
    public virtual bool CreateDatabase(bool addDummyData)
    {
        return false;
    }

    /// <summary>
    /// Determines if the Database exists and attempts to migrate if needed.
    /// </summary>
    /// <returns></returns>
    public virtual bool UpgradeIfRequired()
    {
        return false;
    }
}
