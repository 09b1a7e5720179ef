/*
 * Holds one API endpoint per environment plus a security code, and GetEndpoint returns the
 * endpoint for an EnvironmentModes value.
 */
using System;

namespace SYLEMEX.Mobile.Configuration
{
    public class AppSettings
    {
        public string ApiEndpointDEV { get; set; }

        public string ApiEndpointUAT { get; set; }

        public string ApiEndpointPROD { get; set; }

        public string SecurityCode { get; set; }

        public string GetEndpoint(EnvironmentModes mode)
        {
            switch (mode)
            {
                case EnvironmentModes.DEV:
                    return ApiEndpointDEV;

                case EnvironmentModes.UAT:
                    return ApiEndpointUAT;

                case EnvironmentModes.PRODUCTION:
                    return ApiEndpointPROD;

                default:
                    // Any value outside the three named modes, such as a cast 0, throws here.
                    throw new ArgumentOutOfRangeException(nameof(mode), mode, null);
            }
        }
    }
    /// <summary>
    /// Values start at 1, so default(EnvironmentModes), which is 0, has no name and GetEndpoint
    /// throws for it.
    /// </summary>
    public enum EnvironmentModes
    {
        PRODUCTION = 1,
        UAT = 2,
        DEV = 3
    }
}
