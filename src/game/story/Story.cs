/*
 * Holds one story's descriptor data: id, level name, start position and start offset, plus its own
 * container of map events. The constructor with arguments resolves the display label from the text
 * key "story.{id}".
 */
using game.common;
using game.interaction;
using game.logger;
using game.text;
using game.xml;

namespace game.story
{
    public class Story
    {
        public readonly InteractionContainer MapEvents;

        public string Id;
        public string Label;
        public string Level;
        public int StartX;
        public int StartY;
        public int OffsetStartX;
        public int OffsetStartY;

        /// <summary>
        /// Every story gets an event container, including those built by the argument constructor,
        /// which chains here first.
        /// </summary>
        public Story()
        {
            MapEvents = new InteractionContainer("Story Events");
        }

        public Story(string id, string level, int startX, int startY, int offsetStartX, int offsetStartY) : this()
        {
            Id = id;
            // Resolved once at construction, so a later change of locale does not update an
            // existing story's label.
            Label = TextManager.Instance.GetText($"story.{id}");
            Level = level;
            StartX = startX;
            StartY = startY;
            OffsetStartX = offsetStartX;
            OffsetStartY = offsetStartY;
        }
    }
}
