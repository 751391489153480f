/*
 * Lays out a string as pooled glyph quads, wrapping whole words to Width and supporting inline
 * {name} textures and <hex>…</> color spans. UpdateGeometry strips the tags with ParseFormatting,
 * groups glyphs into words, and hands each word to ComputePastWord and PastWord. These place chars
 * at an x relative to the text and on a line below Y. ComputeHorizontalAlign then adds X plus any
 * alignment shift. Later moves and scrolls shift the existing chars by deltas instead of laying
 * out again, and Update3DObject rebuilds the quad list with shadows first. A reveal mode shows
 * chars one at a time across a range of lines.
 */
using Microsoft.Xna.Framework;
using game.manager;
using game.font;
using game.logger;
using game.pool;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using game.texture;
using game.util;
using System.Linq;
using Object = System.Object;

namespace game.ui;

public class BitmapText : UiItem {
    
    private static readonly Logger Logger = LogManager.GetLogger(typeof(BitmapText));
    
    private readonly BitmapFontData _font;
    private string _text;
    private bool _singleLine;
    private int _previousX;
    private int _previousY;
    private int _textOffsetX;
    private int _textOffsetY;
    private int _previousTextOffsetX;
    private int _previousTextOffsetY;
    private bool _textOffsetChanged;
    private readonly List<BitmapCharData> _word;
    private int _letterOffsetX;
    private int _letterOffsetLine;
    /// <summary>
    /// Matches an opening color tag of six to eight hex digits in angle brackets; the digits
    /// between the brackets go to ColorUtil.ImportHexColor with white as its fallback argument.
    /// </summary>
    private readonly string TAG_COLOR_REGEX = "<[0-9a-fA-F]{6,8}>";
    /// <summary>
    /// Used both as a regex and as a plain substring test: color parsing runs only when the text
    /// contains this closing tag at least once.
    /// </summary>
    private readonly string TAG_CLOSE_REGEX = "</>";
    /// <summary>
    /// One color per char of the parsed text, later trimmed of spaces and newlines so entry n lines
    /// up with _bitmapChars[n]; left empty when the text has no closing tag, and then every char
    /// takes Color.
    /// </summary>
    private readonly List<Color> _charColors;
    /// <summary>
    /// Parsed-text indices of spaces and newlines, which produce no BitmapChar; their entries are
    /// removed from _charColors after layout.
    /// </summary>
    private readonly ListArrayStruct<int> _charColorsToRemove;
    /// <summary>
    /// First reserved char standing for an inline texture: the nth distinct {name} tag in a text
    /// becomes this value plus n.
    /// </summary>
    private readonly char _charTextureIndex = (char) 0xFFEF;
    /// <summary>
    /// Filled by ParseFormatting and read by UpdateGeometry to turn a reserved char back into its
    /// texture.
    /// </summary>
    private readonly Dictionary<char, Texture> _charTexturesMap;
    private bool _shadowed;
    private Color _shadowColor;
    private int _shadowOffsetX;
    private int _shadowOffsetY;
    /// <summary>
    /// Chars come from PoolBitmapChar and are given back before each rebuild and on Hide; the
    /// shadow list below is also refilled on every Update3DObject.
    /// </summary>
    private List<BitmapChar> _bitmapChars = new();
    private List<BitmapChar> _bitmapCharsShadow = new();
    private bool _alignCenter;
    private bool _alignRight;
    private bool _alignLeft = true;
    private bool _revealing;
    private int _revealStartLine;
    private int _revealEndLine;
    /// <summary>
    /// _revealTime is the reveal speed divided by this, in milliseconds per char: a speed of 40
    /// gives (int)(40 / 2.5) = 16 ms.
    /// </summary>
    private readonly float _speedFactor = 2.5f;
    private int _revealTime = 100;
    private int _revealSpeed;
    /// <summary>
    /// Index into _bitmapChars of the next char to show; the reveal stops once it reaches
    /// _revealEndIndex or the end of the list.
    /// </summary>
    private int _revealIndex;
    private int _revealEndIndex;
    private int _revealTimeLeft;
    /// <summary>
    /// Scratch list holding one line's chars during alignment; cleared after each line and when
    /// alignment ends.
    /// </summary>
    private List<BitmapChar> _tmpCharLine = new();
    
    /// <summary>
    /// Shared by every BitmapText; a char taken from it belongs to this text until the text
    /// rebuilds or hides and gives it back.
    /// </summary>
    public static PoolQ<BitmapChar> PoolBitmapChar = PoolManager.Instance.GetPoolQ("BitmapText", 12 * 1024, new PoolObjectBuilderImpl<BitmapChar>(() => new BitmapChar(), bitmapChar => bitmapChar));
    
