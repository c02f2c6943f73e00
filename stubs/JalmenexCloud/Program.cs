// Stand-in for the Jalmenex Cloud service that OPCNet's cloud protocol talks to: it is not the service, it answers as one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace JalmenexCloud
{
    /// <summary>
    /// JalmenexCloud &lt;port&gt; &lt;login&gt; &lt;password&gt; &lt;data file&gt; answers on http://127.0.0.1:&lt;port&gt;/ the API that
    /// OPCNet's JalmenexCloudCommunicationProtocol describes, for the one account given. The data file (see cloud-devices.json)
    /// is {"devices": [...]}: the device tree as "GET devices" gives it, each parameter with its "value". Writes are kept in memory.
    /// </summary>
    public static class Program
    {
        private const string Usage = "usage: JalmenexCloud <port> <login> <password> <data file>";

        private static readonly HashSet<string> Tokens = new HashSet<string>();

        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            var devices = JsonNode.Parse(File.ReadAllText(args[3]))["devices"].AsArray();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{args[0]}/");
            listener.Start();
            Console.WriteLine("listening on {0}", listener.Prefixes.First());
            while (true)
            {
                var context = listener.GetContext();
                var request = context.Request;
                int status;
                JsonNode reply;
                try
                {
                    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                        status = Answer(request.HttpMethod, request.Url.AbsolutePath.Trim('/').Split('/'), request.Headers["Authorization"],
                            reader.ReadToEnd(), args[1], args[2], devices, out reply);
                }
                catch (Exception e)
                {
                    status = Error(400, e.Message, out reply);
                }
                var bytes = Encoding.UTF8.GetBytes(reply.ToJsonString());
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private static int Answer(string method, string[] path, string authorization, string body, string login, string password,
            JsonArray devices, out JsonNode reply)
        {
            if (method == "POST" && path is ["login"])
            {
                var user = JsonNode.Parse(body);
                if ((string)user["login"] != login || (string)user["password"] != password)
                    return Error(401, "wrong login or password", out reply);
                var token = Guid.NewGuid().ToString("N");
                Tokens.Add(token);
                reply = new JsonObject { ["token"] = token };
                return 200;
            }
            if (authorization == null || !authorization.StartsWith("Bearer ") || !Tokens.Contains(authorization.Substring(7)))
                return Error(401, "not logged in", out reply);
            if (method == "GET" && path is ["devices"])
            {
                reply = devices.DeepClone();
                foreach (var node in reply.AsArray().SelectMany(Nodes).ToList())
                    node.Remove("value");
                return 200;
            }
            if ((method == "GET" || method == "PUT") && path is ["devices", var deviceId, "parameters", var parameterId])
            {
                var parameter = devices.Where(device => device["id"].ToString() == deviceId).SelectMany(Nodes)
                    .FirstOrDefault(node => node["childNodes"] == null && node["id"].ToString() == parameterId);
                if (parameter == null)
                    return Error(404, "no such device or parameter", out reply);
                if (method == "PUT")
                {
                    if ((string)parameter["access"] != "ReadWrite")
                        return Error(403, "the parameter is read-only", out reply);
                    parameter["value"] = JsonNode.Parse(body)["value"]?.DeepClone();
                }
                reply = new JsonObject { ["value"] = parameter["value"]?.DeepClone() };
                return 200;
            }
            return Error(404, "no such resource", out reply);
        }

        private static int Error(int status, string message, out JsonNode reply)
        {
            reply = new JsonObject { ["error"] = message };
            return status;
        }

        /// <summary>
        /// The node and all the nodes under it.
        /// </summary>
        private static IEnumerable<JsonObject> Nodes(JsonNode node)
        {
            return new[] { node.AsObject() }.Concat(node["childNodes"]?.AsArray().SelectMany(Nodes) ?? Enumerable.Empty<JsonObject>());
        }
    }
}
