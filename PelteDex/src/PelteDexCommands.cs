/*
 * Declares one shared RoutedUICommand object per user action, so that menus, buttons and windows
 * can all refer to the same command instance. The commands hold no logic of their own. When a
 * control invokes one, WPF routes the CanExecute and Executed events from the target element up
 * the element tree until a CommandBinding for that exact instance handles them. If none does, the
 * control stays disabled. Every command uses its identifier as both its display text and its name,
 * and names this class as owner; the static initializer creates the fields in declaration order
 * the first time the class is touched, before any binding can read them.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Automation;
using System.Collections.Generic;
using Spark;
using PelteDex.DAL;
using PelteDex.Services;
using Galrador.WPF;

namespace PelteDex
{
    /// <summary>
    /// Every command is a static member, so callers reach the shared objects through the type name,
    /// for example from markup through a static reference, and never need an instance.
    /// </summary>
    public class PelteDexCommands
    {
        /// <summary>
        /// The constructor sets no state. Creating an instance neither creates nor resets any
        /// command, and the instance offers nothing beyond what the static fields already expose.
        /// </summary>
        public PelteDexCommands()
        {
        }

        /// <summary>
        /// F2 in any text box raises ShowFullEditor from that text box, so the editors' handlers
        /// open WinFullEditor on it.
        /// </summary>
        static PelteDexCommands()
        {
            CommandManager.RegisterClassInputBinding(typeof(System.Windows.Controls.TextBox), new KeyBinding(ShowFullEditor, Key.F2, ModifierKeys.None));
        }
        /// <summary>
        /// Each constructor call passes the display text first, then the name, then the owner type.
        /// Because the text equals the name, a menu item that takes its header from the command
        /// shows the raw identifier, such as AddToShoppingList with no spaces, unless the markup
        /// supplies its own header. No input gestures are passed, so none of these commands gets a
        /// keyboard shortcut here; any shortcut must come from an InputBinding (as ShowFullEditor's F2, above).
        /// </summary>
        public static RoutedUICommand Abort = new RoutedUICommand("Abort", "Abort", typeof(PelteDexCommands));
        public static RoutedUICommand Add = new RoutedUICommand("Add", "Add", typeof(PelteDexCommands));
        public static RoutedUICommand AddCategory = new RoutedUICommand("AddCategory", "AddCategory", typeof(PelteDexCommands));
        public static RoutedUICommand AddIngredient = new RoutedUICommand("AddIngredient", "AddIngredient", typeof(PelteDexCommands));
        public static RoutedUICommand AddSnapshot = new RoutedUICommand("AddSnapshot", "AddSnapshot", typeof(PelteDexCommands));
        public static RoutedUICommand AddToFridge = new RoutedUICommand("AddToFridge", "AddToFridge", typeof(PelteDexCommands));
        public static RoutedUICommand AddToShoppingList = new RoutedUICommand("AddToShoppingList", "AddToShoppingList", typeof(PelteDexCommands));
        public static RoutedUICommand AddSection = new RoutedUICommand("AddSection", "AddSection", typeof(PelteDexCommands));
        /// <summary>
        /// CanExecuteAbort is a separate command object from Abort, so a binding registered for one
        /// answers neither CanExecute nor Executed for the other.
        /// </summary>
        public static RoutedUICommand CanExecuteAbort = new RoutedUICommand("CanExecuteAbort", "CanExecuteAbort", typeof(PelteDexCommands));
        public static RoutedUICommand Categories = new RoutedUICommand("Categories", "Categories", typeof(PelteDexCommands));
        public static RoutedUICommand CellarManager = new RoutedUICommand("CellarManager", "CellarManager", typeof(PelteDexCommands));
        public static RoutedUICommand ClearDatabase = new RoutedUICommand("ClearDatabase", "ClearDatabase", typeof(PelteDexCommands));
        public static RoutedUICommand ClearSyncHistory = new RoutedUICommand("ClearSyncHistory", "ClearSyncHistory", typeof(PelteDexCommands));
        /// <summary>
        /// Copy here is a different instance from the framework's ApplicationCommands.Copy.
        /// Built-in text box copy handling does not respond to it, so a window must bind this field
        /// itself, and the reverse also holds. The same applies to Delete.
        /// </summary>
        public static RoutedUICommand Copy = new RoutedUICommand("Copy", "Copy", typeof(PelteDexCommands));
        public static RoutedUICommand Convert = new RoutedUICommand("Convert", "Convert", typeof(PelteDexCommands));
        public static RoutedUICommand Delete = new RoutedUICommand("Delete", "Delete", typeof(PelteDexCommands));
        public static RoutedUICommand DeleteCategory = new RoutedUICommand("DeleteCategory", "DeleteCategory", typeof(PelteDexCommands));
        public static RoutedUICommand DeleteSnapshot = new RoutedUICommand("DeleteSnapshot", "DeleteSnapshot", typeof(PelteDexCommands));
        public static RoutedUICommand DeleteSection = new RoutedUICommand("DeleteSection", "DeleteSection", typeof(PelteDexCommands));
        public static RoutedUICommand DeleteIcon = new RoutedUICommand("DeleteIcon", "DeleteIcon", typeof(PelteDexCommands));
        public static RoutedUICommand Dictionary = new RoutedUICommand("Dictionary", "Dictionary", typeof(PelteDexCommands));
        public static RoutedUICommand DownloadRecipe = new RoutedUICommand("DownloadRecipe", "DownloadRecipe", typeof(PelteDexCommands));
        /// <summary>
        /// The three cloud commands are independent instances, so disabling one through its
        /// CanExecute handler has no effect on the others.
        /// </summary>
        public static RoutedUICommand DropBoxSync = new RoutedUICommand("DropBoxSync", "DropBoxSync", typeof(PelteDexCommands));
        public static RoutedUICommand DropBoxBackup = new RoutedUICommand("DropBoxBackup", "DropBoxBackup", typeof(PelteDexCommands));
        public static RoutedUICommand DropBoxRestore = new RoutedUICommand("DropBoxRestore", "DropBoxRestore", typeof(PelteDexCommands));
        public static RoutedUICommand EditCategory = new RoutedUICommand("EditCategory", "EditCategory", typeof(PelteDexCommands));
        public static RoutedUICommand EditSnapshot = new RoutedUICommand("EditSnapshot", "EditSnapshot", typeof(PelteDexCommands));
        public static RoutedUICommand EditSection = new RoutedUICommand("EditSection", "EditSection", typeof(PelteDexCommands));
        public static RoutedUICommand Export = new RoutedUICommand("Export", "Export", typeof(PelteDexCommands));
        public static RoutedUICommand Import = new RoutedUICommand("Import", "Import", typeof(PelteDexCommands));
        public static RoutedUICommand FindDictionary = new RoutedUICommand("FindDictionary", "FindDictionary", typeof(PelteDexCommands));
        public static RoutedUICommand FindFromFridge = new RoutedUICommand("FindFromFridge", "FindFromFridge", typeof(PelteDexCommands));
        public static RoutedUICommand FindRestaurants = new RoutedUICommand("FindRestaurants", "FindRestaurants", typeof(PelteDexCommands));
        public static RoutedUICommand FindSubstitutes = new RoutedUICommand("FindSubstitutes", "FindSubstitutes", typeof(PelteDexCommands));
        public static RoutedUICommand MealPlanner = new RoutedUICommand("MealPlanner", "MealPlanner", typeof(PelteDexCommands));
        public static RoutedUICommand MixComponents = new RoutedUICommand("MixComponents", "MixComponents", typeof(PelteDexCommands));
        /// <summary>
        /// The four move commands are separate objects, so a reorderable list needs one binding per
        /// direction it supports. A direction with no binding leaves its button disabled.
        /// </summary>
        public static RoutedUICommand MoveUp = new RoutedUICommand("MoveUp", "MoveUp", typeof(PelteDexCommands));
        public static RoutedUICommand MoveDown = new RoutedUICommand("MoveDown", "MoveDown", typeof(PelteDexCommands));
        public static RoutedUICommand MoveLeft = new RoutedUICommand("MoveLeft", "MoveLeft", typeof(PelteDexCommands));
        public static RoutedUICommand MoveRight = new RoutedUICommand("MoveRight", "MoveRight", typeof(PelteDexCommands));
        public static RoutedUICommand Nutrition = new RoutedUICommand("Nutrition", "Nutrition", typeof(PelteDexCommands));
        public static RoutedUICommand Options = new RoutedUICommand("Options", "Options", typeof(PelteDexCommands));
        public static RoutedUICommand OpenUrl = new RoutedUICommand("OpenUrl", "OpenUrl", typeof(PelteDexCommands));
        public static RoutedUICommand ParseIngredients = new RoutedUICommand("ParseIngredients", "ParseIngredients", typeof(PelteDexCommands));
        public static RoutedUICommand Purchase = new RoutedUICommand("Purchase", "Purchase", typeof(PelteDexCommands));
        public static RoutedUICommand QuickSearch = new RoutedUICommand("QuickSearch", "QuickSearch", typeof(PelteDexCommands));
        public static RoutedUICommand RecipeSort = new RoutedUICommand("RecipeSort", "RecipeSort", typeof(PelteDexCommands));
        public static RoutedUICommand Register = new RoutedUICommand("Register", "Register", typeof(PelteDexCommands));
        public static RoutedUICommand RefreshIcons = new RoutedUICommand("RefreshIcons", "RefreshIcons", typeof(PelteDexCommands));
        public static RoutedUICommand RemoveAllIngredients = new RoutedUICommand("RemoveAllIngredients", "RemoveAllIngredients", typeof(PelteDexCommands));
        public static RoutedUICommand RemoveFromFridge = new RoutedUICommand("RemoveFromFridge", "RemoveFromFridge", typeof(PelteDexCommands));
        public static RoutedUICommand RemoveIngredient = new RoutedUICommand("RemoveIngredient", "RemoveIngredient", typeof(PelteDexCommands));
        public static RoutedUICommand Reset = new RoutedUICommand("Reset", "Reset", typeof(PelteDexCommands));
        public static RoutedUICommand RotateLeft = new RoutedUICommand("RotateLeft", "RotateLeft", typeof(PelteDexCommands));
        public static RoutedUICommand RotateRight = new RoutedUICommand("RotateRight", "RotateRight", typeof(PelteDexCommands));
        public static RoutedUICommand SaveSnapshot = new RoutedUICommand("SaveSnapshot", "SaveSnapshot", typeof(PelteDexCommands));
        public static RoutedUICommand ScaleRecipe = new RoutedUICommand("ScaleRecipe", "ScaleRecipe", typeof(PelteDexCommands));
        /// <summary>
        /// SetTimer and Timer are distinct instances, as are Substitutes and FindSubstitutes, and
        /// Dictionary and FindDictionary, so each of these pairs needs its own bindings.
        /// </summary>
        public static RoutedUICommand SetTimer = new RoutedUICommand("SetTimer", "SetTimer", typeof(PelteDexCommands));
        public static RoutedUICommand ShareEmail = new RoutedUICommand("ShareEmail", "ShareEmail", typeof(PelteDexCommands));
        public static RoutedUICommand ShareRecipe = new RoutedUICommand("ShareRecipe", "ShareRecipe", typeof(PelteDexCommands));
        public static RoutedUICommand ShowAbout = new RoutedUICommand("ShowAbout", "ShowAbout", typeof(PelteDexCommands));
        public static RoutedUICommand ShowFullEditor = new RoutedUICommand("ShowFullEditor", "ShowFullEditor", typeof(PelteDexCommands));
        public static RoutedUICommand ShoppingList = new RoutedUICommand("ShoppingList", "ShoppingList", typeof(PelteDexCommands));
        public static RoutedUICommand Snapshots = new RoutedUICommand("Snapshots", "Snapshots", typeof(PelteDexCommands));
        /// <summary>
        /// Speek is used exactly as spelled, and every markup reference must match this field name.
        /// </summary>
        public static RoutedUICommand Speek = new RoutedUICommand("Speek", "Speek", typeof(PelteDexCommands));
        /// <summary>
        /// StartServer and StopServer are independent commands. Nothing in this class links their
        /// enabled states, so keeping only one of them enabled at a time is left to whatever
        /// CanExecute handlers are bound to them.
        /// </summary>
        public static RoutedUICommand StartServer = new RoutedUICommand("StartServer", "StartServer", typeof(PelteDexCommands));
        public static RoutedUICommand StopServer = new RoutedUICommand("StopServer", "StopServer", typeof(PelteDexCommands));
        public static RoutedUICommand StickyFingers = new RoutedUICommand("StickyFingers", "StickyFingers", typeof(PelteDexCommands));
        public static RoutedUICommand Substitutes = new RoutedUICommand("Substitutes", "Substitutes", typeof(PelteDexCommands));
        public static RoutedUICommand Suppliers = new RoutedUICommand("Suppliers", "Suppliers", typeof(PelteDexCommands));
        public static RoutedUICommand Synchronize = new RoutedUICommand("Synchronize", "Synchronize", typeof(PelteDexCommands));
        /// <summary>
        /// Synchronize7 is its own instance, separate from Synchronize. Renaming either field
        /// breaks every markup reference that uses the old field name.
        /// </summary>
        public static RoutedUICommand Synchronize7 = new RoutedUICommand("Synchronize7", "Synchronize7", typeof(PelteDexCommands));
        public static RoutedUICommand Timer = new RoutedUICommand("Timer", "Timer", typeof(PelteDexCommands));
        public static RoutedUICommand ToFlickr = new RoutedUICommand("ToFlickr", "ToFlickr", typeof(PelteDexCommands));
        public static RoutedUICommand ToPicasa = new RoutedUICommand("ToPicasa", "ToPicasa", typeof(PelteDexCommands));
        public static RoutedUICommand VersionCheck = new RoutedUICommand("VersionCheck", "VersionCheck", typeof(PelteDexCommands));
        public static RoutedUICommand ViewIcons = new RoutedUICommand("ViewIcons", "ViewIcons", typeof(PelteDexCommands));
        public static RoutedUICommand WineBottles = new RoutedUICommand("WineBottles", "WineBottles", typeof(PelteDexCommands));
        /// <summary>
        /// To add a command, add another field in the same form: a new name, the same name as its
        /// text, and this class as owner. The field can then be referenced at once, but it stays
        /// inert, and any control using it stays disabled, until some CommandBinding handles it.
        /// </summary>
        public static RoutedUICommand WineRegions = new RoutedUICommand("WineRegions", "WineRegions", typeof(PelteDexCommands));
        public static RoutedUICommand ChangeRecipeSorting = new RoutedUICommand("ChangeRecipeSorting", "ChangeRecipeSorting", typeof(PelteDexCommands));
        public static RoutedUICommand DeleteAllIngredients = new RoutedUICommand("DeleteAllIngredients", "DeleteAllIngredients", typeof(PelteDexCommands));
        public static RoutedUICommand EditCaption = new RoutedUICommand("EditCaption", "EditCaption", typeof(PelteDexCommands));
        public static RoutedUICommand ShowAvailablePairings = new RoutedUICommand("ShowAvailablePairings", "ShowAvailablePairings", typeof(PelteDexCommands));
        public static RoutedUICommand ShowShortcuts = new RoutedUICommand("ShowShortcuts", "ShowShortcuts", typeof(PelteDexCommands));
        public static RoutedUICommand UploadToFlickr = new RoutedUICommand("UploadToFlickr", "UploadToFlickr", typeof(PelteDexCommands));
        public static RoutedUICommand UploadToPicasa = new RoutedUICommand("UploadToPicasa", "UploadToPicasa", typeof(PelteDexCommands));
        public static RoutedUICommand JumpToTab = new RoutedUICommand("JumpToTab", "JumpToTab", typeof(PelteDexCommands));
    }
}
