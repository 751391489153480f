// Part of the stand-in for MonoGame's Android activity (AndroidGameActivity.cs). On a device the views an app adds
// to its window are drawn by Android over the game's surface; here the game draws in a window of its own, so this
// component, drawn after all of the game's, draws the activity's views in it: the window's view tree laid out at
// the screen's size (Stubs.HostDevice) and scaled to the game's back buffer. Backgrounds, text views (their
// typeface, colour and unblurred shadow) and scroll views (clipped, moved by their scroll) are drawn; a vertical
// LinearLayout stacks its children by its gravity, other groups lay theirs over each other at their top left; a
// SurfaceView shows no picture (nothing decodes video here), so it is black.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Android.Widget;
using Microsoft.Xna.Framework.Graphics;
using AColor = Android.Graphics.Color;
using FontMetrics = Android.Graphics.FontMetrics;

namespace Microsoft.Xna.Framework {
    internal sealed class ViewOverlay : DrawableGameComponent {
        private readonly Window _window;
        private readonly Dictionary<(string, string, float), Texture2D> _texts = new Dictionary<(string, string, float), Texture2D>();
        private readonly HashSet<(string, string, float)> _drawn = new HashSet<(string, string, float)>();
        private readonly RasterizerState _scissor = new RasterizerState { ScissorTestEnable = true };
        private SpriteBatch _batch;
        private Texture2D _pixel;
        private Vector2 _scale;

        internal ViewOverlay(Game game, Window window) : base(game) {
            _window = window;
        }

        /// <summary>
        /// Last of all, whatever order the game gave its components before initializing them.
        /// </summary>
        public override void Initialize() {
            base.Initialize();
            DrawOrder = int.MaxValue;
        }

        public override void Draw(GameTime gameTime) {
            var root = (ViewGroup) _window.DecorView;
            if (root.ChildCount > 0 && _window.Visible) {
                if (_batch == null) {
                    _batch = new SpriteBatch(GraphicsDevice);
                    _pixel = new Texture2D(GraphicsDevice, 1, 1);
                    _pixel.SetData(new[] { Color.White });
                }
                var buffer = GraphicsDevice.PresentationParameters;
                _scale = new Vector2(buffer.BackBufferWidth / (float) Stubs.HostDevice.ScreenWidth, buffer.BackBufferHeight / (float) Stubs.HostDevice.ScreenHeight);
                GraphicsDevice.SetRenderTarget(null);
                Begin(null);
                DrawView(root, 0, 0, root.Width, root.Height);
                _batch.End();
            }
            foreach (var key in _texts.Keys.Where(k => !_drawn.Contains(k)).ToList()) {
                _texts[key].Dispose();
                _texts.Remove(key);
            }
            _drawn.Clear();
        }

        private void Begin(Rectangle? clip) {
            if (clip is Rectangle area) {
                GraphicsDevice.ScissorRectangle = new Rectangle((int) (area.X * _scale.X), (int) (area.Y * _scale.Y), (int) Math.Ceiling(area.Width * _scale.X), (int) Math.Ceiling(area.Height * _scale.Y));
            }
            _batch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied, SamplerState.LinearClamp, DepthStencilState.None,
                clip == null ? RasterizerState.CullNone : _scissor, null, Matrix.CreateScale(_scale.X, _scale.Y, 1));
        }

        private void DrawView(View view, float x, float y, int width, int height) {
            if (view.Visibility == ViewStates.Gone) {
                return;
            }
            x += view.X;
            y += view.Y;
            if (view.BackgroundColor is AColor background) {
                Fill(x, y, width, height, background);
            }
            switch (view) {
                case SurfaceView:
                    Fill(x, y, width, height, new AColor(0, 0, 0, 0xFF));
                    break;
                case TextView text:
                    DrawText(text, x, y, width, height);
                    break;
                case ScrollView scroll when scroll.ChildCount > 0:
                    var content = scroll.GetChildAt(0);
                    _batch.End();
                    Begin(new Rectangle((int) x, (int) y, width, height));
                    DrawView(content, x + scroll.PaddingLeft, y - scroll.ScrollY, content.Width, HeightOf(content, height, false));
                    _batch.End();
                    Begin(null);
                    break;
                case LinearLayout linear when linear.Orientation == Orientation.Vertical:
                    var children = Children(linear).ToList();
                    var heights = children.Select(c => HeightOf(c, height, true)).ToList();
                    var gravity = linear.Gravity & LinearLayout.VerticalMask;
                    var top = y + (gravity == GravityFlags.Bottom ? height - heights.Sum() : gravity == (GravityFlags) 0x10 ? (height - heights.Sum()) / 2f : 0);
                    for (var i = 0; i < children.Count; i++) {
                        var child = children[i];
                        var left = (linear.Gravity & LinearLayout.HorizontalMask) == GravityFlags.CenterHorizontal ? (linear.InnerWidth - child.Width) / 2f : 0;
                        DrawView(child, x + linear.PaddingLeft + left, top, child.Width, heights[i]);
                        top += heights[i];
                    }
                    break;
                case ViewGroup group:
                    foreach (var child in Children(group)) {
                        DrawView(child, x + group.PaddingLeft, y, child.Width, HeightOf(child, height, true));
                    }
                    break;
            }
        }

