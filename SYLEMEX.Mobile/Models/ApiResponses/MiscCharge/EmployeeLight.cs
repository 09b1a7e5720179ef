/*
 * A minimal employee record, plus a response that lists such records as merchandisers.
 */
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.MiscCharge
{
    public class EmployeeLight
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        /// <summary>
        /// Rebuilt on every read as last name, comma, first name; "Last" and "First" give "Last,
        /// First", and a null part concatenates as empty.
        /// </summary>
        public string Name
        {
            get { return LastName + ", " + FirstName; }
        }
        public string Email { get; set; }
    }

    public class EmployeeLightResponseModel : ApiResponseBase
    {
        public IEnumerable<EmployeeLight> Merchandisers { get; set; }
    }
}
