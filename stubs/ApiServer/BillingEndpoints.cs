// Charges, invoices (with GST and PDFs), miscellaneous charges and their rates, types and lists.
using System.Globalization;
using System.Text.Json.Serialization;

namespace ApiServer;

public static class BillingEndpoints
{
    private const int RecentDays = 90;

    public sealed class ChargeFilter
    {
        public int? MerchandiserId { get; set; }
        public int? JobId { get; set; }
        public ApprovalStatus? Status { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
    }

    public sealed class MiscChargeRequest
    {
        public int? EmployeeId { get; set; }
        public int MiscChargeId { get; set; }
        public decimal Amount { get; set; }
        public string Comments { get; set; }
        public bool IsNoJobs { get; set; }
        public decimal? Units { get; set; }
        public decimal? MiscChargeRate { get; set; }
        public decimal? Units2 { get; set; }
        public decimal? MiscChargeRate2 { get; set; }
        public List<int> JobIds { get; set; }
        public List<int> ServiceIds { get; set; }
        public int TravelChargeTypeId { get; set; }
    }

    public sealed class InvoiceHeader
    {
        public string InvoiceNum { get; set; }
        public string EmpFullName { get; set; }
        public int EmployeeID { get; set; }
        public long IssuedByEmpID { get; set; }
        public decimal GSTPercent { get; set; }
        public DateTime? DateIssued { get; set; }
        public decimal Subtotal { get; set; }
        public decimal TotalAmount { get; set; }
        public decimal TotalGST { get; set; }
        public decimal TotalBillable { get; set; }
        public decimal TotalMiscellaneous { get; set; }
    }

    public sealed class InvoiceLine
    {
        public DateTime DateIssued { get; set; }
        public long Status { get; set; }
        public long InvoiceDetailID { get; set; }
        public int? ServiceID { get; set; }
        public int? MiscChargeID { get; set; }
        public string Description { get; set; }
        public decimal Amount { get; set; }
        public DateTime ChargeDate { get; set; }
        public DateTime DateEntered { get; set; }
        public decimal? BillableHours { get; set; }
        public decimal? PayrateFlat { get; set; }
        public decimal? PayratePerHour { get; set; }
        public long LineGST { get; set; }
        public string Comments { get; set; }
        public long BatchNum { get; set; }
        public int ApprovalStatus { get; set; }
        public int ChargeID { get; set; }
        public string AllJobs { get; set; }
        public decimal Rate { get; set; }
        public string Hours { get; set; }
        [JsonIgnore]
        public decimal Taxable { get; set; }
    }

    public sealed record InvoiceFull(InvoiceHeader Header, List<InvoiceLine> Details);