        private static IEnumerable<View> Children(ViewGroup group) {
            return Enumerable.Range(0, group.ChildCount).Select(group.GetChildAt).Where(c => c.Visibility != ViewStates.Gone);
        }

        /// <summary>
        /// The height a view takes when its parent offers it that much (bounded), or lets it be as high as its
        /// content (in a scroll view): as Android's measure pass, a plain view wrapping its content takes what it is
        /// offered, or its minimum height when nothing bounds it.
        /// </summary>
        private static int HeightOf(View view, int offered, bool bounded) {
            var asked = view.LayoutParameters?.Height ?? ViewGroup.LayoutParams.WrapContent;
            if (asked >= 0) {
                return asked;
            }
            if (asked == ViewGroup.LayoutParams.MatchParent && bounded) {
                return offered;
            }
            var content = view switch {
                TextView text => Lines(text).Length * LineHeight(text),
                ScrollView => bounded ? offered : 0,
                LinearLayout linear when linear.Orientation == Orientation.Vertical => Children(linear).Sum(c => HeightOf(c, offered, bounded)),
                ViewGroup group => Children(group).Select(c => HeightOf(c, offered, bounded)).DefaultIfEmpty(0).Max(),
                _ => bounded ? offered : 0
            };
            content = Math.Max(content, view.MinimumHeight);
            return bounded ? Math.Min(content, offered) : content;
        }

        private static string[] Lines(TextView text) {
            return (text.Text ?? "").Replace("\r\n", "\n").Split('\n');
        }

        private static FontMetrics Font(TextView text) {
            return FontMetrics.Of(text.Typeface?.File ?? Android.Graphics.Typeface.DefaultFile);
        }

        private static int LineHeight(TextView text) {
            var font = Font(text);
            return font == null ? (int) text.TextSize : (int) Math.Ceiling((font.Ascent - font.Descent) * text.TextSize / font.UnitsPerEm);
        }

        private void DrawText(TextView text, float x, float y, int width, int height) {
            var font = Font(text);
            if (font == null) {
                return;
            }
            var lines = Lines(text);
            var lineHeight = LineHeight(text);
            var centered = (text.Gravity & GravityFlags.Center) == GravityFlags.Center;
            var top = y + (centered ? (height - lines.Length * lineHeight) / 2f : 0);
            foreach (var line in lines) {
                if (line.Length > 0) {
                    var texture = TextTexture(font, text, line);
                    var size = new Vector2(texture.Width / _scale.Y, texture.Height / _scale.Y);
                    var left = x + (centered ? (width - size.X) / 2 : 0);
                    if (text.Shadow is var (dx, dy, shadow)) {
                        _batch.Draw(texture, new Rectangle((int) (left + dx), (int) (top + dy), (int) size.X, (int) size.Y), Tint(shadow));
                    }
                    _batch.Draw(texture, new Rectangle((int) left, (int) top, (int) size.X, (int) size.Y), Tint(text.TextColor));
                }
                top += lineHeight;
            }
        }

        /// <summary>
        /// The line rasterized at the size it has on the back buffer, white with the glyphs' coverage as alpha.
        /// </summary>
        private Texture2D TextTexture(FontMetrics font, TextView text, string line) {
            var file = text.Typeface?.File ?? Android.Graphics.Typeface.DefaultFile;
            var key = (file, line, text.TextSize * _scale.Y);
            _drawn.Add(key);
            if (!_texts.TryGetValue(key, out var texture)) {
                var coverage = font.Rasterize(line, key.Item3, out var width, out var height);
                texture = new Texture2D(GraphicsDevice, width, height);
                texture.SetData(coverage.Select(a => new Color((byte) 255, (byte) 255, (byte) 255, a)).ToArray());
                _texts[key] = texture;
            }
            return texture;
        }

        private void Fill(float x, float y, int width, int height, AColor color) {
            _batch.Draw(_pixel, new Rectangle((int) x, (int) y, width, height), Tint(color));
        }

        private static Color Tint(AColor color) {
            return new Color(color.R, color.G, color.B, color.A);
        }
    }
}
