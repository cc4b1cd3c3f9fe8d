/*
 * Checks what PagerDutyClient.SendEvent puts on the wire. Each test opens an EventsEndpoint at the
 * URL in the PagerDutyEventsUrl app setting and makes one SendEvent call. It then reads the single
 * recorded Exchange for the Authorization header, the status, the request JSON and the reply. The
 * endpoint is disposed at the end of each using block, so no test sees another test's exchanges.
 */
using Newtonsoft.Json.Linq;
using Stubs;
using System;
using System.Collections.Generic;
using System.Configuration;
using Vision.PagerDuty.Client;
using Xunit;

namespace Tests
{
    /// <summary>
    /// PagerDutyClient.SendEvent against the stand-in events endpoint, started where the
    /// PagerDutyEventsUrl setting of tests/App.config points.
    /// </summary>
    public class PagerDutyTests
    {
        private static EventsEndpoint StartEndpoint() => new EventsEndpoint(ConfigurationManager.AppSettings["PagerDutyEventsUrl"]);

        [Fact]
        public void SendEventDeliversATriggerEvent()
        {
            using (var endpoint = StartEndpoint())
            {
                // The constructor argument becomes the Authorization header "Token token=secret".
                // The last two arguments become routing_key and dedup_key, and the dictionary is
                // sent as payload.custom_details.
                new PagerDutyClient("secret").SendEvent("scanner-01", "Check jammed", "error", "scan", "ScannerController",
                    "branch-12", new Dictionary<string, object> { ["model"] = "TS240", ["checks"] = 3 }, "rk-1", "scanner-01-jam");

                Exchange exchange = Assert.Single(endpoint.Received);
                Assert.Equal("Token token=secret", exchange.Authorization);
                Assert.Equal(202, exchange.Status);
                JObject ev = JObject.Parse(exchange.Body);
                Assert.Equal("trigger", (string)ev["event_action"]);
                Assert.Equal("scanner-01", (string)ev["client"]);
                Assert.Equal("rk-1", (string)ev["routing_key"]);
                Assert.Equal("scanner-01-jam", (string)ev["dedup_key"]);
                JToken payload = ev["payload"];
                Assert.Equal("Check jammed", (string)payload["summary"]);
                Assert.Equal("scanner-01", (string)payload["source"]);
                Assert.Equal("error", (string)payload["severity"]);
                Assert.Equal("scan", (string)payload["class"]);
                Assert.Equal("ScannerController", (string)payload["component"]);
                Assert.Equal("branch-12", (string)payload["group"]);
                Assert.Equal("TS240", (string)payload["custom_details"]["model"]);
                Assert.Equal(3, (int)payload["custom_details"]["checks"]);
                // The reply echoes the dedup key back, alongside the 202 status checked above.
                Assert.Equal("scanner-01-jam", (string)JObject.Parse(exchange.Reply)["dedup_key"]);
            }
        }

        [Fact]
        public void ClientIsVision2WhenSourceIsNull()
        {
            // The events API requires payload.source, so the endpoint refuses this event.
            using (var endpoint = StartEndpoint())
            {
                // SendEvent throws on the refusal, but the body was still sent and recorded, so
                // its defaults can be checked. A null source gives client "Vision2", and a null
                // dedup key is written as JSON null rather than left out.
                Assert.ThrowsAny<Exception>(() => new PagerDutyClient().SendEvent(null, "Check jammed", "error", null, null,
                    null, null, "rk-1", null));

                JObject ev = JObject.Parse(Assert.Single(endpoint.Received).Body);
                Assert.Equal("Vision2", (string)ev["client"]);
                Assert.Equal(JTokenType.Null, ev["dedup_key"].Type);
            }
        }

        [Fact]
        public void UnknownSeverityIsRefusedWithTheReplyText()
        {
            using (var endpoint = StartEndpoint())
            {
                // The client passes severity "urgent" through to the endpoint. The 400 reply text
                // is carried into the exception message after "400 with content ".
                var error = Assert.ThrowsAny<Exception>(() => new PagerDutyClient().SendEvent("scanner-01", "Check jammed", "urgent",
                    null, null, null, null, "rk-1", "scanner-01-jam"));

                Exchange exchange = Assert.Single(endpoint.Received);
                Assert.Equal(400, exchange.Status);
                Assert.Contains("payload.severity must be one of", exchange.Reply);
                Assert.Contains("400 with content " + exchange.Reply, error.Message);
            }
        }
    }
}