    public static void Map(RouteGroupBuilder secured)
    {
        secured.MapGet("merchandiserInvoicing/charges", (HttpContext ctx, Store store) =>
        {
            var filter = FilterFromQuery(ctx);
            var employee = Merchandiser(store, ctx.Caller(), filter.MerchandiserId);
            return new
            {
                Charges = ServiceCharges(store, employee.Id, filter)
                    .Where(c => StatusMatches(c.ApprovalStatus, filter.Status))
                    .Select(c => ChargeView(store, c)).ToList(),
                MiscCharges = MiscChargesOf(store, employee.Id, filter)
                    .Where(m => StatusMatches(m.ApprovalStatus, filter.Status))
                    .Select(m => MiscChargeListView(store, m)).ToList()
            };
        });

        secured.MapGet("merchandiserInvoicing/invoices", (HttpContext ctx, Store store) =>
        {
            var filter = FilterFromQuery(ctx);
            var employee = Merchandiser(store, ctx.Caller(), filter.MerchandiserId);
            return store.Invoices
                .Where(i => i.EmployeeId == employee.Id && Http.InRange(i.DateIssued, filter.FromDate, filter.ToDate))
                .Where(i => filter.JobId == null
                    || store.Charges.Any(c => c.InvoiceId == i.Id && store.Service(c.ServiceId).JobId == filter.JobId)
                    || store.MiscCharges.Any(m => m.InvoiceId == i.Id && m.JobIds.Contains(filter.JobId.Value)))
                .OrderByDescending(i => i.DateIssued)
                .Select(i => new
                {
                    InvoiceId = i.Id,
                    i.InvoiceNum,
                    i.DateIssued,
                    EmpFullname = employee.FullName,
                    Amount = Invoiced(store, i).Header.TotalAmount,
                    i.BatchNum
                })
                .ToList();
        });

        secured.MapGet("merchandiserInvoicing/invoices/{invoiceId:int}/preview", (int invoiceId, HttpContext ctx, Store store) =>
            Invoiced(store, RequireInvoice(store, invoiceId, ctx.Caller())));

        secured.MapGet("merchandiserInvoicing/invoices/{invoiceId:int}", (int invoiceId, HttpContext ctx, Store store) =>
        {
            var invoice = RequireInvoice(store, invoiceId, ctx.Caller());
            return Results.File(InvoicePdf(Invoiced(store, invoice)), "application/pdf", $"Invoice_{invoice.Id}.pdf");
        });

        secured.MapPost("merchandiserInvoicing/invoices", async (HttpContext ctx, Store store) =>
        {
            var filter = await Http.Body<ChargeFilter>(ctx) ?? new ChargeFilter();
            var employee = Merchandiser(store, ctx.Caller(), filter.MerchandiserId);
            var (charges, misc) = Uninvoiced(store, employee.Id, filter);
            if (charges.Count == 0 && misc.Count == 0)
            {
                throw ApiException.BadRequest("There are no charges to invoice for this period.", "Charges");
            }
            var invoice = new Invoice
            {
                Id = Store.NextId(store.Invoices.Select(i => i.Id)),
                EmployeeId = employee.Id,
                IssuedByEmpId = ctx.Caller().Id,
                DateIssued = Clock.Now,
                BatchNum = Store.NextId(store.Invoices.Select(i => i.BatchNum)),
                GstPercent = store.GstPercent
            };
            invoice.InvoiceNum = $"INV-{invoice.Id}";
            store.Invoices.Add(invoice);
            charges.ForEach(c => c.InvoiceId = invoice.Id);
            misc.ForEach(m => m.InvoiceId = invoice.Id);
            return Results.Json(new { InvoiceId = invoice.Id }, statusCode: StatusCodes.Status201Created);
        });

        secured.MapGet("merchandiserInvoicing/preliminary/invoices", (HttpContext ctx, Store store) => Preliminary(ctx, store));

        secured.MapGet("merchandiserInvoicing/preliminary", (HttpContext ctx, Store store) =>
            Results.File(InvoicePdf(Preliminary(ctx, store)), "application/pdf", "preliminary.pdf"));

        secured.MapGet("jobs/recent", (HttpContext ctx, Store store) =>
            RecentServices(store, ctx.Caller().Id, null)
                .GroupBy(s => s.JobId)
                .Select(g => CompletedServiceView(store, g.First()))
                .ToList());

        secured.MapGet("completedServices/recent", (HttpContext ctx, Store store) =>
        {
            var chargeId = Http.QueryInt(ctx, "chargeId") ?? Http.QueryInt(ctx, "miscChargeId");
            var charge = chargeId == null ? null : RequireMiscCharge(store, chargeId.Value, ctx.Caller());
            var employee = Merchandiser(store, ctx.Caller(), Http.QueryInt(ctx, "merchandiserId") ?? charge?.EmployeeId);
            return RecentServices(store, employee.Id, charge).Select(s => CompletedServiceView(store, s)).ToList();
        });

        secured.MapGet("MiscCharges/rates", (HttpContext ctx, Store store) =>
            store.RatesFor(Merchandiser(store, ctx.Caller(), Http.QueryInt(ctx, "employeeId"))));

        secured.MapGet("miscChargeTypes", (HttpContext ctx, Store store) =>
        {
            var includeInactive = Http.QueryBool(ctx, "includeInactive");
            return store.MiscChargeTypes.Where(t => includeInactive || !t.IsInactive).OrderBy(t => t.Name)
                .Select(t => new
                {
                    t.Id,
                    t.Name,
                    t.IsGSTApplicable,
                    t.IsEmployeeInvoicing,
                    t.IsCustomerBilling,
                    t.IsInactive,
                    t.DateEntered,
                    t.EnteredByEmpId,
                    t.DateModified,
                    t.ModifiedByEmpId,
                    EnteredByEmp = store.Employee(t.EnteredByEmpId)?.FullName,
                    ModifiedByEmp = store.Employee(t.ModifiedByEmpId)?.FullName
                });
        });

        secured.MapGet("systemLists/{listId}/items", (string listId, HttpContext ctx, Store store) =>
        {
            var items = store.SystemListItems.Where(i => string.Equals(i.ListId, listId, StringComparison.OrdinalIgnoreCase)).ToList();
            if (items.Count == 0)
            {
                throw ApiException.NotFound($"System list {listId} was not found.");
            }
            var includeInactive = Http.QueryBool(ctx, "includeInactive");
            return items.Where(i => includeInactive || !i.Inactive).Select(i => new { i.Id, i.ListId, i.Value, i.Inactive, i.ItemCode });
        });

        secured.MapGet("employees/merchandisers", (Store store) =>
            store.Employees.Where(e => e.Role == "Merchandiser").OrderBy(e => e.LastName)
                .Select(e => new { e.Id, e.FirstName, e.LastName, e.Email }));

        secured.MapGet("miscCharges/{chargeId:int}", (int chargeId, HttpContext ctx, Store store) =>
            MiscChargeView(store, RequireMiscCharge(store, chargeId, ctx.Caller())));

        secured.MapPost("miscCharges", async (HttpContext ctx, Store store) =>
        {
            var body = await Http.RequiredBody<MiscChargeRequest>(ctx);
            var charge = new MiscCharge { Id = Store.NextId(store.MiscCharges.Select(m => m.Id)), DateEntered = Clock.Now };
            Apply(store, ctx.Caller(), charge, body, isNew: true);
            store.MiscCharges.Add(charge);
            return Results.Json(MiscChargeView(store, charge), statusCode: StatusCodes.Status201Created);
        });

        secured.MapPut("miscCharges/{chargeId:int}", async (int chargeId, HttpContext ctx, Store store) =>
        {
            var charge = RequireEditable(store, chargeId, ctx.Caller());
            Apply(store, ctx.Caller(), charge, await Http.RequiredBody<MiscChargeRequest>(ctx), isNew: false);
            return Results.Ok(MiscChargeView(store, charge));
        });

        secured.MapDelete("miscCharges/{chargeId:int}", (int chargeId, HttpContext ctx, Store store) =>
        {
            store.MiscCharges.Remove(RequireEditable(store, chargeId, ctx.Caller()));
            return Results.NoContent();
        });
    }

