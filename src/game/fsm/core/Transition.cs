namespace game.fsm.core
{
    /// <summary>
    /// A transition known by its name; machines compare transitions by reference.
    /// </summary>
    public class Transition : ITransition
    {
        public Transition(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