    /// <summary>
    /// A word may end after any of these chars; IsBreakChar scans the array linearly, so their
    /// order does not matter.
    /// </summary>
    private static readonly char[] breakChars = {
        '\t',
        '\n',
        ' ',
        '!',
        '-',
        '.',
        '/',
        ':',
        ';',
        '<',
        '=',
        '>',
        '?',
        '\\',
        '_',
        '|'
    };
    public static int DefaultRevealSpeed = 40;
    
    /// <summary>
    /// With build false, layout is left to the caller, which lets the other constructor set
    /// _singleLine first. Sanitize runs before any layout so CRLF pairs never reach it.
    /// </summary>
    public BitmapText(string id, BitmapFontData font, string text, int x, int y, int z = 0, int width = 0, int height = 0, bool build = true) : base(id, x, y, z, width, height, 1, false) {
        _previousX = x;
        _previousY = y;
        _font = font;
        _text = text;
        _letterOffsetX = 0;
        _letterOffsetLine = 0;
        _word = new List<BitmapCharData>();
        _textOffsetChanged = false;
        _charColors = new List<Color>();
        _charColorsToRemove = new ListArrayStruct<int>("BitmapText_charsColorsToRemove");
        _charTexturesMap = new Dictionary<char, Texture>();
        Sanitize();
        if (build)
            UpdateGeometry(0);
    }

    /// <summary>
    /// A text with no width to wrap in: one line, laid out at once.
    /// </summary>
    public BitmapText(string id, BitmapFontData font, string text, int x, int y) : this(id, font, text, x, y, 0, 0, 0, false) {
        // Set before layout because UpdateGeometry sizes Width and Height from the laid-out line
        // only when this flag is on.
        _singleLine = true;
        UpdateGeometry(0);
    }

    public override void Update(int elapsedMilliseconds) {
        if (Updatable) {
            // Each step the elapsed time pays for shows one char, so a long frame shows several:
            // with _revealTime 16, _revealTimeLeft 0 and 40 ms elapsed, the count goes from -40
            // through -24 and -8 to 8, and three chars appear.
            if (_revealing) {
                _revealTimeLeft -= elapsedMilliseconds;
                while (_revealTimeLeft <= 0) {
                    _revealTimeLeft += _revealTime;
                    try {
                        _bitmapChars[_revealIndex].Visible = true;
                        Need3DUpdate = true;
                        _revealIndex++;
                        // StopReveal makes every char visible, so ending here also shows the char
                        // at _revealEndIndex and any chars outside the range.
                        if (_revealIndex >= _bitmapChars.Count || _revealIndex >= _revealEndIndex) {
                            StopReveal();
                            break;
                        }
                    }
                    catch (Exception e) {
                        Logger.Error(e, "Error while revealing text");
                        StopReveal();
                        break;
                    }
                }
            }

            // Position is applied before the scroll offset; both shift the chars already laid out
            // by a delta rather than laying out again.
            if (PositionChanged) {
                UpdatePosition(elapsedMilliseconds);
            }

            if (_textOffsetChanged) {
                UpdateOffsetPosition();
            }
        }
            
        // The base update runs even when Updatable is false.
        base.Update(elapsedMilliseconds);
    }

