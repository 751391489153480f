// Stands in for the account web service the shell app signs in to and asks for the account's benefits (its
// licences), as an HTTP server on 127.0.0.1 (the app's BENTO_API_URL and BENTO_LOGIN_URL point at it):
// - GET auth/v1/authorize (OAuth authorization code): nobody types a password here, so the sign-in page signs the
//   person in at once (prompt=register makes a new account, anything else the server's own account) and sends the
//   browser to the app's redirect (a bare scheme means SCHEME://auth) with a one-time code;
// - POST auth/v1/token: grant_type authorization_code (code, client_id, redirect_uri as at the authorize) or
//   refresh_token; answers a token response whose access token is a JSON Web Token it signs (HS256, 5 minutes);
// - GET subs/v1/subscriptions/ACCOUNT/benefits with that bearer token: every account is a free one, so it refuses as
//   a licence server does, 404 subscription.not_found; POST subs/v1/purchases/google: no store can confirm a
//   purchase here, 422 purchase.not_verified. A missing, forged or expired token is 401, another account's 403.
// Tokens are signed with a key fixed for all runs. Errors are JSON {code, message}. Each request is written to the
// host's output ("account server: ...") and kept in Requests; a test may make the next requests fail (Fail), as a
// server in trouble does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Web;

namespace Stubs {
    public sealed class AccountServer : IDisposable {
        public const int DefaultPort = 8480;

        private sealed class Account {
            internal readonly string Id = Guid.NewGuid().ToString();
            internal readonly string UserId = Guid.NewGuid().ToString();
            internal readonly string ProfileId = Guid.NewGuid().ToString();
        }

        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// The signing key stays the same from run to run, as a service's does, so a cached token outlives a restart.
        /// </summary>
        private readonly byte[] _key = SHA256.HashData(Encoding.UTF8.GetBytes("bento account server stand-in"));
        private readonly Account _account = new Account();
        private readonly ConcurrentDictionary<string, (Account Account, string ClientId, string Redirect)> _codes = new();
        private readonly ConcurrentDictionary<string, (Account Account, string ClientId)> _refreshTokens = new();
        private readonly List<string> _requests = new List<string>();
        private int _failures;
        private int _failureStatus;

        public AccountServer(int port = DefaultPort) {
            Url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "account server" }.Start();
            Maui.Essentials.Host.WriteLine("account server: listening at {0}", Url);
        }

        public string Url { get; }

        /// <summary>
        /// The requests answered so far, as "METHOD /path STATUS".
        /// </summary>
        public IReadOnlyList<string> Requests {
            get {
                lock (_requests) {
                    return _requests.ToArray();
                }
            }
        }

        /// <summary>
        /// For tests: the next count requests are answered with this status (a server fault) instead.
        /// </summary>
        public void Fail(int count, int status) {
            lock (_requests) {
                _failures = count;
                _failureStatus = status;
            }
        }

        public void Dispose() {
            _listener.Close();
        }

