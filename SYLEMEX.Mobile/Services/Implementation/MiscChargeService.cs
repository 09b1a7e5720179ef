/*
 * Wraps the misc-charge, charge-type, recent-service, system-list and merchandiser endpoints of
 * the backend for the mobile app. Every method builds a relative route and passes it to the shared
 * request service, together with a verb and body where needed. When the response succeeds, the
 * method deserializes the JSON payload with Newtonsoft.Json. Each result pairs that payload with
 * the status code and error message, so callers check StatusCode or ErrorMessage instead of
 * catching exceptions. On failure the payload property is left null, and no state is kept between
 * calls.
 */
using SYLEMEX.Mobile.Models.ApiResponses;
using SYLEMEX.Mobile.Models.ApiResponses.MiscCharge;
using SYLEMEX.Mobile.Models.ApiResponses.Service;
using SYLEMEX.Mobile.Models.Common;
using SYLEMEX.Mobile.Services.Interface;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Services.Implementation
{
    public class MiscChargeService : IMiscChargeService
    {
        /// <summary>
        /// Resolved from the Xamarin.Forms DependencyService on every access rather than cached, so
        /// the registration must exist before any method here runs.
        /// </summary>
        private IRequestService RequestService => DependencyService.Get<IRequestService>();

        public async Task<MiscChargeRatesResponseModel> GetRates(IEnumerable<int> jobIds = null, int? employeeId = null)
        {
            // Collects the query string as key=value pairs, each followed by '&'. For example,
            // employeeId 5 and jobIds {3, 8} give employeeId=5&jobIds=3&jobIds=8&, with the
            // trailing '&' left in place. With no filters the route ends in a bare '?'.
            StringBuilder sb = new StringBuilder();

            if (employeeId != null)
            {
                // nameof yields the literal parameter name, so renaming the parameter also renames
                // the query key the server receives.
                sb.Append($"{nameof(employeeId)}={employeeId.Value}&");
            }

            if (jobIds != null)
            {
                foreach (int id in jobIds)
                {
                    // Job ids are sent as a repeated jobIds key, one pair per id, rather than as a
                    // comma list; an empty sequence adds nothing.
                    sb.Append($"jobIds={id}&");
                }
            }

            ResponseObject response = await RequestService.SendRequest($"MiscCharges/rates?{sb}");

            MiscChargeRates rates = null;
            // Rates are parsed only from a successful response; otherwise Rates stays null and the
            // status and message explain why.
            if (response.IsSuccess)
            {
                rates = JsonConvert.DeserializeObject<MiscChargeRates>(response.Data);
            }

            return new MiscChargeRatesResponseModel()
            {
                Rates = rates,
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }


        public async Task<MiscChargeServiceResponseModel> GetMiscChargeById(int id)
        {
            ResponseObject response = await RequestService.SendRequest($"miscCharges/{id}");

            MiscChargeServiceModel charge = null;
            if (response.IsSuccess)
            {
                charge = JsonConvert.DeserializeObject<MiscChargeServiceModel>(response.Data);
            }

            return new MiscChargeServiceResponseModel()
            {
                MiscCharge = charge,
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }

        public async Task<MiscChargeServiceResponseModel> EditCharge(int chargeId, MiscChargeServiceModel miscCharge)
        {
            // Sends the model as the PUT body to the charge's own route and returns the charge
            // parsed from the response, not the passed-in instance.
            ResponseObject response = await RequestService.SendRequest($"miscCharges/{chargeId}", RequestType.Put, miscCharge);

            MiscChargeServiceModel charge = null;
            if (response.IsSuccess)
            {
                charge = JsonConvert.DeserializeObject<MiscChargeServiceModel>(response.Data);
            }

            return new MiscChargeServiceResponseModel()
            {
                MiscCharge = charge,
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }

        public async Task<MiscChargeServiceResponseModel> CreateCharge(MiscChargeServiceModel miscCharge)
        {
            // A POST to the collection route creates the charge; the returned charge is parsed
            // from the response body rather than taken from the argument.
            ResponseObject response = await RequestService.SendRequest("miscCharges", RequestType.Post, miscCharge);

            MiscChargeServiceModel charge = null;
            if (response.IsSuccess)
            {
                charge = JsonConvert.DeserializeObject<MiscChargeServiceModel>(response.Data);
            }

            return new MiscChargeServiceResponseModel()
            {
                MiscCharge = charge,
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }

        public async Task<ApiResponseBase> DeleteCharge(int chargeId)
        {
            // Delete has no payload to parse, so only the status and error message are returned.
            ResponseObject response = await RequestService.SendRequest($"miscCharges/{chargeId}", RequestType.Delete);

            return new ApiResponseBase()
            {
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }

        public async Task<MiscChargeTypeResponseModel> GetMiscChargeTypes(bool includeInactive = false)
        {
            // The bool is interpolated with its default formatting, so the query reads
            // includeInactive=True or includeInactive=False.
            ResponseObject response = await RequestService.SendRequest($"miscChargeTypes?includeInactive={includeInactive}");

            IEnumerable<MiscChargeTypeModel> types = null;
            if (response.IsSuccess)
            {
                types = JsonConvert.DeserializeObject<IEnumerable<MiscChargeTypeModel>>(response.Data);
            }

            return new MiscChargeTypeResponseModel()
            {
                MiscChargeTypes = types,
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }

        /// <summary>
        /// Any mix of the three ids may be given, and each non-null one becomes a query pair named
        /// after its parameter. For example, merchandiserId 4 and miscChargeId 9 give
        /// completedServices/recent?merchandiserId=4&amp;miscChargeId=9&amp;.
        /// </summary>
        public async Task<CompletedServicesResponseModel> GetRecentServices(int? merchandiserId = null, int? chargeId = null, int? miscChargeId = null)
        {
            StringBuilder sb = new StringBuilder();

            if (merchandiserId != null)
            {
                sb.Append($"{nameof(merchandiserId)}={merchandiserId.Value}&");
            }
            if (chargeId != null)
            {
                sb.Append($"{nameof(chargeId)}={chargeId.Value}&");
            }
            if (miscChargeId != null)
            {
                sb.Append($"{nameof(miscChargeId)}={miscChargeId.Value}&");
            }

            ResponseObject response = await RequestService.SendRequest($"completedServices/recent?{sb}");

            IEnumerable<CompletedServicesModel> completedServices = null;
            if (response.IsSuccess)
            {
                completedServices = JsonConvert.DeserializeObject<IEnumerable<CompletedServicesModel>>(response.Data);
            }

            return new CompletedServicesResponseModel()
            {
                CompletedServices = completedServices,
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }

        /// <summary>
        /// Without arguments this requests the default list id from the signature with inactive
        /// items excluded; listId is inserted into the path as given, without escaping.
        /// </summary>
        public async Task<SystemListItemResponseModel> GetListItems(string listId = "MTRTYP", bool includeInactive = false)
        {
            ResponseObject response = await RequestService.SendRequest($"systemLists/{listId}/items?includeInactive={includeInactive}");

            IEnumerable<SystemListItem> items = null;
            if (response.IsSuccess)
            {
                items = JsonConvert.DeserializeObject<IEnumerable<SystemListItem>>(response.Data);
            }

            return new SystemListItemResponseModel()
            {
                SystemListItems = items,
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }
    
        public async Task<EmployeeLightResponseModel> GetMerchandisers()
        {
            ResponseObject response = await RequestService.SendRequest("employees/merchandisers", RequestType.Get);

            IEnumerable<EmployeeLight> merchandisers = null;
            if (response.IsSuccess)
            {
                merchandisers = JsonConvert.DeserializeObject<IEnumerable<EmployeeLight>>(response.Data);
            }

            return new EmployeeLightResponseModel()
            {
                Merchandisers = merchandisers,
                StatusCode = response.StatusCode,
                ErrorMessage = response.ErrorMessage
            };
        }
    }
}
