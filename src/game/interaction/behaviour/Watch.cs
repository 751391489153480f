using game.actor;
using game.component;
using game.sprite;

namespace game.interaction.behaviour
{
    /// <summary>
    /// What a being sees: a detect zone in front of it, as deep as its sight (SHORT, MEDIUM,
    /// LARGE) and as wide as the depth, starting at the being's edge. The hero inside the zone,
    /// visible and enabled, is spotted.
    /// </summary>
    public class Watch
    {
        public Watch(Being watcher, SightType sight = SightType.MEDIUM)
        {
            Watcher = watcher;
            Sight = sight;
        }

        public Being Watcher { get; }

        public SightType Sight { get; set; }

        /// <summary>
        /// The being seen at the last update, or null.
        /// </summary>
        public Being SpottedBeing { get; private set; }

        /// <summary>
        /// Whether the hero stood in the detect zone at the last update (seen or not).
        /// </summary>
        public bool IsInDetectZone { get; private set; }

        public static int GetSightDistance(SightType sight)
        {
            switch (sight)
            {
                case SightType.SHORT: return 32;
                case SightType.LARGE: return 112;
                default: return 64;
            }
        }

        public void Update(int elapsedMilliseconds)
        {
            Hero hero = InteractivesComponent.Instance.GetHero(false);
            IsInDetectZone = false;
            SpottedBeing = null;
            if (hero == null || Watcher == null || !Watcher.Enabled || hero == Watcher)
            {
                return;
            }

            GetDetectZone(out int left, out int bottom, out int right, out int top);
            SpriteRect heroRect = hero.RectDraw;
            IsInDetectZone = heroRect.CenterX >= left && heroRect.CenterX <= right && hero.Y >= bottom && hero.Y <= top;
            if (IsInDetectZone && hero.Visible && hero.Enabled)
            {
                SpottedBeing = hero;
            }
        }

        /// <summary>
        /// The detect zone in world pixels (y up).
        /// </summary>
        public void GetDetectZone(out int left, out int bottom, out int right, out int top)
        {
            int distance = GetSightDistance(Sight);
            SpriteRect rect = Watcher.RectDraw;
            OrientationType orientation = Watcher.CurrentOrientation ?? OrientationType.DOWN;
            int half = distance / 2;
            if (orientation == OrientationType.UP)
            {
                left = rect.CenterX - half; right = rect.CenterX + half; bottom = Watcher.Y; top = Watcher.Y + distance;
            }
            else if (orientation == OrientationType.LEFT)
            {
                left = rect.Left - distance; right = rect.Left; bottom = Watcher.Y - half; top = Watcher.Y + half;
            }
            else if (orientation == OrientationType.RIGHT)
            {
                left = rect.Right; right = rect.Right + distance; bottom = Watcher.Y - half; top = Watcher.Y + half;
            }
            else
            {
                left = rect.CenterX - half; right = rect.CenterX + half; bottom = Watcher.Y - distance; top = Watcher.Y;
            }
        }
    }
}
