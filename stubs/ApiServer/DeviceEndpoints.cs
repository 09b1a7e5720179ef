// The app's logs, device info and scanner settings.
using System.Text.Json;

namespace ApiServer;

public static class DeviceEndpoints
{
    public static void Map(RouteGroupBuilder open, RouteGroupBuilder secured)
    {
        open.MapPost("logs", async (HttpContext ctx, Store store) =>
        {
            var log = await Http.RequiredBody<JsonElement?>(ctx);
            store.Logs.Add(log.Value.Clone());
            var level = Text(log, "Level") switch { "0" => "Info", "1" => "Error", var other => other };
            var exception = log.Value.TryGetProperty("Exception", out var ex) && ex.ValueKind == JsonValueKind.Object
                ? $" [{Text(ex, "ClassName")}: {Text(ex, "Message")}]"
                : string.Empty;
            var user = log.Value.TryGetProperty("User", out var u) && u.ValueKind == JsonValueKind.Object
                ? $" (employee {Text(u, "EmployeeCode")})"
                : string.Empty;
            Console.WriteLine($"[app log] {level} {Text(log, "Class")}.{Text(log, "Method")}: {Text(log, "Message")}{exception}{user}");
            return Results.NoContent();
        });

        secured.MapPost("mobileConfig/deviceInfo", async (HttpContext ctx, Store store) =>
        {
            var info = await Http.RequiredBody<JsonElement?>(ctx);
            store.DeviceInfos[ctx.Caller().Id] = info.Value.Clone();
            Console.WriteLine($"[device] employee {ctx.Caller().Id}: {info.Value.GetRawText()}");
            return Results.NoContent();
        });

        secured.MapGet("mobileConfig/scanning", (Store store) => store.Scanning);
    }

    private static string Text(JsonElement? element, string name) =>
        element?.ValueKind == JsonValueKind.Object && element.Value.TryGetProperty(name, out var value)
            ? value.ValueKind == JsonValueKind.String ? value.GetString() : value.GetRawText()
            : null;
}
