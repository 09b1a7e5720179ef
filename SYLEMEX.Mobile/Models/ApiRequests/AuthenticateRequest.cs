/*
 * Carries an employee code and password for an authentication request.
 */
namespace SYLEMEX.Mobile.Models.ApiRequests
{
    public class AuthenticateRequest
    {
        public string EmployeeCode { get; set; }
        public string Password { get; set; }
    }
}