    private static ChargeFilter FilterFromQuery(HttpContext ctx) => new()
    {
        MerchandiserId = Http.QueryInt(ctx, "MerchandiserId"),
        JobId = Http.QueryInt(ctx, "JobId"),
        Status = Http.QueryStatus(ctx, "Status"),
        FromDate = Http.QueryDate(ctx, "FromDate"),
        ToDate = Http.QueryDate(ctx, "ToDate")
    };

    private static Employee Merchandiser(Store store, Employee caller, int? requestedId)
    {
        var id = requestedId ?? caller.Id;
        if (id != caller.Id && !caller.IsManager)
        {
            throw ApiException.Forbidden("Only an admin or an account manager can act for another employee.");
        }
        return store.Employee(id) ?? throw ApiException.NotFound($"Employee {id} was not found.");
    }

    private static bool StatusMatches(ApprovalStatus actual, ApprovalStatus? wanted) => wanted switch
    {
        null or ApprovalStatus.AllCharges => true,
        ApprovalStatus.AllApproved => actual is ApprovalStatus.ApprovedAutomatically or ApprovalStatus.ApprovedByManager,
        _ => actual == wanted
    };

    private static IEnumerable<Charge> ServiceCharges(Store store, int employeeId, ChargeFilter filter) =>
        store.Charges.Where(c =>
        {
            var service = store.Service(c.ServiceId);
            return service.MerchandiserId == employeeId
                && Http.InRange(store.CompletedDate(service) ?? default, filter.FromDate, filter.ToDate)
                && (filter.JobId == null || service.JobId == filter.JobId);
        });

