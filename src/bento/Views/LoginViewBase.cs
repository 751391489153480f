/*
 * Runs browser login or registration with an OAuth 2.0 authorization code. A button click tracks
 * an analytics event, shows the LoginViewModel dimmer and starts the flow. The flow opens the
 * login page through WebAuthenticator, posts the returned code to the token endpoint and hands the
 * access token to Controller.Instance.OAuth2LogPlayerIn. Every outcome ends in OnTokenReceived or
 * OnAuthError, and both hide the dimmer again.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Authentication;
using PeltaNor;
using System.Net.Http;
using System.Collections.Specialized;
using PeltaNor.Analytics;
using Segment.Serialization;
using System.Web;
using System.Collections.Generic;
using PeltaNor.Models;

namespace bento.Views
{
    public abstract class LoginViewBase : ContentView
    {
        /// <summary>
        /// Sentinel code for a closed browser. OnAuthError treats it as a cancellation and neither
        /// tracks nor forwards it.
        /// </summary>
        private const int USERCANCELLEDERROR = -999;

        private static Logger Logger = LogManager.GetLogger("LoginViewBase");

        public abstract Button LoginButton { get; }
        public abstract Button CreateButton { get; }

        /// <summary>
        /// These handlers cast BindingContext to LoginViewModel, so the view must be bound to one
        /// when they run, or the property set throws.
        /// </summary>
        protected void OnLoginClicked(object sender, EventArgs eventArgs)
        {
            Logger.Debug("Login Button clicked");
            // Sets SkipIAPReceipt to 0 on each login click. OnCreateClicked leaves it unchanged.
            PlayerPrefs.SetInt("SkipIAPReceipt", 0);

            // UserName is sent empty, and the button's current text is recorded as it is shown.
            JsonObject props = new()
            {
                [SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.UserName]] = "",
                [SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.GameName]] = global::PeltaNor.Application.ProductName,
                [SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.TextOfButtonOrLink]] = LoginButton.Text,
                [SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.PageOrScreen]] = "login",
            };

            SegmentAPI.Instance.Track(Actions.LoginSelected, props);

            ((LoginViewModel)BindingContext).DimmerVisible = true;

            // The flow is async void and returns here at its first await. The dimmer therefore
            // stays up while the browser is open, and the flow's own callbacks hide it later.
            StartWebAuthenticationFlow();
        }

        protected void OnCreateClicked(object sender, EventArgs e)
        {
            Logger.Debug("Create Button clicked");

            JsonObject props = new()
            {
                [SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.UserName]] = "",
                [SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.GameName]] = global::PeltaNor.Application.ProductName,
                [SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.TextOfButtonOrLink]] = CreateButton.Text,
                [SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.PageOrScreen]] = "login",
            };
            SegmentAPI.Instance.Track(Actions.RegistrationSelected, props);

            ((LoginViewModel)BindingContext).DimmerVisible = true;

            // Same flow with register set, so the login URL carries prompt=register instead of
            // prompt=login.
            StartWebAuthenticationFlow(true);
        }

        /// <summary>
        /// Every exception in the body is caught below. This matters because an async void method
        /// has no task to carry a fault back to the click handler.
        /// </summary>
        private async void StartWebAuthenticationFlow(bool register = false)
        {
            Logger.Debug("Starting Web Authentication flow");

            try
            {
                UriBuilder builder = new(QuameVexAPIConfig.loginURL);
                // ParseQueryString keeps any parameters already in loginURL, and Add appends the
                // new ones after them.
                NameValueCollection query = HttpUtility.ParseQueryString(builder.Query);
                query.Add("client_id", QuameVexAPIConfig.clientId);
                query.Add("redirect_uri", QuameVexAPIConfig.redirectURL);
                query.Add("response_type", "code");
                query.Add("mode", "bento");
                if (register)
                {
                    query.Add("prompt", "register");
                }
                else
                {
                    query.Add("prompt", "login");
                }

                builder.Query = query.ToString();
                Uri webAuthUri = builder.Uri;
                Uri callbackUri = new(QuameVexAPIConfig.redirectURL + "://" + "auth");

                var authRes = await WebAuthenticator.Default.AuthenticateAsync(new WebAuthenticatorOptions()
                {
                    Url = webAuthUri,
                    CallbackUrl = callbackUri,
                    PrefersEphemeralWebBrowserSession = true
                });

                // Use authorization code and redirect URI to request access token from /token endpoint

                if (!authRes.Properties.TryGetValue("code", out string authorizationCode))
                {
                    // A result without a code lands in the general catch and is reported as error
                    // code 0.
                    throw new UnauthorizedAccessException();
                }

                Logger.Debug("... decoding token");
                using (var client = new HttpClient())
                {
                    // auth/v1/token resolves against apiURL by standard Uri rules, so apiURL needs
                    // a trailing slash to keep its last path segment.
                    client.BaseAddress = new Uri(QuameVexAPIConfig.apiURL);
                    HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, "auth/v1/token");

                    message.Content = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("code", authorizationCode),
                        new KeyValuePair<string, string>("redirect_uri", QuameVexAPIConfig.redirectURL),
                        new KeyValuePair<string, string>("grant_type", "authorization_code"),
                        new KeyValuePair<string, string>("client_id", QuameVexAPIConfig.clientId),
                    });

                    HttpResponseMessage response = await client.SendAsync(message);
                    var responseString = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        // A non-success reply passes the HTTP status as the code, for example 401,
                        // and the response body as the message, then stops.
                        OnAuthError((long)response.StatusCode, responseString);
                        return;
                    }

                    // Only access_token is used from the parsed body. An exception while parsing,
                    // or inside OnTokenReceived, falls to the general catch.
                    OnTokenReceived(JsonUtility.FromJson<RefreshTokenResponse>(responseString).access_token);
                }


            }
            catch (TaskCanceledException ex) when (ex.InnerException is not TimeoutException)
            {
                // This catches a browser closed by the user; an HttpClient timeout, the same exception
                // type around a TimeoutException, is reported below as any other failure.
                Logger.Error(ex, "Error while processing auth");
                // With the sentinel, OnAuthError only hides the dimmer and logs the cancellation.
                OnAuthError(USERCANCELLEDERROR, "cancel");
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error while processing auth");
                // Any other failure, such as a missing code or a network error, reports code 0
                // with the message cancel, which OnAuthError tracks and forwards.
                OnAuthError(0, "cancel");
            }
        }

        /// <summary>
        /// The argument is the access token of the token-endpoint response. The dimmer is hidden only after
        /// OAuth2LogPlayerIn returns.
        /// </summary>
        protected void OnTokenReceived(string accessToken)
        {
            Logger.Debug("Token received");
            // If this call throws during the flow, the dimmer line is skipped and the general
            // catch's OnAuthError call hides the dimmer instead.
            Controller.Instance.OAuth2LogPlayerIn<JwtPayload>(accessToken);
            ((LoginViewModel)BindingContext).DimmerVisible = false;
        }

        /// <summary>
        /// Only logs and hides the dimmer. No method in this class calls it.
        /// </summary>
        protected void OnRefreshTokenReceived(string accessToken)
        {
            Logger.Debug("Refresh token received");
            ((LoginViewModel)BindingContext).DimmerVisible = false;
        }

        /// <summary>
        /// Hides the dimmer on every call. For any code other than the sentinel, it tracks
        /// ApplicationErrored with the code as the ErrorId string (401 becomes "401") and then
        /// passes the code and message to Controller.Instance.OAuth2LoginError.
        /// </summary>
        public void OnAuthError(long errorCode, string errorMessage)
        {
            ((LoginViewModel)BindingContext).DimmerVisible = false;
            if (errorCode != USERCANCELLEDERROR)
            {
                Logger.Debug("Error happened on auth: {0} {1}", errorCode, errorMessage);
                JsonObject errorProps = new()
                {
                    { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.UserName],  ""},
                    { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.GameName],  global::PeltaNor.Application.ProductName },
                    { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.ErrorId],  errorCode.ToString() },
                };
                SegmentAPI.Instance.Track(Actions.ApplicationErrored, errorProps);
                Controller.Instance.OAuth2LoginError(errorCode, errorMessage);
            }
            else
            {
                Logger.Debug("User cancelled login");
            }
        }

        /// <summary>
        /// Tracks the same ApplicationErrored properties as OnAuthError for every code, with no
        /// cancel check and no controller call.
        /// </summary>
        public void OnRefreshError(long errorCode, string errorMessage)
        {
            ((LoginViewModel)BindingContext).DimmerVisible = false;
            Logger.Debug("Error happened on refresh token: {0} {1}", errorCode, errorMessage);
            JsonObject errorProps = new()
            {
                { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.UserName],  "" },
                { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.GameName],  global::PeltaNor.Application.ProductName },
                { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.ErrorId],  errorCode.ToString() },
            };
            SegmentAPI.Instance.Track(Actions.ApplicationErrored, errorProps);
        }
    }
}
