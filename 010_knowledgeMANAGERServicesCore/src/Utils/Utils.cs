using Cake.Engine;
using Cake.Engine.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Dynamic;
namespace knowledgeMANAGER.Services.Core.Utils
{
    public static class Utils
    {
        private const string JsonRegexpattern = @"{[^}]+}";
       
        /// <summary>
        /// Gets the amount of milliseconds from Jan1 1970 to specific date
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static long ConvertDateToMilliseconds(DateTime date)
        {
            // This base date stands for UTC, and the input is converted to UTC before the ticks are
            // subtracted. For example, 1970-01-01 00:00:01.5 UTC gives 1500.
            DateTime initialDate = new DateTime(1970, 1, 1);

            var requiredDateTicks = date.ToUniversalTime().Ticks - initialDate.Ticks;

            var span = new TimeSpan(requiredDateTicks);
            // Floor rounds down, so for dates before 1970 a partial millisecond moves to the more
            // negative value.
            return Convert.ToInt64(Math.Floor(span.TotalMilliseconds));
        }
        /// <summary>
        /// Gets a dateTime from an specific amount of miliseconds since Jan1 1970
        /// </summary>
        /// <param name="miliseconds"></param>
        /// <returns></returns>
        public static DateTime ConvertMillisecondsToDate(long miliseconds)
        {
            DateTime initialDate = new DateTime(1970, 1, 1);

            initialDate = initialDate.AddMilliseconds(miliseconds);
            // ToLocalTime treats the unspecified base date as UTC, so the returned value is local
            // time with Kind Local.
            initialDate = initialDate.ToLocalTime();
            return initialDate;

        }
        /// <summary>
        /// object to dynamic expando object
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public static ExpandoObject ConvertToExpando(this object obj)
        {
            var getPropsFlags = BindingFlags.Public | BindingFlags.Instance;
            // A null obj throws here.
            var props = obj.GetType().GetProperties(getPropsFlags);
            var expando = new ExpandoObject();

            foreach (var p in props)
            {
                try
                {
                    AddProperty(expando, p.Name, p.GetValue(obj));
                }
                catch(Exception e)
                {
                    // A property whose getter throws, or that needs an index, is skipped and left
                    // out of the result.
                    Console.WriteLine(e.Message);
                }

            }

            return expando;
        }
        /// <summary>
        /// Adds or modifies a field to dynamic expando
        /// </summary>
        /// <param name="expando"></param>
        /// <param name="propertyName"></param>
        /// <param name="propertyValue"></param>
        public static void AddProperty(ExpandoObject expando, string propertyName, object propertyValue)
        {
            // ExpandoObject supports IDictionary so we can extend it like this
            var expandoDict = expando as IDictionary<string, object>;
            // Overwrites an existing key rather than throwing on a duplicate.
            if (expandoDict.ContainsKey(propertyName))
                expandoDict[propertyName] = propertyValue;
            else
                expandoDict.Add(propertyName, propertyValue);
        }
        /// <summary>
        /// The status that follows from the node's state, its property of the enum T
        /// (CAKEElementState): a new or modified node is a draft, a saved one accepted, a deleted
        /// or removed one rejected; None when the node has no such property.
        /// </summary>
        public static TermStatus GetPropAsEnum<T>(object obj, string propertyName) where T : struct
        {
            object value = obj?.GetType().GetProperty(propertyName)?.GetValue(obj);
            if (!(value is T) || !(value is CAKEElementState state))
                return TermStatus.None;
            switch (state)
            {
                case CAKEElementState.New:
                case CAKEElementState.Modified:
                    return TermStatus.Draft;
                case CAKEElementState.Saved:
                    return TermStatus.Accepted;
                default:
                    return TermStatus.Rejected;
            }
        }
        /// <summary>
        /// Checks is property exists for dinamic object
        /// </summary>
        /// <param name="settings"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool IsPropertyExist(dynamic settings, string name)
        {
            bool? result;
            try
            {
                if (settings is ExpandoObject)
                    result = ((IDictionary<string, object>)settings).ContainsKey(name);
                else
                    result = settings?.GetType()?.GetProperty(name) != null;
            }
            catch (Exception ex)
            {
                result = false;
                var log = GenericLog.GetInstance();
                
                log.WriteException(ex);
            }
            return result.HasValue && result == true;
        }

        public static string Get(string uri)
        {
           // With retry already 5, this makes exactly one attempt with a one-second timeout and
           // drops the error text.
           return Get(uri, 1000,5, out _);
        }

        /// <summary>
        /// Each failed attempt adds one to retry, and the loop stops once retry reaches 5, so the
        /// starting value decides how many tries are left: 0 allows five, 4 allows one, and 5 or
        /// more still makes the single attempt the do-while guarantees.
        /// </summary>
        public static string Get(string uri, int timeout, int retry, out string error)
        {
            error = string.Empty;

            HttpWebRequest request;
            bool success = false;
            string result = string.Empty;
            do
            {
                try
                {
                    request = (HttpWebRequest)WebRequest.Create(uri);
                    // Timeout is in milliseconds; zero or a negative value keeps the request's
                    // default.
                    if (timeout > 0)
                        request.Timeout = timeout;

                    request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        result = reader.ReadToEnd();
                        success = true;
                    }
                }
                catch (Exception ex)
                {
                    // Collects the message and stack of every failed attempt. If all attempts
                    // fail, the result stays an empty string.
                    error += Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace;
                    retry += 1;
                }
            }
            while (retry < 5 && !success);

            return result;
        }
        /// <summary>
        /// Renders the SVG to a temporary PNG and loads it back as an image.
        /// </summary>
        public static System.Drawing.Image ConvertSVGToImage(string path)
        {
            var temporaryFile = Path.GetTempFileName();
            Svg.SvgDocument.Open(path)
                .Draw()
                .Save(temporaryFile, ImageFormat.Png);
           
            // The stream must stay open for as long as the image is in use. DeleteOnClose removes
            // the temporary file once the image is disposed.
            return System.Drawing.Image.FromStream(new System.IO.FileStream(temporaryFile, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.None, 4096, System.IO.FileOptions.DeleteOnClose));
        }
        /// <summary>
        /// Parses a json and tries to convert it into a type following a schema
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <param name="schema"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        [Obsolete]
        public static bool TryParseJson<T>(this string json, string schema, out T element) where T : new()
        {
            // This is a cheap check that some braced text exists before parsing. JObject.Parse can
            // still throw on malformed input that contains braces.
            bool success = Regex.IsMatch(json, JsonRegexpattern);
            if (success)
            {
                // The schema is parsed on every call; the other overload accepts a schema that is
                // already parsed.
                JsonSchema parsedSchema = JsonSchema.Parse(schema);
                success = JObject.Parse(json).IsValid(parsedSchema);
            }
            element = success ? JsonConvert.DeserializeObject<T>(json) : default;

            return success;
        }
        /// <summary>
        /// Parses a json and tries to convert it into a type following a schema
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="json"></param>
        /// <param name="parsedSchema"></param>
        /// <param name="element"></param>
        /// <returns></returns>
        [Obsolete]
        public static bool TryParseJson<T>(this string json, JsonSchema parsedSchema, out T element) where T : new()
        {
            bool success = Regex.IsMatch(json, JsonRegexpattern);
            if (success)
                success = JObject.Parse(json).IsValid(parsedSchema);

            element = success ? JsonConvert.DeserializeObject<T>(json) : default;

            return success;
        }
    }
}
