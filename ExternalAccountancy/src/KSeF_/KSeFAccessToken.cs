namespace ExternalAccountancy.KSeF_
{
    /// <summary>
    /// The tokens of one KSeF sign-in, shared through KSeFTool.AccessToken. RefreshTokenValidUntil stays unset on a
    /// token made by RefreshAccessToken.
    /// </summary>
    public class KSeFAccessToken
    {
        public string AccessToken { get; set; }
        public DateTimeOffset AccessTokenValidUntil { get; set; }
        public string RefreshToken { get; set; }
        public DateTimeOffset? RefreshTokenValidUntil { get; set; }
    }
}
