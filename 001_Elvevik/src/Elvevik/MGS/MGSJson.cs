/*
 * Deserializes answer bodies with one shared set of options: enums are matched by their names and
 * dates are parsed in the invariant culture.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Elvevik.MGS.MGSClient
{
    /// <summary>
    /// Reads the server's answers, written in 004's format (enums by name, dates in the invariant
    /// culture), into 003's DTOs.
    /// </summary>
    internal static class MGSJson
    {
        private class InvariantDateConverter : JsonConverter<DateTime>
        {
            public override DateTime Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
            {
                // Parsing ignores the device locale, so a date string reads the same on every
                // device.
                return DateTime.Parse(reader.GetString(), CultureInfo.InvariantCulture);
            }

            public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
            {
                // Writes in the same culture Read parses, so a value round-trips.
                writer.WriteStringValue(value.ToString(CultureInfo.InvariantCulture));
            }
        }

        private static readonly JsonSerializerOptions ms_options = new JsonSerializerOptions
        {
            Converters = { new JsonStringEnumConverter(), new InvariantDateConverter() }
        };

        /// <summary>
        /// Throws on malformed JSON; Send catches that and reports serverError.
        /// </summary>
        public static T Read<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, ms_options);
        }
    }
}
