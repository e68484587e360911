using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Lordario.BackendConfiguration
{
    /// <summary>
    /// Shared parts of the graph and cache backend settings: the default contact points, the checks
    /// on each value and the stored form, one "key":value item per comma, where a value is a
    /// quoted string, a whole number or a bracketed list of quoted strings split by spaces.
    /// </summary>
    public abstract class BackendConfigurationManager
    {
        protected List<string> defaultContactPoints = new List<string>() { "localhost" };

        private static Regex itemRgx = new Regex("^\\s*\"([^\"]*)\"\\s*:\\s*(.*?)\\s*$");
        private static Regex quotedRgx = new Regex("\"([^\"]*)\"");

        /// <summary>
        /// Throws when a value is empty or not of the kind its key takes.
        /// </summary>
        protected void validateProperties(string key, object value)
        {
            if (value == null || (value is string && string.IsNullOrWhiteSpace((string)value)))
                throw new Exception("The property " + key + " cannot be empty.");
            int n;
            switch (key)
            {
                case "port":
                    if (!int.TryParse(value.ToString(), out n) || n < 1 || n > 65535)
                        throw new Exception("The port must be a number between 1 and 65535.");
                    break;
                case "maximumMemoryPercentage":
                    if (!int.TryParse(value.ToString(), out n) || n < 1 || n > 100)
                        throw new Exception("The maximumMemoryPercentage must be a number between 1 and 100.");
                    break;
                case "contactPoints":
                    var list = value as List<string>;
                    if (list == null || list.Count == 0 || list.Any(string.IsNullOrWhiteSpace))
                        throw new Exception("The contactPoints must be a list of addresses.");
                    break;
            }
        }

        protected object parseJsonValues(string item, ref string key)
        {
            var m = itemRgx.Match(item);
            if (!m.Success)
                throw new Exception("Malformed configuration item: " + item);
            key = m.Groups[1].Value;
            var value = m.Groups[2].Value;
            if (value.StartsWith("["))
                return quotedRgx.Matches(value).Cast<Match>().Select(q => q.Groups[1].Value).ToList();
            if (value.StartsWith("\""))
                return value.Trim('"');
            return int.Parse(value);
        }

        protected string commaSeparatedConf(Dictionary<string, object> conf)
        {
            return string.Join(",", conf.Select(c => "\"" + c.Key + "\":" + (c.Value is List<string>
                ? "[" + string.Join(" ", ((List<string>)c.Value).Select(v => "\"" + v + "\"")) + "]"
                : c.Value is string ? "\"" + c.Value + "\"" : c.Value.ToString())));
        }
    }
}
