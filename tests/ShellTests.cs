/*
 * Drives the shell app end to end inside the test process. Each test brings MainActivity to the
 * front, acts on the game thread through the fixture, then waits for a page or activity. The
 * account server records every request as "METHOD path status". Calls slices out the requests one
 * action caused, and the tests compare those lists. Route hands the controller a ready-made
 * successful benefits answer, so tier routing runs without the network. Dispose returns to login
 * and relaunches the game, so the next test in the shared "app" collection starts from the same
 * state, while GameActivityGuardTests runs the host as a child process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Android.Content;
using bento;
using bento.Views;
using game.input;
using game.screen;
using game.ui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Xna.Framework.Input;
using PeltaNor;
using PeltaNor.Models;
using Plugin.InAppBilling;
using Stubs;
using Stubs.Maui;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The shell app in the app's process: the host's activity manager starts bento.MainActivity in front of the game,
    /// with the account server stand-in on a free port; each test ends on the login page with the game in front.
    /// </summary>
    [Collection("app")]
    public class ShellTests : IDisposable
    {
        /// <summary>
        /// Static, so every test in the class shares one server and one port; StartServer also
        /// rewrites the API and login URLs in QuameVexAPIConfig, so the app's requests reach this
        /// server.
        /// </summary>
        private static readonly AccountServer Server = StartServer();
        private readonly AppFixture _app;

        public ShellTests(AppFixture app)
        {
            _app = app;
            // ReorderToFront brings MainActivity forward rather than stacking another one, and the
            // wait needs both conditions, so no test begins while the game activity is still in
            // front or the shell is on another page.
            OnMain(() => ActivityHost.Current.StartActivity(
                new Intent(Android.App.Application.Context, typeof(MainActivity)).AddFlags(ActivityFlags.ReorderToFront)));
            _app.WaitUntil(() => Platform.CurrentActivity is MainActivity && Shell.Current?.CurrentPage is LoginPage);
        }

        public void Dispose()
        {
            // Back to login first, then launch the game, so the shell sits on LoginPage behind the
            // game and the next constructor's reorder finds it there.
            OnMain(() => Controller.Instance.OnBackToLoginClicked());
            OnMain(PeltaNor.Application.LaunchGame);
            _app.WaitUntil(() => Platform.CurrentActivity is BentoGameActivity && Shell.Current.CurrentPage is LoginPage);
        }

        [Fact]
        public void LoadingPageRoutesToLoginWithoutACachedLogin()
        {
            // Logging out first removes the cached login, so the loading page has no cached
            // session to route on.
            OnMain(CogMenu.LogOut);
            var shown = new List<string>();
            // Subscribing and navigating in one game-thread call means the LoadingPage appearance
            // cannot slip past before the handler is attached; names are kept in appearance order.
            EventHandler<Page> appearing = (sender, page) => shown.Add(page.GetType().Name);
            OnMain(() =>
            {
                Microsoft.Maui.Controls.Application.Current.PageAppearing += appearing;
                Shell.Current.GoToAsync("//loading");
            });
            _app.WaitUntil(() => shown.Contains(nameof(LoginPage)), 10000);
            // Detaching the handler keeps later navigation from appending to this list.
            OnMain(() => Microsoft.Maui.Controls.Application.Current.PageAppearing -= appearing);
            // Exact equality, so an extra page in between or a repeated appearance fails the test.
            Assert.Equal(new[] { nameof(LoadingPage), nameof(LoginPage) }, shown);
        }

        [Fact]
        public void LoginSignsInThroughTheBrowserAndTheRefusalRoutesToUpgrade()
        {
            // The server redirects the authorize call, accepts the token exchange and answers
            // benefits with 404, which ends on UpgradePage, the page SignIn waits for.
            var requests = SignIn();
            var account = OnMain(() => Controller.Instance.AccountId);
            Assert.Equal(new[] { "GET /auth/v1/authorize 302", "POST /auth/v1/token 200", "GET /subs/v1/subscriptions/" + account + "/benefits 404" }, requests);
            // Passes only when an access token is cached and the cached AccountId pref differs
            // from the controller's id used in the benefits path.
            Assert.True(OnMain(() => PlayerPrefs.HasKey("AccessToken") && PlayerPrefs.GetString("AccountId") != account));
        }

        [Fact]
        public void ASecondStartUsesTheCachedLogin()
        {
            SignIn();
            OnMain(() => Controller.Instance.OnBackToLoginClicked());
            // The splash coroutine is started directly while the login is cached; the only request
            // is benefits, with no authorize or token call.
            var requests = Calls(() => Coroutine.Start.StartCoroutine("second start", Controller.Instance.DisplaySplashScreen()),
                () => Shell.Current.CurrentPage is UpgradePage);
            Assert.Equal(new[] { "GET /subs/v1/subscriptions/" + OnMain(() => Controller.Instance.AccountId) + "/benefits 404" }, requests);
        }

        [Fact]
        public void RetriesAreForTimeoutsAndServerErrorsAndStartAfreshForEachCall()
        {
            SignIn();
            OnMain(() => Controller.Instance.OnBackToLoginClicked());
            // Each call below waits for one more alert than this baseline.
            var alerts = HostAlerts.Shown.Count;
            // One 400 yields a single request, so a client error is not retried.
            Server.Fail(1, 400);
            var requests = Calls(() => Controller.Instance.ProcessUserSubmission(EventIds.GetAccountBenefits, null), () => HostAlerts.Shown.Count > alerts);
            Assert.Single(requests);
            // Four 500s give exactly four failing attempts before the alert carrying
            // errorCode:500.
            Server.Fail(4, 500);
            requests = Calls(() => Controller.Instance.ProcessUserSubmission(EventIds.GetAccountBenefits, null), () => HostAlerts.Shown.Count > alerts + 1);
            Assert.Equal(4, requests.Count(r => r.EndsWith("/benefits 500")));
            Assert.Contains("errorCode:500", HostAlerts.Shown.Last());
            // Three 408s followed by the server's normal 404: right after the previous call used
            // up its attempts, this call still gets all of its own and lands on UpgradePage.
            Server.Fail(3, 408);
            requests = Calls(() => Controller.Instance.ProcessUserSubmission(EventIds.GetAccountBenefits, null), () => Shell.Current.CurrentPage is UpgradePage);
            // The status is the last space-separated token of each recorded request.
            Assert.Equal(new[] { 408, 408, 408, 404 }, requests.Select(r => int.Parse(r.Split(' ').Last())));
        }

        [Fact]
        public void ARefusedTokenRefreshGoesToTheLoginPage()
        {
            // Putting the shell on UpgradePage first makes the later move to LoginPage observable.
            Route("{\"total\":0,\"items\":[]}");
            _app.WaitUntil(() => Shell.Current.CurrentPage is UpgradePage);
            // A 401 ProtocolError whose body carries the invalid_grant code, delivered as the
            // completion of a refresh-benefits call.
            var refused = new UnityWebRequest { responseCode = 401, result = UnityWebRequest.Result.ProtocolError };
            refused.downloadHandler.text = "{\"code\":\"auth.invalid_grant\"}";
            OnMain(() =>
            {
                // Both calls run in one game-thread step, so nothing else runs between starting
                // and completing the service call.
                Controller.Instance.OnServiceCallStarted();
                Controller.Instance.OnServiceCallComplete(EventIds.GetRefreshBenefits, refused);
            });
            _app.WaitUntil(() => Shell.Current.CurrentPage is LoginPage);
        }

        [Fact]
        public void BenefitsRouteByTier()
        {
            // One premium item routes to CtaTier2Page, where the wait also requires its upgrade
            // button to be visible; the cast chain digs the view out of the page's content.
            Route("{\"total\":1,\"items\":[{\"benefit\":\"cr_premium\",\"source\":\"google_play\"}]}");
            _app.WaitUntil(() => Shell.Current.CurrentPage is CtaTier2Page page && ((CtaTier2ViewBase)((ContentView)page.Content).Content).UpgradeButton.IsVisible);
            // With no items the shell routes to UpgradePage.
            Route("{\"total\":0,\"items\":[]}");
            _app.WaitUntil(() => Shell.Current.CurrentPage is UpgradePage);
            // A premium and a premium-plus item together launch the game, with the controller at
            // tier3.
            Route("{\"total\":2,\"items\":[{\"benefit\":\"cr_premium\",\"source\":\"web\"},{\"benefit\":\"cr_premium_plus\",\"source\":\"roku\"}]}");
            _app.WaitUntil(() => Platform.CurrentActivity is BentoGameActivity);
            Assert.Equal(SubscriptionTier.tier3, Controller.Instance.SubscriptionTier);
        }

        [Fact]
        public void UpgradeShowsThePriceAndEndsInTheUnpaidAlert()
        {
            Route("{\"total\":0,\"items\":[]}");
            _app.WaitUntil(() => Shell.Current.CurrentPage is UpgradePage);
            // The view is fetched once; the later checks read its view model and its button.
            var view = OnMain(() => (UpgradeViewBase)((ContentView)((ContentPage)Shell.Current.CurrentPage).Content).Content);
            // The price text is filled in after the page appears, so the test waits for it instead
            // of reading it at once.
            _app.WaitUntil(() => ((UpgradeViewModel)view.BindingContext).PriceText?.Contains("$4.99") == true);
            var alerts = HostAlerts.Shown.Count;
            // With no purchase, the click ends in an alert with eventId _None and errorCode -1.
            // The shell stays on UpgradePage, the button is enabled again and nothing counts as
            // purchased.
            OnMain(() => ((IButtonController)view.UpgradeButton).SendClicked());
            _app.WaitUntil(() => HostAlerts.Shown.Count > alerts && Shell.Current.CurrentPage is UpgradePage && view.UpgradeButton.IsEnabled);
            Assert.Contains("eventId:_None, errorCode:-1,", HostAlerts.Shown.Last());
            Assert.False(IAPManager.Instance.IsPurchased);
        }

        [Fact]
        public void AnExistingPurchaseLaunchesTheGame()
        {
            // A purchase of the subscription id already exists and SkipIAPReceipt is 0, so an
            // empty benefits answer still launches the game and the analytics event reports tier2.
            var billing = (InAppBillingImplementation)CrossInAppBilling.Current;
            billing.AddPurchase(QuameVexAPIConfig.subscriptionId);
            try
            {
                OnMain(() => PlayerPrefs.SetInt("SkipIAPReceipt", 0));
                Route("{\"total\":0,\"items\":[]}");
                _app.WaitUntil(() => Platform.CurrentActivity is BentoGameActivity);
                Assert.Equal("tier2", LastEvent("Game Selected")["properties"]["subscriptionTier"].ToString());
            }
            finally
            {
                // Runs even when an assertion fails, so later tests see no purchase and a reset
                // IAPManager.
                billing.ClearPurchases();
                OnMain(IAPManager.Instance.Reset);
            }
        }

        [Fact]
        public void LogOutReturnsToLoginWithTheCacheGone()
        {
            SignIn();
            // Single throws unless the page has exactly one CogMenu toolbar item.
            OnMain(() => ((IMenuItemController)Shell.Current.CurrentPage.ToolbarItems.OfType<CogMenu>().Single()).Activate());
            _app.WaitUntil(() => Shell.Current.CurrentPage is LoginPage);
            // Logging out removes both cached keys, empties the controller's AccountId and sets
            // SkipIAPReceipt to 1; the default of 0 tells a stored 1 apart from a missing key.
            Assert.False(OnMain(() => PlayerPrefs.HasKey("AccessToken") || PlayerPrefs.HasKey("AccountId")));
            Assert.Equal("", OnMain(() => Controller.Instance.AccountId));
            Assert.Equal(1, OnMain(() => PlayerPrefs.GetInt("SkipIAPReceipt", 0)));
        }

        [Fact]
        public void UpsellManageAndDeleteOpenTheirPages()
        {
            Route("{\"total\":1,\"items\":[{\"benefit\":\"cr_premium\",\"source\":\"google_play\"}]}");
            _app.WaitUntil(() => Shell.Current.CurrentPage is CtaTier2Page);
            // Counting first lets Skip keep only this test's three launches, in order: upgrade,
            // manage, delete.
            var opened = HostLauncher.Opened.Count;
            OnMain(() => ((IButtonController)((CtaTier2ViewBase)((ContentView)((CtaTier2Page)Shell.Current.CurrentPage).Content).Content).UpgradeButton).SendClicked());
            OnMain(CogMenu.ManageSubscription);
            OnMain(CogMenu.DeleteAccount);
            Assert.Equal(new[]
            {
                "market://details?id=com.zenmevo.milenia&url=zenmevo://upgrade_menu",
                "https://play.google.com/store/account/subscriptions?sku=&package=com.bento.app",
                "https://privacyportal.onetrust.com/webform/YOUR_WEBFORM_ID/YOUR_FORM_ID"
            }, HostLauncher.Opened.Skip(opened));
        }

        [Fact]
        public void AnalyticsEventsHoldTheGlobalMetadata()
        {
            // Showing the login view writes a screen event, which LastEvent reads back from the
            // event file.
            OnMain(Controller.Instance.DisplayLoginView);
            var screen = LastEvent("Login Selected");
            Assert.Equal("screen", screen["type"].ToString());
            Assert.Equal("com.bento.app", screen["properties"]["gameId"].ToString());
            Assert.Equal(PeltaNor.Application.ProductName, screen["properties"]["gameName"].ToString());
            Assert.Equal("com.bento.app", screen["context"]["app"]["namespace"].ToString());
        }

        [Fact]
        public void AccountMenuLogOutInTheGameReturnsToTheShellLogin()
        {
            SignIn();
            OnMain(PeltaNor.Application.LaunchGame);
            // Allows up to 30 s for the game to pass its epilepsy warning and splash screen before
            // a menu is pushed.
            _app.WaitUntil(() => UiComponent.Instance.CurrentUiItem is not (null or EpilepsyWarningScreen or SplashScreen), 30000);
            var menu = OnMain(() => new ZenmevoMenu());
            OnMain(() => UiComponent.Instance.SetNextComponent(menu));
            _app.WaitUntil(() => UiComponent.Instance.CurrentUiItem == menu && menu.Inputable);
            OnMain(() =>
            {
                // NextButton moves the selection once and Enter activates it; that entry must log
                // out and bring MainActivity back on LoginPage.
                menu.NextButton();
                menu.KeyPressed(new KeyEvent { Key = Keys.Enter, Pressed = true });
            });
            _app.WaitUntil(() => Platform.CurrentActivity is MainActivity && Shell.Current.CurrentPage is LoginPage);
            Assert.False(OnMain(() => PlayerPrefs.HasKey("AccessToken")));
        }

        /// <summary>
        /// All app state is reached through the fixture's game thread; these two overloads wrap it.
        /// </summary>
        private T OnMain<T>(Func<T> function) => _app.OnGameThread(function);

        private void OnMain(Action action) => _app.OnGameThread(action);

        /// <summary>
        /// Logs in with the login page's Login button (from the login page), and returns the server's requests.
        /// </summary>
        private List<string> SignIn()
        {
            // Returns to login first, whatever page an earlier step left the shell on.
            OnMain(() => Controller.Instance.OnBackToLoginClicked());
            return Calls(() =>
            {
                var view = (LoginViewBase)((ContentView)((LoginPage)Shell.Current.CurrentPage).Content).Content;
                ((IButtonController)view.LoginButton).SendClicked();
            }, () => Shell.Current.CurrentPage is UpgradePage);
        }

        /// <summary>
        /// Runs the action on the main thread, waits for the condition and returns the server's requests meanwhile.
        /// </summary>
        private List<string> Calls(Action action, Func<bool> until)
        {
            // Requests made before the action are skipped, and any that arrive after the condition
            // turns true are not in the list.
            var before = Server.Requests.Count;
            OnMain(action);
            _app.WaitUntil(until);
            return Server.Requests.Skip(before).ToList();
        }

        /// <summary>
        /// Routes as an answer of the benefits call with this body would.
        /// </summary>
        private void Route(string benefits)
        {
            // Builds a successful response holding the given body and passes it to
            // RedirectUserBasedOnTier as the benefits call's answer.
            var answer = new UnityWebRequest { responseCode = 200, result = UnityWebRequest.Result.Success };
            answer.downloadHandler.text = benefits;
            OnMain(() => Controller.Instance.RedirectUserBasedOnTier(EventIds.GetAccountBenefits, answer));
        }

        private static JsonNode LastEvent(string name)
        {
            var events = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "segment.data", "YOUR_SEGMENT_WRITE_KEY", "events.jsonl");
            // Each line is one JSON event, named under "event" or "name"; Last returns the newest
            // match and throws if none exists.
            return File.ReadAllLines(events).Select(line => JsonNode.Parse(line)).Last(e => (string)(e["event"] ?? e["name"]) == name);
        }

        private static AccountServer StartServer()
        {
            // Port 0 lets the system pick a free port; the listener is stopped so AccountServer
            // can bind that port itself.
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            var port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            var server = new AccountServer(port);
            QuameVexAPIConfig.apiURL = server.Url;
            QuameVexAPIConfig.loginURL = server.Url + "auth/v1/authorize";
            return server;
        }
    }

    /// <summary>
    /// Runs host.dll as a child process and starts BentoGameActivity with the plain MAIN action; it
    /// expects OnDestroy to follow OnCreate directly and the host to exit with 0.
    /// </summary>
    public class GameActivityGuardTests
    {
        [Fact]
        public void AGameStartWithoutThePackageActionFinishesAtOnce()
        {
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
            foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "host.dll"), "-n", "bento.BentoGameActivity", "-a", "android.intent.action.MAIN" })
            {
                start.ArgumentList.Add(arg);
            }
            // A fresh data directory keeps the child from sharing stored data with the in-process
            // app.
            start.Environment["XDG_DATA_HOME"] = Path.Combine(Path.GetTempPath(), "bento-guard-" + Guid.NewGuid());
            using var host = Process.Start(start);
            // Reading all output before WaitForExit keeps a full output pipe from blocking the
            // child.
            var output = host.StandardOutput.ReadToEnd();
            Assert.True(host.WaitForExit(30000));
            Assert.Equal(0, host.ExitCode);
            // Removing carriage returns lets the expected text match under either line ending.
            Assert.Contains("host: bento.BentoGameActivity OnCreate\nhost: bento.BentoGameActivity OnDestroy\n", output.Replace("\r", ""));
        }
    }
}
