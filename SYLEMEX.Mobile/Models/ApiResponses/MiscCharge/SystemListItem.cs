/*
 * One entry in a system list, grouped by a string ListId, with a value, an item code and an
 * inactive flag; SystemListItemResponseModel returns a sequence of these entries.
 */
using System.Collections.Generic;

namespace SYLEMEX.Mobile.Models.ApiResponses.MiscCharge
{
    public class SystemListItem
    {
        public int Id { get; set; }
        public string ListId { get; set; }
        public string Value { get; set; }
        public bool Inactive { get; set; }
        public string ItemCode { get; set; }
    }

    public class SystemListItemResponseModel : ApiResponseBase
    {
        public IEnumerable<SystemListItem> SystemListItems { get; set; }
    }
}
