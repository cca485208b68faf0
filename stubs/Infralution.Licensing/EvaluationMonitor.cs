/*
 * Stand-in for the Infralution Licensing System's evaluation monitors. RegistryEvaluationMonitor keeps
 * the evaluation data of a product id in a file under the user's local application data (the first and
 * the last day of use); each monitor made records today's use. DaysInUse counts from the first day of
 * use (that day is day 1). The data is Invalid when the file can't be read or the clock is behind the
 * last recorded day, as after turning it back.
 */
using System;
using System.Globalization;
using System.IO;

namespace Infralution.Licensing
{
    public abstract class EvaluationMonitor
    {
        public abstract int DaysInUse { get; }

        public abstract bool Invalid { get; }
    }

    public class RegistryEvaluationMonitor : EvaluationMonitor
    {
        private const string DateFormat = "yyyy-MM-dd";

        private readonly int daysInUse;
        private readonly bool invalid;

        public RegistryEvaluationMonitor(string productId)
        {
            string fileName = productId;
            foreach (char c in Path.GetInvalidFileNameChars())
                fileName = fileName.Replace(c, '_');
            string file = Path.Combine(LicenseFiles.Folder, "Evaluation", fileName + ".eval");
            DateTime today = DateTime.Today;

            if (!File.Exists(file))
            {
                daysInUse = 1;
                Save(file, today, today);
                return;
            }

            string[] lines = File.ReadAllLines(file);
            DateTime firstUse;
            DateTime lastUse;
            if (lines.Length < 2
                || !DateTime.TryParseExact(lines[0], DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out firstUse)
                || !DateTime.TryParseExact(lines[1], DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastUse)
                || lastUse < firstUse)
            {
                // Unreadable data counts as tampered with, and is left as it is.
                invalid = true;
                return;
            }
            daysInUse = Math.Max((today - firstUse).Days + 1, 0);
            if (today < lastUse)
            {
                invalid = true;
                return;
            }
            Save(file, firstUse, today);
        }

        public override int DaysInUse
        {
            get { return daysInUse; }
        }

        public override bool Invalid
        {
            get { return invalid; }
        }

        private static void Save(string file, DateTime first, DateTime last)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, new[]
            {
                first.ToString(DateFormat, CultureInfo.InvariantCulture),
                last.ToString(DateFormat, CultureInfo.InvariantCulture)
            });
        }
    }
}
