// Sign-in for the stand-in back end: password checks, signed JWTs with role claims, refresh, and the bearer check.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace ApiServer;

public sealed class Tokens
{
    private const string Issuer = "SYLEMEX.ApiServer";
    private const string Audience = "SYLEMEX.Mobile";
    private static readonly TimeSpan RefreshReuseWindow = TimeSpan.FromSeconds(60);
    private readonly SymmetricSecurityKey _key =
        new(Encoding.UTF8.GetBytes("SYLEMEX stand-in back end: a local test signing key, not a secret"));
    private readonly JwtSecurityTokenHandler _handler = new() { MapInboundClaims = false };
    private readonly TimeSpan _lifetime;

    public Tokens(int lifetimeSeconds)
    {
        if (lifetimeSeconds < 1)
        {
            throw new ArgumentOutOfRangeException(nameof(lifetimeSeconds), "The token lifetime must be at least one second.");
        }
        _lifetime = TimeSpan.FromSeconds(lifetimeSeconds);
    }

    public Auth.TokenPair IssuePair(Store store, Employee employee)
    {
        var now = DateTime.UtcNow;
        // An employee with no role gets no role claim.
        var jwt = new JwtSecurityToken(Issuer, Audience,
            new[]
            {
                new Claim("sub", employee.Id.ToString()),
                employee.Role == null ? null : new Claim("role", employee.Role),
                new Claim("name", employee.FullName),
                new Claim("employeeCode", employee.EmployeeCode),
                new Claim("jti", Guid.NewGuid().ToString("N"))
            }.Where(c => c != null),
            now, now + _lifetime, new SigningCredentials(_key, SecurityAlgorithms.HmacSha256));
        var refreshToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        store.RefreshTokens[refreshToken] = new RefreshGrant { EmployeeId = employee.Id };
        return new Auth.TokenPair(_handler.WriteToken(jwt), refreshToken);
    }

    public int? EmployeeId(string token, bool validateLifetime)
    {
        if (string.IsNullOrWhiteSpace(token))
        {
            return null;
        }
        var parameters = new TokenValidationParameters
        {
            ValidIssuer = Issuer,
            ValidAudience = Audience,
            IssuerSigningKey = _key,
            ValidateLifetime = validateLifetime,
            ClockSkew = TimeSpan.Zero
        };
        try
        {
            var principal = _handler.ValidateToken(token, parameters, out _);
            return int.TryParse(principal.FindFirst("sub")?.Value, out var id) ? id : null;
        }
        catch (Exception ex) when (ex is SecurityTokenException or ArgumentException)
        {
            return null;
        }
    }

    public bool UseRefreshToken(Store store, string refreshToken, int employeeId)
    {
        if (refreshToken == null || !store.RefreshTokens.TryGetValue(refreshToken, out var grant)
            || grant.EmployeeId != employeeId)
        {
            return false;
        }
        var now = DateTime.UtcNow;
        grant.UsedAt ??= now;
        return now - grant.UsedAt.Value < RefreshReuseWindow;
    }
}

public static class Auth
{
    private const string EmployeeKey = "ApiServer.Employee";

    public sealed record Credentials(string EmployeeCode, string Password);
    public sealed record TokenPair(string Token, string RefreshToken);

    public static Employee Caller(this HttpContext ctx) => (Employee)ctx.Items[EmployeeKey];

    public static void Map(RouteGroupBuilder open)
    {
        open.MapPost("user/authenticate", async (HttpContext ctx, Store store, Tokens tokens) =>
        {
            var body = await Http.Body<Credentials>(ctx);
            var employee = store.Employees.FirstOrDefault(e =>
                string.Equals(e.EmployeeCode, body?.EmployeeCode?.Trim(), StringComparison.OrdinalIgnoreCase));
            if (employee == null || body.Password != employee.Password)
            {
                return Results.Unauthorized();
            }
            var pair = tokens.IssuePair(store, employee);
            return Results.Ok(new
            {
                pair.Token,
                pair.RefreshToken,
                User = new { employee.Id, employee.EmployeeCode, employee.FirstName, employee.LastName }
            });
        });

        open.MapPost("user/refresh", async (HttpContext ctx, Store store, Tokens tokens) =>
        {
            var body = await Http.Body<TokenPair>(ctx);
            var employeeId = tokens.EmployeeId(body?.Token, validateLifetime: false);
            var employee = employeeId == null ? null : store.Employee(employeeId.Value);
            if (employee == null || !tokens.UseRefreshToken(store, body.RefreshToken, employee.Id))
            {
                return Results.Unauthorized();
            }
            return Results.Ok(tokens.IssuePair(store, employee));
        });
    }

    public static async ValueTask<object> RequireBearer(EndpointFilterInvocationContext context, EndpointFilterDelegate next)
    {
        var ctx = context.HttpContext;
        var header = ctx.Request.Headers.Authorization.ToString();
        var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null;
        var employeeId = ctx.RequestServices.GetRequiredService<Tokens>().EmployeeId(token, validateLifetime: true);
        var employee = employeeId == null ? null : ctx.RequestServices.GetRequiredService<Store>().Employee(employeeId.Value);
        if (employee == null)
        {
            return Results.Unauthorized();
        }
        ctx.Items[EmployeeKey] = employee;
        return await next(context);
    }
}
