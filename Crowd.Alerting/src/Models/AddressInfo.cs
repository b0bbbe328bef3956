/*
 * Data shapes for address lookup: AddressInfo is a small app-side record, and the other classes
 * mirror snake_case JSON through Newtonsoft's JsonProperty names. PlacesLocationPredictions wraps
 * a list of Prediction entries, and each entry carries its matched substrings and terms.
 * PlaceInformation wraps a single PlaceResult, whose address components each carry a long name, a
 * short name and type tags.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Crowd.Alerting.Models
{
    /// <summary>
    /// Has no JsonProperty attributes, so it reads and writes JSON under its own property names.
    /// </summary>
    public class AddressInfo
    {
        public string PlaceId { get; set; }
        public string Address { get; set; }
        public bool IsLast { get; set; }
    }

    /// <summary>
    /// Only holds an offset and a length; nothing here checks that they fall within any string, so
    /// callers must bound them before slicing.
    /// </summary>
    public class PlacesMatchedSubstring
    {
        [JsonProperty("length")]
        public int Length { get; set; }

        [JsonProperty("offset")]
        public int Offset { get; set; }
    }

    public class PlacesTerm
    {
        [JsonProperty("offset")]
        public int Offset { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }

    public class Prediction
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("matched_substrings")]
        public List<PlacesMatchedSubstring> MatchedSubstrings { get; set; }

        [JsonProperty("place_id")]
        public string PlaceId { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        [JsonProperty("terms")]
        public List<PlacesTerm> Terms { get; set; }

        [JsonProperty("types")]
        public List<string> Types { get; set; }
    }

    /// <summary>
    /// Status is kept as plain text rather than an enum, so callers compare it as a string; a
    /// response without "predictions" leaves the list null.
    /// </summary>
    public class PlacesLocationPredictions
    {
        [JsonProperty("predictions")]
        public List<Prediction> Predictions { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }

    /// <summary>
    /// Result stays null when the JSON has no "result" key, so check it before reading the address
    /// fields.
    /// </summary>
    public class PlaceInformation
    {
        [JsonProperty("result")]
        public PlaceResult Result { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }
    }

    public class PlaceResult
    {
        [JsonProperty("address_components")]
        public List<AddressComponent> AddressComponents { get; set; }

        [JsonProperty("adr_address")]
        public string AdrAddress { get; set; }

        [JsonProperty("formatted_address")]
        public string FormattedAddress { get; set; }
    }

    public class AddressComponent
    {
        [JsonProperty("long_name")]
        public string LongName { get; set; }

        [JsonProperty("short_name")]
        public string ShortName { get; set; }

        [JsonProperty("types")]
        public List<string> Types { get; set; }
    }
}
