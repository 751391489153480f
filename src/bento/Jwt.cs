using System;
using System.Text;
using PeltaNor.Models;
using Segment.Serialization;

namespace bento
{
    /// <summary>
    /// Reads the claims of a JSON Web Token (header.payload.signature, each part base64url). The signature is not
    /// checked: the token comes straight from the account server over its own connection.
    /// </summary>
    public static class Jwt
    {
        /// <summary>
        /// The payload part of the token, read as T (public fields and properties named as the claims).
        /// </summary>
        public static T ExtractPayload<T>(string accessToken)
        {
            var parts = (accessToken ?? "").Split('.');
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            byte[] bytes = Convert.FromBase64String(payload);
            return JsonUtility.FromJson<T>(Encoding.UTF8.GetString(bytes));
        }

        /// <summary>
        /// The account id (claim scopes.cr.acc_id).
        /// </summary>
        public static string GetCRAccountId<T>(string accessToken) where T : JwtPayload
        {
            return ExtractPayload<T>(accessToken)?.scopes?.cr?.acc_id;
        }

        /// <summary>
        /// The user id the analytics know the player by (claim etp_user_id).
        /// </summary>
        public static string GetETPAccountId<T>(string accessToken) where T : JwtPayload
        {
            return ExtractPayload<T>(accessToken)?.etp_user_id;
        }
    }
}
