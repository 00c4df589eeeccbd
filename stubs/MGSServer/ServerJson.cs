// Stand-in for the game's MGS server: reads the request bodies that 004's GeneratedSerializer writes.
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MobileGameServices.Server
{
    public static class ServerJson
    {
        private class InvariantDateConverter : JsonConverter<DateTime>
        {
            public override DateTime Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
            {
                return DateTime.Parse(reader.GetString(), CultureInfo.InvariantCulture);
            }

            public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
            {
                writer.WriteStringValue(value.ToString(CultureInfo.InvariantCulture));
            }
        }

        private static readonly JsonSerializerOptions ms_options = new JsonSerializerOptions
        {
            Converters = { new JsonStringEnumConverter(), new InvariantDateConverter() }
        };

        public static T Read<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, ms_options);
        }
    }
}
