/*
 * Collects debug shapes as they are requested during a frame and turns them into thin untextured
 * quads in Draw, which then empties the queue. Quads are pooled across frames, so a steady number
 * of shapes allocates nothing new. Draw uses the camera's view and projection, so coordinates are
 * world pixels.
 */
using System;
using System.Collections.Generic;
using game.batch;
using game.camera;
using game.common;
using game.debug;
using game.effect;
using game.sprite;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace game.component
{
    /// <summary>
    /// Draws debug lines and rectangle outlines over the level, in world pixels, while DrawDebug
    /// is on. Shapes are asked for every frame and drawn once; calls are ignored when it is off.
    /// </summary>
    public class VisualDebugComponent : MonogameDrawableComponent
    {
        private static readonly Lazy<VisualDebugComponent> Lazy = new Lazy<VisualDebugComponent>(() => new VisualDebugComponent());

        public static VisualDebugComponent Instance => Lazy.Value;

        private const float LINE_WIDTH = 1f;

        private readonly List<DebugShape> _shapes = new List<DebugShape>();
        /// <summary>
        /// A pool that only grows: entry n is reused for the n-th line of every frame.
        /// </summary>
        private readonly List<Quad> _quads = new List<Quad>();
        private BaseEffect _effect;
        private Batches _batches;

        private VisualDebugComponent()
        {
        }

        public bool DrawDebug { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            _effect = EffectManager.Instance.GetStandardEffect();
            _batches = new Batches("VisualDebugComponent", 64, 2048, false, false, false);
            _batches.SetNoTexture();
        }

        public void DrawLine(float x1, float y1, float x2, float y2, Color color)
        {
            if (DrawDebug)
            {
                _shapes.Add(DebugShape.Line(x1, y1, x2, y2, color));
            }
        }

        public void DrawRectOutline(float left, float bottom, float right, float top, Color color)
        {
            if (DrawDebug)
            {
                _shapes.Add(DebugShape.RectOutline(left, bottom, right, top, color));
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // With nothing queued, nothing is drawn this frame.
            if (_shapes.Count == 0 || _batches == null)
            {
                return;
            }
            Camera camera = Camera.Get();
            // Shapes queued while the switch was on are dropped if there is no camera or the
            // switch is now off, so they never pile up.
            if (camera == null || !DrawDebug)
            {
                _shapes.Clear();
                return;
            }

            _batches.Clear();
            int used = 0;
            foreach (DebugShape shape in _shapes)
            {
                if (shape.Type == DebugShapeType.LINE)
                {
                    AddLine(shape.X1, shape.Y1, shape.X2, shape.Y2, shape.Color, ref used);
                }
                else
                {
                    // An outline is four lines through the corners (X1, Y1), (X2, Y1), (X2, Y2),
                    // (X1, Y2) and back to the start.
                    AddLine(shape.X1, shape.Y1, shape.X2, shape.Y1, shape.Color, ref used);
                    AddLine(shape.X2, shape.Y1, shape.X2, shape.Y2, shape.Color, ref used);
                    AddLine(shape.X2, shape.Y2, shape.X1, shape.Y2, shape.Color, ref used);
                    AddLine(shape.X1, shape.Y2, shape.X1, shape.Y1, shape.Color, ref used);
                }
            }
            // Emptied after building, so each request is drawn for one frame only; callers must
            // add shapes again every frame.
            _shapes.Clear();
            _batches.Finish();

            _effect.WorldMatrix = Matrix.Identity;
            _effect.ViewMatrix = camera.ViewMatrix;
            _effect.ProjectionMatrix = camera.ProjectionMatrix;
            _effect.CameraPosition = new Vector2(camera.ViewLeft, camera.ViewBottom);
            _effect.ViewportWidth = camera.Width;
            _effect.ViewportHeight = camera.Height;
            GraphicsDevice.DepthStencilState = DepthStencilState.None;
            GraphicsDevice.BlendState = BlendState.NonPremultiplied;
            _batches.Draw(GraphicsDevice, _effect);
        }

        private void AddLine(float x1, float y1, float x2, float y2, Color color, ref int used)
        {
            if (used == _quads.Count)
            {
                _quads.Add(new Quad(0f, 0f, 0f, 1f, 1f, null, color));
            }
            Quad quad = _quads[used++];

            // A thin rectangle along the segment, LINE_WIDTH wide.
            var direction = new Vector2(x2 - x1, y2 - y1);
            // A zero-length segment takes the x axis as its direction, so Normalize gets a
            // non-zero vector; the resulting quad has no length.
            if (direction.LengthSquared() < 0.0001f)
            {
                direction = Vector2.UnitX;
            }
            direction.Normalize();
            // A perpendicular of half the width, so the quad spans LINE_WIDTH across the segment.
            // From (0, 0) to (10, 0): the normal is (0, 0.5), giving corners (0, -0.5), (10,
            // -0.5), (0, 0.5) and (10, 0.5).
            var normal = new Vector2(-direction.Y, direction.X) * (LINE_WIDTH / 2f);

            // The vertices are edited as local copies and written back to the quad below.
            VertexPositionColorTexture v1 = quad.Vertex1;
            VertexPositionColorTexture v2 = quad.Vertex2;
            VertexPositionColorTexture v3 = quad.Vertex3;
            VertexPositionColorTexture v4 = quad.Vertex4;
            v1.Position = new Vector3(x1 - normal.X, y1 - normal.Y, 0f);
            v2.Position = new Vector3(x2 - normal.X, y2 - normal.Y, 0f);
            v3.Position = new Vector3(x1 + normal.X, y1 + normal.Y, 0f);
            v4.Position = new Vector3(x2 + normal.X, y2 + normal.Y, 0f);
            quad.Vertex1 = v1;
            quad.Vertex2 = v2;
            quad.Vertex3 = v3;
            quad.Vertex4 = v4;
            // Set on every use, since a pooled quad keeps the colour of its last use.
            quad.SetVerticesColor(color);
            _batches.AddQuad(quad, false);
        }

        public override void Reset()
        {
            // Only the queue is dropped; the quad pool is kept.
            _shapes.Clear();
        }
    }
}
