// The in-memory store of the stand-in back end, loaded from seed.json with dates relative to the start day.
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ApiServer;

public enum ApprovalStatus
{
    AllCharges = -1,
    NotApprovedYet = 0,
    ApprovedAutomatically = 1,
    ApprovedByManager = 2,
    RejectedByManager = 3,
    AllApproved = 4
}

public static class Clock
{
    public static DateTime Now => DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);
    public static DateTime Today => Now.Date;
    public static DateTime WeekStart(DateTime day) => day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
}

public sealed class Employee
{
    public int Id { get; set; }
    public string EmployeeCode { get; set; }
    public string Password { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string Email { get; set; }
    public string Role { get; set; }
    public Rates Rates { get; set; }
    public string FullName => $"{FirstName} {LastName}";
    public bool IsManager => Role is "Admin" or "AccountManager";
}

public sealed class Rates
{
    public decimal PrintPerPageRate { get; set; }
    public int TravelHighLowKmThreshold { get; set; }
    public decimal TravelLowKmRate { get; set; }
    public decimal TravelHighKmRate { get; set; }
    public decimal TravelPerHourRate { get; set; }
    public decimal TravelFlatRate { get; set; }
    public decimal TravelContinuity { get; set; }
}

public sealed class Retailer
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string Code { get; set; }
}

public sealed class Location
{
    public int Id { get; set; }
    public string Description { get; set; }
    public int StoreNumber { get; set; }
    public int RetailerId { get; set; }
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string City { get; set; }
    public string Province { get; set; }
    public string Latitude { get; set; }
    public double Longitude { get; set; }
    public bool IsTravelRegion { get; set; }
}

public sealed class Job
{
    public int Id { get; set; }
    public string JobNumber { get; set; }
    public string Description { get; set; }
    public int RetailerId { get; set; }
    public int SupplierId { get; set; }
    public string Supplier { get; set; }
    public int AcctManagerId { get; set; }
    public int ProductId { get; set; }
    public string ProductName { get; set; }
    public string ProductCategory { get; set; }
    public string ConsumerGroup { get; set; }
    public string Category { get; set; }
    public string Fixture { get; set; }
    public decimal? MinHours { get; set; }
    public int? ReportId { get; set; }
    public int? PlanogramId { get; set; }
    public bool OrdersRequired { get; set; }
}

public sealed class ReportLayout
{
    public int ReportId { get; set; }
    public string Description { get; set; }
    public bool NewFormat { get; set; }
    public bool PhotosRequired { get; set; }
    public bool SignoffRequired { get; set; }
    public bool DeficiencyFormRequired { get; set; }
    public bool ReleaseRequired { get; set; }
    public string ClientCommentsLabel { get; set; }
    public List<Question> Questions { get; set; } = new();
}

public sealed class Question
{
    public int DetailId { get; set; }
    public int QuestionId { get; set; }
    public int DisplaySequence { get; set; }
    public string QuestionText { get; set; }
    public string DataType { get; set; }
    public bool AllowComments { get; set; }
    public List<QuestionItem> Items { get; set; } = new();
}

public sealed class QuestionItem
{
    public int ListItemId { get; set; }
    public string ItemText { get; set; }
    public bool Flagged { get; set; }
}

public sealed class Planogram
{
    public int Id { get; set; }
    public string Code { get; set; }
    public string Category { get; set; }
    public List<PlanogramProduct> Products { get; set; } = new();
}

public sealed class PlanogramProduct
{
    public int LayoutId { get; set; }
    public string Upc { get; set; }
    public string ItemCode { get; set; }
    public string SlotNumber { get; set; }
    public string Title { get; set; }
    public decimal Retail { get; set; }
    public decimal Cost { get; set; }
}

public sealed class Service
{
    public int Id { get; set; }
    public int MerchandiserId { get; set; }
    public int JobId { get; set; }
    public int StoreId { get; set; }
    public int ServiceTypeId { get; set; }
    public string ServiceType { get; set; }
    [JsonPropertyName("EarliestDay")]
    public DateTime EarliestDate { get; set; }
    [JsonPropertyName("LatestDay")]
    public DateTime LatestDate { get; set; }
    public decimal TimeLimit { get; set; }
    public decimal PayrateFlat { get; set; }
    public decimal PayratePerHour { get; set; }
    public string Trait { get; set; }
    public bool IsTemporary { get; set; }
    public Confirmation Confirmation { get; set; }
    public ReportState Report { get; set; }
    [JsonIgnore]
    public List<string> Images { get; } = new();
    public bool IsSubmitted => Report?.IsSubmitted == true;
    public bool IsSaved => Report != null && !Report.IsSubmitted;
}

