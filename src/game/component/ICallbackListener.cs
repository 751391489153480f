namespace game.component
{
    /// <summary>
    /// Told about the stages of a timed process (a screen fade).
    /// </summary>
    public interface ICallbackListener
    {
        void OnStart();

        void OnProgress(float progress);

        void OnFinish();

        void OnCancel();

        void OnPause();

        void OnResume();
    }
}