    private static IEnumerable<MiscCharge> MiscChargesOf(Store store, int employeeId, ChargeFilter filter) =>
        store.MiscCharges.Where(m => m.EmployeeId == employeeId
            && Http.InRange(m.DateEntered, filter.FromDate, filter.ToDate)
            && (filter.JobId == null || m.JobIds.Contains(filter.JobId.Value)));

    private static (List<Charge>, List<MiscCharge>) Uninvoiced(Store store, int employeeId, ChargeFilter filter) =>
        (ServiceCharges(store, employeeId, filter)
            .Where(c => c.InvoiceId == null && c.ApprovalStatus != ApprovalStatus.RejectedByManager).ToList(),
         MiscChargesOf(store, employeeId, filter)
            .Where(m => m.InvoiceId == null && m.ApprovalStatus != ApprovalStatus.RejectedByManager).ToList());

    private static InvoiceFull Preliminary(HttpContext ctx, Store store)
    {
        var filter = FilterFromQuery(ctx);
        var employee = Merchandiser(store, ctx.Caller(), filter.MerchandiserId);
        var (charges, misc) = Uninvoiced(store, employee.Id, filter);
        return Build(store, employee, null, charges, misc);
    }

    private static InvoiceFull Invoiced(Store store, Invoice invoice) =>
        Build(store, store.Employee(invoice.EmployeeId), invoice,
            store.Charges.Where(c => c.InvoiceId == invoice.Id).ToList(),
            store.MiscCharges.Where(m => m.InvoiceId == invoice.Id).ToList());

    private static Invoice RequireInvoice(Store store, int invoiceId, Employee caller)
    {
        var invoice = store.Invoices.FirstOrDefault(i => i.Id == invoiceId)
            ?? throw ApiException.NotFound($"Invoice {invoiceId} was not found.");
        if (invoice.EmployeeId != caller.Id && !caller.IsManager)
        {
            throw ApiException.Forbidden($"Invoice {invoiceId} is not yours.");
        }
        return invoice;
    }

    private static InvoiceFull Build(Store store, Employee employee, Invoice invoice, List<Charge> charges, List<MiscCharge> misc)
    {
        var gstPercent = invoice?.GstPercent ?? store.GstPercent;
        var lines = charges.Select(c =>
            {
                var service = store.Service(c.ServiceId);
                var job = store.Job(service.JobId);
                var location = store.Location(service.StoreId);
                var amount = store.ChargeAmount(service);
                var hours = service.Report.BillableHours ?? 0;
                return new InvoiceLine
                {
                    ServiceID = service.Id,
                    Description = $"{job.JobNumber} {store.Retailer(location.RetailerId).Code} #{location.StoreNumber} {service.ServiceType}",
                    Amount = amount,
                    ChargeDate = store.CompletedDate(service) ?? default,
                    DateEntered = service.Report.SubmittedDate ?? default,
                    BillableHours = hours,
                    PayrateFlat = service.PayrateFlat,
                    PayratePerHour = service.PayratePerHour,
                    Comments = c.Comments,
                    ApprovalStatus = (int)c.ApprovalStatus,
                    ChargeID = c.Id,
                    InvoiceDetailID = c.Id,
                    AllJobs = job.JobNumber,
                    Rate = service.PayratePerHour,
                    Hours = hours.ToString("0.00", CultureInfo.InvariantCulture),
                    Taxable = amount
                };
            })
            .Concat(misc.Select(m =>
            {
                var type = store.MiscChargeType(m.TypeId);
                var travel = store.ListItem(m.TravelChargeTypeId)?.Value;
                return new InvoiceLine
                {
                    ServiceID = m.ServiceIds.Count > 0 ? m.ServiceIds[0] : null,
                    MiscChargeID = m.Id,
                    Description = string.Join(" - ", new[] { type.Name, travel, m.Comments }.Where(s => !string.IsNullOrWhiteSpace(s))),
                    Amount = m.Amount,
                    ChargeDate = m.DateEntered,
                    DateEntered = m.DateEntered,
                    Comments = m.Comments,
                    ApprovalStatus = (int)m.ApprovalStatus,
                    ChargeID = m.Id,
                    InvoiceDetailID = m.Id,
                    AllJobs = JobNumbers(store, m),
                    Rate = m.Rate ?? m.Amount,
                    Hours = m.Units?.ToString("0.##", CultureInfo.InvariantCulture) ?? string.Empty,
                    Taxable = type.IsGSTApplicable ? m.Amount : 0
                };
            }))
            .OrderBy(l => l.ChargeDate).ThenBy(l => l.ChargeID)
            .ToList();
        foreach (var line in lines)
        {
            line.DateIssued = invoice?.DateIssued ?? default;
            line.Status = invoice == null ? 0 : 1;
            line.BatchNum = invoice?.BatchNum ?? 0;
            line.LineGST = (long)Math.Round(line.Taxable * gstPercent / 100m, MidpointRounding.AwayFromZero);
        }
        var billable = lines.Where(l => l.MiscChargeID == null).Sum(l => l.Amount);
        var miscellaneous = lines.Where(l => l.MiscChargeID != null).Sum(l => l.Amount);
        var gst = Math.Round(lines.Sum(l => l.Taxable) * gstPercent / 100m, 2, MidpointRounding.AwayFromZero);
        var header = new InvoiceHeader
        {
            InvoiceNum = invoice?.InvoiceNum ?? "Preliminary",
            EmpFullName = employee.FullName,
            EmployeeID = employee.Id,
            IssuedByEmpID = invoice?.IssuedByEmpId ?? 0,
            GSTPercent = gstPercent,
            DateIssued = invoice?.DateIssued,
            Subtotal = billable + miscellaneous,
            TotalGST = gst,
            TotalAmount = billable + miscellaneous + gst,
            TotalBillable = billable,
            TotalMiscellaneous = miscellaneous
        };
        return new InvoiceFull(header, lines);
    }

