/*
 * Holds what an authentication call returns: an access token, a refresh token and the User record,
 * plus the inherited status fields.
 */
using SYLEMEX.Mobile.Models.Domain;

namespace SYLEMEX.Mobile.Models.ApiResponses
{
    public class AuthenticateResponse : ApiResponseBase
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
        public User User { get; set; }
    }
}
