// The schedule (filtered, sorted, paged), lookups, service confirmations and the dashboard.
using System.Globalization;
using System.Text.Json;

namespace ApiServer;

public static class ScheduleEndpoints
{
    public sealed class ScheduleRequest
    {
        public JsonElement Mode { get; set; }
        public Dictionary<string, bool> SortOptions { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
        public List<int> StoreIds { get; set; }
        public List<int> RetailerIds { get; set; }
        public List<int> JobIds { get; set; }
        public List<int> MerchandiserIds { get; set; }
        public DateTime? EarliestDate { get; set; }
        public DateTime? LatestDate { get; set; }
        public bool IncludeFilterLists { get; set; }
    }

    public sealed record ConfirmationRequest(string Estimate);

    public static void Map(RouteGroupBuilder open, RouteGroupBuilder secured)
    {
        open.MapGet("retailers", (Store store) => store.Retailers.Select(r => new { r.Id, r.Name, r.Code }));
        open.MapGet("jobs", (Store store) => store.Jobs.Select(j => JobView(store, j)));
        open.MapGet("stores", (Store store) => store.Stores.Select(s => StoreView(store, s)));

        secured.MapPost("Schedule", async (HttpContext ctx, Store store) =>
            GetSchedule(store, ctx.Caller(), await Http.RequiredBody<ScheduleRequest>(ctx)));

        secured.MapGet("schedule/service", (HttpContext ctx, Store store) =>
        {
            var serviceId = Http.QueryInt(ctx, "serviceId") ?? throw ApiException.BadRequest("serviceId is required.", "serviceId");
            return ScheduleView(store, store.RequireService(serviceId, ctx.Caller()));
        });

        secured.MapPost("schedule/confirmations/{serviceId:int}", async (int serviceId, HttpContext ctx, Store store) =>
        {
            var service = store.RequireService(serviceId, ctx.Caller());
            if (service.Confirmation != null)
            {
                throw ApiException.Conflict($"Service {serviceId} is already confirmed; update the confirmation instead.");
            }
            var estimate = ParseEstimate(service, await Http.Body<ConfirmationRequest>(ctx));
            service.Confirmation = new Confirmation
            {
                Id = Store.NextId(store.Services.Where(s => s.Confirmation != null).Select(s => s.Confirmation.Id)),
                EstimatedDate = estimate,
                EnteredByEmpId = ctx.Caller().Id,
                EnteredDate = Clock.Now
            };
            return Results.Json(ConfirmationView(service), statusCode: StatusCodes.Status201Created);
        });

        secured.MapPut("schedule/confirmations/{serviceId:int}", async (int serviceId, HttpContext ctx, Store store) =>
        {
            var service = store.RequireService(serviceId, ctx.Caller());
            var confirmation = service.Confirmation ?? throw ApiException.NotFound($"Service {serviceId} has no confirmation to update.");
            confirmation.EstimatedDate = ParseEstimate(service, await Http.Body<ConfirmationRequest>(ctx));
            confirmation.EnteredByEmpId = ctx.Caller().Id;
            confirmation.EnteredDate = Clock.Now;
            return Results.Ok(ConfirmationView(service));
        });

        secured.MapDelete("schedule/confirmations/{serviceId:int}", (int serviceId, HttpContext ctx, Store store) =>
        {
            var service = store.RequireService(serviceId, ctx.Caller());
            if (service.Confirmation == null)
            {
                throw ApiException.NotFound($"Service {serviceId} has no confirmation to delete.");
            }
            if (service.IsSubmitted)
            {
                throw ApiException.BadRequest($"Service {serviceId} is already submitted.", "ServiceId");
            }
            service.Confirmation = null;
            return Results.NoContent();
        });

        secured.MapGet("dashboard/Notifications", (HttpContext ctx, Store store) =>
        {
            var open = store.Services.Where(s => s.MerchandiserId == ctx.Caller().Id && !s.IsSubmitted).ToList();
            return new
            {
                ComingDueIn48Hours = Notifications(store, open.Where(IsComingDue)),
                UnconfirmedServices = Notifications(store, open.Where(s => s.Confirmation == null)),
                SavedServices = Notifications(store, open.Where(s => s.IsSaved)),
                ConfirmedWithoutDateServices = Notifications(store,
                    open.Where(s => s.Confirmation != null && s.Confirmation.EstimatedDate == null))
            };
        });

        secured.MapGet("dashboard/ConfirmedServices", (HttpContext ctx, Store store) =>
        {
            var from = Http.QueryDate(ctx, "fromDate") ?? throw ApiException.BadRequest("fromDate is required.", "fromDate");
            var to = Http.QueryDate(ctx, "toDate") ?? throw ApiException.BadRequest("toDate is required.", "toDate");
            return store.Services
                .Where(s => s.MerchandiserId == ctx.Caller().Id && s.Confirmation != null)
                .Where(s => Http.InRange(s.Confirmation.EstimatedDate ?? s.EarliestDate, from, to))
                .OrderBy(s => s.Confirmation.EstimatedDate ?? s.EarliestDate).ThenBy(s => s.Id)
                .Select(s => new
                {
                    ServiceId = s.Id,
                    s.TimeLimit,
                    s.EarliestDate,
                    s.LatestDate,
                    store.Location(s.StoreId).StoreNumber,
                    store.Job(s.JobId).JobNumber,
                    ServiceConfirmation = ConfirmationView(s)
                })
                .ToList();
        });

        secured.MapGet("dashboard/ScheduleSummary", (HttpContext ctx, Store store) =>
        {
            var mine = store.Services.Where(s => s.MerchandiserId == ctx.Caller().Id).ToList();
            var open = mine.Where(s => !s.IsSubmitted).ToList();
            return new[]
            {
                Summary("Pending", open.Count, 1, "PendingServices"),
                Summary("Coming due in 48 hours", open.Count(IsComingDue), 2, "PendingServices"),
                Summary("Unconfirmed", open.Count(s => s.Confirmation == null), 3, "PendingServices"),
                Summary("Confirmed without date", open.Count(s => s.Confirmation is { EstimatedDate: null }), 4, "PendingServices"),
                Summary("Saved but not Submitted", open.Count(s => s.IsSaved), 5, "Saved"),
                Summary("Submitted", mine.Count(s => s.IsSubmitted), 6, "Submitted")
            };
        });
    }

