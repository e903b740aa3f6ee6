// Stand-in for WMI's Win32_Product, which Linux lacks: the installed products are the lines,
// Name<TAB>Version, of the text file that the environment variable WIN32_PRODUCTS names.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string query)
        {
            this.query = query;
        }

        /// <summary>
        /// Returns a List, not System.Management's ManagementObjectCollection, and accepts only
        /// this one query shape, throwing NotSupportedException for any other.
        /// </summary>
        public List<ManagementObject> Get()
        {
            Match match = Regex.Match(query, @"^SELECT \* FROM Win32_Product WHERE Name LIKE '([^']*)'$", RegexOptions.IgnoreCase);
            if (!match.Success)
                throw new NotSupportedException("Query not supported: " + query);
            // WQL's LIKE: % is any run of characters, _ is one character.
            string pattern = "^" + Regex.Escape(match.Groups[1].Value).Replace("%", ".*").Replace("_", ".") + "$";
            string file = Environment.GetEnvironmentVariable("WIN32_PRODUCTS");
            return File.ReadAllLines(file).Select(line => new ManagementObject(file, line))
                .Where(product => Regex.IsMatch((string)product["Name"], pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline))
                .ToList();
        }
    }

    public class ManagementObject
    {
        private readonly string file, line;
        private readonly string[] fields;

        internal ManagementObject(string file, string line)
        {
            this.file = file;
            this.line = line;
            fields = line.Split('\t', 2);
        }

        // A product line without a tab has no Version.
        public object this[string propertyName] => propertyName switch
        {
            "Name" => fields[0],
            "Version" => fields.Length > 1 ? fields[1] : null,
            _ => throw new ArgumentException("Not found: " + propertyName)
        };

        public object InvokeMethod(string methodName, object[] args)
        {
            if (methodName != "Uninstall")
                throw new NotSupportedException("Method not supported: " + methodName);
            List<string> lines = File.ReadAllLines(file).ToList();
            lines.Remove(line);
            File.WriteAllLines(file, lines);
            // Always 0 here, unlike the real InvokeMethod, which returns the Uninstall method's
            // own result.
            return 0;
        }

        public override string ToString()
        {
            return "Win32_Product.Name=\"" + this["Name"] + "\",Version=\"" + this["Version"] + "\"";
        }
    }
}
