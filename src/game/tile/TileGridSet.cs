using System.Collections.Generic;
using game.batch;
using game.camera;
using game.sprite;

namespace game.tile
{
    /// <summary>
    /// What draws a grid: the sprites in view, sorted when needed, put in a batch. The culled
    /// list is rebuilt when NeedCullingUpdate is set or the view moved by a tile; the order
    /// when NeedZOrdering is set or the grid sorts its sprites each frame.
    /// </summary>
    public class TileGridSet
    {
        private const int CULLING_MARGIN = 32;

        private readonly List<Sprite> _culled = new List<Sprite>();
        private int _lastViewLeft = int.MinValue;
        private int _lastViewBottom = int.MinValue;

        public TileGridSet(TileGrid tileGrid)
        {
            TileGrid = tileGrid;
            Batches = new Batches("TileGrid_" + tileGrid.Name, 64, 2048, false, false, false);
        }

        public TileGrid TileGrid { get; }

        public Batches Batches { get; }

        public bool NeedZOrdering { get; set; } = true;

        public bool NeedCullingUpdate { get; set; } = true;

        /// <summary>
        /// Refills the batch for this frame's view.
        /// </summary>
        public void Update(Camera camera)
        {
            Batches.Clear();
            if (!TileGrid.Visible || camera == null)
            {
                Batches.Finish();
                return;
            }

            int step = constants.Constants.TILE_SIZE;
            if (NeedCullingUpdate || TileGrid.ZOrdering || System.Math.Abs(camera.ViewLeft - _lastViewLeft) >= step || System.Math.Abs(camera.ViewBottom - _lastViewBottom) >= step)
            {
                _culled.Clear();
                foreach (Sprite sprite in TileGrid.SpriteList)
                {
                    if (camera.IsVisible(sprite.RectDraw, CULLING_MARGIN + step))
                    {
                        _culled.Add(sprite);
                    }
                }
                _lastViewLeft = camera.ViewLeft;
                _lastViewBottom = camera.ViewBottom;
                NeedCullingUpdate = false;
                NeedZOrdering = true;
            }

            if (NeedZOrdering || TileGrid.ZOrdering)
            {
                // Higher sprites are drawn first, lower ones in front; the sort keeps the order of
                // sprites at the same height.
                var ordered = new List<KeyValuePair<int, Sprite>>(_culled.Count);
                for (int i = 0; i < _culled.Count; i++)
                {
                    ordered.Add(new KeyValuePair<int, Sprite>(i, _culled[i]));
                }
                ordered.Sort((a, b) =>
                {
                    int byY = b.Value.Y.CompareTo(a.Value.Y);
                    return byY != 0 ? byY : a.Key.CompareTo(b.Key);
                });
                for (int i = 0; i < ordered.Count; i++)
                {
                    _culled[i] = ordered[i].Value;
                }
                NeedZOrdering = false;
            }

            for (int i = 0; i < _culled.Count; i++)
            {
                Sprite sprite = _culled[i];
                if (sprite.Visible && sprite.Texture != null && !(sprite is actor.Actor { Enabled: false }))
                {
                    Batches.AddQuad(sprite, false);
                }
            }
            Batches.Finish();
        }
    }
}
