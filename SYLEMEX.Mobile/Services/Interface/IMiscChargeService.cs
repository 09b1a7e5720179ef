/*
 * Contract for miscellaneous charges: rates, types, list items, merchandisers, recent services,
 * and creating, editing, fetching and deleting a charge.
 */
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.MiscCharge;
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using SYLEMEX.Mobile.Models.Common;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SYLEMEX.Mobile.Services.Interface
{
    public interface IMiscChargeService
    {
        /// <summary>
        /// Both filters have defaults, so callers pass only the ones they need.
        /// </summary>
        Task<MiscChargeRatesResponseModel> GetRates(IEnumerable<int> jobIds = null, int? employeeId = null);

        Task<MiscChargeServiceResponseModel> GetMiscChargeById(int id);

        Task<MiscChargeServiceResponseModel> EditCharge(int chargeId, MiscChargeServiceModel miscCharge);

        Task<MiscChargeServiceResponseModel> CreateCharge(MiscChargeServiceModel miscCharge);

        Task<ApiResponseBase> DeleteCharge(int chargeId);

        Task<MiscChargeTypeResponseModel> GetMiscChargeTypes(bool includeInactive = false);

        /// <summary>
        /// All three ids are optional and may be combined.
        /// </summary>
        Task<CompletedServicesResponseModel> GetRecentServices(int? merchandiserId = null, int? chargeId = null, int? miscChargeId = null);

        /// <summary>
        /// Callers that omit listId get the default shown in the signature.
        /// </summary>
        Task<SystemListItemResponseModel> GetListItems(string listId = "MTRTYP", bool includeInactive = false);

        Task<EmployeeLightResponseModel> GetMerchandisers();
    }
}
