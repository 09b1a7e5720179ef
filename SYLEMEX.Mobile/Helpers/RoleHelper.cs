/*
 * Reports whether the app's current role, App.Role, is one of the given roles.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYLEMEX.Mobile.Helpers
{
    public class RoleHelper
    {
        public static bool IsInRole(IEnumerable<string> roles)
        {
            return roles.Contains(App.Role);
        }

    }
}
