using System;
using System.Collections.Generic;
using System.Linq;
using game.action;
using game.actor;
using game.component;
using game.interaction;
using game.interaction.action.advanced;
using game.interactive;
using game.logger;
using game.sprite;
using game.texture;
using game.tile;
using game.zone;
using Microsoft.Xna.Framework;

namespace game.level.custo
{
  /// <summary>
  /// Draws a mirrored copy of every interactive character inside the "reflexion" object's
  /// rectangle, clipped to its edges; while cursed, the hero's copy uses the devil texture packs.
  /// </summary>
  public class Map_05_Office_Bathroom : CustomMap
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof (Map_05_Office_Bathroom));
    private Actor mirror;
    /// <summary>
    /// Mirror axis in world Y: a being's reflection sits as far below the mirror's Y as the being
    /// stands below this line, and is hidden once the being is wholly above or below it.
    /// </summary>
    private int yAxis = 255;
    private bool cursed = true;
    private List<Being> beings = new List<Being>();
    private readonly Dictionary<Being, AnimatedOrientedSprite> reflexions = new Dictionary<Being, AnimatedOrientedSprite>();

    public Map_05_Office_Bathroom()
    {
      // Set and cleared by map scripts through their custom actions; child actions still run after
      // the flag changes.
      this.CustomActions["SET_MIRROR_CURSED"] = (a, actor) =>
      {
        this.cursed = true;
        a.ResolveChildActions(actor);
      };
      this.CustomActions["RESET_MIRROR_CURSED"] = (a, actor) =>
      {
        this.cursed = false;
        a.ResolveChildActions(actor);
      };
    }

    public override void InitCustomMap()
    {
      InteractiveObject interactiveObject = InteractivesComponent.Instance.GetInteractiveObject("reflexion");
      if (interactiveObject != null)
        this.mirror = interactiveObject.Actor;
      // Only characters present at init get a reflection; anything spawned later has no entry in
      // reflexions.
      this.beings = InteractivesComponent.Instance.InteractiveObjects.OfType<InteractiveCharacter>().Select<InteractiveCharacter, Being>(interactiveCharacter => (Being) interactiveCharacter.Actor).ToList<Being>();
      this.beings.ForEach(being => this.reflexions[being] = new AnimatedOrientedSprite(0.0f, 0.0f, 0.0f) { Animate = false });
      // Every reflection sprite goes into the mirror's own grid, so this needs the "reflexion"
      // object; if it is missing, mirror is null and this line throws.
      this.reflexions.Values.ToList<AnimatedOrientedSprite>().ForEach(sprite => TileLayerComponent.Instance.AddSprite(this.mirror.ParentGrid, sprite));
      base.InitCustomMap();
    }

    public override void Update(int elapsedMilliseconds)
    {
      for (int index = 0; index < this.beings.Count; ++index)
      {
        Being being = this.beings[index];
        AnimatedOrientedSprite reflexion = this.reflexions[being];
        this.UpdateReflexion(elapsedMilliseconds, being, reflexion);
      }
      if (Game.DrawDebug)
        VisualDebugComponent.Instance.DrawLine(-10000f, this.yAxis, 100000f, this.yAxis, Microsoft.Xna.Framework.Color.Red);
      base.Update(elapsedMilliseconds);
    }

    private void UpdateReflexion(int elapsedMilliseconds, Being sourceBeing, AnimatedOrientedSprite reflexionSprite)
    {
      TexturePack texturePack = sourceBeing.TexturePack;
      if (this.cursed && sourceBeing is Hero)
      {
        string id = texturePack.Id;
        // First try the same pack id with the normal pack type swapped for the devil one, so the
        // animation (walk, run, stand) stays matched.
        string str = texturePack.Id.Replace(Hero.PACK_TYPE_NORMAL, Hero.PACK_TYPE_DEVIL);
        texturePack = TexturePackManager.Instance.GetTexturePack(str);
        if (texturePack == null)
        {
          Hero hero = (Hero) sourceBeing;
          if (id.Contains("walk"))
            texturePack = hero.GetTexturePack(Hero.TEXTURE_WALK, Hero.PACK_TYPE_DEVIL, "plain");
          else if (id.Contains("run"))
            texturePack = hero.GetTexturePack(Hero.TEXTURE_RUN, Hero.PACK_TYPE_DEVIL, "plain");
        }
        // Fall back to the devil standing pack, and after that to the hero's own pack, so the
        // reflection always gets a texture.
        if (texturePack == null)
          texturePack = ((Hero) sourceBeing).GetTexturePack(Hero.TEXTURE_STAND, Hero.PACK_TYPE_DEVIL, "plain");
        if (texturePack == null)
          texturePack = sourceBeing.TexturePack;
      }
      reflexionSprite.SetTexturePack(texturePack);
      // Only a vertical facing is flipped: someone facing the mirror is seen facing back, while
      // left and right stay as they are.
      OrientationType type = sourceBeing.CurrentOrientation.IsVertical() ? sourceBeing.CurrentOrientation.GetOpposedOrientation() : sourceBeing.CurrentOrientation;
      reflexionSprite.X = sourceBeing.X;
      // Example: yAxis 255, being.Y 200, mirror.Y 400 gives a reflection Y of 345.
      reflexionSprite.Y = this.mirror.Y - (this.yAxis - sourceBeing.Y);
      reflexionSprite.SetCurrentOrientation(type, true);
      reflexionSprite.CurrentFrame = sourceBeing.CurrentFrame;
      reflexionSprite.UpdateTexture();
      reflexionSprite.Update(elapsedMilliseconds);
      float left1 = reflexionSprite.RectDraw.Left;
      float right1 = reflexionSprite.RectDraw.Right;
      float bottom1 = reflexionSprite.RectDraw.Bottom;
      float top1 = reflexionSprite.RectDraw.Top;
      // Pink outline marks the reflection's full, unclipped rectangle for visual debugging.
      VisualDebugComponent.Instance.DrawRectOutline(left1, bottom1, right1, top1, Microsoft.Xna.Framework.Color.Pink);
      // The next four lines intersect the reflection's rectangle with the mirror's, so only the
      // part inside the frame is drawn.
      float left2 = reflexionSprite.RectDraw.Left > this.mirror.RectDraw.Left ? reflexionSprite.RectDraw.Left : this.mirror.RectDraw.Left;
      float right2 = reflexionSprite.RectDraw.Right < this.mirror.RectDraw.Right ? reflexionSprite.RectDraw.Right : this.mirror.RectDraw.Right;
      float bottom2 = reflexionSprite.RectDraw.Bottom > this.mirror.RectDraw.Bottom ? reflexionSprite.RectDraw.Bottom : this.mirror.RectDraw.Bottom;
      float top2 = reflexionSprite.RectDraw.Top < this.mirror.RectDraw.Top ? reflexionSprite.RectDraw.Top : this.mirror.RectDraw.Top;
      float num1 = right2 - left2;
      float num2 = top2 - bottom2;
      // The vertices are structs, so each is copied, changed and written back below; changing the
      // copies alone would do nothing.
      Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture vertex1 = reflexionSprite.Vertex1;
      Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture vertex2 = reflexionSprite.Vertex2;
      Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture vertex3 = reflexionSprite.Vertex3;
      Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture vertex4 = reflexionSprite.Vertex4;
      vertex1.Position = new Vector3(left2, bottom2, vertex1.Position.Z);
      vertex2.Position = new Vector3(right2, bottom2, vertex2.Position.Z);
      vertex3.Position = new Vector3(left2, top2, vertex3.Position.Z);
      vertex4.Position = new Vector3(right2, top2, vertex4.Position.Z);
      Texture texture = reflexionSprite.Texture;
      float num3 = 1f / texture.TextureAtlas.Width;
      float num4 = 1f / texture.TextureAtlas.Height;
      // Texture coordinates are moved by the same number of pixels clipped off each edge (atlas
      // rows go downwards), then divided by the atlas size. Example: a 1024-wide atlas, texture.X 100 and 10
      // px clipped on the left give U = 110/1024.
      float num5 = (texture.X + (left2 - left1)) * num3;
      float num6 = (texture.X + (left2 - left1) + num1) * num3;
      float num7 = (texture.Y + (top1 - top2)) * num4;
      float num8 = (texture.Y + texture.Height - (bottom2 - bottom1)) * num4;
      // U and V are swapped to match the sprite's ReverseX/ReverseY, keeping flipped frames
      // correct after clipping.
      vertex1.TextureCoordinate = new Vector2(reflexionSprite.ReverseX ? num6 : num5, reflexionSprite.ReverseY ? num7 : num8);
      vertex2.TextureCoordinate = new Vector2(reflexionSprite.ReverseX ? num5 : num6, reflexionSprite.ReverseY ? num7 : num8);
      vertex3.TextureCoordinate = new Vector2(reflexionSprite.ReverseX ? num6 : num5, reflexionSprite.ReverseY ? num8 : num7);
      vertex4.TextureCoordinate = new Vector2(reflexionSprite.ReverseX ? num5 : num6, reflexionSprite.ReverseY ? num8 : num7);
      reflexionSprite.Vertex1 = vertex1;
      reflexionSprite.Vertex2 = vertex2;
      reflexionSprite.Vertex3 = vertex3;
      reflexionSprite.Vertex4 = vertex4;
      // A zero or negative width or height means the reflection falls wholly outside the mirror.
      if (sourceBeing.Visible && num1 > 0.0 && num2 > 0.0)
      {
        int y1 = sourceBeing.Y;
        // Hidden when the being's bottom is above the axis or its top is below it, i.e. it does
        // not straddle the line.
        if ((y1 > this.yAxis ? 1 : (y1 + sourceBeing.Height < this.yAxis ? 1 : 0)) != 0)
          reflexionSprite.Visible = false;
        else
          reflexionSprite.Visible = true;
      }
      else
        reflexionSprite.Visible = false;
    }
  }
}
