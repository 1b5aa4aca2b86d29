/*
 * Reads document elements from JSON by checking each object's "Type" field and building the
 * matching concrete class. The dispatcher passes it in when it deserializes print messages.
 * Writing is not supported.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Sellaro.Documents;
using System;

namespace BelvoTia.MessagesDispatching
{
    public class DocumentElementConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException("The DocumentElementConverter does not support writes");
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Loading the whole object first lets the "Type" field be read before the target class
            // is chosen. If the key is missing, the indexer returns null and ToString throws.
            var jObject = JObject.Load(reader);

            switch (jObject["Type"].ToString())
            {
                case "Text":
                    return jObject.ToObject<TextElement>();
                case "Image":
                    return jObject.ToObject<ImageElement>();
                case "Barcode":
                    return jObject.ToObject<BarcodeElement>();
                default:
                    throw new NotImplementedException("Unknown type " + jObject["Type"]);
            }
        }

        public override bool CanConvert(Type objectType)
        {
            // Only the exact DocumentElement type is claimed, so members declared as a concrete
            // element class get default handling.
            return objectType == typeof(DocumentElement);
        }
    }
}
