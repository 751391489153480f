// Stands in for MAUI Essentials' Android WebAuthenticator and the browser it opens. On a phone, the sign-in page
// opens in a browser; when the person has signed in, the page redirects to the app's callback URI, which Android
// hands to the activity filtering it (the app's WebAuthenticatorCallbackActivity), which completes the wait. Here
// the browser is an HTTP client: it asks for the page and follows the web redirects; a redirect to another scheme
// goes to the app's activities as an ACTION_VIEW intent (on the main thread), as a browser hands it to Android. A
// page that answers without redirecting waits for a person, and there is none: the browser is closed, as is one
// that cannot reach the page, and the wait ends with TaskCanceledException, as when the person closes the browser.
// Each step is written to the host's output ("host: browser ...").
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Microsoft.Maui.Authentication;

namespace Stubs.Maui {
    public sealed class HostWebAuthenticator : IWebAuthenticator {
        private const int MaxRedirects = 10;

        private readonly object _lock = new object();
        private TaskCompletionSource<WebAuthenticatorResult> _pending;
        private Uri _callback;

        internal static HostWebAuthenticator Default { get; } = new HostWebAuthenticator();

        public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions webAuthenticatorOptions) {
            return AuthenticateAsync(webAuthenticatorOptions, CancellationToken.None);
        }

        public Task<WebAuthenticatorResult> AuthenticateAsync(WebAuthenticatorOptions webAuthenticatorOptions, CancellationToken cancellationToken) {
            var url = webAuthenticatorOptions?.Url ?? throw new ArgumentNullException(nameof(webAuthenticatorOptions.Url));
            var callback = webAuthenticatorOptions.CallbackUrl ?? throw new ArgumentNullException(nameof(webAuthenticatorOptions.CallbackUrl));
            var pending = new TaskCompletionSource<WebAuthenticatorResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            TaskCompletionSource<WebAuthenticatorResult> previous;
            lock (_lock) {
                // A new sign-in replaces one still waiting, as on Android.
                previous = _pending;
                _pending = pending;
                _callback = callback;
            }
            previous?.TrySetCanceled();
            cancellationToken.Register(() => End(pending, null));
            Essentials.Host.WriteLine("host: browser opens {0}", url);
            _ = Browse(url, pending);
            return pending.Task;
        }

        /// <summary>
        /// The callback activity got the callback URI: the waiting sign-in ends with it. False when nothing waits
        /// for it.
        /// </summary>
        internal bool OnCallback(Android.Net.Uri data) {
            TaskCompletionSource<WebAuthenticatorResult> pending;
            lock (_lock) {
                if (_pending == null || data == null || !Uri.TryCreate(data.ToString(), UriKind.Absolute, out var uri)
                    || !string.Equals(uri.Scheme, _callback.Scheme, StringComparison.OrdinalIgnoreCase)) {
                    return false;
                }
                pending = _pending;
            }
            Essentials.Host.WriteLine("host: browser closes, the app got {0}", data);
            End(pending, new WebAuthenticatorResult(new Uri(data.ToString())));
            return true;
        }

        private void End(TaskCompletionSource<WebAuthenticatorResult> pending, WebAuthenticatorResult result) {
            lock (_lock) {
                if (_pending == pending) {
                    _pending = null;
                }
            }
            if (result != null) {
                pending.TrySetResult(result);
            } else {
                pending.TrySetCanceled();
            }
        }

        private async Task Browse(Uri url, TaskCompletionSource<WebAuthenticatorResult> pending) {
            try {
                using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(30) }) {
                    for (var redirects = 0; redirects <= MaxRedirects && !pending.Task.IsCompleted; redirects++) {
                        using (var response = await browser.GetAsync(url)) {
                            var location = response.Headers.Location;
                            var status = (int) response.StatusCode;
                            if (status < 300 || status >= 400 || location == null) {
                                Essentials.Host.WriteLine("host: browser shows {0} ({1}); nobody is there to sign in, so it is closed", url, status);
                                End(pending, null);
                                return;
                            }
                            url = location.IsAbsoluteUri ? location : new Uri(url, location);
                        }
                        if (url.Scheme != Uri.UriSchemeHttp && url.Scheme != Uri.UriSchemeHttps) {
                            var intent = new Intent(Intent.ActionView, Android.Net.Uri.Parse(url.OriginalString));
                            Essentials.Host.WriteLine("host: browser hands {0} to the app", url.OriginalString);
                            ActivityHost.Post(() => {
                                try {
                                    Android.App.Application.Context.StartActivity(intent);
                                } catch (ActivityNotFoundException e) {
                                    Essentials.Host.WriteLine("host: browser cannot open {0} ({1}), so it is closed", url.OriginalString, e.Message);
                                    End(pending, null);
                                }
                            });
                            return;
                        }
                    }
                    Essentials.Host.WriteLine("host: browser stops after {0} redirects, so it is closed", MaxRedirects);
                    End(pending, null);
                }
            } catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException) {
                Essentials.Host.WriteLine("host: browser cannot reach {0} ({1}), so it is closed", url, e.Message);
                End(pending, null);
            }
        }
    }
}
