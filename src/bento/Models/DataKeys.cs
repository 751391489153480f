namespace bento.Models
{
    /// <summary>
    /// The cached user data. Enum.GetName of each member is its preferences key, so the names are stored data:
    /// renaming one loses the cached value.
    /// </summary>
    public enum DataKeys
    {
        IV,
        AccessToken,
        AccountId,
        ETPId,
        AppVersion
    }
}
