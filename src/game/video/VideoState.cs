/*
 * Six video states valued 0 to 5, with NOTHING first and END last.
 */
namespace game.video
{
    public enum VideoState
    {
        NOTHING, REQUEST_START, PAUSED, PLAYING, FINISHED, END
    }
}
