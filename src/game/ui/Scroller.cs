using System;
using System.Collections.Generic;
using System.IO;
using game.font;
using game.texture;
using Microsoft.Xna.Framework;

namespace game.ui
{
    /// <summary>
    /// Text that scrolls up over a video, one line after the other, from under the bottom edge
    /// until the last line has left the top (end credits of a cutscene). Lines starting with "_"
    /// are bold headings (the "_" is not shown). When the last line is gone, Finished is set and
    /// FinishedCallback runs once; hiding the scroller runs its HideAction.
    /// </summary>
    public class Scroller : UiItem
    {
        private static readonly int DefaultZ = 1;

        /// <summary>
        /// Milliseconds per UI unit of scrolling.
        /// </summary>
        public static readonly int DefaultStepTime = 16;

        private readonly List<Label> _lines = new List<Label>();
        private readonly List<int> _lineOffsets = new List<int>();
        private int _textHeight;
        private int _scroll;
        private int _elapsed;
        private bool _finished;

        public Scroller() : base("scroller-container", 0, 0, DefaultZ, 1000, 1000, 1, false)
        {
            Visible = false;
            Inputable = false;
        }

        /// <summary>
        /// Sets the (already localized) text, one scrolling line per text line; it shows from the
        /// start on the next Display.
        /// </summary>
        public void Setup(string text)
        {
            RemoveAllChildComponent();
            _lines.Clear();
            _lineOffsets.Clear();

            var font = BitmapFontsManager.Instance.GetFont();
            var boldFont = BitmapFontsManager.Instance.GetBoldFont();
            int offset = 0;
            using (var reader = new StringReader(text ?? ""))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    bool heading = line.StartsWith("_");
                    var lineFont = heading ? boldFont : font;
                    var label = new Label("scroller-line-" + _lines.Count, lineFont, heading ? line.Substring(1) : line);
                    label.ColorSet(Color.White);
                    label.SetShadow(Color.Black, 1, -1);
                    AddChildComponent(label);
                    _lines.Add(label);
                    // Each line takes its font's line step plus one unit of spacing.
                    offset += lineFont.UiHeight + 1;
                    _lineOffsets.Add(offset);
                }
            }

            _textHeight = offset;
            _scroll = 0;
            _elapsed = 0;
            _finished = false;
        }

        public int StepTime { get; set; } = DefaultStepTime;

        public bool Finished => _finished;

        /// <summary>
        /// Runs once when the last line has scrolled away.
        /// </summary>
        public Action FinishedCallback { get; set; }

        /// <summary>
        /// Runs when the scroller is hidden.
        /// </summary>
        public Action HideAction { get; set; }

        public override void Display()
        {
            _scroll = 0;
            _elapsed = 0;
            _finished = false;
            Update(0);
            base.Display();
        }

        public override void Update(int elapsedMilliseconds)
        {
            Width = ParentItem.Width;
            Height = ParentItem.Height;
            X = 0;
            Y = 0;

            if (!_finished && StepTime > 0)
            {
                _elapsed += elapsedMilliseconds;
                _scroll += _elapsed / StepTime;
                _elapsed %= StepTime;
            }

            // The first line starts just under the bottom edge, each next one a line lower.
            for (var i = 0; i < _lines.Count; i++)
            {
                var line = _lines[i];
                line.X = (Width - line.Width) / 2;
                line.Y = _scroll - _lineOffsets[i];
                line.Visible = line.Y + line.Height > 0 && line.Y < Height;
            }

            if (!_finished && _scroll - _textHeight > Height)
            {
                _finished = true;
                FinishedCallback?.Invoke();
            }

            base.Update(elapsedMilliseconds);
        }

        public override void Hide()
        {
            base.Hide();
            HideAction?.Invoke();
        }

        public override TextureAtlas TextureAtlas => UiComponent.UiAtlas;
    }
}