public sealed class Confirmation
{
    public int Id { get; set; }
    [JsonPropertyName("EstimatedDay")]
    public DateTime? EstimatedDate { get; set; }
    public int EnteredByEmpId { get; set; }
    [JsonPropertyName("EnteredDay")]
    public DateTime EnteredDate { get; set; }
}

public sealed class ReportState
{
    public decimal? TimeIn { get; set; }
    public decimal? TimeOut { get; set; }
    public string Comments { get; set; }
    public string ClientComments { get; set; }
    [JsonPropertyName("CompletedDay")]
    public DateTime? CompletedDate { get; set; }
    public bool IsSubmitted { get; set; }
    [JsonPropertyName("SubmittedDay")]
    public DateTime? SubmittedDate { get; set; }
    [JsonPropertyName("ModifiedDay")]
    public DateTime? DateModified { get; set; }
    public int ModifiedByEmpId { get; set; }
    public List<Answer> Answers { get; set; } = new();
    public decimal? BillableHours => TimeIn != null && TimeOut != null ? TimeOut - TimeIn : null;
}

public sealed class Answer
{
    public int DetailId { get; set; }
    public string Text { get; set; }
    public string Comments { get; set; }
}

public sealed class Order
{
    public int Id { get; set; }
    public int ServiceId { get; set; }
    public int PlanogramId { get; set; }
    public bool IsSubmitted { get; set; }
    public bool NoOrderNeeded { get; set; }
    public List<OrderLine> Lines { get; set; } = new();
}

public sealed class OrderLine
{
    public long Id { get; set; }
    public string Upc { get; set; }
    public int Quantity { get; set; }
    public int EnteredByEmpId { get; set; }
    [JsonPropertyName("EnteredDay")]
    public DateTime DateEntered { get; set; }
}

public sealed class Charge
{
    public int Id { get; set; }
    public int ServiceId { get; set; }
    public ApprovalStatus ApprovalStatus { get; set; }
    public string Comments { get; set; }
    public string AllExceptions { get; set; }
    public int? InvoiceId { get; set; }
}

public sealed class MiscChargeType
{
    public int Id { get; set; }
    public string Name { get; set; }
    public bool IsGSTApplicable { get; set; }
    public bool IsEmployeeInvoicing { get; set; }
    public bool IsCustomerBilling { get; set; }
    public bool IsInactive { get; set; }
    [JsonPropertyName("EnteredDay")]
    public DateTime DateEntered { get; set; }
    public int EnteredByEmpId { get; set; }
    [JsonPropertyName("ModifiedDay")]
    public DateTime DateModified { get; set; }
    public int ModifiedByEmpId { get; set; }
}

public sealed class ListItem
{
    public int Id { get; set; }
    public string ListId { get; set; }
    public string Value { get; set; }
    public string ItemCode { get; set; }
    public bool Inactive { get; set; }
}

public sealed class MiscCharge
{
    public int Id { get; set; }
    public int EmployeeId { get; set; }
    public int TypeId { get; set; }
    public decimal Amount { get; set; }
    public string Comments { get; set; }
    public bool IsNoJobs { get; set; }
    public ApprovalStatus ApprovalStatus { get; set; }
    public decimal? Units { get; set; }
    public decimal? Rate { get; set; }
    public decimal? Units2 { get; set; }
    public decimal? Rate2 { get; set; }
    public List<int> ServiceIds { get; set; } = new();
    public List<int> JobIds { get; set; } = new();
    public int TravelChargeTypeId { get; set; }
    [JsonPropertyName("EnteredDay")]
    public DateTime DateEntered { get; set; }
    public int? InvoiceId { get; set; }
}

public sealed class Invoice
{
    public int Id { get; set; }
    public string InvoiceNum { get; set; }
    public int EmployeeId { get; set; }
    public int IssuedByEmpId { get; set; }
    [JsonPropertyName("IssuedDay")]
    public DateTime DateIssued { get; set; }
    public int BatchNum { get; set; }
    public decimal GstPercent { get; set; }
}

public sealed class Folder
{
    public int FolderId { get; set; }
    public string FullName { get; set; }
    public int ParentId { get; set; }
}

public sealed class StoredFile
{
    public int FileId { get; set; }
    public string FileName { get; set; }
    public int FolderId { get; set; }
    [JsonPropertyName("UploadDay")]
    public DateTime UploadDate { get; set; }
    public string Content { get; set; }
}

public sealed class ScanningConfig
{
    public List<int> PossibleFormats { get; set; } = new();
    public int DelayBetweenContinuousScans { get; set; }
    public bool UseFrontCameraIfAvailable { get; set; }
}

public sealed class RefreshGrant
{
    public int EmployeeId { get; init; }
    public DateTime? UsedAt { get; set; }
}