    private static byte[] InvoicePdf(InvoiceFull invoice)
    {
        var h = invoice.Header;
        string Money(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);
        string Row(InvoiceLine l) => string.Create(CultureInfo.InvariantCulture,
            $"{l.ChargeDate:yyyy-MM-dd}   {l.Description}   hours {(l.Hours == string.Empty ? "-" : l.Hours)}   " +
            $"rate {Money(l.Rate)}   GST {l.LineGST}   amount {Money(l.Amount)}");
        var lines = new List<string>
        {
            $"Merchandiser: {h.EmpFullName} (employee {h.EmployeeID})",
            h.DateIssued == null ? "Not issued: charges not yet invoiced" : $"Issued: {h.DateIssued:yyyy-MM-dd}",
            string.Empty,
            "Billable services"
        };
        lines.AddRange(invoice.Details.Where(l => l.MiscChargeID == null).Select(Row));
        lines.Add(string.Empty);
        lines.Add("Miscellaneous charges");
        lines.AddRange(invoice.Details.Where(l => l.MiscChargeID != null).Select(Row));
        lines.Add(string.Empty);
        lines.Add($"Total billable: {Money(h.TotalBillable)}");
        lines.Add($"Total miscellaneous: {Money(h.TotalMiscellaneous)}");
        lines.Add($"Subtotal: {Money(h.Subtotal)}");
        lines.Add($"GST ({h.GSTPercent.ToString(CultureInfo.InvariantCulture)}%): {Money(h.TotalGST)}");
        lines.Add($"Total: {Money(h.TotalAmount)}");
        return Pdf.Build(h.DateIssued == null ? "Invoice (Preliminary)" : $"Invoice {h.InvoiceNum}", lines);
    }

    private static IEnumerable<Service> RecentServices(Store store, int employeeId, MiscCharge charge)
    {
        var since = Clock.Today.AddDays(-RecentDays);
        return store.Services
            .Where(s => s.MerchandiserId == employeeId && s.IsSubmitted
                && (store.CompletedDate(s) >= since || charge?.ServiceIds.Contains(s.Id) == true))
            .OrderByDescending(s => store.CompletedDate(s)).ThenBy(s => s.Id);
    }

