/*
 * On the first Update only, freezes every plain animated sprite in the "actor" and "people" grids
 * of the "default" layer on a random frame. Animated oriented sprites are left untouched.
 */
using game.component;
using game.sprite;
using game.texture;
using game.tile;
using game.util;

namespace game.level.custo
{
  public class Map_05_Sintranet_Library_Hidden : CustomMap
  {
    private bool _firstUpdateDone;

    public override void Update(int elapsedMilliseconds)
    {
      if (!this._firstUpdateDone)
      {
        // Set before the work, so later Updates skip straight to the base call.
        this._firstUpdateDone = true;
        TileLayer tileLayer = TileLayerComponent.Instance.GetTileLayer("default");
        this.DisableAllAnimations(tileLayer.GetTileGrid("actor"));
        this.DisableAllAnimations(tileLayer.GetTileGrid("people"));
      }
      base.Update(elapsedMilliseconds);
    }

    private void DisableAllAnimations(TileGrid grid)
    {
      foreach (Sprite sprite in grid.SpriteList)
      {
        if (sprite is AnimatedSprite && !(sprite is AnimatedOrientedSprite))
        {
          ((AnimatedSprite) sprite).Animate = false;
          ((AnimatedSprite) sprite).Loop = false;
          ((AnimatedSprite) sprite).CurrentFrame = RandomUtil.Random(((AnimatedSprite) sprite).FrameCount);
          ((AnimatedSprite) sprite).UpdateTexture();
        }
      }
    }
  }
}
