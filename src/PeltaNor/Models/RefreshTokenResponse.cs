/*
 * Token refresh response whose access token is decoded on demand into a JwtRefreshPayload, so
 * callers can read the subscription tier and the empty-benefits case without decoding the token
 * themselves.
 */
namespace PeltaNor.Models
{
    public class RefreshTokenResponse
    {
        public string access_token;

        private JwtRefreshPayload _jwt;
        /// <summary>
        /// Decodes access_token on first read and caches the result; once cached, later changes to
        /// access_token are not reflected, and a null or empty token yields null.
        /// </summary>
        private JwtRefreshPayload jwt
        {
            get
            {
                if (_jwt == null && !string.IsNullOrEmpty(access_token))
                {
                    _jwt = bento.Jwt.ExtractPayload<JwtRefreshPayload>(access_token);
                }
                return _jwt;
            }
            set
            {
                _jwt = value;
            }
        }

        public void GetSubscriptionTierAndSource(out SubscriptionTier subscriptionTier, out SourceIds sourceId)
        {
            if (jwt != null)
            {
                jwt.GetSubscriptionTierAndSource(out subscriptionTier, out sourceId);
            }
            else
            {
                subscriptionTier = SubscriptionTier.unknown;
                sourceId = SourceIds.unknown;
            }
        }

        public string refresh;
        public int expires_in;
        public string token_type;
        public string scope;

        public string country;
        public string account_id;
        public string profile_id;

        /// <summary>
        /// False when there is no decoded payload or its benefits is null; true only for a present
        /// but empty benefits array.
        /// </summary>
        public bool HasZeroBenefits()
        {
            if (jwt == null)
                return false;

            return jwt.benefits != null && jwt.benefits.Length == 0;
        }
    }
}