    /// <summary>
    /// Rebuilds everything from _text. Old chars go back to the pool, and the scroll offset returns
    /// to zero because the new chars are placed without it.
    /// </summary>
    public override void UpdateGeometry(int elapsedMilliseconds) {
        _word.Clear();
        Quads.Clear();

        for (var index = 0; index < _bitmapChars.Count; index++) {
            PoolBitmapChar.GiveBack(_bitmapChars[index]);
        }
        _bitmapChars.Clear();
        for (var index = 0; index < _bitmapCharsShadow.Count; index++) {
            PoolBitmapChar.GiveBack(_bitmapCharsShadow[index]);
        }
        _bitmapCharsShadow.Clear();
        _textOffsetX = 0;
        _textOffsetY = 0;
        _previousTextOffsetX = 0;
        _previousTextOffsetY = 0;
        _letterOffsetLine = 0;
        _letterOffsetX = 0;
        _charColorsToRemove.Clear();

        // Tags are stripped here, so the indices below refer to the parsed text, which is also how
        // _charColors is indexed.
        string parsedText = ParseFormatting();
        char[] chars = parsedText.ToCharArray();

        BitmapCharData bitmapCharData;
        for (int i = 0; i < parsedText.Length; i++) {
            try {
                char c = chars[i];
                bool pastWord;
                // Spaces, newlines, tabs and other control chars get no glyph and always end the
                // current word.
                if (c <= ' ') {
                    bitmapCharData = null;
                }
                else if (c >= _charTextureIndex /* Dedicated index for textures */) {
                    if (_charTexturesMap.TryGetValue(c, out var texture)) {
                        bitmapCharData = new BitmapCharData() {
                            TextureAtlas = texture.TextureAtlas,
                            IsTexture = true,
                            Height = texture.Height,
                            Name = texture.Name,
                            U0 = texture.U0,
                            U1 = texture.U1,
                            V0 = texture.V0,
                            V1 = texture.V1,
                            Width = texture.Width,
                            X = texture.X,
                            Y = texture.Y,
                        };
                        // Textures taller than a line are shrunk to the line height, keeping their
                        // aspect: a 32x64 texture with UiHeight 16 gives reduction 4 and becomes
                        // 8x16.
                        if (bitmapCharData.Height > _font.UiHeight) {
                            float reduction = (float) texture.Height / _font.UiHeight;
                            bitmapCharData.Height = _font.UiHeight;
                            bitmapCharData.Width = (int) (texture.Width / reduction);
                        }
                    }
                    else {
                        // An unmapped char in the reserved range falls back to the font's own
                        // glyph.
                        Logger.Error("Impossible to find mapped character {1} for texture for text {0}", _text, c);
                        bitmapCharData = _font.GetChar(c);
                    }
                }
                else {
                    bitmapCharData = _font.GetChar(c);
                }

                // A break char that has a glyph ends the word after itself, unless it is the last
                // char or the next one is also a break char. So in "end. next", the '.' stays in
                // the word and the following space does the break.
                pastWord = bitmapCharData == null;
                if (!pastWord) {
                    pastWord = IsBreakChar(c);
                    if (pastWord) {
                        // Don't break on last char
                        if (i == chars.Length - 1 || (i < chars.Length - 1 && IsBreakChar(chars[i + 1]))) {
                            pastWord = false;
                        }
                    }
                }

                if (pastWord) {
                    if (c == '\n' || c == ' ') {
                        // Spaces and newlines are recorded so their color entries can be removed
                        // after layout.
                        _charColorsToRemove.Add(i);
                    }
                    else if (bitmapCharData != null) {
                        _word.Add(bitmapCharData);
                    }

                    ComputePastWord();
                    if (c == ' ') {
                        // bitmapCharData is always null here, since ' ' is caught by the c <= ' '
                        // branch, so a space is FixedWidth / 2 for fixed-width fonts and 4
                        // otherwise.
                        _letterOffsetX += GetSpaceOffset(bitmapCharData);
                    }

                    // The word is flushed before the line changes, so it stays on the line it was
                    // typed on.
                    if (c == '\n') {
                        _letterOffsetX = 0;
                        _letterOffsetLine++;
                    }
                }
                else if (bitmapCharData != null) {
                    _word.Add(bitmapCharData);
                    // With WordBreak each glyph is flushed on its own, so wrapping can split
                    // inside a word.
                    if (_font.WordBreak)
                        ComputePastWord();
                }
            }
            catch (Exception e) {
                int code = chars[i];
                Logger.Warn("Error while creating bitmap text at char #{0} with code {1}", i, code, e);
            }
        }

        // Flushes the last word, which has no break char after it.
        ComputePastWord();

        // Single-line width is the total advance of the text. It is set before alignment because
        // alignment measures against Width.
        if (_singleLine) {
            Width = _letterOffsetX;
            Height = _font.UiHeight;
        }

        ComputeHorizontalAlign();

        // Removed from the end so earlier indices still point at the right entries: colors [C1,
        // C2, C3] for "a b" with index 1 recorded become [C1, C3], matching the two BitmapChars.
        for (int i = _charColorsToRemove.Size - 1; i >= 0; i--) {
            try {
                var index = _charColorsToRemove[i];
                if (index < _charColors.Count && index >= 0)
                    _charColors.RemoveAt(index);
            }
            catch (Exception e) {
                Logger.Error(e, "Error while handling colors in text");
            }
        }

        // PastWord already gives each char Scale; this loop runs only when the first char
        // disagrees with it.
        if (_bitmapChars.Count != 0 && Scale != _bitmapChars[0].Scale) {
            for (int i = 0; i < _bitmapChars.Count; i++) {
                var bitmapChar = _bitmapChars[i];
                bitmapChar.Scale = Scale;
                bitmapChar.ComputeVerticesPosition();
            }
        }
        
        base.UpdateGeometry(elapsedMilliseconds);
    }

    /// <summary>
    /// Pooled chars are released on hide, so the text has nothing to draw until UpdateGeometry lays
    /// it out again.
    /// </summary>
    public override void Hide() {
        for (var index = 0; index < _bitmapChars.Count; index++) {
            PoolBitmapChar.GiveBack(_bitmapChars[index]);
        }
        _bitmapChars.Clear();
        for (var index = 0; index < _bitmapCharsShadow.Count; index++) {
            PoolBitmapChar.GiveBack(_bitmapCharsShadow[index]);
        }
        _bitmapCharsShadow.Clear();
        base.Hide();
    }

