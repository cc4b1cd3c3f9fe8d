// Stand-in for the outside alert service's events endpoint (POST .../v2/enqueue), which these machines
// can't reach. An HTTP listener on the loopback URL its caller gives (the events URL setting) that checks
// each posted event, answers 202 with its dedup key or 400 with the reason, and keeps what it received.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Stubs
{
    /// <summary>One request the endpoint received and its answer.</summary>
    public class Exchange
    {
        public string Authorization { get; set; }
        public string Body { get; set; }
        public int Status { get; set; }
        public string Reply { get; set; }
    }

    public class EventsEndpoint : IDisposable
    {
        private static readonly string[] _actions = { "trigger", "acknowledge", "resolve" };
        private static readonly string[] _severities = { "critical", "error", "warning", "info" };
        private readonly HttpListener _listener = new HttpListener();

        public List<Exchange> Received { get; } = new List<Exchange>();

        /// <summary>Listens on url (http://127.0.0.1:PORT/PATH) until disposed.</summary>
        public EventsEndpoint(string url)
        {
            _listener.Prefixes.Add(url.EndsWith("/") ? url : url + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; } // stopped
                var exchange = new Exchange { Authorization = context.Request.Headers["Authorization"] };
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    exchange.Body = reader.ReadToEnd();
                JObject ev = null;
                string reason;
                try { ev = JObject.Parse(exchange.Body); reason = Check(ev); }
                catch (Exception e) { reason = "the body is not a valid event: " + e.Message; }
                string dedupKey = reason == null ? (string)ev["dedup_key"] ?? Guid.NewGuid().ToString("N") : null;
                exchange.Status = reason == null ? 202 : 400;
                exchange.Reply = (reason == null
                    ? new JObject { ["status"] = "success", ["message"] = "Event processed", ["dedup_key"] = dedupKey }
                    : new JObject { ["status"] = "invalid event", ["message"] = "Event object is invalid", ["errors"] = new JArray(reason) })
                    .ToString(Newtonsoft.Json.Formatting.None);
                lock (Received) Received.Add(exchange);
                byte[] bytes = Encoding.UTF8.GetBytes(exchange.Reply);
                context.Response.StatusCode = exchange.Status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        /// <summary>What the events API requires of an event: null when it is valid, else the reason.</summary>
        private static string Check(JObject ev)
        {
            if (string.IsNullOrEmpty((string)ev["routing_key"])) return "routing_key is required";
            string action = (string)ev["event_action"];
            if (Array.IndexOf(_actions, action) < 0) return "event_action must be one of trigger, acknowledge, resolve";
            if (action != "trigger") return null;
            var payload = ev["payload"] as JObject;
            if (payload == null) return "payload is required";
            if (string.IsNullOrEmpty((string)payload["summary"])) return "payload.summary is required";
            if (string.IsNullOrEmpty((string)payload["source"])) return "payload.source is required";
            if (Array.IndexOf(_severities, (string)payload["severity"]) < 0)
                return "payload.severity must be one of critical, error, warning, info";
            return null;
        }

        public void Dispose() => _listener.Close();
    }
}