        private void Listen() {
            while (_listener.IsListening) {
                HttpListenerContext context;
                try {
                    context = _listener.GetContext();
                } catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context) {
            var request = context.Request;
            var response = context.Response;
            int status;
            JsonNode body;
            lock (_requests) {
                status = _failures > 0 ? _failureStatus : 0;
                _failures = Math.Max(0, _failures - 1);
            }
            if (status != 0) {
                body = Error(status >= 500 ? "server.error" : "request.failed", "The request failed with status " + status);
            } else {
                try {
                    (status, body) = Route(request, response);
                } catch (Exception e) {
                    (status, body) = (500, Error("server.error", e.Message));
                }
            }
            lock (_requests) {
                _requests.Add(request.HttpMethod + " " + request.Url.AbsolutePath + " " + status);
            }
            Maui.Essentials.Host.WriteLine("account server: {0} {1} {2}", request.HttpMethod, request.Url.AbsolutePath, status);
            response.StatusCode = status;
            if (body != null) {
                var bytes = Encoding.UTF8.GetBytes(body.ToJsonString());
                response.ContentType = "application/json";
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            response.Close();
        }

        private (int, JsonNode) Route(HttpListenerRequest request, HttpListenerResponse response) {
            var path = request.Url.AbsolutePath.Trim('/');
            var parts = path.Split('/');
            if (request.HttpMethod == "GET" && path == "auth/v1/authorize") {
                return Authorize(request.QueryString, response);
            }
            if (request.HttpMethod == "POST" && path == "auth/v1/token") {
                using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
                return Token(HttpUtility.ParseQueryString(reader.ReadToEnd()));
            }
            var isBenefits = request.HttpMethod == "GET" && parts.Length == 5 && path.StartsWith("subs/v1/subscriptions/") && parts[4] == "benefits";
            var isPurchase = request.HttpMethod == "POST" && path == "subs/v1/purchases/google";
            if (!isBenefits && !isPurchase) {
                return (404, Error("not_found", "No such resource: " + request.HttpMethod + " /" + path));
            }
            var accountId = Verify(request.Headers["Authorization"]);
            if (accountId == null) {
                return (401, Error("auth.invalid_token", "The access token is missing, invalid or expired"));
            }
            if (isPurchase) {
                return (422, Error("purchase.not_verified", "The store could not confirm this purchase"));
            }
            if (parts[3] != accountId) {
                return (403, Error("auth.forbidden", "The token does not belong to this account"));
            }
            return (404, Error("subscription.not_found", "This account has no subscription"));
        }

        private (int, JsonNode) Authorize(NameValueCollection query, HttpListenerResponse response) {
            var redirect = query["redirect_uri"];
            if (string.IsNullOrEmpty(query["client_id"]) || query["response_type"] != "code" || string.IsNullOrEmpty(redirect)) {
                return (400, Error("auth.invalid_request", "client_id, redirect_uri and response_type=code are needed"));
            }
            var code = Guid.NewGuid().ToString("N");
            _codes[code] = (query["prompt"] == "register" ? new Account() : _account, query["client_id"], redirect);
            response.RedirectLocation = (redirect.Contains("://") ? redirect : redirect + "://auth") + "?code=" + code;
            return (302, null);
        }

        private (int, JsonNode) Token(NameValueCollection form) {
            Account account;
            var clientId = form["client_id"];
            string refreshToken;
            if (form["grant_type"] == "authorization_code" && form["code"] != null && _codes.TryRemove(form["code"], out var grant)
                    && grant.ClientId == clientId && grant.Redirect == form["redirect_uri"]) {
                account = grant.Account;
                refreshToken = Guid.NewGuid().ToString("N");
                _refreshTokens[refreshToken] = (account, clientId);
            } else if (form["grant_type"] == "refresh_token" && form["refresh_token"] != null
                    && _refreshTokens.TryGetValue(form["refresh_token"], out var known) && known.ClientId == clientId) {
                account = known.Account;
                refreshToken = form["refresh_token"];
            } else {
                return (400, Error("auth.invalid_grant", "The code or refresh token is not valid for this client"));
            }
            var claims = new JsonObject {
                ["anonymous_id"] = Guid.NewGuid().ToString(), ["client_id"] = clientId, ["country"] = "US",
                ["etp_user_id"] = account.UserId, ["exp"] = DateTimeOffset.UtcNow.AddMinutes(5).ToUnixTimeSeconds(),
                ["jti"] = Guid.NewGuid().ToString(), ["maturity"] = "M2", ["oauth_scope"] = "offline_access",
                ["scopes"] = new JsonObject { ["cr"] = new JsonObject { ["acc_id"] = account.Id, ["ext_id"] = account.UserId } },
                ["status"] = "ACTIVE", ["benefits"] = new JsonArray()
            };
            return (200, new JsonObject {
                ["access_token"] = Sign(claims), ["refresh_token"] = refreshToken, ["expires_in"] = 300, ["token_type"] = "Bearer",
                ["scope"] = "offline_access", ["country"] = "US", ["account_id"] = account.Id, ["profile_id"] = account.ProfileId
            });
        }

        private string Sign(JsonObject claims) {
            var content = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}")) + "." + Base64Url(Encoding.UTF8.GetBytes(claims.ToJsonString()));
            return content + "." + Base64Url(HMACSHA256.HashData(_key, Encoding.ASCII.GetBytes(content)));
        }

        /// <summary>
        /// The account of a valid, unexpired bearer token this server signed, or null.
        /// </summary>
        private string Verify(string authorization) {
            var token = authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7) : "";
            var parts = token.Split('.');
            if (parts.Length != 3 || Base64Url(HMACSHA256.HashData(_key, Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]))) != parts[2]) {
                return null;
            }
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            var claims = JsonNode.Parse(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=')));
            return (long) claims["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds() ? (string) claims["scopes"]["cr"]["acc_id"] : null;
        }

        private static string Base64Url(byte[] bytes) {
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        private static JsonNode Error(string code, string message) {
            return new JsonObject { ["code"] = code, ["message"] = message };
        }
    }
}
