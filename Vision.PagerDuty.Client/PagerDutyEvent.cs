/*
 * Top-level JSON body posted to the PagerDuty events endpoint, holding the action, client, routing
 * key and dedup key around the nested EventPayload.
 */
using Newtonsoft.Json;

namespace Vision.PagerDuty.Client
{
    public class PagerDutyEvent
    {
        [JsonProperty("payload")]
        public EventPayload Payload { get; set; }

        [JsonProperty("event_action")]
        public string EventAction { get; set; }

        [JsonProperty("client")]
        public string Client { get; set; }

        /// <summary>
        /// SendEvent never sets it.
        /// </summary>
        [JsonProperty("clienturl")]
        public string ClientUrl { get; set; }

        [JsonProperty("routing_key")]
        public string RoutingKey { get; set; }

        /// <summary>
        /// Written as dedup_key; SendEvent fills it from its identifier argument.
        /// </summary>
        [JsonProperty("dedup_key")]
        public string Identifier { get; set; }
    }
}
