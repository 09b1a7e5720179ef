// Service report endpoints: the report's questions and answers, save, submit and unsubmit, its photos and forms.
using Microsoft.AspNetCore.StaticFiles;

namespace ApiServer;

public static class ReportEndpoints
{
    private const string TextAnswer = "Text Answer";
    private const string DeficiencyPrefix = "DF_";
    private const string SignOffPrefix = "SOF_";

    public sealed class SaveReport
    {
        public int ServiceID { get; set; }
        public DateTime? CompletedDate { get; set; }
        public decimal? TimeIn { get; set; }
        public decimal? TimeOut { get; set; }
        public string Comments { get; set; }
        public string ClientComments { get; set; }
        public bool IsSubmitted { get; set; }
        public List<SaveDetail> Details { get; set; }
    }

    public sealed class SaveDetail
    {
        public int DetailID { get; set; }
        public string Answer { get; set; }
        public string Comments { get; set; }
    }

    public sealed record PhotoRequest(int ServiceId, string Path);

    private static readonly Dictionary<string, string> UploadPrefixes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["UploadPictures"] = "",
        ["UploadDeficiencyForm"] = DeficiencyPrefix,
        ["UploadSignOffForm"] = SignOffPrefix
    };

    public static void Map(RouteGroupBuilder open, RouteGroupBuilder secured)
    {
        // Open: the app's Image loads a photo from its address with no bearer token.
        open.MapGet("serviceReports/{serviceId:int}/images/{name}", (int serviceId, string name, Store store) =>
        {
            var path = ImagePath(serviceId, name);
            var file = DiskPath(store, path);
            if (store.Service(serviceId)?.Images.Contains(path) != true || !File.Exists(file))
            {
                throw ApiException.NotFound($"The image '{path}' was not found.");
            }
            return Results.File(file,
                new FileExtensionContentTypeProvider().TryGetContentType(name, out var type) ? type : "application/octet-stream");
        });

        secured.MapGet("serviceReports/{serviceId:int}", (int serviceId, HttpContext ctx, Store store) =>
        {
            var service = store.RequireService(serviceId, ctx.Caller());
            var layout = EnterableLayout(store, service);
            return layout == null ? Results.NoContent() : Results.Ok(ReportView(store, service, layout));
        });

        secured.MapPut("serviceReports", async (HttpContext ctx, Store store) =>
        {
            var body = await Http.RequiredBody<SaveReport>(ctx);
            var service = store.RequireService(body.ServiceID, ctx.Caller());
            var layout = RequireOpenReport(store, service);
            Save(store, service, layout, body, ctx.Caller());
            return Results.NoContent();
        });

        secured.MapPost("serviceReports/{serviceId:int}/unsubmit", (int serviceId, HttpContext ctx, Store store) =>
        {
            var service = store.RequireService(serviceId, ctx.Caller());
            if (!ctx.Caller().IsManager)
            {
                throw ApiException.Forbidden("Only an admin or an account manager can unsubmit a report.");
            }
            if (!service.IsSubmitted)
            {
                throw ApiException.BadRequest($"The report of service {serviceId} is not submitted.", "ServiceId");
            }
            var charge = store.Charges.FirstOrDefault(c => c.ServiceId == serviceId);
            if (charge?.InvoiceId != null)
            {
                throw ApiException.BadRequest($"Service {serviceId} is already invoiced and cannot be unsubmitted.", "ServiceId");
            }
            store.Charges.Remove(charge);
            service.Report.IsSubmitted = false;
            service.Report.SubmittedDate = null;
            return Results.NoContent();
        });

        secured.MapPost("serviceReports/{serviceId:int}/{kind}", async (int serviceId, string kind, HttpContext ctx, Store store) =>
        {
            if (!UploadPrefixes.TryGetValue(kind, out var prefix))
            {
                throw ApiException.NotFound($"Unknown upload '{kind}'.");
            }
            var service = store.RequireService(serviceId, ctx.Caller());
            RequireOpenReport(store, service);
            if (!ctx.Request.HasFormContentType)
            {
                throw ApiException.BadRequest("Send the files as multipart/form-data.", "files");
            }
            var form = await ctx.Request.ReadFormAsync();
            if (form.Files.Count == 0)
            {
                throw ApiException.BadRequest("No file was sent.", "files");
            }
            var folder = Directory.CreateDirectory(DiskPath(store, ImagePath(serviceId, ""))).FullName;
            foreach (var file in form.Files)
            {
                if (file.Length == 0)
                {
                    throw ApiException.BadRequest($"The file '{file.FileName}' is empty.", "files");
                }
                var path = UniquePath(folder, prefix + CleanName(file.FileName));
                await using (var target = File.Create(path))
                {
                    await file.CopyToAsync(target);
                }
                service.Images.Add(ImagePath(serviceId, Path.GetFileName(path)));
            }
            return Results.Ok(service.Images);
        });

        secured.MapDelete("serviceReports", async (HttpContext ctx, Store store) =>
        {
            var body = await Http.RequiredBody<PhotoRequest>(ctx);
            var service = store.RequireService(body.ServiceId, ctx.Caller());
            RequireOpenReport(store, service);
            if (body.Path == null || !service.Images.Remove(body.Path))
            {
                throw ApiException.NotFound($"The file '{body.Path}' is not one of the images of service {service.Id}.");
            }
            File.Delete(DiskPath(store, body.Path));
            return Results.Ok(service.Images);
        });
    }

    // The image's address under the endpoint, as the service's image list answers it; kept on disk at the same path.
    private static string ImagePath(int serviceId, string name) => $"serviceReports/{serviceId}/images/{name}";

    private static string DiskPath(Store store, string imagePath) => Path.Combine(store.UploadRoot, imagePath);

    private static ReportLayout EnterableLayout(Store store, Service service) =>
        service.EarliestDate.Date > Clock.Today ? null : store.Layout(store.Job(service.JobId).ReportId);

    private static ReportLayout RequireOpenReport(Store store, Service service)
    {
        var layout = EnterableLayout(store, service)
            ?? throw ApiException.BadRequest(
                $"The report of service {service.Id} cannot be entered before {service.EarliestDate:yyyy-MM-dd}.", "ServiceId");
        if (service.IsSubmitted)
        {
            throw ApiException.BadRequest($"The report of service {service.Id} is already submitted.", "ServiceId");
        }
        return layout;
    }

    private static void Save(Store store, Service service, ReportLayout layout, SaveReport body, Employee caller)
    {
        var timeIn = body.TimeIn is > 0 ? body.TimeIn : null;
        var timeOut = body.TimeOut is > 0 ? body.TimeOut : null;
        if (timeIn >= 24 || timeOut >= 24)
        {
            throw ApiException.BadRequest("Times must be within the day (hours from 0 to 24).", "TimeIn");
        }
        if (timeIn != null && timeOut != null && timeOut <= timeIn)
        {
            throw ApiException.BadRequest("The time out must be after the time in.", "TimeOut");
        }
        var answers = new List<Answer>();
        foreach (var detail in body.Details ?? new List<SaveDetail>())
        {
            var question = layout.Questions.FirstOrDefault(q => q.DetailId == detail.DetailID)
                ?? throw ApiException.BadRequest($"Question detail {detail.DetailID} is not on report {layout.ReportId}.", "Details");
            if (question.DataType != TextAnswer)
            {
                continue;
            }
            var answer = string.IsNullOrWhiteSpace(detail.Answer) ? null : detail.Answer.Trim();
            if (answer != null && question.Items.Count > 0 && question.Items.All(i => i.ItemText != answer))
            {
                throw ApiException.BadRequest($"'{answer}' is not a choice of question '{question.QuestionText}'.", "Details");
            }
            answers.Add(new Answer
            {
                DetailId = question.DetailId,
                Text = answer,
                Comments = question.AllowComments && !string.IsNullOrWhiteSpace(detail.Comments) ? detail.Comments.Trim() : null
            });
        }
        var report = new ReportState
        {
            TimeIn = timeIn,
            TimeOut = timeOut,
            Comments = body.Comments,
            ClientComments = body.ClientComments,
            CompletedDate = body.CompletedDate ?? service.Report?.CompletedDate,
            DateModified = Clock.Now,
            ModifiedByEmpId = caller.Id,
            Answers = answers
        };
        if (body.IsSubmitted)
        {
            var missing = MissingForSubmit(store, service, layout, report);
            if (missing.Count > 0)
            {
                throw ApiException.BadRequest("The report cannot be submitted: " + string.Join(" ", missing), "IsSubmitted");
            }
            report.IsSubmitted = true;
            report.SubmittedDate = Clock.Now;
            report.CompletedDate ??= Clock.Today;
        }
        service.Report = report;
        if (report.IsSubmitted)
        {
            store.Charges.Add(new Charge
            {
                Id = Store.NextId(store.Charges.Select(c => c.Id)),
                ServiceId = service.Id,
                ApprovalStatus = report.BillableHours <= service.TimeLimit
                    ? ApprovalStatus.ApprovedAutomatically
                    : ApprovalStatus.NotApprovedYet
            });
        }
    }

    private static List<string> MissingForSubmit(Store store, Service service, ReportLayout layout, ReportState report)
    {
        var missing = new List<string>();
        missing.AddRange(layout.Questions
            .Where(q => q.DataType == TextAnswer && report.Answers.All(a => a.DetailId != q.DetailId || a.Text == null))
            .Select(q => $"'{q.QuestionText}' is not answered."));
        if (report.TimeIn == null || report.TimeOut == null)
        {
            missing.Add("Time in and time out are required.");
        }
        if (layout.PhotosRequired && !service.Images.Any(IsPicture))
        {
            missing.Add("Photos are required.");
        }
        if (layout.SignoffRequired && !service.Images.Any(p => Path.GetFileName(p).Contains(SignOffPrefix)))
        {
            missing.Add("A sign-off form is required.");
        }
        if (layout.DeficiencyFormRequired && !service.Images.Any(p => Path.GetFileName(p).Contains(DeficiencyPrefix)))
        {
            missing.Add("A deficiency form is required.");
        }
        var (total, submitted) = OrderEndpoints.RequiredOrders(store, service);
        if (submitted < total)
        {
            missing.Add($"Submitted {submitted} out of {total} required orders.");
        }
        return missing;
    }

    private static bool IsPicture(string path)
    {
        var name = Path.GetFileName(path);
        return !name.Contains(DeficiencyPrefix) && !name.Contains(SignOffPrefix);
    }

    private static string CleanName(string fileName)
    {
        var name = Path.GetFileName(fileName ?? string.Empty).Replace(DeficiencyPrefix, "DF-").Replace(SignOffPrefix, "SOF-");
        // Only characters that stand in an address as they are.
        name = string.Concat(name.Select(c => char.IsAsciiLetterOrDigit(c) || c is '.' or '-' or '_' ? c : '-'));
        return name.Trim('.').Length == 0 ? "upload.jpg" : name;
    }

    private static string UniquePath(string folder, string name)
    {
        var path = Path.Combine(folder, name);
        for (var n = 2; File.Exists(path); n++)
        {
            path = Path.Combine(folder, $"{Path.GetFileNameWithoutExtension(name)}-{n}{Path.GetExtension(name)}");
        }
        return path;
    }

    private static object ReportView(Store store, Service service, ReportLayout layout)
    {
        var job = store.Job(service.JobId);
        var location = store.Location(service.StoreId);
        var report = service.Report;
        var (totalOrders, submittedOrders) = OrderEndpoints.RequiredOrders(store, service);
        return new
        {
            ServiceId = service.Id,
            service.MerchandiserId,
            MerchandiserName = store.Employee(service.MerchandiserId)?.FullName,
            AccountManager = store.Employee(job.AcctManagerId)?.FullName,
            JobId = job.Id,
            Job = job.Description,
            job.JobNumber,
            job.ProductId,
            Product = job.ProductName,
            Retailer = store.Retailer(location.RetailerId).Name,
            job.Fixture,
            location.StoreNumber,
            StoreName = location.Description,
            service.ServiceType,
            service.EarliestDate,
            service.LatestDate,
            service.TimeLimit,
            CompletedDate = report?.CompletedDate,
            Comments = report?.Comments,
            ClientComments = report?.ClientComments,
            TimeIn = report?.TimeIn,
            TimeOut = report?.TimeOut,
            MinHours = job.MinHours,
            BillableHours = report?.BillableHours,
            service.PayrateFlat,
            service.PayratePerHour,
            service.IsSubmitted,
            PhotosUploaded = service.Images.Any(IsPicture),
            SignoffUploaded = service.Images.Any(p => Path.GetFileName(p).Contains(SignOffPrefix)),
            DeficiencyFormUploaded = service.Images.Any(p => Path.GetFileName(p).Contains(DeficiencyPrefix)),
            layout.ReportId,
            layout.NewFormat,
            layout.PhotosRequired,
            layout.SignoffRequired,
            layout.DeficiencyFormRequired,
            layout.ReleaseRequired,
            layout.ClientCommentsLabel,
            Details = layout.Questions.OrderBy(q => q.DisplaySequence).Select(q =>
            {
                var answer = report?.Answers.FirstOrDefault(a => a.DetailId == q.DetailId);
                return new
                {
                    DetailID = q.DetailId,
                    ReportDetailID = service.Id * 1000 + q.DetailId,
                    q.DisplaySequence,
                    QuestionID = q.QuestionId,
                    q.QuestionText,
                    q.DataType,
                    Answer = answer?.Text,
                    Comments = answer?.Comments,
                    q.AllowComments,
                    QuestionListItems = q.Items.Select(i => new
                    {
                        QuestionID = q.QuestionId,
                        i.ItemText,
                        ListItemID = i.ListItemId,
                        FlaggedItemID = i.Flagged ? i.ListItemId : (int?)null
                    })
                };
            }),
            Images = service.Images,
            TotalOrders = totalOrders,
            SubmittedOrders = submittedOrders
        };
    }
}
