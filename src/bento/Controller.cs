/*
 * Runs the app's front-end flow. It shows pages, signs a user in, checks the account's
 * subscription benefits, and then either opens the game or shows an upgrade page. The singleton
 * Controller hooks into IAPManager purchase events and CRArcadeAPI request events. Every service
 * response comes back through OnServiceCallComplete and is routed to the success, retry or error
 * handlers. Pages must be registered with AddView before any display call. _userData is created by
 * InitUserCache, which DisplaySplashScreen runs. The bearer token, account id and ETP id are
 * encrypted with one shared IV and kept in PlayerPrefs between sessions.
 */
namespace bento
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using bento.Models;
    using bento.Views;
    using PeltaNor;
    using PeltaNor.Analytics;
    using PeltaNor.Models;
    using Coroutine;
    using NLog;
    using Segment.Serialization;
    using UnityEngine.Purchasing;


    public class Controller
    {
        private bool _initialized;
        /// <summary>
        /// One static logger shared by every Controller call; each message is tagged "Controller".
        /// </summary>
        private static Logger Logger = LogManager.GetLogger("Controller");
        /// <summary>
        /// The Lazy wrapper builds the single instance on first use of Instance. The private
        /// constructor then subscribes to events exactly once.
        /// </summary>
        private static readonly Lazy<Controller> Lazy =
        new Lazy<Controller>(() => new Controller());
        public static Controller Instance { get { return Lazy.Value; } }
        /// <summary>
        /// Registered pages keyed by their ViewId. DisplayView and RedirectUserBasedOnTier index it
        /// directly, so an unregistered id throws KeyNotFoundException.
        /// </summary>
        Dictionary<ViewIds, BentoPage> _views;
        /// <summary>
        /// The spinner page. AddView sets it, and the busy-signal methods use it.
        /// </summary>
        BentoPage _loadSignal;
        /// <summary>
        /// Session values (access token, account id, ETP id). It stays null until InitUserCache
        /// runs, and OnLogoutClicked replaces it with an empty dictionary.
        /// </summary>
        Dictionary<DataKeys, string> _userData;
        SubscriptionTier _subscriptionTier;
        public SubscriptionTier SubscriptionTier
        {
            get { return _subscriptionTier; }
            // The setter logs the old and new tier. RedirectUserBasedOnTier writes
            // _subscriptionTier directly through an out argument, so that change is not logged.
            set { Logger.Info("Setting Subscription tier to {0} ( was {1} )", value, _subscriptionTier); _subscriptionTier = value; }
        }

        SourceIds _sourceId = SourceIds.unknown;

        public SourceIds SourceId
        {
            get { return _sourceId; }
            set { Logger.Info("Setting Source id to {0} ( was {1} )", value, _sourceId ); _sourceId = value; }
        }

        /// <summary>
        /// The visible page. AddView starts it at the Login page, and DisplayView replaces it.
        /// </summary>
        BentoPage _currentPage=null;

        /// <summary>
        /// Wait before each retry of a failed call, picked by attempt count: 200 ms after the first
        /// failure, 400 ms after the second, 800 ms after the third.
        /// </summary>
        float retry1WaitDurMs = 200;
        float retry2WaitDurMs = 400;
        float retry3WaitDurMs = 800;
        delegate void ServiceCallDelegate();
        /// <summary>
        /// The last service call issued, kept as a closure so RetryServiceCall can run it again
        /// unchanged. The closures read _userData when they are invoked, so a retry sends the
        /// current token.
        /// </summary>
        ServiceCallDelegate currentServiceCall ;
        /// <summary>
        /// Count of consecutive failures of the current call. A success or a final give-up sets it
        /// back to zero.
        /// </summary>
        int serviceCallAttempts;

        /// <summary>
        /// Reached only through the Lazy field. It subscribes to purchase results before Start
        /// hooks the request events.
        /// </summary>
        private Controller()
        {
            _views = new Dictionary<ViewIds, BentoPage>();

            IAPManager.Instance.ProductPurchased += SubscriptionPurchased;
            IAPManager.Instance.ProductPurchaseFail += SubscriptionPurchaseFailed;

            Start();
        }

        /// <summary>
        /// Dictionary.Add throws if two pages share a ViewId. The spinner is remembered as the load
        /// signal, and the Login page becomes the initial current page.
        /// </summary>
        public void AddView(BentoPage page)
        {
            _views.Add(page.ViewId, page);
            if(page.ViewId == ViewIds.Spinner)
            {
                _loadSignal = page;
            }
            if(page.ViewId == ViewIds.Login)
            {
                _currentPage = page;
            }
        }

        /// <summary>
        /// The _initialized flag makes repeated calls harmless, so the CRArcadeAPI handlers and the
        /// global Segment metadata are set up only once.
        /// </summary>
        void Start()
        {
            if (_initialized)
                return;

            Logger.Debug("Starting");
            _initialized = true;

            CRArcadeAPI.Instance.OnRequestStarted += OnServiceCallStarted;
            CRArcadeAPI.Instance.OnResponseComplete += OnServiceCallComplete;
            SegmentAPI.Instance.SetGlobalMetaData(MetaDataKeyNames.GameId, Application.Identifier);
            SegmentAPI.Instance.SetGlobalMetaData(MetaDataKeyNames.GameName, Application.ProductName);
            SegmentAPI.Instance.SetGlobalMetaData(MetaDataKeyNames.EventSource, "cr_gv_yp");
        }

        void OnDestroy()
        {
            CRArcadeAPI.Instance.OnRequestStarted -= OnServiceCallStarted;
            CRArcadeAPI.Instance.OnResponseComplete -= OnServiceCallComplete;

            IAPManager.Instance.ProductPurchased -= SubscriptionPurchased;
            IAPManager.Instance.ProductPurchaseFail -= SubscriptionPurchaseFailed;
        }

        /// <summary>
        /// Waits 0.1 s of coroutine time and then starts the cached-login check. The wait parameter
        /// does not affect anything in this method.
        /// </summary>
        public IEnumerator<object> DisplaySplashScreen(bool wait=false)
        {
            Logger.Debug("DisplaySplashScreen");

            yield return new WaitForSeconds(0.1f);

            InitUserCache();
        }

        /// <summary>
        /// Yields once before displaying, so the view switch happens on a later step of the
        /// coroutine runner rather than inside the caller.
        /// </summary>
        private IEnumerator<object> DisplayViewDelayed(ViewIds viewId)
        {
            yield return null;
            DisplayView(viewId);
        }

        public void DisplayLoginView()
        {
            DisplayView(ViewIds.Login);
        }

        void DisplayView(ViewIds viewId)
        {
            Logger.Debug("Request to display view : {0}",viewId);
            // An active purchase overrides any requested view and goes straight to the game,
            // unless the SkipIAPReceipt pref holds a non-zero value.
            if (IAPManager.Instance.IsPurchased && PlayerPrefs.GetInt("SkipIAPReceipt", 0) == 0)
            {
                Logger.Debug("-Interrupting displaying view : Purchased subscription. Proceeding to game.");
                ProceedToGame();
                return;
            }

            // Only the Login and CTATier2 views send a Segment screen event; other views switch
            // silently.
            switch (viewId)
            {
                case ViewIds.Login:
                    SegmentAPI.Instance.Screen(Actions.LoginSelected, null);
                    break;
                case ViewIds.CTATier2:
                    SegmentAPI.Instance.Screen(Actions.GameUpsell, new JsonObject() { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.SubFlowType], "upsell" } });
                    break;
            }

            // The previous page is hidden before the new one is shown. Exactly one registered page
            // is then active, and it becomes _currentPage.
            if (_currentPage != null)
            {
                _currentPage.SetActive(false);
            }
            _views[viewId].SetActive(true);
            _currentPage = _views[viewId];
        }

        /// <summary>
        /// Disables input on the current page and shows the spinner over it. AddView must already
        /// have registered both pages.
        /// </summary>
        public void DisplayBusySignal()
        {
            Logger.Debug("Showing busy signal");
            _currentPage.GetComponent<BentoPage>().ToggleUI(false);
            _loadSignal.SetActive(true);
        }

        public void HideBusySignal()
        {
            // While a purchase is in progress the spinner stays up, so a service response cannot
            // uncover the page in the middle of a purchase.
            if (!IAPManager.Instance.IsPurchasing)
            {
                Logger.Debug("Hiding busy signal");
                _currentPage.GetComponent<BentoPage>().ToggleUI(true);
                // The spinner is a page: hiding it shows the current page again, unless a view was shown meanwhile.
                _loadSignal.Dispatcher.Dispatch(() => { if (Microsoft.Maui.Controls.Shell.Current?.CurrentPage == _loadSignal) _currentPage.SetActive(true); });
            }
            else
            {
                Logger.Debug("Hiding busy signal requested, but purchase is ongoing - so keeping it");
            }
        }

        void ProceedToGame()
        {
            // The tier is reported as text, using whatever value the property holds at launch
            // time.
            SegmentAPI.Instance.Track(Actions.GameSelected, new JsonObject() { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.SubscriptionTier], SubscriptionTier.ToString() } });
            PeltaNor.Application.LaunchGame();
        }

        /// <summary>
        /// The order matters. The token must be cached first because the benefits call reads
        /// AccountId and AccessToken from _userData, and Identify reads ETPId and AccountId.
        /// </summary>
        public void OAuth2LogPlayerIn<T>(string accessToken) where T : JwtPayload
        {
            CacheLoginResponse<T>(accessToken);

            ProcessUserSubmission(EventIds.GetAccountBenefits, null);
            SegmentAPI.Instance.Identify(_userData[DataKeys.ETPId], new JsonObject() { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.ZenmevoAccountId], _userData[DataKeys.AccountId] } });

            SegmentAPI.Instance.Track(Actions.LoginSucceeded, null);
        }

        /// <summary>
        /// Shows the login failure on the current page, using the numeric code as its string, and
        /// records the message as the failure reason.
        /// </summary>
        public void OAuth2LoginError(long errorCode, string errorMessage)
        {
            _currentPage.GetComponent<BentoPage>().PopulateWithError(EventIds.Login, errorCode, new ErrorResponse() { code = errorCode.ToString(), message = errorMessage });

            SegmentAPI.Instance.Track(Actions.LoginFailed, new JsonObject() { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.FailureReason], errorMessage } });
        }

        /// <summary>
        /// Wired to CRArcadeAPI in Start, so every request raises the busy signal until a handler
        /// hides it.
        /// </summary>
        public void OnServiceCallStarted()
        {
            DisplayBusySignal();
        }

        /// <summary>
        /// Every CRArcadeAPI response arrives here. Only Result.Success counts as success; any
        /// other result goes through the retry logic first.
        /// </summary>
        public void OnServiceCallComplete(EventIds eventId, UnityWebRequest webRequest)
        {
            if (webRequest.result == UnityWebRequest.Result.Success)
            {
                ProcessSuccessResponse(eventId, webRequest);
            }
            else
            {
                ProcessErrorResponse(eventId, webRequest);
            }
        }

        public void ProcessUserSubmission(EventIds eventId, Dictionary<DataKeys, string> submittedData)
        {
            Logger.Debug("ProcessUserSubmission with event {0}", eventId);

            // Submitted values overwrite matching keys in _userData and leave other keys as they
            // are. A null dictionary changes nothing.
            if (submittedData != null)
            {
                foreach (KeyValuePair<DataKeys, string> userDataPair in submittedData)
                {
                    _userData[userDataPair.Key] = userDataPair.Value;
                }
            }

            // Only GetAccountBenefits builds a new closure. For any other event the closure stored
            // last runs again as it is.
            if(eventId == EventIds.GetAccountBenefits)
            {
                currentServiceCall = ()=>CRArcadeAPI.Instance.GetAccountBenefits(_userData[DataKeys.AccountId], _userData[DataKeys.AccessToken]);
            }

            currentServiceCall();
        }

        /// <summary>
        /// Picks the delay from serviceCallAttempts. For example, a second consecutive 503 leaves
        /// the count at 2, so the wait is 400 ms and then 0.4 s of coroutine time.
        /// </summary>
        IEnumerator<object> RetryServiceCall(EventIds eventId)
        {
            float delayInms = 0;
            if (serviceCallAttempts == 1) delayInms = retry1WaitDurMs;
            else if (serviceCallAttempts == 2) delayInms = retry2WaitDurMs;
            else delayInms = retry3WaitDurMs;

            Logger.Debug($"Waiting to try again: {delayInms} milliseconds...");
            yield return new WaitForSeconds(delayInms / 1000.0f);

            Logger.Debug($"Retrying service call for event {System.Enum.GetName(typeof(EventIds), eventId)}: {serviceCallAttempts} times.");
            // Runs the stored closure again. Its response returns through OnServiceCallComplete
            // like the first attempt did.
            currentServiceCall();
        }


        void ProcessSuccessResponse(EventIds eventId, UnityWebRequest webRequest)
        {
            // A success ends any retry sequence, so the next failure starts counting from one
            // again.
            serviceCallAttempts = 0;
            switch (eventId)
            {
                case EventIds.GetAccountBenefits:
                    Logger.Debug("Got account benefits.");
                    // Hides the spinner before redirecting, so the page being left is re-enabled
                    // and DisplayView can then switch pages.
                    HideBusySignal();
                    RedirectUserBasedOnTier(eventId, webRequest);
                    break;
                case EventIds.GetRefreshBenefits:
                    // A silent login response carries a fresh access token. It is cached with the
                    // refresh payload type, identified in Segment, and then used for a normal
                    // benefits check.
                    RefreshTokenResponse refreshResponse = JsonUtility.FromJson<RefreshTokenResponse>(webRequest.downloadHandler.text);
                    Logger.Debug("Silent Login received. Account Id = '" + refreshResponse.account_id + "'");
                    CacheLoginResponse<JwtRefreshPayload>(refreshResponse.access_token);
                    Logger.Info("Silent login cached - updating Segment");
                    SegmentAPI.Instance.Identify(_userData[DataKeys.ETPId], new JsonObject() { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.ZenmevoAccountId], _userData[DataKeys.AccountId] } });
                    SegmentAPI.Instance.Track(Actions.LoginSucceeded, null);
                    ProcessUserSubmission(EventIds.GetAccountBenefits, null);
                    break;
            }
        }

        /// <summary>
        /// Stores the token and the two ids decoded from it in memory and in IAPManager. Each value
        /// is then encrypted with one freshly generated IV. The IV is saved as Base64 next to the
        /// three ciphertexts, and LoadPrevCachedData needs it to decrypt them.
        /// </summary>
        void CacheLoginResponse<T>(string accessToken) where T : JwtPayload
        {
            Logger.Debug("Bearer token received.");
            IAPManager.Instance.AccessToken = accessToken;
            _userData[DataKeys.AccessToken] = accessToken;
            _userData[DataKeys.AccountId] = Jwt.GetCRAccountId<T>(accessToken);
            _userData[DataKeys.ETPId] = Jwt.GetETPAccountId<T>(accessToken);

            Logger.Debug("Caching account ID:" + _userData[DataKeys.AccountId]);

            byte[] iv = AesEncryption.GenerateNewIV();
            string encodedIV = Convert.ToBase64String(iv);
            string encryTokenStr = AesEncryption.Encrypt(_userData[DataKeys.AccessToken], iv);
            string encryAccIdStr = AesEncryption.Encrypt(_userData[DataKeys.AccountId], iv);
            string encryETPAccIdStr = AesEncryption.Encrypt(_userData[DataKeys.ETPId], iv);

            // PlayerPrefs keys are the DataKeys enum names, the same names LoadPrevCachedData
            // reads back.
            PlayerPrefs.SetString(System.Enum.GetName(typeof(DataKeys), DataKeys.IV), encodedIV);
            PlayerPrefs.SetString(System.Enum.GetName(typeof(DataKeys), DataKeys.AccessToken), encryTokenStr);
            PlayerPrefs.SetString(System.Enum.GetName(typeof(DataKeys), DataKeys.AccountId), encryAccIdStr);
            PlayerPrefs.SetString(System.Enum.GetName(typeof(DataKeys), DataKeys.ETPId), encryETPAccIdStr);
        }

        /// <summary>
        /// Any completed purchase is treated as tier2 from the store. The redirect gets no web
        /// request, so it relies on the IsPurchased check there to open the game.
        /// </summary>
        public void SubscriptionPurchased(Product product)
        {
            Logger.Debug("Subscription purchased");

            // assume source is google
            this.SubscriptionTier = SubscriptionTier.tier2;
            _sourceId = SourceIds.googlePlay;

            if (_sourceId != SourceIds.unknown && PlayerPrefs.GetInt("SkipIAPReceipt", 0) == 0)
            {
                RedirectUserBasedOnTier(EventIds.NativePurchase, null);
            }
        }

        public void SubscriptionPurchaseFailed(Product product, string errorMessage)
        {
            // A cancellation is detected by substring and shows no error. Any other failure is
            // shown on the current page with code -1.
            if (errorMessage.Contains("UserCancelled"))
            {
                // user cancelled, just bail out
                return;
            }

            _currentPage.GetComponent<BentoPage>().PopulateWithError(EventIds._None, -1, new ErrorResponse() { code = "-1", message = $"Purchase Failed. {errorMessage}" });
        }

        /// <summary>
        /// Redirect the user depending on their subscription tier. 
        /// </summary>
        public void RedirectUserBasedOnTier(EventIds eventId, UnityWebRequest webRequest)
        {
            // Stays -1 when there is no response, so the unknown-tier branch cannot treat the
            // result as a 200.
            long responseCode = -1;
            bool freeButBenefits = false;
            Logger.Debug("RedirectUserBasedOnTier with event : {0} ( Current view is {1} )", eventId, _currentPage.GetComponent<BentoPage>().ViewId);

            // Same purchase override as DisplayView. A purchase made on the device wins over
            // whatever the server says about benefits.
            if (IAPManager.Instance.IsPurchased && PlayerPrefs.GetInt("SkipIAPReceipt", 0) == 0)
            {
                Logger.Debug("> Purchased subscription. Proceeding to game.");
                ProceedToGame();
                return;
            }

            if (webRequest != null)
            {
                Logger.Debug("Decoding account benefits from response json {0}", webRequest.downloadHandler.text);

                responseCode = webRequest.responseCode;

                V1BenefitCollectionResponse accountBenefits = JsonUtility.FromJson<V1BenefitCollectionResponse>(webRequest.downloadHandler.text);
                // The out arguments write straight into the backing fields, replacing both the
                // tier and the source with values parsed from the response.
                accountBenefits.GetSubscriptionTierAndSource(out _subscriptionTier, out _sourceId);

                freeButBenefits = (accountBenefits != null) && accountBenefits.HasZeroBenefits();
            }
            else
            {
                // Without a response there is nothing to decode, so a call that gets past the
                // purchase check with a null request stops here.
                Logger.Error("RedirectUserBasedOnTier called without webRequest or IAP subscription purchase");
                return;
            }

            Logger.Debug("Decoding account benefits from response  tier is {0} and source is {1}", _subscriptionTier, _sourceId);

            switch (SubscriptionTier)
            {
                case SubscriptionTier.free:
                    Logger.Debug("Tier free detected, heading to upgrade");
                    // The free and tier1 branches redisplay their page only when it is not already
                    // showing, or when the spinner is still visible. This avoids repopulating a
                    // page the user is already on.
                    if ((_currentPage.GetComponent<BentoPage>().ViewId != ViewIds.Upgrade)
                           || _loadSignal.IsVisible)
                    {
                        DisplayView(ViewIds.Upgrade);
                    }
                    break;
                case SubscriptionTier.tier1:
                    Logger.Debug("Tier1 detected, heading to cta tier2 upgrade");
                    if ((_currentPage.GetComponent<BentoPage>().ViewId != ViewIds.CTATier2)
                       || _loadSignal.IsVisible)
                    {
                        // The CTA page is populated before it is shown, with the current tier and
                        // source, so it appears with data already filled in.
                        _views[ViewIds.CTATier2].GetComponent<CtaTier2Page>().Populate(eventId, responseCode, new UpgradeModel() { sourceId = SourceId, subscriptionTier = SubscriptionTier });
                        DisplayView(ViewIds.CTATier2);
                    }
                    break;
                case SubscriptionTier.tier2:
                    Logger.Debug("Tier 2 detected, loading game!");
                    ProceedToGame();
                    break;
                case SubscriptionTier.tier3:
                    Logger.Debug("Tier 3 detected, loading game!");
                    ProceedToGame();
                    break;
                // A 200 whose benefits list is empty is treated as a free account and sent to
                // Upgrade. Any other unknown tier goes through the general error handling.
                case SubscriptionTier.unknown:
                    if ((responseCode == 200) && freeButBenefits)
                    {
                        Logger.Debug("Free tier that used to have a subscription. I bet they miss all the benefits.");
                        SubscriptionTier = SubscriptionTier.free;
                        DisplayView(ViewIds.Upgrade);
                    }
                    else
                    {
                        Logger.Error("Unknown subscription tier");
                        ProcessError(EventIds.GetAccountBenefits, webRequest);
                    }

                    break;
            }
        }

        /// <summary>
        /// True only for HTTP 404 whose parsed error code is subscription.not_found. Any other
        /// status returns false without parsing the body.
        /// </summary>
        private bool CheckForFreeAccount(UnityWebRequest webRequest)
        {
            Logger.Debug("Checking for free account ( 404 on check benefits )");

            long responseCode = webRequest.responseCode;
            string responseJson = webRequest.downloadHandler.text;
            bool isFree = false;

            if (responseCode == 404)
            {
                isFree = PeltaNor.Models.ErrorResponse.ParseResponseForErrorInfo(responseCode, responseJson).code == "subscription.not_found";
            }
            Logger.Debug("> is free account : {0}", isFree);

            return isFree;
        }


        /// <summary>
        /// Retries only timeouts (408) and server errors (500–599), and at most three times. For
        /// example, a fourth consecutive 502 makes the count 4, so the count is reset and the error
        /// is processed instead.
        /// </summary>
        void ProcessErrorResponse(EventIds eventId, UnityWebRequest webRequest)
        {
            long responseCode = webRequest.responseCode;

            serviceCallAttempts++;
            if ((serviceCallAttempts <= 3) && ((responseCode == 408) || ((responseCode >= 500) && (responseCode <= 599))))
            {
                Coroutine.Start.StartCoroutine($"retry call for event {eventId}", RetryServiceCall(eventId));
            }
            else
            {
                serviceCallAttempts = 0;
                ProcessError(eventId, webRequest);
            }
        }

        /// <summary>
        /// Every final failure arrives here. It hides the spinner, checks whether the response
        /// marks a free account, and otherwise reports the error and branches on how the request
        /// ended.
        /// </summary>
        void ProcessError(EventIds eventId, UnityWebRequest webRequest)
        {
            long responseCode = webRequest.responseCode;
            string responseJson = webRequest.downloadHandler.text;
            string error = webRequest.error;

            HideBusySignal();

            // A missing subscription is not treated as an error; it sets the tier to free and
            // shows the upgrade page.
            if (CheckForFreeAccount(webRequest))
            {
                SubscriptionTier = SubscriptionTier.free;
                DisplayView(ViewIds.Upgrade);
            }
            else
            {
                // The Segment error event uses the account id as the user name, or "NA" before
                // anyone is signed in.
                bool succeed=_userData.TryGetValue(DataKeys.AccountId, out string userName);
                SegmentAPI.Instance.Screen(Actions.Error, null);
                SegmentAPI.Instance.Track(Actions.Error, new JsonObject { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.UserName], succeed? userName: "NA" }
                    , { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.GameName], PeltaNor.Application.ProductName }
                    , { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.ErrorId], webRequest.responseCode } });

                // Handle error that we're got back from trying to do something with the server
                switch (webRequest.result)
                {
                    case UnityWebRequest.Result.ProtocolError: // HTTP error
                        ProcessProtocolError(eventId, responseCode, responseJson, error);
                        break;
                    case UnityWebRequest.Result.ConnectionError: // couldn't even connect to the server
                        ProcessConnectionError(eventId, responseCode, error);
                        break;
                    case UnityWebRequest.Result.DataProcessingError:
                        ProcessDataProcError(eventId, responseCode, responseJson, error);
                        break;
                    case UnityWebRequest.Result.InProgress:
                        ProcessInProgressResponse(eventId, responseCode, responseJson, error);
                        Logger.Debug("Request still in progress - display timeout error?");
                        break;
                    case UnityWebRequest.Result.Success:
                        // A Success result reaches this point only through the unknown-tier branch
                        // of RedirectUserBasedOnTier. That branch sends the user back to Login
                        // with a message.
                        if (eventId == EventIds.GetAccountBenefits)
                        {
                            DisplayView(ViewIds.Login);
                            _currentPage.GetComponent<BentoPage>().PopulateWithError(eventId, responseCode, "No benefits associated with account");
                            Logger.Debug("Get benefits came back as a success but without benefits");
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Parses the error body first so it is ready for display. TimedOut is true only for a 401
        /// on the benefits check while the Login view is current; in that case the Login view is
        /// shown again.
        /// </summary>
        void ProcessProtocolError(EventIds eventId, long responseCode, string responseJson, string error)
        {
            ErrorResponse errorDetails = ErrorResponse.ParseResponseForErrorInfo( responseCode, responseJson );

            bool TimedOut = ((eventId == EventIds.GetAccountBenefits)
                                          && (_currentPage.GetComponent<BentoPage>().ViewId == ViewIds.Login)
                                          && (responseCode == 401));

            if (eventId != EventIds.GetRefreshBenefits) // a refused silent login goes quietly to the Login view
            {
                if (TimedOut==true)
                {
                    Logger.Debug("Token expired, redirecting to Login view.");
                    DisplayView(ViewIds.Login);
                }
                else
                {
                    _currentPage.GetComponent<BentoPage>().PopulateWithError(eventId, responseCode, errorDetails);
                }
            }
            else
            {
                Logger.Debug("Silent login refused, redirecting to Login view.");
                DisplayView(ViewIds.Login);
            }
        }


        /// <summary>
        /// Passes the connection failure to the current page to display.
        /// </summary>
        void ProcessConnectionError(EventIds eventId, long responseCode, string error)
        {
            _currentPage.GetComponent<BentoPage>().PopulateWithConnectionError(eventId, responseCode, error);
        }

        void ProcessDataProcError(EventIds eventId, long responseCode, string responseJson, string error)
        {
            Logger.Debug("Process data processing error.");
        }

        void ProcessInProgressResponse(EventIds eventId, long responseCode, string responseJson, string error)
        {
            Logger.Debug("Process In progress response.");
        }


        /**** CACHE ****/
        void ClearCache()
        {
            CRArcadeAPI.ClearPlayerPrefs();
            InitUserCache();
        }

        /// <summary>
        /// Startup login order: stored encrypted credentials come first, then a silent login
        /// through a refresh token, and finally the Login view. The first two paths end in a
        /// benefits check.
        /// </summary>
        void InitUserCache()
        {
            _userData = new Dictionary<DataKeys, string>();

            Logger.Info("Checking if a previous user was logged");
            if (LoadPrevCachedData())
            {
                Logger.Info("> A previous user was logged with id : {0}", _userData[DataKeys.AccountId]);

                ProcessUserSubmission(EventIds.GetAccountBenefits, null);
                SegmentAPI.Instance.Identify(_userData[DataKeys.ETPId], new JsonObject() { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.ZenmevoAccountId], _userData[DataKeys.AccountId] } });
            }
            else
            {
                Logger.Info("> No previous user logged - checking silent login");

                if (!SilentLogin())
                {
                    Logger.Info("> No silent login - going to login screen");
                    // The Login view is shown through DisplayViewDelayed, so the switch happens on
                    // a later coroutine step.
                    Coroutine.Start.StartCoroutine($"display view delayed {ViewIds.Login}", DisplayViewDelayed(ViewIds.Login));
                }
            }
            // Runs after the login check, so AccountId already holds any cached account id for the
            // install or update event.
            CheckForApplicationUpdate();
        }

        /// <summary>
        /// Check for an application update. Need to call it after we have successfully loaded our local data.
        /// </summary>
        private void CheckForApplicationUpdate()
        {
            Logger.Debug("CheckForApplicationUpdate : ");
            var appVersionKeyName = System.Enum.GetName(typeof(DataKeys), DataKeys.AppVersion);
            // With no stored version this counts as a first install. A stored version that differs
            // from the running one counts as an update. The same version sends no event.
            if (!PlayerPrefs.HasKey(appVersionKeyName))
            {
                Coroutine.Start.StartCoroutine($"Segment track {Actions.ApplicationInstalled}", SegmentAPI.Instance.TrackDelayed(Actions.ApplicationInstalled,
                new JsonObject { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.Version], Application.Version }
                    , { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.Build], Application.Build }
                    , { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.UserName], AccountId }
                    , { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.GameName], Application.ProductName } }));
            }
            else
            {
                if (PlayerPrefs.GetString(appVersionKeyName) != Application.Version)
                {
                    Coroutine.Start.StartCoroutine($"Segment track {Actions.ApplicationUpdated}", SegmentAPI.Instance.TrackDelayed(Actions.ApplicationUpdated,
                    new JsonObject { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.Build], Application.Build }
                        , { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.UserName], AccountId }
                        , { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.GameName], Application.ProductName } }));
                }
            }

            // Always writes the running version, so the install or update event fires only once
            // per version.
            PlayerPrefs.SetString(appVersionKeyName, Application.Version);
        }

        /// <summary>
        /// Returns true as soon as the refresh request is sent. The result arrives later in
        /// OnServiceCallComplete under GetRefreshBenefits. The request is stored as
        /// currentServiceCall, so a failed refresh can be retried.
        /// </summary>
        bool SilentLogin()
        {
            Logger.Debug("Silent Login check ...");
            var refreshToken = GetCRToken();
            Logger.Debug("Refresh Token found : {0} .", !string.IsNullOrWhiteSpace(refreshToken));
            if (!string.IsNullOrWhiteSpace(refreshToken))
            {
                try
                {
                    var postContent = new Dictionary<string, string>();
                    postContent.Add("refresh_token", refreshToken);
                    postContent.Add("grant_type", "refresh_token");
                    postContent.Add("client_id", CRArcadeAPIConfig.clientId);

                    currentServiceCall = () => CRArcadeAPI.Instance.MakePostRequest(EventIds.GetRefreshBenefits, "auth/v1/token", postContent, "", OnServiceCallComplete);
                    currentServiceCall();
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error while processing silent login");
                }
            }

            return false;
        }

        /// <summary>
        /// Reads a refresh token from an Android content provider: the first column of the first
        /// row. Every missing resolver, URI, cursor or row, and any exception, gives an empty
        /// string, which SilentLogin treats as no token.
        /// </summary>
        String GetCRToken()
        {
            try
            {
                var resolver = MainActivity.Instance.ContentResolver;
                if (resolver == null)
                {
                    Logger.Debug("> Content resolver is null");
                    return "";
                }

                var uri = Android.Net.Uri.Parse("content://com.zenmevo.milenia.credentialsprovider");
                if (uri == null)
                {
                    Logger.Debug("> Content URI is null");
                    return "";
                }

                Logger.Debug("Querying content from provider @ {0}", uri);

                var cursor = resolver.Query(uri, null, null, null, null);
                if (cursor == null)
                {
                    Logger.Debug("> Query Cursor is null");
                    return "";
                }

                // The cursor is closed on both the found and the empty path before returning.
                if (cursor.MoveToFirst())
                {
                    var result = cursor.GetString(0);
                    cursor.Close();
                    Logger.Debug("> Query Cursor is existing");
                    return result;
                }
                else
                {
                    Logger.Debug("> Query Cursor is empty");
                    cursor.Close();
                }
            }
            catch (Exception ex) //Not documented Exception type to catch
            {
                Logger.Error(ex, "Error while querying CR token for silent login");
                return "";
            }

            return "";
        }

        /// <summary>
        /// Reads data back only when all four keys exist. It decodes the Base64 IV and decrypts the
        /// three values with it. The token is also handed to IAPManager so purchases use the
        /// restored session.
        /// </summary>
        bool LoadPrevCachedData()
        {
            Logger.Debug("LoadPrevCachedData : ");
            string ivKeyStr = System.Enum.GetName(typeof(DataKeys), DataKeys.IV);
            string tokenKeyStr = System.Enum.GetName(typeof(DataKeys), DataKeys.AccessToken);
            string idKeyStr = System.Enum.GetName(typeof(DataKeys), DataKeys.AccountId);
            string ETPidKeyStr = System.Enum.GetName(typeof(DataKeys), DataKeys.ETPId);
            bool hasKeys = PlayerPrefs.HasKey(ivKeyStr) && PlayerPrefs.HasKey(tokenKeyStr) && PlayerPrefs.HasKey(idKeyStr) && PlayerPrefs.HasKey(ETPidKeyStr);

            if (hasKeys)
            {
                string encodedIV = PlayerPrefs.GetString(ivKeyStr);
                string encryTokenStr = PlayerPrefs.GetString(tokenKeyStr);
                string encryAccIdStr = PlayerPrefs.GetString(idKeyStr);
                string encryETPAccIdStr = PlayerPrefs.GetString(ETPidKeyStr);
                Logger.Debug("- Read in keys.");

                byte[] ivBytes = Convert.FromBase64String(encodedIV);
                _userData[DataKeys.AccessToken] = AesEncryption.Decrypt(encryTokenStr, ivBytes);
                _userData[DataKeys.AccountId] = AesEncryption.Decrypt(encryAccIdStr, ivBytes);
                _userData[DataKeys.ETPId] = AesEncryption.Decrypt(encryETPAccIdStr, ivBytes);
                IAPManager.Instance.AccessToken = _userData[DataKeys.AccessToken];
                Logger.Debug("Fetched account ID:" + _userData[DataKeys.AccountId] + ", ETP:" + _userData[DataKeys.ETPId]);
            }
            return hasKeys;
        }

        /// <summary>
        /// Logs the upsell event and starts the store purchase. The result comes back through
        /// SubscriptionPurchased or SubscriptionPurchaseFailed.
        /// </summary>
        public void OnUpgradeClicked()
        {
            Logger.Debug("Upgrade Clicked");
            SegmentAPI.Instance.Track(Actions.GameUpsell, new JsonObject() { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.CtaType], "upgrade" } });
            IAPManager.Instance.BuyProductID(CRArcadeAPIConfig.subscriptionId, "FanPack");
        }

        public void OnUpsellClicked()
        {
            Logger.Debug("Upsell CLicked");
            SegmentAPI.Instance.Track(Actions.SubscriptionSelected, new JsonObject() { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.CtaType], "upsell" } });

            // Wraps the app's own upgrade link inside a store deep link, opens it, and then hides
            // the spinner.
            var storeUri = "zenmevo://upgrade_menu";
            storeUri = "market://details?id=com.zenmevo.milenia&url=" + storeUri;
            PeltaNor.Application.OpenURL(storeUri);
            HideBusySignal();
        }

        /// <summary>
        /// Empty string when no user data exists or no id is cached, so analytics events never get
        /// a null user name.
        /// </summary>
        public string AccountId
        {
            get
            {
                return _userData == null || !_userData.ContainsKey(DataKeys.AccountId) ? "" : _userData[DataKeys.AccountId];
            }
        }

        public string ETPAccountId
        {
            get
            {
                return _userData == null || !_userData.ContainsKey(DataKeys.ETPId) ? "" : _userData[DataKeys.ETPId];
            }
        }

        public void OnBackToLoginClicked()
        {
            Logger.Info("Back to login clicked");
            DisplayLoginView();
        }

        /// <summary>
        /// Resets the purchase state and replaces the in-memory user data with an empty dictionary
        /// before showing the Login view.
        /// </summary>
        public void OnLogoutClicked()
        {
            IAPManager.Instance.Reset();
            _userData = new Dictionary<DataKeys, string>();

            DisplayLoginView();
            SegmentAPI.Instance.Track(Actions.AccountLoggedOut, new JsonObject() { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.LogOutCode], "0" } });
        }

        /// <summary>
        /// On regaining focus, the Upgrade and CTATier2 pages re-run the benefits check, so a tier
        /// changed while the app was away is picked up. The open event is sent on every return to
        /// the foreground.
        /// </summary>
        public void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                bool needVerification = false;
                if (focus && _currentPage != null)
                {
                    var viewId = _currentPage.GetComponent<BentoPage>().ViewId;
                    needVerification = (viewId == ViewIds.CTATier2) || (viewId == ViewIds.Upgrade);
                }
      
                if (needVerification)
                {
                    Logger.Debug("Rechecking subscription tier for view: "+ _currentPage.GetComponent<BentoPage>().ViewId);
                    ProcessUserSubmission(EventIds.GetAccountBenefits, null);
                } 
                SegmentAPI.Instance.Track(Actions.ApplicationOpened, new JsonObject() { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.FromBackground], true }
                    , { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.Version], Application.Version }
                    , { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.UserName], AccountId }
                    , { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.GameName], Application.ProductName } });

            }
            else
            {
                // The user-name fallback here matches the AccountId property: empty when nothing
                // is cached.
                SegmentAPI.Instance.Track(Actions.ApplicationMinimized, new JsonObject() { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.UserName], _userData == null || !_userData.ContainsKey(DataKeys.AccountId) ? "" : _userData[DataKeys.AccountId] }
                    , { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.GameName], Application.ProductName } });
            }
        }

        public void OnApplicationQuit()
        {
            // The null-conditional on Instance skips the close event when SegmentAPI is no longer
            // available at quit.
            SegmentAPI.Instance?.Track(Actions.ApplicationClosed, new JsonObject { { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.UserName], _userData == null || !_userData.ContainsKey(DataKeys.AccountId) ? "" : _userData[DataKeys.AccountId] }
                , { SegmentAPI.Instance.MetaDataKeys[MetaDataKeyNames.GameName], PeltaNor.Application.ProductName } });
        }
    }
}
