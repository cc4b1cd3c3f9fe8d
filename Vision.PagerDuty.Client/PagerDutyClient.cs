/*
 * Sends trigger events to the PagerDuty events endpoint and blocks until the reply arrives.
 * SendEvent wraps its arguments in an EventPayload and nests that in a PagerDutyEvent with
 * event_action "trigger". It posts the event as JSON through Flurl, with the instance's token in
 * the Authorization header. It throws when the reply status is above 299.
 */
using Flurl.Http;
using System;
using System.Collections.Generic;
using System.Configuration;

namespace Vision.PagerDuty.Client
{
    public class PagerDutyClient
    {
        private const string _apikey = "YOUR_PAGERDUTY_API_KEY";
        /// <summary>
        /// Set once by a constructor and used for the Authorization header of every request.
        /// </summary>
        private string _token;

        /// <summary>
        /// Uses the class constant as the token.
        /// </summary>
        public PagerDutyClient()
        {
            _token = _apikey;
        }

        public PagerDutyClient(string token)
        {
            _token = token;
        }

        public void SendEvent(string source, string summary, string severity, string className, string component,
                              string group, Dictionary<string, object> details, string routingKey, string identifier)
        {
            EventPayload payload = new EventPayload
            {
                Summary = summary, Source = source, Severity = severity,
                Class = className, Component = component, Group = group,
                Details = details
            };

            // Client falls back to "Vision2" when source is null; identifier is sent as dedup_key,
            // and ClientUrl is left unset.
            PagerDutyEvent pagerDutyEvent = new PagerDutyEvent
            {
                EventAction = "trigger", Client = source??"Vision2", 
                Payload = payload, RoutingKey = routingKey,
                Identifier = identifier
            };

            // The events URL is the PagerDutyEventsUrl app setting, or the public endpoint without it.
            // AllowAnyHttpStatus stops Flurl from throwing on error codes, so the reply body can
            // be read below and put into the exception.
            var response = (ConfigurationManager.AppSettings["PagerDutyEventsUrl"] ?? "https://events.pagerduty.com/v2/enqueue")
                            .WithHeader("Authorization", "Token token="+_token)
                            .WithHeader("Content-Type", "application/json")
                            .AllowAnyHttpStatus()
                            .PostJsonAsync(pagerDutyEvent);
            // Blocks the calling thread; a request that fails before any reply surfaces here as an
            // AggregateException, not the exception below.
            response.Wait();
            var result = response.Result;
            // Any status from 300 up counts as failure, for example 400 or 429; 2xx replies return
            // normally.
            if(result.StatusCode > 299)
            {
                // Reads the reply body synchronously so the thrown message carries the service's
                // own explanation.
                var message = result.GetStringAsync().Result;
                throw new Exception($"Unable to communicate with pager duty {result.StatusCode} with content {message}");
            }
        }
    }
}
