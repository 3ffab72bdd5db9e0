// Stand-in for the Jayrock.Json library, which NuGet does not serve here. It holds only the members
// that the RSVP library calls and hands the work on to Newtonsoft.Json.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Jayrock.Json
{
    /// <summary>
    /// A JSON object: its members by name, read with the indexer.
    /// </summary>
    public class JsonObject : Dictionary<string, object>
    {
    }
}

namespace Jayrock.Json.Conversion
{
    /// <summary>
    /// Writes objects as JSON text and reads JSON text back.
    /// </summary>
    public static class JsonConvert
    {
        /// <summary>
        /// Writes the value (dictionaries, lists, DataTables, dates) as JSON text.
        /// </summary>
        public static string ExportToString(object vValue)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(vValue);
        }

        /// <summary>
        /// Reads JSON text as a T; strings stay strings. Malformed text throws.
        /// </summary>
        public static T Import<T>(string vText)
        {
            JsonSerializerSettings ocSettings = new JsonSerializerSettings();
            ocSettings.DateParseHandling = DateParseHandling.None;
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(vText, ocSettings);
        }
    }
}
