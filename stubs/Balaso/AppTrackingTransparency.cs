// Stand-in for Balaso's AppTrackingTransparency plugin (iOS tracking permission): this device has no such service, so no request is ever answered.
using System;

namespace Balaso
{
    public static class AppTrackingTransparency
    {
        public enum AuthorizationStatus { }

        public static event Action<AuthorizationStatus> OnAuthorizationRequestDone;
    }
}