    private static object GetSchedule(Store store, Employee caller, ScheduleRequest request)
    {
        var mode = request.Mode.ValueKind switch
        {
            JsonValueKind.Undefined or JsonValueKind.Null => null,
            JsonValueKind.String => request.Mode.GetString(),
            _ => throw ApiException.BadRequest("Mode must be sent as a name, for example \"PendingServices\".", "Mode")
        };
        var inMode = ModeFilter(mode);
        var merchandisers = request.MerchandiserIds is { Count: > 0 } ids ? ids : new List<int> { caller.Id };
        if (!caller.IsManager && merchandisers.Any(id => id != caller.Id))
        {
            throw ApiException.Forbidden("You can only see your own schedule.");
        }
        var all = store.Services.Where(s => merchandisers.Contains(s.MerchandiserId)).OrderBy(s => s.Id).ToList();
        var inWindow = all.Where(s => inMode(s)
            && (request.EarliestDate == null || s.LatestDate.Date >= request.EarliestDate.Value.Date)
            && (request.LatestDate == null || s.EarliestDate.Date <= request.LatestDate.Value.Date)).ToList();
        var filtered = inWindow.Where(s =>
            (request.StoreIds is not { Count: > 0 } || request.StoreIds.Contains(s.StoreId))
            && (request.JobIds is not { Count: > 0 } || request.JobIds.Contains(s.JobId))
            && (request.RetailerIds is not { Count: > 0 } || request.RetailerIds.Contains(store.Location(s.StoreId).RetailerId)));
        var columns = new Dictionary<string, Func<Service, object>>(StringComparer.OrdinalIgnoreCase)
        {
            ["serviceId"] = s => s.Id,
            ["earliestDate"] = s => s.EarliestDate,
            ["latestDate"] = s => s.LatestDate,
            ["retailerName"] = s => store.Retailer(store.Location(s.StoreId).RetailerId).Name,
            ["storeNumber"] = s => store.Location(s.StoreId).StoreNumber,
            ["storeName"] = s => store.Location(s.StoreId).Description,
            ["jobNumber"] = s => store.Job(s.JobId).JobNumber,
            ["timeLimit"] = s => s.TimeLimit,
            ["serviceType"] = s => s.ServiceType
        };
        var sorted = Http.Sort(filtered, request.SortOptions, columns, "earliestDate").Select(s => ScheduleView(store, s));
        var metadata = request.IncludeFilterLists
            ? new
            {
                Jobs = inWindow.Select(s => store.Job(s.JobId)).DistinctBy(j => j.Id).OrderBy(j => j.JobNumber)
                    .ToDictionary(j => j.Id.ToString(CultureInfo.InvariantCulture), j => j.JobNumber),
                Retailers = inWindow.Select(s => store.Retailer(store.Location(s.StoreId).RetailerId)).DistinctBy(r => r.Id)
                    .OrderBy(r => r.Code).ToDictionary(r => r.Id.ToString(CultureInfo.InvariantCulture), r => r.Code),
                Stores = inWindow.Select(s => store.Location(s.StoreId)).DistinctBy(l => l.Id).OrderBy(l => l.StoreNumber)
                    .ToDictionary(l => l.Id.ToString(CultureInfo.InvariantCulture), l => StoreView(store, l))
            }
            : null;
        return Http.Page(all.Count, sorted, request.PageNumber, request.PageSize > 0 ? request.PageSize : 10, metadata);
    }