public sealed class Store
{
    public decimal GstPercent { get; set; }
    public Rates DefaultRates { get; set; }
    public ScanningConfig Scanning { get; set; }
    public List<Employee> Employees { get; set; } = new();
    public List<Retailer> Retailers { get; set; } = new();
    public List<Location> Stores { get; set; } = new();
    public List<Job> Jobs { get; set; } = new();
    public List<ReportLayout> ReportLayouts { get; set; } = new();
    public List<Planogram> Planograms { get; set; } = new();
    public List<Service> Services { get; set; } = new();
    public List<Order> Orders { get; set; } = new();
    public List<Charge> Charges { get; set; } = new();
    public List<MiscChargeType> MiscChargeTypes { get; set; } = new();
    public List<ListItem> SystemListItems { get; set; } = new();
    public List<MiscCharge> MiscCharges { get; set; } = new();
    public List<Invoice> Invoices { get; set; } = new();
    public List<Folder> Folders { get; set; } = new();
    public List<StoredFile> Files { get; set; } = new();

    [JsonIgnore]
    public string UploadRoot { get; private set; }
    [JsonIgnore]
    public Dictionary<string, RefreshGrant> RefreshTokens { get; } = new();
    [JsonIgnore]
    public Dictionary<int, JsonElement> DeviceInfos { get; } = new();
    [JsonIgnore]
    public List<JsonElement> Logs { get; } = new();

    public static Store Load(string seedPath, DateTime today)
    {
        var options = new JsonSerializerOptions
        {
            PropertyNameCaseInsensitive = true,
            Converters = { new SeedDayConverter(today), new JsonStringEnumConverter() }
        };
        var store = JsonSerializer.Deserialize<Store>(File.ReadAllText(seedPath), options);
        store.UploadRoot = Path.Combine(Path.GetTempPath(), "SYLEMEX.ApiServer", Guid.NewGuid().ToString("N"));
        var nextConfirmationId = 1;
        foreach (var service in store.Services.Where(s => s.Confirmation != null))
        {
            service.Confirmation.Id = nextConfirmationId++;
            if (service.Confirmation.EnteredByEmpId == 0)
            {
                service.Confirmation.EnteredByEmpId = service.MerchandiserId;
            }
        }
        return store;
    }

    public static int NextId(IEnumerable<int> ids) => ids.DefaultIfEmpty(0).Max() + 1;

    public Employee Employee(int id) => Employees.FirstOrDefault(e => e.Id == id);
    public Retailer Retailer(int id) => Retailers.FirstOrDefault(r => r.Id == id);
    public Location Location(int id) => Stores.FirstOrDefault(s => s.Id == id);
    public Job Job(int id) => Jobs.FirstOrDefault(j => j.Id == id);
    public Service Service(int id) => Services.FirstOrDefault(s => s.Id == id);
    public ReportLayout Layout(int? id) => ReportLayouts.FirstOrDefault(r => r.ReportId == id);
    public Planogram Planogram(int? id) => Planograms.FirstOrDefault(p => p.Id == id);
    public MiscChargeType MiscChargeType(int id) => MiscChargeTypes.FirstOrDefault(t => t.Id == id);
    public ListItem ListItem(int id) => SystemListItems.FirstOrDefault(i => i.Id == id);
    public Rates RatesFor(Employee employee) => employee.Rates ?? DefaultRates;

    public DateTime? CompletedDate(Service service) =>
        service.IsSubmitted ? service.Report.CompletedDate ?? service.Report.SubmittedDate : null;

    public decimal ChargeAmount(Service service) =>
        Math.Round(service.PayrateFlat + service.PayratePerHour * (service.Report?.BillableHours ?? 0), 2);

    public Service RequireService(int id, Employee caller)
    {
        var service = Service(id) ?? throw ApiException.NotFound($"Service {id} was not found.");
        if (!caller.IsManager && service.MerchandiserId != caller.Id)
        {
            throw ApiException.Forbidden($"Service {id} is not assigned to you.");
        }
        return service;
    }

    public void DeleteUploads()
    {
        if (Directory.Exists(UploadRoot))
        {
            Directory.Delete(UploadRoot, true);
        }
    }
}

public sealed class SeedDayConverter : JsonConverter<DateTime>
{
    private readonly DateTime _today;

    public SeedDayConverter(DateTime today) => _today = today;

    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.Number)
        {
            return _today.AddDays(reader.GetDouble());
        }
        var text = reader.GetString() ?? string.Empty;
        if (text.StartsWith("week", StringComparison.OrdinalIgnoreCase))
        {
            var offset = text.Length > 4 ? int.Parse(text[4..], NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture) : 0;
            return Clock.WeekStart(_today).AddDays(offset);
        }
        throw new JsonException($"'{text}' is not a day offset: use a number of days from today or week+N (N days from this week's Monday).");
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options) =>
        throw new NotSupportedException();
}
