/*
 * Starts a local EventsEndpoint at the PagerDutyEventsUrl app setting and sends one event through
 * PagerDutyClient with the summary and severity from the command line. It then prints every
 * request the endpoint recorded, with its authorization, body, status and reply. The using block
 * disposes the endpoint on every path.
 */
using Stubs;
using System;
using System.Collections.Generic;
using System.Configuration;
using Vision.PagerDuty.Client;

namespace Examples
{
    /// <summary>
    /// pagerduty SUMMARY SEVERITY: starts the stand-in events endpoint where the PagerDutyEventsUrl
    /// setting (App.config) points, sends one trigger event through PagerDutyClient, and prints what
    /// the endpoint received and answered.
    /// </summary>
    public static class PagerDutyExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: pagerduty \"<summary>\" critical|error|warning|info");
                return 2;
            }
            using (var endpoint = new EventsEndpoint(ConfigurationManager.AppSettings["PagerDutyEventsUrl"]))
            {
                int status = 0;
                try
                {
                    new PagerDutyClient("example-token").SendEvent("scanner-01", args[0], args[1], "scan", "ScannerController",
                        "branch-12", new Dictionary<string, object> { ["model"] = "TS240" }, "example-routing-key", "scanner-01-jam");
                    Console.WriteLine("SendEvent: delivered");
                }
                catch (Exception e)
                {
                    Console.WriteLine("SendEvent threw: " + e.Message);
                    // A failed send still falls through to the listing below, so whatever reached
                    // the endpoint is shown; only the exit code changes to 1.
                    status = 1;
                }
                foreach (Exchange exchange in endpoint.Received)
                {
                    Console.WriteLine($"Received ({exchange.Authorization}): {exchange.Body}");
                    Console.WriteLine($"Answered {exchange.Status}: {exchange.Reply}");
                }
                return status;
            }
        }
    }
}
