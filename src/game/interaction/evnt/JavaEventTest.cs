namespace game.interaction.evnt
{
    /// <summary>
    /// A test written by a custom map for an ON_JAVA_EVENT event. Init receives the event and
    /// returns false to leave it off; it sets Timer (the polling period in ms) and Repeat. The
    /// event fires each time Test turns true; without Repeat it fires once per false-to-true
    /// change, with Repeat at every poll while Test holds.
    /// </summary>
    public abstract class JavaEventTest
    {
        public InteractionContainer ParentJavaEvent { get; set; }

        public bool Repeat { get; set; }

        public int Timer { get; set; }

        public abstract bool Init(InteractionContainer parentJavaEvent);

        public abstract bool Test();
    }
}
