using System;

namespace PeltaNor
{
    /// <summary>
    /// Settings of the account web API and its sign-in. By default they point at the account server of this
    /// machine (127.0.0.1:8480); the environment variables named below change them for a run.
    /// </summary>
    public static class QuameVexAPIConfig
    {
        /// <summary>
        /// Base URL of the web API (BENTO_API_URL); request paths are relative to it.
        /// </summary>
        public static string apiURL = Setting("BENTO_API_URL", "http://127.0.0.1:8480/");

        /// <summary>
        /// OAuth authorize page the sign-in opens in the browser (BENTO_LOGIN_URL).
        /// </summary>
        public static string loginURL = Setting("BENTO_LOGIN_URL", "http://127.0.0.1:8480/auth/v1/authorize");

        /// <summary>
        /// OAuth client id of this app (BENTO_CLIENT_ID).
        /// </summary>
        public static string clientId = Setting("BENTO_CLIENT_ID", "bento-android");

        /// <summary>
        /// The bare scheme of the sign-in redirect: "SCHEME://auth" is the callback URI, which only the app's
        /// WebAuthenticationCallbackActivity takes.
        /// </summary>
        public static string redirectURL = bento.WebAuthenticationCallbackActivity.CALLBACK_SCHEME;

        /// <summary>
        /// Store product id of the subscription sold in the app (BENTO_SUBSCRIPTION_ID).
        /// </summary>
        public static string subscriptionId = Setting("BENTO_SUBSCRIPTION_ID", "fan_pack_monthly");

        private static string Setting(string variable, string defaultValue)
        {
            var value = Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrWhiteSpace(value) ? defaultValue : value;
        }
    }
}
