namespace bento.Models
{
    /// <summary>
    /// The pages the Controller shows, one per Shell route.
    /// </summary>
    public enum ViewIds
    {
        Loading,
        Login,
        CTATier2,
        Upgrade,
        Spinner
    }
}
