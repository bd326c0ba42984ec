// Stand-in for the university's timetable web API (academic year, timetables, course
// registrations), which cannot be reached. Serves a local JSON data file over HTTP.
// Usage: dotnet run --project stubs/TimetableApi -- PORT DATAFILE
// DATAFILE: {"year": {...}, "timetables": [...], "registrations": {"<course_version_uuid>": [{"current_size": n}, ...]}}
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
JsonNode data = JsonNode.Parse(File.ReadAllText(args.Length > 1 ? args[1] : "sample.json"));
// Keep non-ASCII text (e.g. Estonian titles) as UTF-8 instead of \u escapes.
var json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"TimetableApi listening on http://127.0.0.1:{port}/");

while (true)
{
    HttpListenerContext ctx = listener.GetContext();
    int status = 200;
    string body;
    try
    {
        body = Handle(ctx.Request, ref status);
    }
    catch (Exception e)
    {
        status = 400;
        body = new JsonObject { ["error"] = e.Message }.ToJsonString(json);
    }
    try
    {
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = "application/json; charset=utf-8";
        ctx.Response.ContentLength64 = bytes.Length;
        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
        ctx.Response.Close();
    }
    catch (Exception e)
    {
        // e.g. HttpListener already answered a malformed request itself.
        Console.Error.WriteLine("Could not answer " + ctx.Request.Url + ": " + e.Message);
    }
}

string Handle(HttpListenerRequest req, ref int status)
{
    string path = req.Url.AbsolutePath.TrimEnd('/');
    const string regPrefix = "/api/registrations/courses/";

    if (req.HttpMethod == "GET" && path == "/api/academic/year")
        return data["year"]?.ToJsonString(json) ?? "{}";

    if (req.HttpMethod == "POST" && path == "/api/timetable")
    {
        JsonNode q;
        using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
            q = JsonNode.Parse(reader.ReadToEnd());
        string year = (string)q?["filter"]?["academic_year"];
        int start = (int?)q?["start"] ?? 1;
        int take = (int?)q?["take"] ?? 100;
        var page = (data["timetables"]?.AsArray() ?? new JsonArray())
            .Where(t => (string)t?["info"]?["year"]?["code"] == year)
            .Skip(Math.Max(start, 1) - 1).Take(Math.Max(take, 0))
            .Select(t => t?.DeepClone());
        return new JsonArray(page.ToArray()).ToJsonString(json);
    }

    if (req.HttpMethod == "GET" && path.StartsWith(regPrefix))
    {
        string uuid = Uri.UnescapeDataString(path.Substring(regPrefix.Length));
        JsonNode groups = data["registrations"]?[uuid]?.DeepClone() ?? new JsonArray();
        return new JsonObject { ["groups"] = groups }.ToJsonString(json);
    }

    status = 404;
    return "{\"error\":\"not found\"}";
}
