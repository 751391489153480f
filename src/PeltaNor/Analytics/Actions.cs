/*
 * Names the user and app events that views pass to SegmentAPI.Instance.Track. LoginViewBase sends
 * LoginSelected, RegistrationSelected and ApplicationErrored. Each value is numbered implicitly
 * from 0, in the order listed.
 */
namespace PeltaNor.Analytics
{
    public enum Actions
    {
        LoginSelected,
        LoginSucceeded,
        LoginFailed,
        AccountLoggedOut,
        Registration,
        RegistrationSelected,
        RegistrationRequested,
        RegistrationSucceeded,
        RegistrationFailed,
        Register,
        Show,
        Click,
        GameUpsell,
        GameUpsellRestriction,
        SubscriptionSelected,
        PasswordResetRequested,
        ApplicationOpened,
        ApplicationBackgrounded,
        ApplicationClosed,
        ApplicationInstalled,
        ApplicationUpdated,
        GameStarted,
        GameOnboarding,
        GameCompleted,
        Error,
        HeartBeat,
        DeepLinkClicked,
        ApplicationErrored,
        GameSelected,
        ApplicationMinimized
    }
}
