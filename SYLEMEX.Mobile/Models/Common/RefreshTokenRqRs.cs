/*
 * Holds an access token and refresh token pair, the same two fields that AuthenticateResponse
 * carries.
 */
namespace SYLEMEX.Mobile.Models.Common
{
    public class RefreshTokenRqRs
    {
        public string Token { get; set; }
        public string RefreshToken { get; set; }
    }

}
