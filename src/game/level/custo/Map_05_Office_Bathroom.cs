/*
 * Draws a mirror reflection of each interactive character on the map. At init it takes the actor
 * of the "reflexion" object as the mirror, builds one non-animating sprite per character and adds
 * these sprites to the mirror's grid. Each Update copies every character's texture pack, frame,
 * orientation and position into its sprite, mirrored about the horizontal line at yAxis. It then
 * clips the sprite's quad and texture coordinates to the mirror's draw rectangle. While cursed is
 * set, the hero's reflection uses a devil texture pack, and two custom script actions set or clear
 * that flag.
 */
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
  public class Map_05_Office_Bathroom : CustomMap
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof (Map_05_Office_Bathroom));
    /// <summary>
    /// Actor of the "reflexion" object; its Y places every reflection and its draw rectangle bounds
    /// them. It stays null when that object is absent.
    /// </summary>
    private Actor mirror;
    /// <summary>
    /// Y of the horizontal reflection axis. A character's offset from it is laid off from the
    /// mirror's Y, and a character lying wholly on one side of it is not reflected.
    /// </summary>
    private int yAxis = 255;
    /// <summary>
    /// Starts true, so the hero's reflection is devilish from the first frame until
    /// RESET_MIRROR_CURSED runs.
    /// </summary>
    private bool cursed = true;
    /// <summary>
    /// Filled once at init, so characters that appear later get no reflection.
    /// </summary>
    private List<Being> beings = new List<Being>();
    /// <summary>
    /// Keyed by the same Being objects as beings; Update looks up each being here, so the two
    /// collections must be filled together.
    /// </summary>
    private readonly Dictionary<Being, AnimatedOrientedSprite> reflexions = new Dictionary<Being, AnimatedOrientedSprite>();

    public Map_05_Office_Bathroom()
    {
      // Each action only flips the flag and resolves its children so the script goes on; the new
      // pack shows on the next Update.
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
      // Every InteractiveCharacter's actor is cast to Being, so the list also holds the hero.
      this.beings = InteractivesComponent.Instance.InteractiveObjects.OfType<InteractiveCharacter>().Select<InteractiveCharacter, Being>(interactiveCharacter => (Being) interactiveCharacter.Actor).ToList<Being>();
      // Animate is off because the frame is copied from the source being every Update instead of
      // being advanced by the sprite.
      this.beings.ForEach(being => this.reflexions[being] = new AnimatedOrientedSprite(0.0f, 0.0f, 0.0f) { Animate = false });
      // Sprites join the mirror's parent grid and so draw in the mirror's layer; this step needs
      // the mirror to have been found.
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

    /// <summary>
    /// Sets the texture and mirrored position, lets the sprite rebuild its vertices, then
    /// overwrites those vertices with the clipped quad and matching texture coordinates.
    /// </summary>
    private void UpdateReflexion(int elapsedMilliseconds, Being sourceBeing, AnimatedOrientedSprite reflexionSprite)
    {
      TexturePack texturePack = sourceBeing.TexturePack;
      // Fallback chain for the cursed hero: the current pack id with the normal part swapped for
      // the devil part, then a devil walk or run pack chosen by "walk" or "run" in the id, then
      // the devil standing pack, and finally the hero's own pack.
      if (this.cursed && sourceBeing is Hero)
      {
        string packId = texturePack.Id;
        string devilPackId = texturePack.Id.Replace(Hero.PACK_TYPE_NORMAL, Hero.PACK_TYPE_DEVIL);
        texturePack = TexturePackManager.Instance.GetTexturePack(devilPackId);
        if (texturePack == null)
        {
          Hero hero = (Hero) sourceBeing;
          if (packId.Contains("walk"))
            texturePack = hero.GetTexturePack(Hero.TEXTURE_WALK, Hero.PACK_TYPE_DEVIL, "plain");
          else if (packId.Contains("run"))
            texturePack = hero.GetTexturePack(Hero.TEXTURE_RUN, Hero.PACK_TYPE_DEVIL, "plain");
        }
        if (texturePack == null)
          texturePack = ((Hero) sourceBeing).GetTexturePack(Hero.TEXTURE_STAND, Hero.PACK_TYPE_DEVIL, "plain");
        if (texturePack == null)
          texturePack = sourceBeing.TexturePack;
      }
      reflexionSprite.SetTexturePack(texturePack);
      // Vertical facings are flipped, so a character facing the mirror is seen facing back, while
      // left and right stay as they are.
      OrientationType orientation = sourceBeing.CurrentOrientation.IsVertical() ? sourceBeing.CurrentOrientation.GetOpposedOrientation() : sourceBeing.CurrentOrientation;
      reflexionSprite.X = sourceBeing.X;
      // Mirrored Y: with yAxis 255 and a being at Y 235, the offset is 20 and the reflection sits
      // at mirror.Y - 20. As the being's Y falls, the reflection's Y falls too.
      reflexionSprite.Y = this.mirror.Y - (this.yAxis - sourceBeing.Y);
      reflexionSprite.SetCurrentOrientation(orientation, true);
      reflexionSprite.CurrentFrame = sourceBeing.CurrentFrame;
      // UpdateTexture and Update rebuild RectDraw and the four vertices from the new pack, frame
      // and position; the clipping below reads those values.
      reflexionSprite.UpdateTexture();
      reflexionSprite.Update(elapsedMilliseconds);
      float fullLeft = reflexionSprite.RectDraw.Left;
      float fullRight = reflexionSprite.RectDraw.Right;
      float fullBottom = reflexionSprite.RectDraw.Bottom;
      float fullTop = reflexionSprite.RectDraw.Top;
      // Pink outline of the unclipped rectangle, shown through the visual debug component.
      VisualDebugComponent.Instance.DrawRectOutline(fullLeft, fullBottom, fullRight, fullTop, Microsoft.Xna.Framework.Color.Pink);
      // Intersection of the sprite's and the mirror's rectangles takes the larger left and bottom
      // and the smaller right and top. Top exceeds Bottom here, so a sprite spanning x 90..130
      // against a mirror spanning 100..200 gives 100..130, a width of 30.
      float clippedLeft = reflexionSprite.RectDraw.Left > this.mirror.RectDraw.Left ? reflexionSprite.RectDraw.Left : this.mirror.RectDraw.Left;
      float clippedRight = reflexionSprite.RectDraw.Right < this.mirror.RectDraw.Right ? reflexionSprite.RectDraw.Right : this.mirror.RectDraw.Right;
      float clippedBottom = reflexionSprite.RectDraw.Bottom > this.mirror.RectDraw.Bottom ? reflexionSprite.RectDraw.Bottom : this.mirror.RectDraw.Bottom;
      float clippedTop = reflexionSprite.RectDraw.Top < this.mirror.RectDraw.Top ? reflexionSprite.RectDraw.Top : this.mirror.RectDraw.Top;
      float clippedWidth = clippedRight - clippedLeft;
      float clippedHeight = clippedTop - clippedBottom;
      // The vertices are structs copied into locals, so they are edited here and written back
      // afterwards; without the write-back the sprite keeps its unclipped quad.
      Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture vertex1 = reflexionSprite.Vertex1;
      Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture vertex2 = reflexionSprite.Vertex2;
      Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture vertex3 = reflexionSprite.Vertex3;
      Microsoft.Xna.Framework.Graphics.VertexPositionColorTexture vertex4 = reflexionSprite.Vertex4;
      // Vertex1 is bottom-left, vertex2 bottom-right, vertex3 top-left and vertex4 top-right.
      vertex1.Position = new Vector3(clippedLeft, clippedBottom, vertex1.Position.Z);
      vertex2.Position = new Vector3(clippedRight, clippedBottom, vertex2.Position.Z);
      vertex3.Position = new Vector3(clippedLeft, clippedTop, vertex3.Position.Z);
      vertex4.Position = new Vector3(clippedRight, clippedTop, vertex4.Position.Z);
      Texture texture = reflexionSprite.Texture;
      float uPerPixel = 1f / texture.TextureAtlas.Width;
      float vPerPixel = 1f / texture.TextureAtlas.Height;
      // Texture coordinates are moved by the same number of pixels clipped off each edge (atlas
      // rows go downwards), then divided by the atlas size. Example: a 1024-wide atlas, texture.X 100 and 10
      // px clipped on the left give U = 110/1024.
      float uLeft = (texture.X + (clippedLeft - fullLeft)) * uPerPixel;
      // uRight adds the clipped width in pixels to uLeft's pixel position before scaling.
      float uRight = (texture.X + (clippedLeft - fullLeft) + clippedWidth) * uPerPixel;
      // With texture.Height 64, clipping 4 px off the top and 5 px off the bottom gives rows
      // texture.Y + 4 to texture.Y + 59.
      float vTop = (texture.Y + (fullTop - clippedTop)) * vPerPixel;
      float vBottom = (texture.Y + texture.Height - (clippedBottom - fullBottom)) * vPerPixel;
      // ReverseX and ReverseY swap the left/right or top/bottom coordinates, so a flipped sprite
      // stays flipped after clipping.
      vertex1.TextureCoordinate = new Vector2(reflexionSprite.ReverseX ? uRight : uLeft, reflexionSprite.ReverseY ? vTop : vBottom);
      vertex2.TextureCoordinate = new Vector2(reflexionSprite.ReverseX ? uLeft : uRight, reflexionSprite.ReverseY ? vTop : vBottom);
      vertex3.TextureCoordinate = new Vector2(reflexionSprite.ReverseX ? uRight : uLeft, reflexionSprite.ReverseY ? vBottom : vTop);
      vertex4.TextureCoordinate = new Vector2(reflexionSprite.ReverseX ? uLeft : uRight, reflexionSprite.ReverseY ? vBottom : vTop);
      reflexionSprite.Vertex1 = vertex1;
      reflexionSprite.Vertex2 = vertex2;
      reflexionSprite.Vertex3 = vertex3;
      reflexionSprite.Vertex4 = vertex4;
      // The reflection is shown only when the source is visible, the clipped area is non-empty and
      // the being spans the axis. With yAxis 255, a being at Y 240 with height 32 covers 240..272
      // and is reflected, while one at Y 260 is not.
      if (sourceBeing.Visible && clippedWidth > 0.0 && clippedHeight > 0.0)
      {
        int beingY = sourceBeing.Y;
        if ((beingY > this.yAxis ? 1 : (beingY + sourceBeing.Height < this.yAxis ? 1 : 0)) != 0)
          reflexionSprite.Visible = false;
        else
          reflexionSprite.Visible = true;
      }
      else
        reflexionSprite.Visible = false;
    }
  }
}
