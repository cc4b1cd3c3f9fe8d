/*
 * Holds the alert details sent as the payload of an event posted to the PagerDuty events endpoint.
 * Each JsonProperty attribute sets the JSON field name that Newtonsoft.Json writes for that
 * property.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Vision.PagerDuty.Client
{
    public class EventPayload
    {
        [JsonProperty("summary")]
        public string Summary { get; set; }

        /// <summary>
        /// Kept as a string, so the caller's text is sent as it is; SendEvent in PagerDutyClient
        /// never sets it.
        /// </summary>
        [JsonProperty("timestamp")]
        public string TimeStamp { get; set; }

        [JsonProperty("source")]
        public string Source { get; set; }

        [JsonProperty("severity")]
        public string Severity { get; set; }

        [JsonProperty("component")]
        public string Component { get; set; }

        [JsonProperty("group")]
        public string Group { get; set; }

        [JsonProperty("class")]
        public string Class { get; set; }

        /// <summary>
        /// Serialized as a nested object of free-form fields; SendEvent assigns its details
        /// argument here.
        /// </summary>
        [JsonProperty("custom_details")]
        public Dictionary<string, object> Details { get; set; }
    }
}
