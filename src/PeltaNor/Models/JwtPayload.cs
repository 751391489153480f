/*
 * Plain property bag holding claims read from a token payload, with nested Scopes and Cr objects
 * for the scoped account ids; it has no behaviour, so each value is whatever the deserializer
 * filled in, or null and zero when a claim is absent.
 */
namespace PeltaNor.Models
{
    public class JwtPayload
    {
        public string anonymous_id { get; set; }
        public string client_id { get; set; }
        public string client_tag { get; set; }
        public string country { get; set; }
        public string etp_user_id { get; set; }
        public int exp { get; set; }
        public string jti { get; set; }
        public string maturity { get; set; }
        public string oauth_scope { get; set; }
        public Scopes scopes { get; set; }
        public string status { get; set; }
        public string tnt { get; set; }
    }

    public class Scopes
    {
        public Cr cr { get; set; }
    }

    public class Cr
    {
        public string acc_id { get; set; }
        public string ext_id { get; set; }
    }
}
