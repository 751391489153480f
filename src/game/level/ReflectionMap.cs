/*
 * Custom map that fakes floor reflections. InitCustomMap collects the reflective area actors. Only
 * when there is at least one does it create a hidden, half-transparent, flipped sprite for each
 * qualifying character and add it to the tile layer. Every frame, Update copies each character's
 * texture, orientation, frame and position into its sprite, and shows the sprite only while the
 * character stands in a visible area. The set of reflected characters is fixed at init, so
 * characters appearing later get no reflection.
 */
using System;
using System.Collections.Generic;
using game.actor;
using game.component;
using game.interactive;
using game.sprite;
using Microsoft.Xna.Framework;

namespace game.level
{
    /// <summary>
    /// A level with a reflective floor: the objects whose id starts with "reflexion" mark the
    /// reflective areas. Each character of the level (those passing ExtraPredicate) gets a
    /// reflection, its sprite upside down under its feet, half transparent, drawn in the grid of
    /// the first area while its feet stand inside an area.
    /// </summary>
    public class ReflectionMap : CustomMap
    {
        public const string REFLECTION_PREFIX = "reflexion";

        private readonly List<Actor> _areas = new List<Actor>();
        /// <summary>
        /// One sprite per reflected being, filled only in InitCustomMap and read by Update.
        /// </summary>
        private readonly Dictionary<Being, AnimatedOrientedSprite> _reflexions = new Dictionary<Being, AnimatedOrientedSprite>();

        /// <summary>
        /// Must be set before InitCustomMap, since the filter is applied only there; null accepts
        /// every character.
        /// </summary>
        public Func<Being, bool> ExtraPredicate { get; set; }

        public override void InitCustomMap()
        {
            foreach (InteractiveObject interactiveObject in InteractivesComponent.Instance.InteractiveObjects)
            {
                if (interactiveObject.Id != null && interactiveObject.Id.StartsWith(REFLECTION_PREFIX) && interactiveObject.Actor != null)
                {
                    _areas.Add(interactiveObject.Actor);
                }
            }
            // Without any area no sprites are made, and Update then has nothing to do.
            if (_areas.Count > 0)
            {
                foreach (InteractiveObject interactiveObject in InteractivesComponent.Instance.InteractiveObjects)
                {
                    if (interactiveObject is InteractiveCharacter && interactiveObject.Actor is Being being && (ExtraPredicate == null || ExtraPredicate(being)))
                    {
                        var sprite = new AnimatedOrientedSprite(0f, 0f, 0f) { Animate = false, ReverseY = true, Visible = false };
                        sprite.SetVerticesColor(Color.White * 0.5f);
                        _reflexions[being] = sprite;
                        // All reflections go into the grid of the first area, whichever area the
                        // character later stands in.
                        TileLayerComponent.Instance.AddSprite(_areas[0].ParentGrid, sprite);
                    }
                }
            }
            base.InitCustomMap();
        }

        public override void Update(int elapsedMilliseconds)
        {
            foreach (KeyValuePair<Being, AnimatedOrientedSprite> pair in _reflexions)
            {
                Being being = pair.Key;
                AnimatedOrientedSprite sprite = pair.Value;
                sprite.SetTexturePack(being.TexturePack);
                sprite.SetCurrentOrientation(being.CurrentOrientation, true);
                sprite.CurrentFrame = being.CurrentFrame;
                sprite.UpdateTexture();
                if (sprite.Texture == null)
                {
                    sprite.SetTexture(being.Texture);
                }
                // The flip is set again after the texture update and before the coordinates are
                // computed, so every frame's coordinates are built flipped.
                sprite.ReverseY = true;
                sprite.ComputeTextureCoordinates();
                sprite.X = being.X;
                // The sprite sits one character height below its Y, under the feet: a being at Y
                // 200 with height 48 puts its reflection at Y 152.
                sprite.Y = being.Y - being.Height;
                sprite.Update(elapsedMilliseconds);
                sprite.Visible = being.Visible && being.Enabled && IsOnReflectiveArea(being);
            }
            base.Update(elapsedMilliseconds);
        }

        private bool IsOnReflectiveArea(Being being)
        {
            // The feet point is the centre of the drawn rectangle across and the being's Y; a
            // hidden area reflects nothing.
            int x = being.RectDraw.CenterX;
            for (int i = 0; i < _areas.Count; i++)
            {
                if (_areas[i].Visible && _areas[i].RectDraw.Contains(x, being.Y))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
