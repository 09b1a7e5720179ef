// The stand-in back end: serves every endpoint the SYLEMEX mobile app calls, under /prod/, /uat/
// and /dev/, from an in-memory store seeded from seed.json (dates relative to the start day).
namespace ApiServer;

public static class ApiServerHost
{
    public const string DefaultUrl = "http://127.0.0.1:5080";
    public static readonly string[] Environments = { "prod", "uat", "dev" };

    public static async Task Main(string[] args)
    {
        var config = new ConfigurationBuilder()
            .AddCommandLine(args, new Dictionary<string, string>
            {
                ["--token-lifetime"] = "TokenLifetimeSeconds",
                ["--seed"] = "SeedPath"
            })
            .Build();
        var app = await StartAsync(config["urls"] ?? DefaultUrl,
            config.GetValue("TokenLifetimeSeconds", 3600), config["SeedPath"]);
        Console.WriteLine($"Stand-in back end listening on {string.Join(", ", app.Urls)} " +
            $"(/{string.Join("/, /", Environments)}/); Ctrl+C stops it.");
        await app.WaitForShutdownAsync();
    }

    public static WebApplication Start(string url = DefaultUrl, int tokenLifetimeSeconds = 3600, string seedPath = null) =>
        StartAsync(url, tokenLifetimeSeconds, seedPath).GetAwaiter().GetResult();

    public static async Task<WebApplication> StartAsync(string url = DefaultUrl, int tokenLifetimeSeconds = 3600,
        string seedPath = null)
    {
        if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !uri.IsLoopback)
        {
            throw new ArgumentException(
                $"'{url}' is not a loopback address; the stand-in back end binds to 127.0.0.1 (loopback) only.", nameof(url));
        }
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            ApplicationName = typeof(ApiServerHost).Assembly.GetName().Name,
            ContentRootPath = AppContext.BaseDirectory
        });
        builder.WebHost.UseUrls(url);
        builder.Logging.ClearProviders();
        builder.Logging.AddSimpleConsole().SetMinimumLevel(LogLevel.Warning);
        var store = Store.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"), Clock.Today);
        builder.Services.AddSingleton(store);
        builder.Services.AddSingleton(new Tokens(tokenLifetimeSeconds));
        builder.Services.ConfigureHttpJsonOptions(o => Http.ConfigureJson(o.SerializerOptions));

        var app = builder.Build();
        var gate = new SemaphoreSlim(1, 1);
        app.Use(async (ctx, next) =>
        {
            await gate.WaitAsync();
            try
            {
                await next(ctx);
            }
            catch (ApiException error) when (!ctx.Response.HasStarted)
            {
                await Http.WriteError(ctx, error);
            }
            catch (BadHttpRequestException error) when (!ctx.Response.HasStarted)
            {
                await Http.WriteError(ctx, new ApiException(error.StatusCode, error.Message));
            }
            catch (Exception error) when (!ctx.Response.HasStarted)
            {
                Console.WriteLine(error);
                await Http.WriteError(ctx, new ApiException(500, "The stand-in back end failed: " + error.Message));
            }
            finally
            {
                gate.Release();
            }
            var env = ctx.Request.Path.Value?.Split('/', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
            env = Environments.Contains(env?.ToLowerInvariant()) ? env.ToUpperInvariant() : "-";
            Console.WriteLine($"[{env}] {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
        });

        foreach (var env in Environments)
        {
            var open = app.MapGroup("/" + env);
            var secured = app.MapGroup("/" + env).AddEndpointFilter(Auth.RequireBearer);
            Auth.Map(open);
            ScheduleEndpoints.Map(open, secured);
            ReportEndpoints.Map(open, secured);
            OrderEndpoints.Map(secured);
            DeviceEndpoints.Map(open, secured);
            FileEndpoints.Map(secured);
            BillingEndpoints.Map(secured);
        }

        app.Lifetime.ApplicationStopped.Register(store.DeleteUploads);
        await app.StartAsync().ConfigureAwait(false);
        return app;
    }
}
