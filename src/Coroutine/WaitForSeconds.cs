namespace Coroutine
{
    /// <summary>
    /// Yielded by a coroutine to resume it after this many seconds (see <see cref="Start"/>).
    /// </summary>
    public class WaitForSeconds
    {
        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }

        public float Seconds { get; }
    }
}
