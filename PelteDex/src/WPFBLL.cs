/*
 * Runs blocking checks and logins for WPF windows on a BackgroundWorker, waits for it, and shows
 * any error in an alert owned by the given window. CheckExistingCategory decides whether a
 * category name may be used by a new or an existing category. GetTescoSearchProvider keeps one
 * logged-in Tesco search in a static field that all callers share, and logs in again when the
 * saved account changes or there is no login. Both methods return only after their worker has
 * finished.
 */
using System.Text;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using Galrador;
using Galrador.UI;
using Galrador.WPF;
using PelteDex.Core;
using PelteDex.Shared;
using PelteDex.Services;
using PelteDex.Services.Tesco;
using PelteDex.Properties;
using PelteDex.DAL;

namespace PelteDex {
    public class WPFBLL {
        /// <summary>
        /// Verifies a supermarket category exists in the backend database
        /// </summary>
        /// <returns>True if valid</returns>
        public static bool CheckExistingCategory(Window owner, string name, string existingCategoryId) {
            // Only the worker clears valid; failed is set only when the lookup throws, so an error
            // is not also reported as a duplicate name.
            var valid = true;
            var failed = false;

            // check the database for a category by that name, perhaps already in the system
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += delegate(object s, DoWorkEventArgs dwe) {
                var bll = new SqLiteDal();
                var category = bll.GetCategoryByName(name);
                // An empty existingCategoryId means a new category, which any stored category of
                // that name blocks. Otherwise the name is blocked only when it belongs to another
                // ID: renaming category 7 to its own name passes, while taking the name of
                // category 9 fails.
                if (category != null && string.IsNullOrEmpty(existingCategoryId)) {
                    valid = false;
                    return;
                }
                if (category != null && category.CategoryID != existingCategoryId) {
                    valid = false;
                    return;
                }
            };
            bw.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe) {
                if (rwe.Error != null) {
                    DialogBox.ShowAlert(owner, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                    failed = true;
                    return;
                }
            };
            bw.RunWorkerAsync();
            // valid and failed are set on other threads; they are read only after this wait has
            // returned.
            WPFUtils.WaitForWorker(bw);
            if (failed)
                return false;

            if (!valid) {
                DialogBox.ShowAlert(owner, I18nUtils.GetString("Errors", "CategoryExists"), I18nUtils.GetString("Errors", "Error"));
            }
            return valid;
        }

        /// <summary>
        /// The shared login; null when there is none yet or the last attempt failed or had no
        /// account.
        /// </summary>
        private static TescoSearch _tescoService;
        /// <summary>
        /// Creates a login to the Tesco search service, again when the account in the settings has
        /// changed or the last login failed
        /// </summary>
        /// <returns>A TescoSearch instance</returns>
        public static TescoSearch GetTescoSearchProvider(Window context) {
            if (_tescoService == null || _tescoService.Username != Settings.Default.TescoUsername || _tescoService.Password != Settings.Default.TescoPassword) {
                // Cleared first, so a missing account or a failed login returns null and never the
                // login of the old account.
                _tescoService = null;
                if (string.IsNullOrWhiteSpace(Settings.Default.TescoUsername) || string.IsNullOrWhiteSpace(Settings.Default.TescoPassword)) {
                    DialogBox.ShowAlert(context, I18nUtils.GetString("Errors", "TescoCredentialsRequiredPrompt"), I18nUtils.GetString("Errors", "Error"));
                }
                else {
                    var bwt = new BackgroundWorker();
                    bwt.DoWork += delegate(object s, DoWorkEventArgs dwe) {
                        var service = new TescoSearch();
                        service.Username = Settings.Default.TescoUsername;
                        service.Password = Settings.Default.TescoPassword;
                        service.Login();
                        // Set only after Login returns without throwing.
                        _tescoService = service;
                    };
                    bwt.RunWorkerCompleted += delegate(object s, RunWorkerCompletedEventArgs rwe) {
                        if (rwe.Error != null) {
                            _tescoService = null;
                            DialogBox.ShowAlert(context, rwe.Error.Message, I18nUtils.GetString("Errors", "Error"));
                            return;
                        }
                    };
                    bwt.RunWorkerAsync(); WPFUtils.WaitForWorker(bwt);
                }
            }
            // May be null; callers must check before searching.
            return _tescoService;
        }
    }
}
