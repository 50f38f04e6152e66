/*
 * Json.NET helpers for the table export: a converter that reads an object where the JSON holds one and
 * skips an array found in its place, instead of failing on it.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace Quavevia.Revit.DB
{
    public static class JsExtensions
    {
        public class IgnoreUnexpectedArraysConverter : JsonConverter
        {
            readonly IContractResolver resolver;

            public IgnoreUnexpectedArraysConverter(IContractResolver resolver)
            {
                this.resolver = resolver;
            }

            public override bool CanConvert(Type objectType) =>
                resolver.ResolveContract(objectType) is JsonObjectContract;

            public override bool CanWrite => false;

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null) return null;
                var token = JToken.Load(reader);
                if (token.Type == JTokenType.Array) return existingValue;
                var contract = (JsonObjectContract)resolver.ResolveContract(objectType);
                var value = existingValue ?? contract.DefaultCreator();
                using (var objectReader = token.CreateReader()) serializer.Populate(objectReader, value);
                return value;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }
    }
}