    private bool IsBreakChar(char s) {
        for (int i = 0; i < breakChars.Length; i++) {
            if (s == breakChars[i]) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns _text with texture tags replaced by reserved chars and color tags removed, filling
    /// _charTexturesMap and _charColors along the way. On any error it returns the raw _text, tags
    /// included.
    /// </summary>
    protected string ParseFormatting() {
        string process = _text;
        // Slots are handed out again on each parse, so rebuilding the same text reuses them.
        _charTexturesMap.Clear();

        while (process.Contains("{") && process.Contains("}")) {
            try {
                // Takes the first '{' and the first '}' after it; if there is none, closeIndex is
                // -1 and Substring throws, which ends parsing through the catch below.
                var openIndex = process.IndexOf('{');
                var closeIndex = process.IndexOf('}', openIndex);
                char mappedChar = (char) (_charTextureIndex + _charTexturesMap.Count);
                var textFormatting = process.Substring(openIndex, closeIndex - openIndex + 1);
                // Replace swaps every copy of the same tag, so repeated tags share one reserved
                // char and one map slot.
                process = process.Replace(textFormatting, mappedChar.ToString());
                var texture = TextureManager.Instance.GetTexture(textFormatting.Substring(1, textFormatting.Length - 2));
                _charTexturesMap[mappedChar] = texture;
            }
            catch (Exception e) {
                Logger.Error(e, "Error while parsing text {0} for textures", _text);
                return _text;
            }
        }

        _charColors.Clear();

        if (_text.Contains(TAG_CLOSE_REGEX)) {
            try {
                // Walks the text tag by tag, cutting out whichever of the next color tag or close
                // tag comes first; every char before it gets the color on top of the stack. For
                // "a<112233>bc</>d", 'a' gets White, the tag pushes color C, "bc" get C, the close
                // pops, and 'd' gets White.
                Stack<Color> colorStack = new Stack<Color>();
                colorStack.Push(Color.White);
                var previousIndex = 0;
                var continueParsing = true;
                while (continueParsing) {
                    Match colorMatcher = Regex.Match(process, TAG_COLOR_REGEX);
                    // A missing tag counts as int.MaxValue, so when neither is found the two
                    // indices are equal and the last branch colors the remaining chars.
                    int colorIndex = colorMatcher.Success ? colorMatcher.Index : int.MaxValue;
                    Match closeMatcher = Regex.Match(process, TAG_CLOSE_REGEX);
                    int closeIndex = closeMatcher.Success ? closeMatcher.Index : int.MaxValue;

                    if (colorIndex < closeIndex) {
                        int colorCloseIndex = colorMatcher.Index + colorMatcher.Length;
                        var color = process.Substring(colorIndex, colorMatcher.Length);
                        process = process.Substring(0, colorIndex) + process.Substring(colorCloseIndex);
                        // previousIndex counts chars of the already stripped text, so it stays
                        // valid after each cut.
                        for (; previousIndex < colorIndex; previousIndex++) {
                            _charColors.Add(colorStack.Peek());
                        }
                        color = color.Substring(1, color.Length - 2);
                        colorStack.Push(ColorUtil.ImportHexColor(color, Color.White));
                    }
                    else if (colorIndex > closeIndex) {
                        int colorCloseIndex = closeMatcher.Index + closeMatcher.Length;
                        process = process.Substring(0, closeIndex) + process.Substring(colorCloseIndex);
                        for (; previousIndex < closeIndex; previousIndex++) {
                            _charColors.Add(colorStack.Peek());
                        }

                        // One close tag too many empties the stack; the next Peek or Pop throws
                        // and the catch returns the raw text.
                        colorStack.Pop();
                    }
                    else {
                        continueParsing = false;
                        for (; previousIndex < process.Length; previousIndex++) {
                            _charColors.Add(colorStack.Peek());
                        }
                    }
                }

                // Marks the colors as changed; UpdateColor clears this flag when it applies them.
                ColorChanged = true;
            }
            catch (Exception e) {
                Logger.Error(e, "Error while parsing text {0}", _text);
                return _text;
            }
        }

        return process;
    }

    /// <summary>
    /// Measures the pending word and, if it would pass Width, moves to the start of the next line
    /// before PastWord places it. Fixed-width fonts count FixedWidth per char, or half of it for
    /// half-width chars. Proportional fonts count a texture's Width and a glyph's AdvanceX. A word
    /// wider than Width is still kept on one line and overflows it.
    /// </summary>
    private void ComputePastWord() {
        if (_word.Count > 0) {
            int wordWidth = 0;
            if (_font.HasFixedWidth) {
                for (int index = 0; index < _word.Count; index++) {
                    var bitmapData = _word[index];
                    wordWidth += bitmapData.Halfwidth ? _font.FixedWidth / 2 : _font.FixedWidth;
                }
            }
            else {
                for (int index = 0; index < _word.Count; index++) {
                    var bitmapData = _word[index];
                    wordWidth += bitmapData.IsTexture ? bitmapData.Width : bitmapData.AdvanceX;
                }
            }

            // Single-line text never wraps; its Width is derived from the result afterwards.
            if (!_singleLine && wordWidth + _letterOffsetX > Width) {
                _letterOffsetX = 0;
                _letterOffsetLine++;
            }

            PastWord();
        }
    }

    /// <summary>
    /// Places each char of _word at the current offsets and advances _letterOffsetX. X stays
    /// relative to the text's left edge until ComputeHorizontalAlign adds it. Y is absolute, and
    /// each later line is UiHeight lower because the line count is subtracted from Y.
    /// </summary>
    private void PastWord() {
        BitmapCharData bitmapData;
         if (_font.HasFixedWidth) {
            for (int index = 0; index < _word.Count; index++) {
                bitmapData = _word[index];
                if (bitmapData != null) {
                    int widthOfChar = bitmapData.Halfwidth ? _font.FixedWidth / 2 : _font.FixedWidth;
                    var bitmapChar = PoolBitmapChar.Get();
                    if (bitmapData.IsTexture) {
                        // In fixed width a texture takes whole cells and is centered in them: with
                        // FixedWidth 8, a texture 20 wide takes ceil(2.5) = 3 cells, 24 units, and
                        // sits (24 - 20) / 2 = 2 in.
                        if (bitmapData.Width > _font.FixedWidth) {
                            widthOfChar = MathUtils.CeilPositive((float) bitmapData.Width / _font.FixedWidth) * _font.FixedWidth;
                        }
                        else {
                            widthOfChar = _font.FixedWidth;
                        }
                        bitmapChar.Init(_letterOffsetX + (widthOfChar - bitmapData.Width) / 2, Y + (_font.LineHeight - bitmapData.Height - bitmapData.OffsetY) / 2 - (_letterOffsetLine * _font.UiHeight), 0, bitmapData, Color);
                    }
                    else {
                        bitmapChar.Init(_letterOffsetX + (widthOfChar - bitmapData.Width) / 2, Y + (bitmapData.LineHeight - bitmapData.Height - bitmapData.OffsetY) - (_letterOffsetLine * _font.UiHeight), 0, bitmapData, Color);
                    }
                    bitmapChar.Scale = Scale;
                    bitmapChar.LineIndex = _letterOffsetLine;
                    _bitmapChars.Add(bitmapChar);
                    _letterOffsetX += widthOfChar;
                }
            }
        }
        else {
            for (int index = 0; index < _word.Count; index++) {
                bitmapData = _word[index];
                if (bitmapData != null) {
                    var bitmapChar = PoolBitmapChar.Get();
                    if (bitmapData.IsTexture) {
                        bitmapChar.Init(_letterOffsetX, Y - (_letterOffsetLine * _font.UiHeight), 0, bitmapData, Color);
                    }
                    else {
                        bitmapChar.Init(_letterOffsetX, Y + (bitmapData.LineHeight - bitmapData.Height - bitmapData.OffsetY) - (_letterOffsetLine * _font.UiHeight), 0, bitmapData, Color);
                    }
                    bitmapChar.Scale = Scale;
                    bitmapChar.LineIndex = _letterOffsetLine;
                    _bitmapChars.Add(bitmapChar);
                    // Proportional glyphs advance by OffsetX + Width.
                    _letterOffsetX += bitmapData.OffsetX + bitmapData.Width;
                }
            }
        }

        _word.Clear();
    }

    /// <summary>
    /// Right and center alignment gather each line's chars by LineIndex and shift them by Width
    /// minus the line's right edge. Center halves that shift, and fixed-width fonts round it down
    /// to a multiple of FixedWidth. For example, Width 100, right edge 60 and FixedWidth 8 give 40,
    /// then 20, then 16. Left alignment only adds X. Both turn PastWord's relative x into a screen
    /// x.
    /// </summary>
    private void ComputeHorizontalAlign() {
        if (_bitmapChars.Count > 0) {
            if (_alignRight || _alignCenter) {
                try {
                    int currentLine = _bitmapChars[0].LineIndex;
                    _tmpCharLine.Clear();
                    foreach (var bitmapChar in _bitmapChars) {
                        bool isLast = _bitmapChars.IndexOf(bitmapChar) == _bitmapChars.Count - 1;
                        if (isLast) {
                            _tmpCharLine.Add(bitmapChar);
                        }
                        if (bitmapChar.LineIndex != currentLine || isLast) {
                            // Since last item in list is also an item of the current line, then don't take it into account, if only one item in the list,
                            // then the first condition will throw an exception, as we cannot have the element at index -1
                            float xMax = 0f;
                            try {
                                var lastChar = _tmpCharLine[_tmpCharLine.Count - (isLast && _alignCenter ? 2 : 1)];
                                xMax = lastChar.X + lastChar.Width;
                            }
                            catch (Exception) {
                                var singleChar = _tmpCharLine[_tmpCharLine.Count - 1];
                                xMax = singleChar.X + singleChar.Width;
                            }

                            float xOffset = Width - xMax;
                            if (_alignCenter) {
                                xOffset /= 2f;
                                if (_font.HasFixedWidth) {
                                    xOffset -= xOffset % _font.FixedWidth;
                                }
                            }

                            foreach (var item in _tmpCharLine) {
                                item.X = X + xOffset + item.X;
                                item.ComputeVerticesPosition();
                            }

                            currentLine = bitmapChar.LineIndex;
                            _tmpCharLine.Clear();
                        }

                        if (!isLast) {
                            _tmpCharLine.Add(bitmapChar);
                        }
                    }
                }
                catch (Exception) {
                    SetAlignLeft();
                    ComputeHorizontalAlign();
                }
                finally {
                    _tmpCharLine.Clear();
                }
            }
            else {
                for (int i = 0; i < _bitmapChars.Count; i++) {
                    var bitmapChar = _bitmapChars[i];
                    bitmapChar.X = X + bitmapChar.X;
                    bitmapChar.ComputeVerticesPosition();
                }
            }
        }
    }

    /// <summary>
    /// Moves every char by the change in X and Y since the last placement, so moved text needs no
    /// new layout.
    /// </summary>
    public override void UpdatePosition(int elapsedMilliseconds) {
        int vertexShiftX = X - _previousX;
        int vertexShiftY = Y - _previousY;
        for (int index = 0; index < _bitmapChars.Count; index++) {
            var bitmapChar = _bitmapChars[index];
            bitmapChar.X = bitmapChar.X + vertexShiftX;
            bitmapChar.Y = bitmapChar.Y + vertexShiftY;
            bitmapChar.ComputeVerticesPosition();
        }

        _previousX = X;
        _previousY = Y;
        
        base.UpdatePosition(elapsedMilliseconds);
    }

    /// <summary>
    /// Applies the scroll offsets the same way. A larger TextOffsetY raises each char's Y toward
    /// where earlier lines sat, bringing later lines into view.
    /// </summary>
    private void UpdateOffsetPosition() {
        _textOffsetChanged = false;
        int vertexShiftX = _textOffsetX - _previousTextOffsetX;
        int vertexShiftY = _textOffsetY - _previousTextOffsetY;
        for (int index = 0; index < _bitmapChars.Count; index++) {
            var bitmapChar = _bitmapChars[index];
            bitmapChar.X = bitmapChar.X + vertexShiftX;
            bitmapChar.Y = bitmapChar.Y + vertexShiftY;
            bitmapChar.ComputeVerticesPosition();
        }

        _previousTextOffsetX = _textOffsetX;
        _previousTextOffsetY = _textOffsetY;

        Need3DUpdate = true;
    }

    /// <summary>
    /// Entry n of _charColors colors _bitmapChars[n]; chars past the end of the list take the
    /// item's Color.
    /// </summary>
    public override void UpdateColor(int elapsedMilliseconds) {
        try {
            for (int index = 0; index < _bitmapChars.Count; index++) {
                var bitmapChar = _bitmapChars[index];
                if (index < _charColors.Count) {
                    bitmapChar.CharColor = _charColors[index];
                }
                else {
                    bitmapChar.CharColor = Color;
                }
            }
        }
        catch (Exception) {
        }

        ColorChanged = false;
        Need3DUpdate = true;
    }

    /// <summary>
    /// Covers every laid-out line down from Y: with Y 100, UiHeight 16 and three lines
    /// (_letterOffsetLine 2), the rectangle starts at 68 with height 48, before scaling.
    /// </summary>
    public override void UpdateScissorRectangle() {
        int scissorY = Y - _font.UiHeight * _letterOffsetLine;
        int scissorHeight = _font.UiHeight * (_letterOffsetLine + 1);
        ScissorRectangle = new Rectangle(X * Scale, scissorY * Scale, Width * Scale, scissorHeight * Scale);
    }

    /// <summary>
    /// Colors are applied first so the glyph vertices below get the current CharColor.
    /// </summary>
    public override void Update3DObject() {
        UpdateColor(0);
        Quads.Clear();
        // Shadows are drawn first so the glyphs end up on top; the previous redraw's shadow quads
        // go back to the pool first.
        for (var index = 0; index < _bitmapCharsShadow.Count; index++) {
            PoolBitmapChar.GiveBack(_bitmapCharsShadow[index]);
        }
        _bitmapCharsShadow.Clear();
        // Only visible chars get a shadow, so a reveal uncovers shadows along with their glyphs.
        if (_shadowed) {
            for (int index = 0; index < _bitmapChars.Count; index++) {
                var bitmapChar = _bitmapChars[index];
                if (bitmapChar.Visible) {
                    var shadowChar = PoolBitmapChar.Get();
                    shadowChar.Scale = bitmapChar.Scale;
                    shadowChar.LineIndex = bitmapChar.LineIndex;
                    shadowChar.Init(bitmapChar.X + _shadowOffsetX, bitmapChar.Y + _shadowOffsetY, bitmapChar.Z, bitmapChar.Texture, _shadowColor);
                    _bitmapCharsShadow.Add(shadowChar);
                    Quads.Add(shadowChar);
                }
            }
        }

        for (int index = 0; index < _bitmapChars.Count; index++) {
            var bitmapChar = _bitmapChars[index];
            if (bitmapChar.Visible) {
                bitmapChar.SetVerticesColor(bitmapChar.CharColor);
                Quads.Add(bitmapChar);
            }
        }

        base.Update3DObject();
    }

    /// <summary>
    /// Moves back one line at a time while there is text above, then ends any reveal, which shows
    /// every char.
    /// </summary>
    public void ScrollUp(int lineCount) {
        for (int i = 0; i < lineCount; i++) {
            if (!HasTextUp) {
                break;
            }

            TextOffsetY -= _font.UiHeight;
        }
        
        StopReveal();
    }
    /// <summary>
    /// Needs text below to start; after that, force keeps scrolling the full lineCount even past
    /// the end. A reveal still running (its end line stays non-zero until StopReveal) continues
    /// with the next range of lines.
    /// </summary>
    public void ScrollDown(int lineCount, bool force) {
        if (HasTextDown) {
            for (int i = 0; i < lineCount; i++) {
                if (!force && !HasTextDown) {
                    break;
                }

                TextOffsetY += _font.UiHeight;
            }

            if (_revealEndLine != 0) {
                NextReveal();
            }
        }
    }

    public bool HasTextUp => _textOffsetY > 0;

    /// <summary>
    /// A Height of 0 means the view has no limit, so there is never text below.
    /// </summary>
    public bool HasTextDown => Height != 0 && _textOffsetY + Height < GetTextHeight();

    /// <summary>
    /// _letterOffsetLine is the last line index after layout, so the height is the line count times
    /// UiHeight; empty text has none.
    /// </summary>
    public int GetTextHeight() {
        if (_text.Length == 0) return 0;
        return (_letterOffsetLine + 1) * _font.UiHeight;
    }

    /// <summary>
    /// Measured from the glyph boxes rather than the line count, so it can differ from
    /// GetTextHeight.
    /// </summary>
    public int GetRealTextHeight() {
        int yMin = Int32.MaxValue;
        int yMax = Int32.MinValue;
        for (int index = 0; index < _bitmapChars.Count; index++) {
            var bitmapChar = _bitmapChars[index];
            int vYMin = (int)bitmapChar.Y;
            int vYMax = vYMin + (int)bitmapChar.Height;
            yMin = yMin < vYMin ? yMin : vYMin;
            yMax = yMax > vYMax ? yMax : vYMax;
        }
        return yMax - yMin;
    }

    public void SetShadow(Color shadowColor, int shadowOffsetX, int shadowOffsetY) {
        _shadowed = true;
        _shadowColor = shadowColor;
        _shadowOffsetX = shadowOffsetX;
        _shadowOffsetY = shadowOffsetY;
        Need3DUpdate = true;
    }

    public void StartReveal(int lineStart, int lineEnd, int speed) {
        _revealing = true;
        try {
            var charLines = GetCharLines();
            if (charLines.Count <= 0) return;
            
            // A lineStart at or past the line count makes the lookup below fail, which ends in
            // StopReveal.
            if (lineStart > charLines.Count) {
                lineStart = charLines.Count;
            }
            else if (lineStart < 0) {
                lineStart = 0;
            }

            if (lineEnd > charLines.Count) {
                lineEnd = charLines.Count;
            }
            else if (lineEnd <= lineStart) {
                lineEnd = lineStart + 1;
            }

            _revealStartLine = lineStart;
            _revealEndLine = lineEnd;
            _revealSpeed = speed;
            _revealTime = (int) (_revealSpeed / _speedFactor);
            var lineStartCharList = charLines[_revealStartLine];
            var lineEndCharList = charLines[_revealEndLine - 1];
            var indexStart = _bitmapChars.IndexOf(lineStartCharList[0]);
            var indexEnd = _bitmapChars.IndexOf(lineEndCharList[lineEndCharList.Count - 1]);
            for (int index = 0; index < _bitmapChars.Count; index++) {
                _bitmapChars[index].Visible = false;
            }

            Need3DUpdate = true;
            _revealIndex = indexStart;
            _revealEndIndex = indexEnd;
        }
        catch (Exception e) {
            Logger.Warn(e, "Error while trying to reveal text");
            StopReveal();
        }
    }

    public void NextReveal() {
        var revealLines = _revealEndLine - _revealStartLine;
        StartReveal(_revealEndLine, _revealEndLine + revealLines, _revealSpeed);
    }

    /// <summary>
    /// Ends any reveal by showing every char and clearing the range, which also stops ScrollDown
    /// from calling NextReveal.
    /// </summary>
    public void StopReveal() {
        _revealing = false;
        _revealStartLine = 0;
        _revealEndLine = 0;
        for (int index = 0;
             index < _bitmapChars.Count;
             index++) {
            _bitmapChars[index].Visible = true;
        }

        Need3DUpdate = true;
    }

    public bool IsRevealing() {
        return _revealing;
    }

    /// <summary>
    /// Splits _bitmapChars into runs of equal LineIndex in order, so list entry n is the nth line
    /// that has chars.
    /// </summary>
    private List<List<BitmapChar>> GetCharLines() {
        var lines = new List<List<BitmapChar>>();
        var currentLine = 0;
        var charList = new List<BitmapChar>();
        for (int index = 0;
             index < _bitmapChars.Count;
             index++) {
            var bitmapChar = _bitmapChars[index];
            bool isLast = index == _bitmapChars.Count - 1;
            bool newLine = bitmapChar.LineIndex != currentLine || isLast;
            if (isLast) {
                charList.Add(bitmapChar);
            }
            
            if (newLine) {
                lines.Add(charList);
                charList = new List<BitmapChar>();
                // Follows the char's own line, as an empty line has no chars.
                currentLine = bitmapChar.LineIndex;
            }

            charList.Add(bitmapChar);
        }

        return lines;
    }

    /// <summary>
    /// Only CRLF pairs are folded; a lone '\r' stays and acts as a word break with no width.
    /// </summary>
    private void Sanitize() {
        _text = _text.Replace("\r\n","\n");
    }

    public override TextureAtlas TextureAtlas {
        get {
            return _font.Atlas;
        }
    }
    
    public override int X {
        get {
            return base.X;
        }
        set {
            // The old value is kept so that UpdatePosition can move the quads by the difference;
            // while a move is pending, the value the quads are still placed at is kept.
            if (!PositionChanged) _previousX = X;
            base.X = value;
        }
        
    }
    
    public override int Y {
        get {
            return base.Y;
        }
        set {
            if (!PositionChanged) _previousY = Y;
            base.Y = value;
        }
    }

    public string Text {
        get {
            return _text;
        }
        // New text only flags GeometryChanged; the layout is rebuilt by the geometry update, not
        // here.
        set {
            if (_text == null || _text != value) {
                _text = value;
                Sanitize();
                GeometryChanged = true;
            }
        }
    }

    /// <summary>
    /// The offsets are only recorded here; Update applies the change by shifting the chars.
    /// </summary>
    public int TextOffsetX {
        get {
            return _textOffsetX;
        }
        set {
            if (_textOffsetX != value) {
                _textOffsetX = value;
                _textOffsetChanged = true;
            }
        }
    }

    public int TextOffsetY {
        get {
            return _textOffsetY;
        }
        set {
            if (_textOffsetY != value) {
                _textOffsetY = value;
                _textOffsetChanged = true;
            }
        }
    }

    public bool SingleLine {
        get {
            return _singleLine;
        }
        // Takes effect at the next UpdateGeometry; the current layout is kept.
        set {
            _singleLine = value;
        }
    }

    public BitmapFontData Font {
        get {
            return _font;
        }
    }

    public bool Shadowed {
        get {
            return _shadowed;
        }
        // These shadow setters only store the value, while SetShadow also sets Need3DUpdate.
        set {
            _shadowed = value;
        }
    }

    public Color ShadowColor {
        get {
            return _shadowColor;
        }
        set {
            _shadowColor = value;
        }
    }

    public int ShadowOffsetX {
        get {
            return _shadowOffsetX;
        }
        set {
            _shadowOffsetX = value;
        }
    }

    public int ShadowOffsetY {
        get {
            return _shadowOffsetY;
        }
        set {
            _shadowOffsetY = value;
        }
    }

    public bool AlignLeft => _alignLeft;

    /// <summary>
    /// The three alignments are exclusive. Changing one flags GeometryChanged because alignment is
    /// applied during layout.
    /// </summary>
    public void SetAlignLeft() {
        if (!_alignLeft) {
            _alignLeft = true;
            _alignCenter = false;
            _alignRight = false;
            GeometryChanged = true;
        }
    }

    public bool AlignCenter => _alignCenter;

    public void SetAlignCenter() {
        if (!_alignCenter) {
            _alignLeft = false;
            _alignCenter = true;
            _alignRight = false;
            GeometryChanged = true;
        }
    }

    public bool AlignRight => _alignRight;

    public void SetAlignRight() {
        if (!_alignRight) {
            _alignLeft = false;
            _alignCenter = false;
            _alignRight = true;
            GeometryChanged = true;
        }
    }

    /// <summary>
    /// Fixed-width fonts use half a cell. With no glyph data the result is 4, otherwise the glyph's
    /// OffsetX + AdvanceX. UpdateGeometry always passes null.
    /// </summary>
    public int GetSpaceOffset(BitmapCharData bitmapCharData = null) {
        if (_font.HasFixedWidth) {
            return _font.FixedWidth / 2;
        }
        if (bitmapCharData == null) {
            return 4;
        }
        return bitmapCharData.OffsetX + bitmapCharData.AdvanceX;
    }
}
