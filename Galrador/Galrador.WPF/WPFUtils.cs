/*
 * Helpers for the WPF program: waiting for a BackgroundWorker while the UI keeps running, the
 * application folder and its help pages, walking the visual tree, shortcut tables for flow
 * documents, and the file helpers of the HTML export (template packages, data URLs, file names).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using ICSharpCode.SharpZipLib.Zip;

namespace Galrador.WPF
{
    public static class WPFUtils
    {
        /// <summary>
        /// The characters Windows does not allow in a file name.
        /// </summary>
        private static readonly char[] InvalidFilenameChars = "<>:\"/\\|?*".ToCharArray()
            .Concat(Enumerable.Range(0, 32).Select(i => (char)i)).ToArray();

        /// <summary>
        /// Returns once the worker is idle. A busy worker is waited for while the dispatcher keeps
        /// processing, so its RunWorkerCompleted handlers have all run when this returns.
        /// </summary>
        public static void WaitForWorker(BackgroundWorker worker)
        {
            if (worker == null || !worker.IsBusy)
                return;
            DispatcherFrame frame = new DispatcherFrame();
            RunWorkerCompletedEventHandler completed = (s, e) => frame.Continue = false;
            worker.RunWorkerCompleted += completed;
            Dispatcher.PushFrame(frame);
            worker.RunWorkerCompleted -= completed;
        }

        /// <summary>
        /// The folder the program runs from.
        /// </summary>
        public static string GetApplicationPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// The version of the running program.
        /// </summary>
        public static string GetVersion()
        {
            return (Assembly.GetEntryAssembly() ?? typeof(WPFUtils).Assembly).GetName().Version.ToString();
        }

        /// <summary>
        /// Opens a page of the help folder beside the program in the browser, for example
        /// "Nutrition.html#wholerecipe"; null opens index.html.
        /// </summary>
        public static void OpenHelp(string page)
        {
            string anchor = string.Empty;
            page = page ?? "index.html";
            int hash = page.IndexOf('#');
            if (hash >= 0)
            {
                anchor = page.Substring(hash);
                page = page.Substring(0, hash);
            }
            string path = Path.Combine(Path.Combine(GetApplicationPath(), "help"), page);
            Process.Start(new Uri(path).AbsoluteUri + anchor);
        }

        /// <summary>
        /// Whether the assembly holds a WPF resource (a pack URI path such as
        /// "resources/images/x.png"), matched without regard to case.
        /// </summary>
        public static bool ResourceExists(Assembly assembly, string resourcePath)
        {
            if (assembly == null)
                return false;
            using (Stream stream = assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources"))
            {
                if (stream == null)
                    return false;
                using (ResourceReader reader = new ResourceReader(stream))
                {
                    string key = resourcePath.Replace('\\', '/').TrimStart('/').ToLowerInvariant();
                    foreach (DictionaryEntry entry in reader)
                    {
                        if (string.Equals((string)entry.Key, key, StringComparison.OrdinalIgnoreCase))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces each character Windows does not allow in a file name with '_'.
        /// </summary>
        public static string SanitizeFilename(string filename)
        {
            char[] chars = filename.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (InvalidFilenameChars.Contains(chars[i]))
                    chars[i] = '_';
            }
            return new string(chars);
        }

        /// <summary>
        /// Reads every file of a zip into a dictionary of entry name (as stored, such as
        /// "images/logo.png") to its bytes. Folder entries are left out.
        /// </summary>
        public static Dictionary<string, byte[]> GetZipContents(string zipFile)
        {
            Dictionary<string, byte[]> contents = new Dictionary<string, byte[]>();
            using (ZipFile zip = new ZipFile(zipFile))
            {
                foreach (ZipEntry entry in zip)
                {
                    if (!entry.IsFile)
                        continue;
                    using (Stream stream = zip.GetInputStream(entry))
                    using (MemoryStream ms = new MemoryStream())
                    {
                        stream.CopyTo(ms);
                        contents[entry.Name] = ms.ToArray();
                    }
                }
            }
            return contents;
        }

        /// <summary>
        /// Builds a data URL from bytes, its MIME type taken from the extension (".png" or "png").
        /// </summary>
        public static string GetDataURL(string extension, byte[] data)
        {
            string mimeType;
            switch (extension.TrimStart('.').ToLowerInvariant())
            {
                case "png":
                    mimeType = "image/png";
                    break;
                case "jpg":
                case "jpeg":
                    mimeType = "image/jpeg";
                    break;
                case "gif":
                    mimeType = "image/gif";
                    break;
                case "bmp":
                    mimeType = "image/bmp";
                    break;
                case "svg":
                    mimeType = "image/svg+xml";
                    break;
                case "css":
                    mimeType = "text/css";
                    break;
                default:
                    mimeType = "application/octet-stream";
                    break;
            }
            return string.Format("data:{0};base64,{1}", mimeType, Convert.ToBase64String(data));
        }

        /// <summary>
        /// Builds a data URL from a file's contents.
        /// </summary>
        public static string GetDataURL(string path)
        {
            return GetDataURL(Path.GetExtension(path), File.ReadAllBytes(path));
        }

        /// <summary>
        /// Reads a file even while another program holds it open for writing.
        /// </summary>
        public static byte[] SafeReadAllBytes(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (MemoryStream ms = new MemoryStream())
            {
                fs.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// A two-column table of the pairs; the first pair is the bold heading row.
        /// </summary>
        public static Table GenerateFlowTable(this IEnumerable<KeyValuePair<string, string>> rows)
        {
            Table table = new Table { CellSpacing = 0 };
            table.Columns.Add(new TableColumn());
            table.Columns.Add(new TableColumn());
            TableRowGroup group = new TableRowGroup();
            foreach (KeyValuePair<string, string> pair in rows)
            {
                TableRow row = new TableRow();
                row.Cells.Add(new TableCell(new Paragraph(new Run(pair.Key))));
                row.Cells.Add(new TableCell(new Paragraph(new Run(pair.Value))));
                if (group.Rows.Count == 0)
                    row.FontWeight = FontWeights.Bold;
                group.Rows.Add(row);
            }
            table.RowGroups.Add(group);
            return table;
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            DependencyObject parent = null;
            if (child is Visual || child is Visual3D)
                parent = VisualTreeHelper.GetParent(child);
            return parent ?? LogicalTreeHelper.GetParent(child);
        }

        /// <summary>
        /// The nearest ancestor of the given type, or null.
        /// </summary>
        public static DependencyObject GetParentOfType(this DependencyObject child, Type type)
        {
            DependencyObject parent = GetParent(child);
            while (parent != null && !type.IsInstanceOfType(parent))
                parent = GetParent(parent);
            return parent;
        }

        /// <summary>
        /// The nearest ancestor of type T, or null.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            return GetParentOfType(child, typeof(T)) as T;
        }

        /// <summary>
        /// The first descendant of type T, searched depth first, or null.
        /// </summary>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                T found = child as T ?? FindVisualChild<T>(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// The element of type T at a point of the reference element (the element hit or its
        /// nearest ancestor of that type), or null.
        /// </summary>
        public static T TryFindFromPoint<T>(UIElement reference, Point point) where T : DependencyObject
        {
            DependencyObject element = reference.InputHitTest(point) as DependencyObject;
            if (element == null)
                return null;
            return element as T ?? FindVisualParent<T>(element);
        }
    }
}
