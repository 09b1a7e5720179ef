// Shared HTTP helpers: JSON settings, error answers, query values, sorting and paging.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http.Json;
using Microsoft.Extensions.Options;

namespace ApiServer;

public sealed class ApiException : Exception
{
    public ApiException(int status, string message, string field = null) : base(message)
    {
        Status = status;
        Field = field;
    }

    public int Status { get; }
    public string Field { get; }

    public static ApiException BadRequest(string message, string field = "Request") => new(400, message, field);
    public static ApiException NotFound(string message) => new(404, message);
    public static ApiException Forbidden(string message) => new(403, message, "Access");
    public static ApiException Conflict(string message, string field = "Request") => new(409, message, field);
}

public static class Http
{
    public static void ConfigureJson(JsonSerializerOptions options)
    {
        options.PropertyNamingPolicy = null;
        options.DictionaryKeyPolicy = null;
        options.PropertyNameCaseInsensitive = true;
        options.NumberHandling = JsonNumberHandling.AllowReadingFromString;
        options.Converters.Add(new NumericEnumConverterFactory());
    }

    public static JsonSerializerOptions JsonOptions(HttpContext ctx) =>
        ctx.RequestServices.GetRequiredService<IOptions<JsonOptions>>().Value.SerializerOptions;

    public static async Task<T> Body<T>(HttpContext ctx)
    {
        using var reader = new StreamReader(ctx.Request.Body);
        var text = await reader.ReadToEndAsync();
        if (string.IsNullOrWhiteSpace(text))
        {
            return default;
        }
        try
        {
            return JsonSerializer.Deserialize<T>(text, JsonOptions(ctx));
        }
        catch (JsonException ex)
        {
            throw ApiException.BadRequest($"The request body could not be read: {ex.Message}", "Body");
        }
    }

    public static async Task<T> RequiredBody<T>(HttpContext ctx)
    {
        var body = await Body<T>(ctx);
        return body is null ? throw ApiException.BadRequest("The request body is missing.", "Body") : body;
    }

    public static async Task WriteError(HttpContext ctx, ApiException error)
    {
        ctx.Response.StatusCode = error.Status;
        if (error.Status == 404)
        {
            ctx.Response.ContentType = "text/plain; charset=utf-8";
            await ctx.Response.WriteAsync(error.Message);
            return;
        }
        var body = new Dictionary<string, object>
        {
            ["message"] = error.Message,
            ["errors"] = new Dictionary<string, string[]> { [error.Field ?? "Request"] = new[] { error.Message } }
        };
        await ctx.Response.WriteAsJsonAsync(body, JsonOptions(ctx));
    }

    public static string Query(HttpContext ctx, string name)
    {
        var value = ctx.Request.Query[name].ToString();
        return string.IsNullOrWhiteSpace(value) ? null : value.Trim();
    }

    public static int? QueryInt(HttpContext ctx, string name)
    {
        var text = Query(ctx, name);
        if (text == null)
        {
            return null;
        }
        return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value)
            ? value
            : throw ApiException.BadRequest($"{name} '{text}' is not a number.", name);
    }

    public static bool QueryBool(HttpContext ctx, string name) =>
        bool.TryParse(Query(ctx, name), out var value) && value;

    public static DateTime? QueryDate(HttpContext ctx, string name)
    {
        var text = Query(ctx, name);
        if (text == null)
        {
            return null;
        }
        return ParseDate(text) ?? throw ApiException.BadRequest($"{name} '{text}' is not a date.", name);
    }

    public static DateTime? ParseDate(string text)
    {
        string[] formats = { "yyyy.MM.dd", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF" };
        if (DateTime.TryParseExact(text, formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var exact))
        {
            return exact;
        }
        foreach (var culture in new[] { CultureInfo.CurrentCulture, CultureInfo.InvariantCulture })
        {
            if (DateTime.TryParse(text, culture, DateTimeStyles.None, out var parsed))
            {
                return DateTime.SpecifyKind(parsed, DateTimeKind.Unspecified);
            }
        }
        return null;
    }

    public static ApprovalStatus? QueryStatus(HttpContext ctx, string name)
    {
        var text = Query(ctx, name);
        if (text == null)
        {
            return null;
        }
        return Enum.TryParse<ApprovalStatus>(text, true, out var status) && Enum.IsDefined(status)
            ? status
            : throw ApiException.BadRequest($"{name} '{text}' is not an approval status.", name);
    }

    public static bool InRange(DateTime date, DateTime? from, DateTime? to) =>
        (from == null || date.Date >= from.Value.Date) && (to == null || date.Date <= to.Value.Date);

    public static IEnumerable<T> Sort<T>(IEnumerable<T> items, Dictionary<string, bool> sortOptions,
        Dictionary<string, Func<T, object>> columns, string defaultColumn)
    {
        // The flag asks for descending order (the app's "Desc" check box sends it).
        var (column, descending) = sortOptions?.FirstOrDefault() is { Key: not null } option
            ? (option.Key, option.Value)
            : (defaultColumn, false);
        if (!columns.TryGetValue(column, out var key))
        {
            throw ApiException.BadRequest(
                $"Cannot sort by '{column}'; use one of: {string.Join(", ", columns.Keys)}.", "SortOptions");
        }
        return descending ? items.OrderByDescending(key) : items.OrderBy(key);
    }

    public static object Page<T>(int totalRecords, IEnumerable<T> filtered, int pageNumber, int pageSize,
        object metadata = null)
    {
        var list = filtered.ToList();
        // A page past the end answers the last page; -1 when nothing matches.
        var lastPage = (list.Count + pageSize - 1) / pageSize - 1;
        var page = Math.Min(Math.Max(pageNumber, 0), lastPage);
        return new
        {
            Payload = list.Skip(page * pageSize).Take(pageSize).ToList(),
            TotalRecords = totalRecords,
            TotalFilteredRecords = list.Count,
            PageNumber = page,
            PageSize = pageSize,
            Metadata = metadata
        };
    }
}

public sealed class NumericEnumConverterFactory : JsonConverterFactory
{
    public override bool CanConvert(Type typeToConvert) => typeToConvert.IsEnum;

    public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options) =>
        (JsonConverter)Activator.CreateInstance(typeof(NumericEnumConverter<>).MakeGenericType(typeToConvert));

    private sealed class NumericEnumConverter<T> : JsonConverter<T> where T : struct, Enum
    {
        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Number)
            {
                return (T)Enum.ToObject(typeof(T), reader.GetInt64());
            }
            var text = reader.GetString();
            return Enum.TryParse<T>(text, true, out var value)
                ? value
                : throw new JsonException($"'{text}' is not a {typeof(T).Name}.");
        }

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) =>
            writer.WriteNumberValue(Convert.ToInt64(value));
    }
}
