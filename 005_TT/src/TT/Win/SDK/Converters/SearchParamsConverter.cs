/*
 * Serializes a SearchParams object as one flat JSON object. It turns the value into a JObject and
 * drops top-level properties whose values are null, empty strings, empty arrays or empty objects.
 * It then replaces the nested metadata object with its key/value pairs at the top level. Reading
 * does not parse the input and only hands back the existing value.
 */
using System;
using System.Resources;
using System.Collections.Generic;

namespace TT.Win.SDK.Converters
{
    using System;
    using System.IO;
    using System.Collections.Generic;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using TT.Win.SDK.Model;

    public class SearchParamsConverter : JsonConverter
    {
        #region JsonConverter Members

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.NullValueHandling = NullValueHandling.Ignore;

            JObject jsonObject;
            jsonObject = JObject.FromObject(value);

            // try to get rid of null/empty values
            List<string> deletePropertyPaths = new List<string>();

            foreach (JProperty jProp in jsonObject.Properties())
            {
                JToken propValue = jProp.Value;

                // Only top-level properties are checked; an empty metadata dictionary is removed
                // here as an empty object, so the metadata block below is skipped.
                if (propValue == null ||
                    (propValue.Type == JTokenType.Array && !propValue.HasValues) ||
                    (propValue.Type == JTokenType.Object && !propValue.HasValues) ||
                    (propValue.Type == JTokenType.String && propValue.ToString() == String.Empty) ||
                    propValue.Type == JTokenType.Null)
                {
                    deletePropertyPaths.Add(propValue.Path);
                }
            }

            // Removal happens in a separate loop so the property sequence is not changed while it
            // is being enumerated.
            foreach (string propPath in deletePropertyPaths)
            {
                jsonObject.Remove(propPath);
            }

            // replace the nested metadata with its flattened values
            if (jsonObject["metadata"] != null)
            {
                // first remove the nested version
                jsonObject.Remove("metadata");

                // add the values back
                IDictionary<String, String> resolvedMetadata = ((SearchParams)value).metadata;

                if (resolvedMetadata != null && resolvedMetadata.Count > 0)
                {
                    foreach (string key in resolvedMetadata.Keys)
                    {
                        // Each entry becomes a top-level string property, e.g. metadata
                        // {"lang":"en"} yields "lang":"en"; JObject.Add throws if a key matches a
                        // property name still present.
                        jsonObject.Add(key, resolvedMetadata[key]);
                    }
                }
            }
            // write our json to the writer
            jsonObject.WriteTo(writer);
        }

        /// <summary>
        /// Does not read from the reader; deserialization returns existingValue unchanged, which
        /// may be null.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return existingValue;
        }

        /// <summary>
        /// Reports every type as convertible, while WriteJson casts the value to SearchParams
        /// whenever metadata is present.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        #endregion
    }
}