    private static object CompletedServiceView(Store store, Service service)
    {
        var job = store.Job(service.JobId);
        var location = store.Location(service.StoreId);
        return new
        {
            job.Id,
            ServiceID = service.Id,
            job.JobNumber,
            job.Description,
            StoreID = location.Id,
            location.StoreNumber,
            StoreName = location.Description,
            CompletedDate = store.CompletedDate(service)
        };
    }

    private static object ChargeView(Store store, Charge charge)
    {
        var service = store.Service(charge.ServiceId);
        var job = store.Job(service.JobId);
        var location = store.Location(service.StoreId);
        return new
        {
            ChargeId = charge.Id,
            Amount = store.ChargeAmount(service),
            ServiceId = service.Id,
            Retailer = store.Retailer(location.RetailerId).Name,
            StoreDescription = location.Description,
            service.ServiceType,
            JobDescription = job.Description,
            Merchandiser = store.Employee(service.MerchandiserId).FullName,
            service.MerchandiserId,
            Product = job.ProductName,
            CompletedDate = store.CompletedDate(service),
            charge.ApprovalStatus,
            service.PayrateFlat,
            service.PayratePerHour,
            HoursForBilling = service.Report.BillableHours ?? 0,
            DateReportSubmitted = service.Report.SubmittedDate,
            charge.AllExceptions,
            charge.Comments,
            StoreNumber = (int?)location.StoreNumber
        };
    }

    private static string JobNumbers(Store store, MiscCharge charge) =>
        string.Join(",", charge.JobIds.Select(id => store.Job(id)?.JobNumber).Where(n => n != null));

    private static object MiscChargeListView(Store store, MiscCharge m)
    {
        var travel = store.ListItem(m.TravelChargeTypeId);
        return new
        {
            ChargeId = m.Id,
            m.Amount,
            ServiceId = m.ServiceIds.Count > 0 ? m.ServiceIds[0] : 0,
            m.Comments,
            Description = store.MiscChargeType(m.TypeId).Name,
            m.DateEntered,
            m.ApprovalStatus,
            Merchandiser = store.Employee(m.EmployeeId).FullName,
            MerchandiserId = m.EmployeeId,
            AllJobs = JobNumbers(store, m),
            BillableHours = travel?.Value == "Time Only" ? m.Units : null,
            m.Units,
            MiscChargeRate = m.Rate,
            m.Units2,
            MiscChargeRate2 = m.Rate2,
            m.TravelChargeTypeId,
            TravelChargeType = travel?.Value
        };
    }

    private static object MiscChargeView(Store store, MiscCharge m) => new
    {
        ChargeId = m.Id,
        EmployeeId = (int?)m.EmployeeId,
        MiscChargeId = m.TypeId,
        m.Amount,
        m.Comments,
        m.IsNoJobs,
        m.ApprovalStatus,
        m.Units,
        MiscChargeRate = m.Rate,
        m.Units2,
        MiscChargeRate2 = m.Rate2,
        m.JobIds,
        m.ServiceIds,
        m.TravelChargeTypeId,
        TravelChargeType = store.ListItem(m.TravelChargeTypeId)?.Value
    };

    private static MiscCharge RequireMiscCharge(Store store, int chargeId, Employee caller)
    {
        var charge = store.MiscCharges.FirstOrDefault(m => m.Id == chargeId)
            ?? throw ApiException.NotFound($"Misc charge {chargeId} was not found.");
        if (charge.EmployeeId != caller.Id && !caller.IsManager)
        {
            throw ApiException.Forbidden($"Misc charge {chargeId} is not yours.");
        }
        return charge;
    }

    private static MiscCharge RequireEditable(Store store, int chargeId, Employee caller)
    {
        var charge = RequireMiscCharge(store, chargeId, caller);
        if (charge.ApprovalStatus == ApprovalStatus.ApprovedByManager)
        {
            throw ApiException.BadRequest($"Misc charge {chargeId} was approved by a manager and can no longer be changed.", "ApprovalStatus");
        }
        if (charge.InvoiceId != null)
        {
            throw ApiException.BadRequest($"Misc charge {chargeId} is on invoice {charge.InvoiceId} and can no longer be changed.", "InvoiceId");
        }
        return charge;
    }

