using System.Collections.Generic;
using game.actor.mine;

namespace game.actor.spider
{
    /// <summary>
    /// A spider that plants mines: a planted mine is switched on and shown where it lies, and
    /// counts in Mines.
    /// </summary>
    public class Spider : Being
    {
        public const string KIND = "spider";

        public Spider(string id, int x, int y, float z = 0f) : base(id, x, y, z)
        {
        }

        public List<MineStatic> Mines { get; } = new List<MineStatic>();

        public void PlantMine(MineStatic mine)
        {
            if (mine == null || Mines.Contains(mine))
            {
                return;
            }
            mine.On = true;
            mine.Enabled = true;
            mine.Visible = true;
            Mines.Add(mine);
        }
    }
}
