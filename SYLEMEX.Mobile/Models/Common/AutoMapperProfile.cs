/*
 * Registers AutoMapper mappings between API models and domain models. The first four pairs are
 * mapped in both directions. The last mapping goes one way and splits an invoice's details into
 * two lists.
 */
using AutoMapper;
using SYLEMEX.Mobile.Models.ApiRequests.ServiceReport;
using SYLEMEX.Mobile.Models.ApiResponses.MiscCharge;
using SYLEMEX.Mobile.Models.ApiResponses.PreliminaryInvoice;
using SYLEMEX.Mobile.Models.ApiResponses.Schedule;
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using SYLEMEX.Mobile.Models.Domain;
using System.Linq;

namespace SYLEMEX.Mobile.Models.Common
{
    public class AutoMapperProfile : Profile
    {
        public AutoMapperProfile()
        {
            CreateMap<ServiceConfirmationResponse, ServiceConfirmation>();
            CreateMap<ServiceConfirmation, ServiceConfirmationResponse>();
            CreateMap<SaveServiceReport, ServiceReport>();
            CreateMap<ServiceReport, SaveServiceReport>();
            CreateMap<SaveServiceReportDetail, ServiceReportDetail>();
            CreateMap<ServiceReportDetail, SaveServiceReportDetail>();
            CreateMap<MiscChargeServiceModel, MiscChargeView>()
                .ReverseMap();

            // A detail with a positive MiscChargeID goes to Miscellaneous, and one with a null or
            // zero id goes to Billable. A negative id matches neither filter. For example, ids 3,
            // null and 0 give one Miscellaneous entry and two Billable entries.
            CreateMap<MerchandiserInvoiceFull, MerchandiserInvoiceFullSeperated>()
                .ForMember(dest => dest.Miscellaneous, opt =>
                    opt.MapFrom(src => src.Details.Where(x => x.MiscChargeID > 0)))
                .ForMember(dest => dest.Billable, opt =>
                    opt.MapFrom(src => src.Details.Where(x => x.MiscChargeID == null || x.MiscChargeID == 0)));
        }
    }
}
