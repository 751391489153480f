/*
 * Lists the analytics property keys. Each member indexes SegmentAPI.Instance.MetaDataKeys to get
 * the key string used in a tracked JsonObject. LoginViewBase uses UserName, GameName,
 * TextOfButtonOrLink, PageOrScreen and ErrorId.
 */
namespace PeltaNor.Analytics
{
    public enum MetaDataKeyNames
    {
        GameName,
        GameId,
        Timestamp,
        Platform,
        DeviceModel,
        DeviceId,
        DeviceName,
        OsName,
        Region,
        UserId,
        UserName,
        GuildId,
        GuildName,
        PlayerLevel,
        TimeZone,
        FailureReason,
        TextOfButtonOrLink,
        PageOrScreen,
        Position,
        Email,
        SubFlowType,
        CtaType,
        SubscriptionProvider,
        LogOutCode,
        Provider,
        Url,
        PackageName,
        ErrorId,
        Country,
        FromBackground,
        Version,
        Build,
        EventSource,
        ZenmevoAccountId,
        SubscriptionTier
    }
}
