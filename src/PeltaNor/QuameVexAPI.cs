// The Controller and the account menu know this client as CRArcadeAPI: the same class under both names.
global using CRArcadeAPI = PeltaNor.QuameVexAPI;
global using CRArcadeAPIConfig = PeltaNor.QuameVexAPIConfig;

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using bento.Models;
using Microsoft.Maui.Dispatching;
using PeltaNor.Models;
using Plugin.InAppBilling;
using Segment.Serialization;
using Logger = bento.Logger;
using LogManager = bento.LogManager;

namespace PeltaNor
{
    /// <summary>
    /// Client of the account web API (QuameVexAPIConfig.apiURL). Each request reports its start through
    /// OnRequestStarted, then its outcome as a filled-in UnityWebRequest: to the callback given, or, for the
    /// benefits, through OnResponseComplete, never both. Both are raised on the UI thread the request was made
    /// from.
    /// </summary>
    public class QuameVexAPI
    {
        private static Logger Logger = LogManager.GetLogger("QuameVexAPI");

        private static readonly Lazy<QuameVexAPI> Lazy = new Lazy<QuameVexAPI>(() => new QuameVexAPI());

        public static QuameVexAPI Instance { get { return Lazy.Value; } }

        /// <summary>
        /// Store names the server may give as a benefit's source, written without case, spaces, '-' or '_'.
        /// </summary>
        private static readonly Dictionary<string, SourceIds> SourceNames = new Dictionary<string, SourceIds>
        {
            { "googleplay", SourceIds.googlePlay },
            { "google", SourceIds.googlePlay },
            { "android", SourceIds.googlePlay },
            { "itunes", SourceIds.itunes },
            { "apple", SourceIds.itunes },
            { "ios", SourceIds.itunes },
            { "appstore", SourceIds.appStore },
            { "roku", SourceIds.roku },
            { "altpayments", SourceIds.altPayments },
            { "web", SourceIds.altPayments },
            { "vrv", SourceIds.vrv },
        };

        /// <summary>
        /// Seconds a request may take before it ends as a connection error.
        /// </summary>
        public int timeout = 30;

        public event Action OnRequestStarted;

        public event Action<EventIds, UnityWebRequest> OnResponseComplete;

        private QuameVexAPI()
        {
        }

        /// <summary>
        /// Asks the benefits of the account; the answer comes through OnResponseComplete.
        /// </summary>
        public void GetAccountBenefits(string accountId, string accessToken)
        {
            Logger.Debug("Getting account benefits of {0}", accountId);
            Send(EventIds.GetAccountBenefits, HttpMethod.Get, "subs/v1/subscriptions/" + Uri.EscapeDataString(accountId ?? "") + "/benefits",
                null, accessToken, (eventId, request) => OnResponseComplete?.Invoke(eventId, request));
        }

        /// <summary>
        /// Posts the form (form-urlencoded) to the path under the API's base URL, with the bearer token unless it is
        /// empty, and gives the answer to the callback only.
        /// </summary>
        public void MakePostRequest(EventIds eventId, string relPath, Dictionary<string, string> form, string bearerToken, Action<EventIds, UnityWebRequest> callback)
        {
            Logger.Debug("Posting {0} for event {1}", relPath, eventId);
            Send(eventId, HttpMethod.Post, relPath, new FormUrlEncodedContent(form ?? new Dictionary<string, string>()), bearerToken, callback);
        }

        /// <summary>
        /// Tells the server about a store purchase of the signed-in account (package, product and purchase token),
        /// so that the account gets its benefits; the answer goes to done as VerifyPurchase.
        /// </summary>
        public void AssociatePurchase(InAppBillingPurchase purchase, string accessToken, Action<EventIds, UnityWebRequest> done)
        {
            var payload = new GooglePlayPayload
            {
                packageName = Application.Identifier,
                productId = purchase.ProductId,
                purchaseToken = purchase.PurchaseToken
            };
            Logger.Debug("Associating purchase {0} with the account", purchase.ProductId);
            Send(EventIds.VerifyPurchase, HttpMethod.Post, "subs/v1/purchases/google",
                new StringContent(JsonUtility.ToJson(payload), Encoding.UTF8, "application/json"), accessToken, done);
        }

