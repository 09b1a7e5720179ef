/*
 * Approval states with fixed values. AllCharges (-1) and AllApproved (4) sit outside the
 * individual states 0 to 3.
 */
namespace SYLEMEX.Mobile.Models.ApiResponses.Enum
{
    public enum ApprovalStatus
    {
        AllCharges = -1,
        NotApprovedYet = 0,
        ApprovedAutomatically = 1,
        ApprovedByManager = 2,
        RejectedByManager = 3,
        AllApproved = 4
    }
}
