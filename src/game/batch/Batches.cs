using System;
using System.Collections.Generic;
using game.effect;
using game.logger;
using game.sprite;
using game.texture;
using Microsoft.Xna.Framework.Graphics;

namespace game.batch
{
    /// <summary>
    /// Collects quads as triangles (VertexPositionColorTexture, two clockwise triangles per quad)
    /// and draws them with an effect's passes. A quad's vertices are copied when it is added, so a
    /// quad may be changed and added again. Draws are split wherever the texture changes and every
    /// maxQuadsPerDraw quads.
    /// <para>
    /// The texture of a quad is, in order: none after SetNoTexture(); GetTextureFunc(quad) when set
    /// (called at draw time); otherwise the image of the quad's Texture atlas (a manual atlas is
    /// loaded on first draw).
    /// </para>
    /// Use: Clear(), AddQuad()..., Finish(), then Draw() each frame; Draw finishes a batch left
    /// unfinished.
    /// </summary>
    public class Batches
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Batches));

        private readonly int _maxQuadsPerDraw;
        private readonly bool _sortByZ;
        private readonly bool _staticData;
        private readonly bool _logPool;

        private VertexPositionColorTexture[] _vertices;
        private Quad[] _quads;
        private TextureAtlas[] _atlases;
        private Texture2D[] _drawTextures;
        private int _quadCount;
        private bool _finished;
        private bool _noTexture;

        private readonly short[] _indices;
        private VertexBuffer _vertexBuffer;
        private IndexBuffer _indexBuffer;
        private bool _vertexBufferDirty;

        /// <param name="id">name used in logs</param>
        /// <param name="poolInitialSize">number of quads the batch holds before it grows</param>
        /// <param name="maxQuadsPerDraw">most quads sent in one draw call (at most 8192)</param>
        /// <param name="sortByZ">Finish orders the quads by Z, lowest (farthest) first; quads of equal
        /// Z keep their order</param>
        /// <param name="staticData">Finish uploads the vertices to a vertex buffer kept on the graphics
        /// card, for batches rebuilt rarely and drawn often</param>
        /// <param name="logPool">logs each growth of the batch</param>
        public Batches(string id, int poolInitialSize, int maxQuadsPerDraw, bool sortByZ, bool staticData, bool logPool)
        {
            Id = id;
            _maxQuadsPerDraw = Math.Max(1, Math.Min(maxQuadsPerDraw, short.MaxValue / 4));
            _sortByZ = sortByZ;
            _staticData = staticData;
            _logPool = logPool;

            var capacity = Math.Max(1, poolInitialSize);
            _vertices = new VertexPositionColorTexture[capacity * 4];
            _quads = new Quad[capacity];
            _atlases = new TextureAtlas[capacity];
            _drawTextures = new Texture2D[capacity];

            _indices = new short[_maxQuadsPerDraw * 6];
            for (int i = 0; i < _maxQuadsPerDraw; i++)
            {
                // Vertex order: 0 bottom-left, 1 bottom-right, 2 top-left, 3 top-right; both
                // triangles are clockwise in the y-up space, so the default cull mode keeps them.
                _indices[i * 6] = (short) (i * 4);
                _indices[i * 6 + 1] = (short) (i * 4 + 2);
                _indices[i * 6 + 2] = (short) (i * 4 + 1);
                _indices[i * 6 + 3] = (short) (i * 4 + 1);
                _indices[i * 6 + 4] = (short) (i * 4 + 2);
                _indices[i * 6 + 5] = (short) (i * 4 + 3);
            }
        }

        public string Id { get; set; }

        /// <summary>
        /// Gives the texture of each quad at draw time, instead of the quad's own atlas.
        /// </summary>
        public Func<Quad, Texture2D> GetTextureFunc { get; set; }

        public int QuadCount => _quadCount;

        /// <summary>
        /// Draws vertex colours only.
        /// </summary>
        public void SetNoTexture()
        {
            _noTexture = true;
            GetTextureFunc = null;
        }

        public bool HasData()
        {
            return _quadCount > 0;
        }

        public void Clear()
        {
            Array.Clear(_quads, 0, _quadCount);
            Array.Clear(_atlases, 0, _quadCount);
            _quadCount = 0;
            _finished = false;
        }

        /// <summary>
        /// Copies the quad's vertices into the batch; atFront puts it before the quads already
        /// added, so it is drawn below them.
        /// </summary>
        public void AddQuad(Quad quad, bool atFront)
        {
            if (quad == null)
            {
                return;
            }

            EnsureCapacity(_quadCount + 1);
            int index = _quadCount;
            if (atFront && _quadCount > 0)
            {
                Array.Copy(_vertices, 0, _vertices, 4, _quadCount * 4);
                Array.Copy(_quads, 0, _quads, 1, _quadCount);
                Array.Copy(_atlases, 0, _atlases, 1, _quadCount);
                index = 0;
            }

            int v = index * 4;
            _vertices[v] = quad.Vertex1;
            _vertices[v + 1] = quad.Vertex2;
            _vertices[v + 2] = quad.Vertex3;
            _vertices[v + 3] = quad.Vertex4;
            _quads[index] = quad;
            _atlases[index] = quad.Texture?.TextureAtlas;
            _quadCount++;
            _finished = false;
        }

        public void AddQuads(List<Quad> quads, bool atFront)
        {
            if (atFront)
            {
                // Added backwards so that the list keeps its order in front of the others.
                for (int i = quads.Count - 1; i >= 0; i--)
                {
                    AddQuad(quads[i], true);
                }

                return;
            }

            for (int i = 0; i < quads.Count; i++)
            {
                AddQuad(quads[i], false);
            }
        }

        /// <summary>
        /// Ends the building of the batch: sorts by Z when asked and marks the vertex buffer for
        /// upload for static batches.
        /// </summary>
        public void Finish()
        {
            if (_sortByZ && _quadCount > 1)
            {
                SortByZ();
            }

            _vertexBufferDirty = true;
            _finished = true;
        }

        public void Draw(GraphicsDevice graphicsDevice, BaseEffect effect)
        {
            if (_quadCount == 0)
            {
                return;
            }

            if (!_finished)
            {
                Finish();
            }

            if (_staticData)
            {
                UploadVertexBuffer(graphicsDevice);
            }

            for (int i = 0; i < _quadCount; i++)
            {
                _drawTextures[i] = GetTexture(i);
            }

            int start = 0;
            while (start < _quadCount)
            {
                var texture = _drawTextures[start];
                int end = start + 1;
                while (end < _quadCount && end - start < _maxQuadsPerDraw && _drawTextures[end] == texture)
                {
                    end++;
                }

                effect.Texture = texture;
                // Textures created on loader threads bind themselves to the first unit behind the
                // device's back, so the unit is reset to have the pass bind this batch's texture again.
                graphicsDevice.Textures[0] = null;
                int count = end - start;
                foreach (var pass in effect.CurrentTechnique.Passes)
                {
                    pass.Apply();
                    if (_staticData)
                    {
                        graphicsDevice.DrawIndexedPrimitives(PrimitiveType.TriangleList, start * 4, 0, count * 2);
                    }
                    else
                    {
                        graphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, _vertices, start * 4, count * 4, _indices, 0, count * 2);
                    }
                }

                start = end;
            }

            Array.Clear(_drawTextures, 0, _quadCount);
        }

        private Texture2D GetTexture(int index)
        {
            if (_noTexture)
            {
                return null;
            }

            if (GetTextureFunc != null)
            {
                return GetTextureFunc(_quads[index]);
            }

            var atlas = _atlases[index];
            if (atlas == null)
            {
                return null;
            }

            if (atlas.Texture == null && atlas.Manual)
            {
                TextureManager.Instance.LoadTexture(atlas);
            }

            return atlas.Texture;
        }

        private void UploadVertexBuffer(GraphicsDevice graphicsDevice)
        {
            if (_vertexBuffer == null || _vertexBuffer.VertexCount < _quadCount * 4)
            {
                _vertexBuffer?.Dispose();
                _vertexBuffer = new VertexBuffer(graphicsDevice, VertexPositionColorTexture.VertexDeclaration, _vertices.Length, BufferUsage.WriteOnly);
                _vertexBufferDirty = true;
            }

            if (_indexBuffer == null)
            {
                _indexBuffer = new IndexBuffer(graphicsDevice, IndexElementSize.SixteenBits, _indices.Length, BufferUsage.WriteOnly);
                _indexBuffer.SetData(_indices);
            }

            if (_vertexBufferDirty)
            {
                _vertexBuffer.SetData(_vertices, 0, _quadCount * 4);
                _vertexBufferDirty = false;
            }

            graphicsDevice.SetVertexBuffer(_vertexBuffer);
            graphicsDevice.Indices = _indexBuffer;
        }

        private void SortByZ()
        {
            var order = new int[_quadCount];
            for (int i = 0; i < _quadCount; i++)
            {
                order[i] = i;
            }

            var vertices = _vertices;
            // Stable: equal depths keep the order in which they were added.
            Array.Sort(order, (a, b) =>
            {
                int result = vertices[a * 4].Position.Z.CompareTo(vertices[b * 4].Position.Z);
                return result != 0 ? result : a.CompareTo(b);
            });

            var sortedVertices = new VertexPositionColorTexture[_vertices.Length];
            var sortedQuads = new Quad[_quads.Length];
            var sortedAtlases = new TextureAtlas[_atlases.Length];
            for (int i = 0; i < _quadCount; i++)
            {
                Array.Copy(_vertices, order[i] * 4, sortedVertices, i * 4, 4);
                sortedQuads[i] = _quads[order[i]];
                sortedAtlases[i] = _atlases[order[i]];
            }

            _vertices = sortedVertices;
            _quads = sortedQuads;
            _atlases = sortedAtlases;
        }

        private void EnsureCapacity(int quadCount)
        {
            if (quadCount <= _quads.Length)
            {
                return;
            }

            int capacity = Math.Max(quadCount, _quads.Length * 2);
            if (_logPool)
            {
                Logger.Debug("Batches {0} grows from {1} to {2} quads", Id, _quads.Length, capacity);
            }

            Array.Resize(ref _vertices, capacity * 4);
            Array.Resize(ref _quads, capacity);
            Array.Resize(ref _atlases, capacity);
            Array.Resize(ref _drawTextures, capacity);
            // A larger vertex array needs a larger vertex buffer.
            _vertexBuffer?.Dispose();
            _vertexBuffer = null;
        }

        public override string ToString()
        {
            return string.Format("Batches {0} [{1} quads]", Id, _quadCount);
        }
    }
}