    private static Func<Service, bool> ModeFilter(string mode) => mode?.ToLowerInvariant() switch
    {
        null or "" or "unspecified" or "open" or "pending" or "pendingservices" => s => !s.IsSubmitted,
        "saved" or "savedservices" => s => s.IsSaved,
        "submitted" or "submittedservices" or "completed" or "completedservices" => s => s.IsSubmitted,
        "all" or "allservices" => _ => true,
        _ => throw ApiException.BadRequest(
            $"Unknown schedule mode '{mode}'; use PendingServices, Saved, Submitted or All.", "Mode")
    };

    private static bool IsComingDue(Service service) =>
        !service.IsSubmitted && service.LatestDate >= Clock.Today && service.LatestDate <= Clock.Now.AddHours(48);

    private static DateTime? ParseEstimate(Service service, ConfirmationRequest request)
    {
        if (service.IsSubmitted)
        {
            throw ApiException.BadRequest($"Service {service.Id} is already submitted.", "ServiceId");
        }
        if (string.IsNullOrWhiteSpace(request?.Estimate))
        {
            return null;
        }
        var estimate = Http.ParseDate(request.Estimate)?.Date
            ?? throw ApiException.BadRequest($"Estimate '{request.Estimate}' is not a date (yyyy-MM-dd).", "Estimate");
        if (estimate < service.EarliestDate.Date || estimate > service.LatestDate.Date)
        {
            throw ApiException.BadRequest(
                $"The estimated date must be between {service.EarliestDate:yyyy-MM-dd} and {service.LatestDate:yyyy-MM-dd}.",
                "Estimate");
        }
        return estimate;
    }

    private static object Summary(string category, int count, int order, string mode) =>
        new { Category = category, NumberOfServices = count, Order = order, Mode = mode };

    private static List<object> Notifications(Store store, IEnumerable<Service> services) =>
        services.OrderBy(s => s.LatestDate).ThenBy(s => s.Id)
            .Select(s => (object)new
            {
                ServiceId = s.Id,
                store.Job(s.JobId).JobNumber,
                store.Location(s.StoreId).StoreNumber,
                DueDate = s.LatestDate
            })
            .ToList();

    public static object ConfirmationView(Service service) => service.Confirmation == null
        ? null
        : new
        {
            service.Confirmation.Id,
            ServiceId = service.Id,
            service.Confirmation.EstimatedDate,
            service.Confirmation.EnteredByEmpId,
            service.Confirmation.EnteredDate
        };

    public static object JobView(Store store, Job job) => new
    {
        job.Id,
        job.Description,
        job.JobNumber,
        job.RetailerId,
        Retailer = store.Retailer(job.RetailerId)?.Name,
        job.SupplierId,
        job.Supplier,
        job.AcctManagerId,
        AcctManager = store.Employee(job.AcctManagerId)?.FullName
    };

    public static object StoreView(Store store, Location location) => new
    {
        location.Id,
        location.Description,
        StoreNumber = location.StoreNumber.ToString(CultureInfo.InvariantCulture),
        location.RetailerId,
        Retailer = store.Retailer(location.RetailerId)?.Name,
        location.Address1,
        location.Address2,
        location.Province,
        location.City,
        location.Latitude,
        location.Longitude,
        location.IsTravelRegion
    };

    public static object ScheduleView(Store store, Service s)
    {
        var job = store.Job(s.JobId);
        var location = store.Location(s.StoreId);
        var retailer = store.Retailer(location.RetailerId);
        return new
        {
            ServiceId = s.Id,
            s.TimeLimit,
            s.EarliestDate,
            s.LatestDate,
            s.MerchandiserId,
            Merchandiser = store.Employee(s.MerchandiserId)?.FullName,
            MerchandiserAvailability = new { Status = 0, Details = Array.Empty<string>() },
            s.IsTemporary,
            AcctManagerId = job.AcctManagerId,
            AccountManager = store.Employee(job.AcctManagerId)?.FullName,
            RetailerId = retailer.Id,
            RetailerName = retailer.Name,
            StoreId = location.Id,
            StoreName = location.Description,
            location.StoreNumber,
            location.IsTravelRegion,
            s.ServiceTypeId,
            s.ServiceType,
            JobId = job.Id,
            job.JobNumber,
            JobDescription = job.Description,
            job.ProductId,
            job.ProductName,
            s.PayrateFlat,
            s.PayratePerHour,
            BillableHours = s.Report?.BillableHours,
            EarliestDateIsUpdated = false,
            EmployeeAssignedIdIsUpdated = false,
            LatestDateIsUpdated = false,
            TimeLimitIsUpdated = false,
            ServiceTypeIdIsUpdated = false,
            IsHighlighted = IsComingDue(s),
            PayrateIsUpdated = false,
            CompletedDate = s.Report?.CompletedDate,
            DateReportSubmitted = s.Report?.SubmittedDate,
            IsActivated = true,
            s.IsSubmitted,
            IsHistory = s.IsSubmitted && s.LatestDate < Clock.Today,
            job.Category,
            job.ProductCategory,
            job.ConsumerGroup,
            s.Trait,
            ServiceConfirmation = ConfirmationView(s)
        };
    }
}
