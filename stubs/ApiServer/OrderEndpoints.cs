// Orders: the order jobs list, order headers and lines, adding by UPC, submit and unsubmit.
namespace ApiServer;

public static class OrderEndpoints
{
    public sealed class OrderFilter
    {
        public int? MerchandiserId { get; set; }
        public Dictionary<string, bool> SortOptions { get; set; }
        public int PageNumber { get; set; }
        public int PageSize { get; set; }
    }

    public sealed record OrderLineRequest(int OrderId, int ServiceId, int PlanogramId, string Upc, int Quantity, bool IsDelete);

    public sealed record OrderSubmit(int ServiceId, long OrderId, int PlanogramId, bool NoCountNeeded);

    public static (int Total, int Submitted) RequiredOrders(Store store, Service service)
    {
        var job = store.Job(service.JobId);
        if (!job.OrdersRequired || job.PlanogramId == null)
        {
            return (0, 0);
        }
        var submitted = store.Orders.Any(o => o.ServiceId == service.Id && o.PlanogramId == job.PlanogramId && o.IsSubmitted);
        return (1, submitted ? 1 : 0);
    }

    public static void Map(RouteGroupBuilder secured)
    {
        secured.MapPost("orders/jobs", async (HttpContext ctx, Store store) =>
        {
            var filter = await Http.Body<OrderFilter>(ctx) ?? new OrderFilter();
            var caller = ctx.Caller();
            var merchandiserId = filter.MerchandiserId ?? caller.Id;
            if (merchandiserId != caller.Id && !caller.IsManager)
            {
                throw ApiException.Forbidden("You can only see your own order jobs.");
            }
            var services = store.Services
                .Where(s => s.MerchandiserId == merchandiserId && store.Job(s.JobId).PlanogramId != null)
                .OrderBy(s => s.IsSubmitted).ThenBy(s => s.EarliestDate).ThenBy(s => s.Id)
                .ToList();
            var columns = new Dictionary<string, Func<Service, object>>(StringComparer.OrdinalIgnoreCase)
            {
                ["serviceID"] = s => s.Id,
                ["retailerName"] = s => store.Retailer(store.Location(s.StoreId).RetailerId).Name,
                ["storeNumber"] = s => store.Location(s.StoreId).StoreNumber,
                ["earliestDate"] = s => s.EarliestDate,
                ["latestDate"] = s => s.LatestDate,
                ["jobNumber"] = s => store.Job(s.JobId).JobNumber
            };
            var sorted = filter.SortOptions is { Count: > 0 }
                ? Http.Sort(services, filter.SortOptions, columns, "earliestDate")
                : services;
            var jobs = sorted.Select(s => new
            {
                ServiceID = s.Id,
                RetailerName = store.Retailer(store.Location(s.StoreId).RetailerId).Name,
                store.Location(s.StoreId).StoreNumber,
                s.EarliestDate,
                s.LatestDate,
                store.Job(s.JobId).JobNumber,
                MerchandiserId = (int?)s.MerchandiserId,
                Merchandiser = store.Employee(s.MerchandiserId)?.FullName
            });
            return Http.Page(services.Count, jobs, filter.PageNumber, filter.PageSize > 0 ? filter.PageSize : 20);
        });

        secured.MapGet("orders/header", (HttpContext ctx, Store store) =>
        {
            var serviceId = Http.QueryInt(ctx, "serviceId") ?? throw ApiException.BadRequest("serviceId is required.", "serviceId");
            var service = store.RequireService(serviceId, ctx.Caller());
            var job = store.Job(service.JobId);
            var planogram = store.Planogram(job.PlanogramId)
                ?? throw ApiException.NotFound($"Service {serviceId} has no planogram to order from.");
            var order = store.Orders.FirstOrDefault(o => o.ServiceId == serviceId && o.PlanogramId == planogram.Id);
            return new
            {
                OrderId = (long)(order?.Id ?? 0),
                NoOrderNeeded = order == null ? (byte?)null : (byte)(order.NoOrderNeeded ? 1 : 0),
                IsOrderSubmitted = order?.IsSubmitted == true,
                PlanogramId = planogram.Id,
                PlanogramCode = planogram.Code,
                planogram.Category,
                StoreNumber = (int?)store.Location(service.StoreId).StoreNumber,
                JobDescription = job.Description,
                IsServiceSubmitted = (bool?)service.IsSubmitted,
                service.EarliestDate,
                service.LatestDate
            };
        });

        secured.MapGet("orders/detail", (HttpContext ctx, Store store) =>
        {
            var orderId = Http.QueryInt(ctx, "orderId") ?? throw ApiException.BadRequest("orderId is required.", "orderId");
            if (orderId == 0)
            {
                return Results.Ok(Array.Empty<object>());
            }
            var order = RequireOrder(store, orderId, ctx.Caller());
            var planogram = store.Planogram(order.PlanogramId);
            return Results.Ok(order.Lines.Select((line, index) =>
            {
                var product = planogram.Products.First(p => p.Upc == line.Upc);
                return new
                {
                    OrderDetailId = line.Id,
                    OrderId = order.Id,
                    PlanogramLayoutId = product.LayoutId,
                    line.DateEntered,
                    line.EnteredByEmpId,
                    planogram.Category,
                    UPC = line.Upc,
                    product.Title,
                    product.Cost,
                    product.Retail,
                    line.Quantity,
                    Succession = index + 1,
                    product.ItemCode,
                    product.SlotNumber
                };
            }).ToList());
        });

        secured.MapPost("orders", async (HttpContext ctx, Store store) =>
        {
            var body = await Http.RequiredBody<OrderLineRequest>(ctx);
            var service = store.RequireService(body.ServiceId, ctx.Caller());
            var planogram = OpenPlanogram(store, service, body.PlanogramId);
            var upc = body.Upc?.Trim();
            if (string.IsNullOrEmpty(upc))
            {
                throw ApiException.BadRequest("A UPC is required.", "Upc");
            }
            var product = planogram.Products.FirstOrDefault(p => p.Upc.TrimStart('0') == upc.TrimStart('0'))
                ?? throw ApiException.BadRequest($"UPC {upc} is not on planogram {planogram.Code}.", "Upc");
            if (body.Quantity < 1)
            {
                throw ApiException.BadRequest("The quantity must be at least 1.", "Quantity");
            }
            var order = body.OrderId != 0
                ? RequireOrder(store, body.OrderId, ctx.Caller())
                : store.Orders.FirstOrDefault(o => o.ServiceId == service.Id && o.PlanogramId == planogram.Id);
            if (order != null && (order.ServiceId != service.Id || order.PlanogramId != planogram.Id))
            {
                throw ApiException.BadRequest($"Order {order.Id} belongs to another service or planogram.", "OrderId");
            }
            if (order?.IsSubmitted == true)
            {
                throw ApiException.BadRequest($"Order {order.Id} is already submitted.", "OrderId");
            }
            var line = order?.Lines.FirstOrDefault(l => l.Upc == product.Upc);
            if (body.IsDelete)
            {
                if (line == null)
                {
                    throw ApiException.BadRequest($"UPC {upc} is not on this order.", "Upc");
                }
                order.Lines.Remove(line);
                return Results.Ok(new { OrderId = order.Id });
            }
            if (order == null)
            {
                order = new Order { Id = Store.NextId(store.Orders.Select(o => o.Id)), ServiceId = service.Id, PlanogramId = planogram.Id };
                store.Orders.Add(order);
            }
            if (line == null)
            {
                line = new OrderLine { Id = NextLineId(store), Upc = product.Upc };
                order.Lines.Add(line);
            }
            line.Quantity = body.Quantity;
            line.EnteredByEmpId = ctx.Caller().Id;
            line.DateEntered = Clock.Now;
            return Results.Ok(new { OrderId = order.Id });
        });

        secured.MapPost("orders/submit", async (HttpContext ctx, Store store) =>
        {
            var body = await Http.RequiredBody<OrderSubmit>(ctx);
            var service = store.RequireService(body.ServiceId, ctx.Caller());
            var planogram = OpenPlanogram(store, service, body.PlanogramId);
            var order = body.OrderId != 0
                ? RequireOrder(store, (int)body.OrderId, ctx.Caller())
                : store.Orders.FirstOrDefault(o => o.ServiceId == service.Id && o.PlanogramId == planogram.Id);
            if (order == null && body.NoCountNeeded)
            {
                order = new Order { Id = Store.NextId(store.Orders.Select(o => o.Id)), ServiceId = service.Id, PlanogramId = planogram.Id };
                store.Orders.Add(order);
            }
            if (order == null || (order.Lines.Count == 0 && !body.NoCountNeeded))
            {
                throw ApiException.BadRequest("The order has no lines; mark it as no count needed to submit it empty.", "OrderId");
            }
            if (order.IsSubmitted)
            {
                throw ApiException.BadRequest($"Order {order.Id} is already submitted.", "OrderId");
            }
            order.IsSubmitted = true;
            order.NoOrderNeeded = body.NoCountNeeded;
            return Results.NoContent();
        });

        secured.MapPost("orders/{orderId:int}/submit", (int orderId, HttpContext ctx, Store store) =>
        {
            var order = RequireOrder(store, orderId, ctx.Caller());
            if (!order.IsSubmitted)
            {
                throw ApiException.BadRequest($"Order {orderId} is not submitted.", "OrderId");
            }
            if (store.Service(order.ServiceId).IsSubmitted)
            {
                throw ApiException.BadRequest($"The report of service {order.ServiceId} is submitted; its order cannot change.", "OrderId");
            }
            order.IsSubmitted = false;
            return Results.NoContent();
        });
    }

    private static Planogram OpenPlanogram(Store store, Service service, int planogramId)
    {
        var planogram = store.Planogram(store.Job(service.JobId).PlanogramId)
            ?? throw ApiException.BadRequest($"Service {service.Id} has no planogram to order from.", "ServiceId");
        if (planogramId != 0 && planogramId != planogram.Id)
        {
            throw ApiException.BadRequest($"Planogram {planogramId} is not the planogram of service {service.Id}.", "PlanogramId");
        }
        if (service.IsSubmitted)
        {
            throw ApiException.BadRequest($"The report of service {service.Id} is submitted; its order cannot change.", "ServiceId");
        }
        return planogram;
    }

    private static Order RequireOrder(Store store, int orderId, Employee caller)
    {
        var order = store.Orders.FirstOrDefault(o => o.Id == orderId) ?? throw ApiException.NotFound($"Order {orderId} was not found.");
        store.RequireService(order.ServiceId, caller);
        return order;
    }

    private static long NextLineId(Store store) =>
        store.Orders.SelectMany(o => o.Lines).Select(l => l.Id).DefaultIfEmpty(0).Max() + 1;
}