    private static void Apply(Store store, Employee caller, MiscCharge target, MiscChargeRequest body, bool isNew)
    {
        var type = store.MiscChargeType(body.MiscChargeId)
            ?? throw ApiException.BadRequest("Choose a charge type.", "MiscChargeId");
        if (type.IsInactive && (isNew || target.TypeId != type.Id))
        {
            throw ApiException.BadRequest($"The charge type {type.Name} is inactive.", "MiscChargeId");
        }
        var employee = store.Employee(body.EmployeeId ?? (isNew ? caller.Id : target.EmployeeId))
            ?? throw ApiException.BadRequest($"Employee {body.EmployeeId} was not found.", "EmployeeId");
        if (employee.Id != caller.Id && !caller.IsManager)
        {
            throw ApiException.Forbidden("You can only enter your own misc charges.");
        }
        var serviceIds = body.IsNoJobs ? new List<int>() : (body.ServiceIds ?? new List<int>()).Distinct().ToList();
        var foreignServices = serviceIds.Where(id => store.Service(id)?.MerchandiserId != employee.Id).ToList();
        if (foreignServices.Count > 0)
        {
            throw ApiException.BadRequest($"Service {foreignServices[0]} is not a service of {employee.FullName}.", "ServiceIds");
        }
        var jobIds = serviceIds.Count > 0
            ? serviceIds.Select(id => store.Service(id).JobId).Distinct().ToList()
            : body.IsNoJobs ? new List<int>() : (body.JobIds ?? new List<int>()).Distinct().ToList();
        var unknownJobs = jobIds.Where(id => store.Job(id) == null).ToList();
        if (unknownJobs.Count > 0)
        {
            throw ApiException.BadRequest($"Job {unknownJobs[0]} was not found.", "JobIds");
        }

        var rates = store.RatesFor(employee);
        var amount = body.Amount;
        var units = body.Units is > 0 ? body.Units : null;
        decimal? rate = null;
        var travelTypeId = 0;
        if (type.Name == "Travel")
        {
            var travel = store.ListItem(body.TravelChargeTypeId);
            if (travel == null || travel.ListId != "MTRTYP" || travel.Inactive)
            {
                throw ApiException.BadRequest("Choose a travel type.", "TravelChargeTypeId");
            }
            travelTypeId = travel.Id;
            switch (travel.Value)
            {
                case "Km Only":
                    var km = units ?? throw ApiException.BadRequest("Enter the distance in km.", "Units");
                    rate = km < rates.TravelHighLowKmThreshold ? rates.TravelLowKmRate : rates.TravelHighKmRate;
                    amount = km * rate.Value;
                    break;
                case "Time Only":
                    var hours = units ?? throw ApiException.BadRequest("Enter the travel time in hours.", "Units");
                    rate = rates.TravelPerHourRate;
                    amount = hours * rate.Value;
                    break;
                case "Continuity":
                    if (serviceIds.Count == 0)
                    {
                        throw ApiException.BadRequest("Link at least one service to a continuity charge.", "ServiceIds");
                    }
                    units = serviceIds.Count;
                    rate = rates.TravelContinuity;
                    amount = serviceIds.Count * rate.Value;
                    break;
                default:
                    units = null;
                    rate = rates.TravelFlatRate;
                    break;
            }
        }
        else if (type.Name == "Printing")
        {
            rate = rates.PrintPerPageRate;
        }
        else
        {
            units = null;
        }
        amount = Math.Round(amount, 2, MidpointRounding.AwayFromZero);
        if (amount <= 0)
        {
            throw ApiException.BadRequest("The amount must be greater than zero.", "Amount");
        }

        target.EmployeeId = employee.Id;
        target.TypeId = type.Id;
        target.Amount = amount;
        target.Comments = string.IsNullOrWhiteSpace(body.Comments) ? null : body.Comments.Trim();
        target.IsNoJobs = body.IsNoJobs;
        target.Units = units;
        target.Rate = rate;
        target.Units2 = body.Units2;
        target.Rate2 = body.MiscChargeRate2;
        target.ServiceIds = serviceIds;
        target.JobIds = jobIds;
        target.TravelChargeTypeId = travelTypeId;
        target.ApprovalStatus = ApprovalStatus.NotApprovedYet;
    }
}
