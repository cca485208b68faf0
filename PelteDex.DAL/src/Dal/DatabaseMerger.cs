using System.Collections.Generic;
using System.IO;
using System.Linq;
using PelteDex.Shared;

namespace PelteDex.DAL
{
    public class DatabaseMerger
    {
        /// <summary>
        /// Synchronizes each kind of data from sourceDb into destinationDb and records each merged
        /// set in a new temporary database whose path is carried by the result. The destination is
        /// upgraded before any synchronization so its schema matches.
        /// </summary>
        public static DatabaseMergeResult Merge(string sourceDb, string destinationDb)
        {
            SqLiteDal dal = new SqLiteDal(destinationDb);
            FileInfo tmpdb = new FileInfo(Path.GetTempFileName());
            SqLiteDal tmpDal = new SqLiteDal(tmpdb.FullName);
            tmpDal.CreateDatabase(false);
            dal.UpgradeIfRequired();
                        
            DatabaseMergeResult retval = new DatabaseMergeResult(tmpdb.FullName);
            retval.Categories = dal.SynchronizeCategories(sourceDb);
            tmpDal.AddCategories(retval.Categories, null);

            retval.Recipes = dal.SynchronizeRecipes(sourceDb);
            tmpDal.AddRecipes(retval.Recipes, null);

            retval.Substitutions = dal.SynchronizeSubstitutions(sourceDb);
            tmpDal.AddSubstitutions(retval.Substitutions, null);

            retval.ShoppingLists = dal.SynchronizeShoppingLists(sourceDb);
            tmpDal.AddShoppingLists(retval.ShoppingLists);

            retval.Dictionary = dal.SynchronizeDictionary(sourceDb);
            tmpDal.AddDefinitions(retval.Dictionary, null);

            retval.PlannedMeals = dal.SynchronizePlannedMeals(sourceDb);
            tmpDal.AddPlannedMeals(retval.PlannedMeals);

            retval.ItemImages = dal.SynchronizeItemImages(sourceDb);
            tmpDal.AddItemImages(retval.ItemImages);

            retval.WineRegions = dal.SynchronizeWineRegions(sourceDb);
            tmpDal.AddWineRegions(retval.WineRegions, null);

            retval.WineBottles = dal.SynchronizeWineBottles(sourceDb);
            tmpDal.AddWineBottles(retval.WineBottles, null);

            // Suppliers, each wine's suppliers and the mix components of both sides, once each
            // (by the company or name that AddWines and AddMixedDrinks match them by).
            SqLiteDal sourceDal = new SqLiteDal(sourceDb);
            tmpDal.AddSuppliers(dal.GetSuppliers().Concat(sourceDal.GetSuppliers()).GroupBy(s => s.Company).Select(g => g.First()), null);
            tmpDal.AddMixComponents(dal.GetMixComponents().Concat(sourceDal.GetMixComponents()).GroupBy(c => c.Name).Select(g => g.First()), null);

            retval.Wines = dal.SynchronizeWines(sourceDb);
            foreach (IWine wine in retval.Wines)
                foreach (ISupplier supplier in dal.GetSuppliers(wine.WineID, PairingTypes.Wine).Concat(sourceDal.GetSuppliers(wine.WineID, PairingTypes.Wine)).GroupBy(s => s.Company).Select(g => g.First()))
                    wine.Suppliers.Add(supplier);
            tmpDal.AddWines(retval.Wines, null);

            retval.Glasses = dal.SynchronizeGlasses(sourceDb);
            tmpDal.AddGlasses(retval.Glasses, null);

			// Layouts are added before locations, and regions and bottles before wines; this order
			// is kept so that rows which refer to other rows are added after them.
			retval.CellarLayouts = dal.SynchronizeCellarLayouts(sourceDb);
			tmpDal.AddCellarLayouts(retval.CellarLayouts, null);
			retval.CellarLocations = dal.SynchronizeCellarLocations(sourceDb);
			tmpDal.AddCellarLocations(retval.CellarLocations, null);

			retval.MixedDrinks = dal.SynchronizeMixedDrinks(sourceDb);
			tmpDal.AddMixedDrinks(retval.MixedDrinks, null);

            retval.RDAs = dal.SynchronizeRDAs(sourceDb);
            tmpDal.AddRDAs(retval.RDAs);

            retval.Foods = dal.SynchronizeFoods(sourceDb);
            tmpDal.AddFoods(retval.Foods, null);

            // Fridge contents are copied into the temporary database but not into the returned
            // result.
            List<string> fridgeContents = dal.SynchronizeFridgeContents(sourceDb);
            tmpDal.SetFridgeContents(fridgeContents);

            retval.Favorites = dal.SynchronizeFavorites(sourceDb);
            tmpDal.AddFavorites(retval.Favorites);

            return retval;
        }
    }
}