        /// <summary>
        /// The store a benefit came from, by the server's name for it; a name it does not know is unknown.
        /// </summary>
        public SourceIds SourceIdForName(string source)
        {
            var key = (source ?? "").Replace("_", "").Replace("-", "").Replace(" ", "").ToLowerInvariant();
            return SourceNames.TryGetValue(key, out var sourceId) ? sourceId : SourceIds.unknown;
        }

        /// <summary>
        /// Forgets the cached login (IV, token and ids).
        /// </summary>
        public static void ClearPlayerPrefs()
        {
            Logger.Debug("Clearing the cached login");
            PlayerPrefs.DeleteKey(Enum.GetName(typeof(DataKeys), DataKeys.IV));
            PlayerPrefs.DeleteKey(Enum.GetName(typeof(DataKeys), DataKeys.AccessToken));
            PlayerPrefs.DeleteKey(Enum.GetName(typeof(DataKeys), DataKeys.AccountId));
            PlayerPrefs.DeleteKey(Enum.GetName(typeof(DataKeys), DataKeys.ETPId));
        }

        private async void Send(EventIds eventId, HttpMethod method, string relPath, HttpContent content, string bearerToken,
            Action<EventIds, UnityWebRequest> callback)
        {
            var dispatcher = Dispatcher.GetForCurrentThread() ?? Microsoft.Maui.Controls.Application.Current?.Dispatcher;
            OnRequestStarted?.Invoke();

            var request = new UnityWebRequest { timeout = timeout };
            await Fill(request, method, new Uri(new Uri(QuameVexAPIConfig.apiURL), relPath), content, bearerToken).ConfigureAwait(false);
            Logger.Debug("Response for event {0}: {1} {2} {3}", eventId, request.result, request.responseCode, request.error);

            Action deliver = () => callback?.Invoke(eventId, request);
            if (dispatcher != null)
            {
                dispatcher.Dispatch(deliver);
            }
            else
            {
                deliver();
            }
        }

        /// <summary>
        /// Sends the request and fills in what it got: Success, ProtocolError (HTTP status of 400 or more),
        /// ConnectionError (no answer, or none in time) or DataProcessingError (the body could not be read).
        /// </summary>
        private static async Task Fill(UnityWebRequest request, HttpMethod method, Uri url, HttpContent content, string bearerToken)
        {
            request.downloadHandler.text = "";
            if (request.timeout > 0)
            {
                request.Timeout = TimeSpan.FromSeconds(request.timeout);
            }
            using (var message = new HttpRequestMessage(method, url) { Content = content })
            {
                if (!string.IsNullOrEmpty(bearerToken))
                {
                    message.Headers.Authorization = new AuthenticationHeaderValue("Bearer", bearerToken);
                }
                HttpResponseMessage response;
                try
                {
                    response = await request.SendAsync(message).ConfigureAwait(false);
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                {
                    request.result = UnityWebRequest.Result.ConnectionError;
                    request.error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host: " + e.Message;
                    return;
                }

                using (response)
                {
                    request.responseCode = (long)response.StatusCode;
                    try
                    {
                        request.downloadHandler.text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                    catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is InvalidOperationException)
                    {
                        request.result = UnityWebRequest.Result.DataProcessingError;
                        request.error = request.downloadHandler.error = e.Message;
                        return;
                    }
                    if (request.responseCode >= 400)
                    {
                        request.result = UnityWebRequest.Result.ProtocolError;
                        request.error = "HTTP/1.1 " + request.responseCode + " " + response.ReasonPhrase;
                    }
                    else
                    {
                        request.result = UnityWebRequest.Result.Success;
                    }
                }
            }
        }
    }
}
