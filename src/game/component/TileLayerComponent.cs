/*
 * Holds the current level's tile layers and one TileGridSet per grid; each set holds the grid's
 * draw batches and is updated with the camera. SetTileLayers or Clear replaces the level, and
 * AddSprite and RemoveSprite move sprites between grids and flag the affected set. Update animates
 * the non-actor sprites of enabled grids, then updates every set. Draw renders the light map, then
 * fills SceneComponent's scene image between BeginScene and EndScene.
 */
using System;
using System.Collections.Generic;
using game.actor;
using game.camera;
using game.common;
using game.effect;
using game.light;
using game.logger;
using game.sprite;
using game.tile;
using game.timer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.component
{
    /// <summary>
    /// Draws the current level: its tile layers, grid by grid in order, through the camera, into
    /// the scene (SceneComponent), cleared with the background colour. It also animates the
    /// sprites that are not actors (actors are run by InteractivesComponent). Width and Height
    /// are the map's size in tiles.
    /// </summary>
    public class TileLayerComponent : MonogameDrawableComponent
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(TileLayerComponent));

        private static readonly Lazy<TileLayerComponent> Lazy = new Lazy<TileLayerComponent>(() => new TileLayerComponent());

        public static TileLayerComponent Instance => Lazy.Value;

        /// <summary>
        /// Layers are copied from the list given to SetTileLayers, so that list can change later
        /// without affecting the level.
        /// </summary>
        private readonly List<TileLayer> _tileLayers = new List<TileLayer>();
        /// <summary>
        /// Only grids of the current layers have a set; any other grid gets null from
        /// GetTileGridSet and is skipped when drawing.
        /// </summary>
        private readonly Dictionary<TileGrid, TileGridSet> _tileGridSets = new Dictionary<TileGrid, TileGridSet>();
        private BaseEffect _effect;

        private TileLayerComponent()
        {
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public List<TileLayer> TileLayers => _tileLayers;

        /// <summary>
        /// Whether a level is shown.
        /// </summary>
        public bool HasLevel => _tileLayers.Count > 0;

        public override void Initialize()
        {
            base.Initialize();
            _effect = EffectManager.Instance.GetStandardEffect();
        }

        /// <summary>
        /// Shows these layers (a new level) of a map of width x height tiles.
        /// </summary>
        public void SetTileLayers(List<TileLayer> tileLayers, int width, int height)
        {
            // Clearing first drops the previous level's layers and sets; a grid listed twice keeps
            // the last set made for it.
            Clear();
            Width = width;
            Height = height;
            _tileLayers.AddRange(tileLayers);
            foreach (TileLayer tileLayer in _tileLayers)
            {
                foreach (TileGrid tileGrid in tileLayer.TileGrids)
                {
                    _tileGridSets[tileGrid] = new TileGridSet(tileGrid);
                }
            }
        }

        public void Clear()
        {
            _tileLayers.Clear();
            _tileGridSets.Clear();
            Width = 0;
            Height = 0;
        }

        public TileLayer GetTileLayer(string name)
        {
            // The first layer with exactly this name, or null if none matches.
            return _tileLayers.Find(layer => layer.Name == name);
        }

        public TileGridSet GetTileGridSet(TileGrid tileGrid)
        {
            if (tileGrid == null)
            {
                return null;
            }
            return _tileGridSets.TryGetValue(tileGrid, out var set) ? set : null;
        }

        /// <summary>
        /// Puts a sprite in a grid (an actor learns its grid and layer).
        /// </summary>
        public void AddSprite(TileGrid tileGrid, Sprite sprite)
        {
            if (tileGrid == null || sprite == null)
            {
                return;
            }
            // Removing first keeps a sprite in at most one grid, so adding it again moves it
            // rather than duplicating it.
            RemoveSprite(sprite);
            tileGrid.SpriteList.Add(sprite);
            if (sprite is Actor actor)
            {
                actor.ParentGrid = tileGrid;
                // Taken from the grid, so an actor's layer always matches its grid.
                actor.ParentLayer = tileGrid.ParentLayer;
            }
            TileGridSet set = GetTileGridSet(tileGrid);
            if (set != null)
            {
                // The grid's sprites changed, so its set must redo its culling on its next Update.
                set.NeedCullingUpdate = true;
            }
        }

        /// <summary>
        /// Takes a sprite out of the grid holding it.
        /// </summary>
        public void RemoveSprite(Sprite sprite)
        {
            if (sprite == null)
            {
                return;
            }
            // Actors know their grid, so the lookup is direct. Other sprites need the scan below,
            // which stops at the first grid holding them and only covers grids that have a set.
            TileGrid grid = (sprite as Actor)?.ParentGrid;
            if (grid != null)
            {
                grid.SpriteList.Remove(sprite);
                TileGridSet gridSet = GetTileGridSet(grid);
                if (gridSet != null)
                {
                    gridSet.NeedCullingUpdate = true;
                }
                return;
            }
            foreach (var pair in _tileGridSets)
            {
                if (pair.Key.SpriteList.Remove(sprite))
                {
                    pair.Value.NeedCullingUpdate = true;
                    return;
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            if (!HasLevel)
            {
                return;
            }
            int elapsedMilliseconds = GameTimer.ElapsedMilliseconds;
            Camera camera = Camera.Get();
            foreach (TileLayer tileLayer in _tileLayers)
            {
                foreach (TileGrid tileGrid in tileLayer.TileGrids)
                {
                    if (tileGrid.Enabled)
                    {
                        List<Sprite> sprites = tileGrid.SpriteList;
                        // Count is read on each pass, so sprites added during an update are also
                        // updated this frame.
                        for (int i = 0; i < sprites.Count; i++)
                        {
                            // Skipping actors keeps them from being advanced twice per frame.
                            if (!(sprites[i] is Actor))
                            {
                                sprites[i].Update(elapsedMilliseconds);
                            }
                        }
                    }
                    // Sets are updated with the camera even for disabled grids, whose sprites stay
                    // frozen.
                    GetTileGridSet(tileGrid)?.Update(camera);
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if (!HasLevel || _effect == null)
            {
                return;
            }
            Camera camera = Camera.Get();
            // With no camera, nothing is drawn and EndScene is not called, so SceneComponent.Draw
            // leaves the screen black.
            if (camera == null)
            {
                return;
            }

            SceneComponent scene = SceneComponent.Instance;
            // The light map is drawn before BeginScene switches the device to the scene image.
            LightComponent.Instance.DrawLightMap(camera);
            scene.BeginScene(GraphicsDevice);

            _effect.WorldMatrix = Matrix.Identity;
            _effect.ViewMatrix = camera.ViewMatrix;
            _effect.ProjectionMatrix = camera.ProjectionMatrix;
            _effect.CameraPosition = new Vector2(camera.ViewLeft, camera.ViewBottom);
            _effect.ViewportWidth = camera.Width;
            _effect.ViewportHeight = camera.Height;

            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            // Non-premultiplied alpha blending, so sprites with transparency show the layers drawn
            // before them.
            GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            GraphicsDevice.SamplerStates[0] = SamplerState.PointClamp;

            // Layers, and grids within a layer, are drawn in list order, so later ones cover
            // earlier ones.
            foreach (TileLayer tileLayer in _tileLayers)
            {
                foreach (TileGrid tileGrid in tileLayer.TileGrids)
                {
                    TileGridSet set = GetTileGridSet(tileGrid);
                    // Hidden grids are skipped here but were still updated in Update.
                    if (tileGrid.Visible && set != null && set.Batches.HasData())
                    {
                        set.Batches.Draw(GraphicsDevice, _effect);
                    }
                }
            }

            scene.EndScene(GraphicsDevice);
        }

        public override void Reset()
        {
            Clear();
        }
    }
}
