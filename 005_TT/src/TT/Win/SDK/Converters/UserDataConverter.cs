/*
 * Serializes a UserData object into a flatter JSON shape. An empty unique_id falls back to the
 * token, and email and phone objects are reduced to arrays of plain strings. Properties that are
 * null, empty arrays or empty objects are then removed. The token property is also dropped when it
 * is null or empty. Reading returns the existing value without consuming the reader.
 */
using System;
using System.Resources;
using System.Collections.Generic;
using System.Linq;

namespace TT.Win.SDK.Converters
{
    using System;
    using System.IO;
    using System.Collections.Generic;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using TT.Win.SDK.Model;

    public class UserDataConverter : JsonConverter
    {
        #region JsonConverter Members

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.NullValueHandling = NullValueHandling.Ignore;

            JObject jsonObject;
            jsonObject = JObject.FromObject(value);

            // if unique_id is not populated - use the token
            if (String.IsNullOrEmpty(((UserData)value).unique_id) && ((UserData)value).token != null)
            {
                // Example: unique_id null and token "t1" give "unique_id":"t1"; an empty-string
                // token also passes the null check and is copied.
                jsonObject["unique_id"] = ((UserData)value).token;
            }


            // clean up email list
            jsonObject.Remove("emails");

            // The serialized emails were removed just above and are re-added only when at least
            // one exists, as strings, e.g. two email objects become a two-element array of their
            // address values.
            if (((UserData)value).emails != null && ((UserData)value).emails.Count > 0)
            {
                JToken emails = JToken.FromObject(((UserData)value).emails.Select(e => e.address).ToList());
                jsonObject.Add("emails", emails);
            }

            jsonObject.Remove("phones");

            // Same reduction for phones, keeping only each entry's phone value.
            if (((UserData)value).phones != null && ((UserData)value).phones.Count > 0)
            {
                JToken phones = JToken.FromObject(((UserData)value).phones.Select(e => e.phone).ToList());
                jsonObject.Add("phones", phones);
            }

            // try to get rid of null/empty values
            List<string> deletePropertyPaths = new List<string>();

            foreach (JProperty jProp in jsonObject.Properties())
            {
                JToken propValue = jProp.Value;

                // Unlike SearchParamsConverter, empty strings survive this pass, so an empty
                // unique_id stays in the output.
                if (propValue == null ||
                    (propValue.Type == JTokenType.Array && !propValue.HasValues) ||
                    (propValue.Type == JTokenType.Object && !propValue.HasValues) ||
                    propValue.Type == JTokenType.Null)
                {
                    deletePropertyPaths.Add(propValue.Path);
                }
            }

            foreach (string propPath in deletePropertyPaths)
            {
                jsonObject.Remove(propPath);
            }

            // Needed because an empty-string token is not removed by the pass above.
            if (String.IsNullOrEmpty(((UserData)value).token))
            {
                jsonObject.Remove("token");
            }

            // write our json to the writer
            jsonObject.WriteTo(writer);
        }

        /// <summary>
        /// Deserialization is a no-op that returns existingValue as given.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return existingValue;
        }

        /// <summary>
        /// Reports every type as convertible, while WriteJson always casts the value to UserData.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return true;
        }

        #endregion
    }

}
