/*
 * Describes one miscellaneous charge type: its name, flags for GST, employee invoicing, customer
 * billing and inactivity, and audit fields recording who entered and modified it and when, by ID
 * and by name; MiscChargeTypeResponseModel returns a list of them.
 */
using System;
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.MiscCharge
{
    public class MiscChargeTypeModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool IsGSTApplicable { get; set; }
        public bool IsEmployeeInvoicing { get; set; }
        public bool IsCustomerBilling { get; set; }
        public bool IsInactive { get; set; }
        public DateTime DateEntered { get; set; }
        public int EnteredByEmpId { get; set; }
        public DateTime DateModified { get; set; }
        public int ModifiedByEmpId { get; set; }
        public string EnteredByEmp { get; set; }
        public string ModifiedByEmp { get; set; }
    }

    public class MiscChargeTypeResponseModel: ApiResponseBase
    {
        public IEnumerable<MiscChargeTypeModel> MiscChargeTypes { get; set; }
    }
}
