using game.component;
using game.interaction.evnt.tile;
using game.sound;
using game.zone;

namespace game.actor.mine
{
    /// <summary>
    /// A mine lying on the floor. While On and enabled it explodes when the hero steps into its
    /// detection zone (its size grown by DetectMargin on each side); ForceExplode sets it off from
    /// code. Exploding shows the "exploded" state, plays the sound, hurts the hero if he is in the
    /// detection zone and fires the object's ON_STATE_CHANGE event.
    /// </summary>
    public class MineStatic : Actor
    {
        public const string KIND = "mine";

        public MineStatic(string id, int x, int y, float z = 0f) : base(id, x, y, z)
        {
            ZonesDetect = new Zones(this);
        }

        public bool On { get; set; } = true;

        public bool Exploded { get; private set; }

        public int DetectMargin { get; set; } = 8;

        public int Damage { get; set; } = 50;

        public string ExplosionSound { get; set; } = "fx_mine_explode";

        public Zones ZonesDetect { get; }

        public override void InitZones()
        {
            base.InitZones();
            ZonesDetect.Clear();
            foreach (Zone zone in Zones)
            {
                ZonesDetect.Add(new Zone(ZoneType.HIT, zone.Shape, zone.OffsetX - DetectMargin, zone.OffsetY - DetectMargin, zone.Width + 2 * DetectMargin, zone.Height + 2 * DetectMargin));
            }
            ZonesDetect.UpdatePosition(X, Y);
        }

        protected override void PositionChanged()
        {
            base.PositionChanged();
            ZonesDetect?.UpdatePosition(X, Y);
        }

        public override void Update(int elapsedMilliseconds)
        {
            Hero hero = InteractivesComponent.Instance.GetHero(false);
            if (On && Enabled && !Exploded && hero != null && hero.Enabled && Zones.IsZonesColliding(hero.Zones, 0, 0, ZonesDetect))
            {
                ForceExplode();
            }
            base.Update(elapsedMilliseconds);
        }

        public void ForceExplode()
        {
            if (Exploded)
            {
                return;
            }
            Exploded = true;
            On = false;
            State = "exploded";
            SoundFx sound = SoundMusicComponent.Instance.GetSound(ExplosionSound);
            if (sound != null)
            {
                SoundMusicComponent.Instance.Play(sound, this);
            }
            Hero hero = InteractivesComponent.Instance.GetHero(false);
            if (hero != null && Zones.IsZonesColliding(hero.Zones, 0, 0, ZonesDetect))
            {
                hero.Damage(Damage);
            }
            InteractiveObject?.FireEvent(TileEventType.ON_STATE_CHANGE, hero);
        }
    }
}
