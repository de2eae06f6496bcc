// Stand-in for the video management server (VMS) that the plug-in talks to: a small HTTP server on
// loopback that serves a site file (cameras with their presets and tours, and events) over the
// part of the API that the plug-in calls. The site file is read again on every request. Footage is
// a plain stand-in for recorded video: one text line a second of the range, computed from the
// camera and the times.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace VmsStandIn
{
    public class VmsServer : IDisposable
    {
        private readonly string _siteFile;
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<JToken> _createdEvents = new List<JToken>();

        private VmsServer(string siteFile)
        {
            _siteFile = siteFile;
        }

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: mono VmsServer.exe SITE.json [port]");
                return 2;
            }
            var port = args.Length > 1 ? int.Parse(args[1]) : 7001;
            using (Start(args[0], port))
            {
                Console.WriteLine($"VMS stand-in serving {args[0]} on http://127.0.0.1:{port}/");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        public static VmsServer Start(string siteFile, int port)
        {
            var server = new VmsServer(siteFile);
            server._listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            server._listener.Start();
            new Thread(server.Serve) { IsBackground = true }.Start();
            return server;
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return; // the listener was closed
                }

                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{context.Request.Url.PathAndQuery}: {ex.Message}");
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var site = JObject.Parse(File.ReadAllText(_siteFile));
            var request = context.Request;
            var response = context.Response;
            var credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(site["user"] + ":" + site["password"]));
            if (request.Headers["Authorization"] != "Basic " + credentials)
            {
                response.AddHeader("WWW-Authenticate", "Basic realm=\"VMS\"");
                response.StatusCode = 401;
                return;
            }

            var query = request.QueryString;
            var cameras = (JArray)site["cameras"];
            var path = request.Url.AbsolutePath;
            var media = Regex.Match(path, @"^/media/([^/]+)\.(mkv|mpegts)$");

            if (path == "/ec2/getCamerasEx")
                Write(response, cameras);
            else if (path == "/api/getEvents")
            {
                var fromUsec = long.Parse(query["from"]) * 1000;
                var events = site["events"].Concat(_createdEvents).Where(e => (long)e["eventParams"]["eventTimestampUsec"] >= fromUsec);
                Write(response, Reply("0", "", new JArray(events)));
            }
            else if (path == "/api/createEvent")
            {
                _createdEvents.Add(new JObject
                {
                    ["eventParams"] = new JObject
                    {
                        ["eventType"] = "userDefinedEvent",
                        ["eventTimestampUsec"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000,
                        ["caption"] = query["caption"],
                        ["description"] = query["description"]
                    }
                });
                Console.WriteLine($"event from {query["source"]}: {query["caption"]} ({query["description"]})");
                Write(response, Reply("0", "", null));
            }
            else if (path == "/api/ptz")
                Write(response, Ptz(cameras, query));
            else if (media.Success && FindCamera(cameras, media.Groups[1].Value) != null)
                Write(response, Footage(FindCamera(cameras, media.Groups[1].Value), media.Groups[2].Value, query));
            else
                response.StatusCode = 404;
        }

        private static JObject Ptz(JArray cameras, NameValueCollection query)
        {
            var command = query["command"];
            var camera = FindCamera(cameras, query["cameraId"]);
            var parameters = string.Join(" ", query.AllKeys.Where(k => k != "command" && k != "cameraId").Select(k => k + "=" + query[k]));
            var reply = camera == null ? Reply("1", "Unknown camera " + query["cameraId"], null)
                : command == "GetPresetsPtzCommand" ? Reply("0", "", camera["presets"] ?? new JArray())
                : command == "GetToursPtzCommand" ? Reply("0", "", camera["tours"] ?? new JArray())
                : command == "ActivatePresetPtzCommand" && !HasId(camera["presets"], query["presetId"]) ? Reply("2", "Unknown preset " + query["presetId"], null)
                : command == "ActivateTourPtzCommand" && !HasId(camera["tours"], query["tourId"]) ? Reply("2", "Unknown tour " + query["tourId"], null)
                : command == "ContinuousMovePtzCommand" || command == "ContinuousFocusPtzCommand" || command.StartsWith("Activate") ? Reply("0", "", null)
                : Reply("3", "Unknown command " + command, null);
            Console.WriteLine($"ptz {command} {camera?["name"] ?? query["cameraId"]} {parameters}: {((string)reply["errorString"] == "" ? "ok" : reply["errorString"])}");
            return reply;
        }

        private static string Footage(JToken camera, string container, NameValueCollection query)
        {
            var from = query["pos"] != null ? long.Parse(query["pos"]) : DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var to = query["endPos"] != null ? long.Parse(query["endPos"]) : from + 1000;
            var footage = new StringBuilder();
            for (var time = from; time < to; time += 1000)
                footage.Append($"{container} {camera["id"]} {time}\n");
            return footage.ToString();
        }

        private static JToken FindCamera(JArray cameras, string id) => cameras.FirstOrDefault(c => SameId(c["id"], id));

        private static bool HasId(JToken items, string id) => items != null && items.Any(i => SameId(i["id"], id));

        private static bool SameId(JToken id, string other) =>
            Guid.TryParse((string)id, out var a) && Guid.TryParse(other, out var b) && a == b;

        private static JObject Reply(string error, string errorString, JToken reply) =>
            new JObject { ["error"] = error, ["errorString"] = errorString, ["reply"] = reply };

        private static void Write(HttpListenerResponse response, object body)
        {
            var bytes = Encoding.UTF8.GetBytes(body as string ?? ((JToken)body).ToString(Formatting.None));
            response.ContentType = body is string ? "application/octet-stream" : "application/json";
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
