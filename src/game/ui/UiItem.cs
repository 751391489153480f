/*
 * Abstract UI node that owns a list of quads drawn through its batch, a tree of child items, and
 * input dispatch for keys, gamepad, mouse and touch. Setters for position, size, scale and color
 * only raise dirty flags, and position and geometry flags spread to all descendants. Update,
 * called each frame, clears those flags in the order geometry, position, color, rebuilds the batch
 * if needed, then recurses into the children. Input methods drop events while the item is hidden
 * or not inputable, and pointer events also need a hit inside the input rectangle. Surviving
 * events go to the optional listener first, then to the children in list order when
 * BroadcastEventsToChildren is true.
 */
#nullable enable
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using game.batch;
using game.sprite;
using game.texture;
using game.input;
using game.logger;
using game.util;

namespace game.ui
{
    public abstract class UiItem : Batches, IAllInputListener
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(UiItem));

        public static readonly Color Blue = ColorUtil.ImportHexColor("0C54B6");
        public static readonly Color Blue2 = ColorUtil.ImportHexColor("438CF3");
        public static readonly Color Pink = ColorUtil.ImportHexColor("D01486");
        public static readonly Color Gray = ColorUtil.ImportHexColor("3B3B3B");
        public static readonly Color DarkGray = ColorUtil.ImportHexColor("646464");
        public static readonly Color TransparentDark = ColorUtil.ImportHexColor("00000066");
        public static readonly Color TransparentWhite = ColorUtil.ImportHexColor("FFFFFF66");
        public static readonly Color CjkDialogColor = ColorUtil.ImportHexColor("C98D3D");
        public static readonly Color CjkInventoryColor = ColorUtil.ImportHexColor("765746");

        /// <summary>
        /// Copies of palette entries taken at type initialization, so editing Pink or
        /// TransparentWhite also changes the legend colors.
        /// </summary>
        public static readonly Color LegendTextColor = Pink;
        public static readonly Color LegendTextShadowColor = TransparentWhite;

        private readonly string _id;

        /// <summary>
        /// Handed to the batch by Update3DObject; UpdateGeometry rescales these quads and
        /// UpdateColor tints them.
        /// </summary>
        private readonly List<Quad> _quads;

        /// <summary>
        /// List order is the order in which children are updated and receive events.
        /// </summary>
        private readonly List<UiItem> _children;
        /// <summary>
        /// Absolute hit-test rectangle in scaled pixels: the item's own scaled position plus the
        /// origin of the parent's input rectangle.
        /// </summary>
        private Rectangle _inputRectangle;
        /// <summary>
        /// Unlike the input rectangle, this one is local: it is never offset by the parent.
        /// </summary>
        private Rectangle _scissorRectangle;

        public abstract TextureAtlas TextureAtlas { get; }

        private bool _visible = true;
        private bool _updatable = true;
        /// <summary>
        /// Starts true so that the first Update builds the batch even though no other flag is set.
        /// </summary>
        private bool _need3DUpdate = true;

        private Color _color = Color.White;

        private bool _inputable = true;

        private int _x;
        private int _y;
        private int _z;

        private int _width;
        private int _height;
        /// <summary>
        /// Integer magnification, starting at 1; the Scale setter ignores values below 1.
        /// </summary>
        private int _scale;

        /// <summary>
        /// Dirty flags set by the property setters and cleared by the matching Update* methods.
        /// </summary>
        private bool _positionChanged;
        private bool _geometryChanged;
        private bool _colorChanged;

        private UiItem? _parentItem;

        /// <summary>
        /// Set only by MouseMoved when the pointer enters the input rectangle; every other mouse
        /// event except MouseMoved is dropped while it is false.
        /// </summary>
        private bool _mouseInside;

        protected bool BroadcastEventsToChildren = true;

        private IKeyListener? _keyListener;
        private IGamepadListener? _gamepadListener;
        private IMouseListener? _mouseListener;
        private ITouchListener? _touchListener;

        /// <summary>
        /// Press stored by TouchPressed and replayed as a release when the countdown in Update
        /// reaches zero or below.
        /// </summary>
        private TouchEvent? _touchReleaseEvent;
        private int _releasedAfterTapRemainingTime;
        /// <summary>
        /// Delay in milliseconds between a press and its synthetic release.
        /// </summary>
        private int _releasedAfterTapTime = 80;

        /// <summary>
        /// Fields are assigned directly, not through the setters, so no position or geometry flag
        /// is raised and the input rectangle stays empty until such a change is processed by
        /// Update.
        /// </summary>
        protected UiItem(string id, int x, int y, int z, int width = 0, int height = 0, int batchPoolInitialSize = 1,
            bool logPool = false) : base($"UiItem_{id}", batchPoolInitialSize, 512,
            false, false, logPool)
        {
            _id = id;
            _x = x;
            _y = y;
            _z = z;
            _width = width;
            _height = height;
            _scale = 1;

            _children = new List<UiItem>();
            _quads = new List<Quad>();
            _inputRectangle = new Rectangle(0, 0, 0, 0);
            _scissorRectangle = new Rectangle(0, 0, 0, 0);
        }

        public virtual void Update(int elapsedMilliseconds)
        {
            // This countdown runs before the updatable check, so a pending release still fires on
            // items that are not updatable. With frames of 16 ms, 80 becomes 64, 48, 32, 16, 0,
            // and the release fires on the fifth update.
            if (_releasedAfterTapRemainingTime > 0)
            {
                _releasedAfterTapRemainingTime -= elapsedMilliseconds;
                if (_releasedAfterTapRemainingTime <= 0)
                {
                    // The event is non-null here because TouchPressed always stores it in the same
                    // step that starts the countdown. TouchReleased repeats its own checks, so the
                    // release can still be dropped.
                    TouchReleased((TouchEvent) _touchReleaseEvent!);
                    _touchReleaseEvent = null;
                }
            }

            if (!_updatable)
            {
                return;
            }

            // UpdateGeometry also refreshes both rectangles and the color, but it leaves
            // _positionChanged set, so a pending position update still runs after it.
            if (_geometryChanged)
            {
                UpdateGeometry(elapsedMilliseconds);
            }

            if (_positionChanged)
            {
                UpdatePosition(elapsedMilliseconds);
            }

            if (_colorChanged)
            {
                UpdateColor(elapsedMilliseconds);
            }

            // Runs after the other steps because each of them sets _need3DUpdate; the batch is
            // then rebuilt once with the final quads.
            if (_need3DUpdate)
            {
                Update3DObject();
            }

            // Children run after the parent, so the parent's batch is rebuilt before any child's
            // batch.
            for (var i = 0; i < _children.Count; i++)
            {
                _children[i].Update(elapsedMilliseconds);
            }
        }

        public virtual void UpdateGeometry(int elapsedMilliseconds)
        {
            // Only the first quad is compared, so all quads are assumed to share one scale; with
            // no quads, only the rectangles and color are refreshed.
            if (_quads.Count != 0 && _scale != _quads[0].Scale)
            {
                for (var i = 0; i < _quads.Count; i++)
                {
                    var quad = _quads[i];
                    quad.Scale = _scale;
                    quad.ComputeVerticesPosition();
                }
            }

            UpdateInputRectangle();
            UpdateScissorRectangle();
            // Recoloring here also clears _colorChanged, so the color step in Update is skipped on
            // the same frame.
            UpdateColor(elapsedMilliseconds);

            _geometryChanged = false;
            _need3DUpdate = true;
        }

        public virtual void UpdatePosition(int elapsedMilliseconds)
        {
            UpdateInputRectangle();
            UpdateScissorRectangle();

            _positionChanged = false;
            _need3DUpdate = true;
        }

        public virtual void UpdateColor(int elapsedMilliseconds)
        {
            for (var i = 0; i < _quads.Count; i++)
            {
                _quads[i].SetVerticesColor(_color);
            }

            _colorChanged = false;
            _need3DUpdate = true;
        }

        /// <summary>
        /// Example: X = 10, Scale = 2 and a parent input rectangle whose left edge is 100 give a
        /// left edge of 120, and a width of 30 gives 60. A child takes its scale from its parent
        /// through the Scale setter.
        /// </summary>
        public virtual void UpdateInputRectangle()
        {
            float inputX = X * Scale;
            if (ParentItem != null)
            {
                inputX += ParentItem.InputRectangle.Left;
            }

            float inputY = Y * Scale;
            if (ParentItem != null)
            {
                inputY += ParentItem.InputRectangle.Top;
            }

            _inputRectangle.Location = new Point((int)inputX, (int)inputY);
            _inputRectangle.Size = new Point(_width * _scale, _height * _scale);
            // Recursing keeps every descendant aligned with the new origin, because each child
            // reads its parent's freshly computed rectangle.
            foreach (var child in _children)
            {
                child.UpdateInputRectangle();
            }
        }

        /// <summary>
        /// Example: X = 10, Y = 5, Width = 30, Height = 20 and Scale = 2 give a rectangle at (20,
        /// 10) of size 60 by 40. No parent offset is added.
        /// </summary>
        public virtual void UpdateScissorRectangle()
        {
            _scissorRectangle.Location = new Point(_x * _scale, _y * _scale);
            _scissorRectangle.Size = new Point(_width * _scale, _height * _scale);
        }

        /// <summary>
        /// Rebuilds the whole batch from _quads each time; there is no partial update.
        /// </summary>
        public virtual void Update3DObject()
        {
            Clear();

            AddQuads(_quads, false);

            Finish();

            _need3DUpdate = false;
        }

        public virtual void Display()
        {
            _visible = true;
        }

        public virtual void Hide()
        {
            _visible = false;
            // Display does not set Inputable back to true, so a shown item ignores input until
            // Inputable is set again.
            Inputable = false;
        }

        public virtual bool Inputable
        {
            get => _inputable;
            set => _inputable = value;
        }

        /// <summary>
        /// Key and gamepad events have no position test: every visible, inputable item in the tree
        /// gets them. A hidden or non-inputable item also blocks its whole subtree.
        /// </summary>
        public virtual void KeyPressed(KeyEvent keyEvent)
        {
            if (!_visible || !Inputable)
            {
                return;
            }

            if (_keyListener != null)
            {
                _keyListener.KeyPressed(keyEvent);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].KeyPressed(keyEvent);
                }
            }
        }

        public virtual void KeyLongPressed(KeyEvent keyEvent)
        {
            if (!_visible || !Inputable)
            {
                return;
            }

            if (_keyListener != null)
            {
                _keyListener.KeyLongPressed(keyEvent);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].KeyLongPressed(keyEvent);
                }
            }
        }

        public virtual void KeyReleased(KeyEvent keyEvent)
        {
            if (!_visible || !Inputable)
            {
                return;
            }

            if (_keyListener != null)
            {
                _keyListener.KeyReleased(keyEvent);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].KeyReleased(keyEvent);
                }
            }
        }

        public virtual void ButtonPressed(GamepadEvent gamepadEvent)
        {
            if (!_visible || !Inputable)
            {
                return;
            }

            if (_gamepadListener != null)
            {
                _gamepadListener.ButtonPressed(gamepadEvent);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].ButtonPressed(gamepadEvent);
                }
            }
        }

        public virtual void ButtonLongPressed(GamepadEvent gamepadEvent)
        {
            if (!_visible || !Inputable)
            {
                return;
            }

            if (_gamepadListener != null)
            {
                _gamepadListener.ButtonLongPressed(gamepadEvent);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].ButtonLongPressed(gamepadEvent);
                }
            }
        }

        public virtual void ButtonReleased(GamepadEvent gamepadEvent)
        {
            if (!_visible || !Inputable)
            {
                return;
            }

            if (_gamepadListener != null)
            {
                _gamepadListener.ButtonReleased(gamepadEvent);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].ButtonReleased(gamepadEvent);
                }
            }
        }

        /// <summary>
        /// Needs _mouseInside, which only MouseMoved sets, so a press with no earlier move over the
        /// item is not delivered. Each child checks its own flag.
        /// </summary>
        public void MousePressed(MouseEvent e)
        {
            if (!_visible || !Inputable || !_mouseInside)
            {
                return;
            }

            if (_mouseListener != null)
            {
                _mouseListener.MousePressed(e);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].MousePressed(e);
                }
            }
        }

        public void MouseLongPressed(MouseEvent e)
        {
            if (!_visible || !Inputable || !_mouseInside)
            {
                return;
            }

            if (_mouseListener != null)
            {
                _mouseListener.MouseLongPressed(e);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].MouseLongPressed(e);
                }
            }
        }

        public void MouseReleased(MouseEvent e)
        {
            if (!_visible || !Inputable || !_mouseInside)
            {
                return;
            }

            if (_mouseListener != null)
            {
                _mouseListener.MouseReleased(e);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].MouseReleased(e);
                }
            }
        }

        public void MouseClicked(MouseEvent e)
        {
            if (!_visible || !Inputable || !_mouseInside)
            {
                return;
            }

            if (_mouseListener != null)
            {
                _mouseListener.MouseClicked(e);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].MouseClicked(e);
                }
            }
        }

        /// <summary>
        /// Like the other pointer events, double clicks reach this item only while the pointer is
        /// inside it.
        /// </summary>
        public void MouseDoubleClicked(MouseEvent e)
        {
            if (!_visible || !Inputable || !_mouseInside)
            {
                return;
            }

            if (_mouseListener != null)
            {
                _mouseListener.MouseDoubleClicked(e);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].MouseDoubleClicked(e);
                }
            }
        }

        public void MouseScrolled(MouseEvent e)
        {
            if (!_visible || !Inputable || !_mouseInside)
            {
                return;
            }

            if (_mouseListener != null)
            {
                _mouseListener.MouseScrolled(e);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].MouseScrolled(e);
                }
            }
        }

        /// <summary>
        /// The listener receives every move, even outside the item, but children receive moves only
        /// while the pointer is inside this item.
        /// </summary>
        public void MouseMoved(MouseEvent e)
        {
            if (!_visible || !Inputable)
            {
                return;
            }

            if (_mouseListener != null)
            {
                _mouseListener.MouseMoved(e);
            }

            // The XNA Rectangle.Contains check excludes the right and bottom edges. For example,
            // Left 120 and Width 60 accept x from 120 to 179.
            if (_inputRectangle.Contains(e.InputX, e.InputY))
            {
                if (!_mouseInside)
                {
                    // The flag is set before MouseEntered runs, because MouseEntered returns early
                    // unless the flag is true.
                    _mouseInside = true;
                    MouseEntered(e);
                }

                if (BroadcastEventsToChildren)
                {
                    for (var i = 0; i < _children.Count; i++)
                    {
                        _children[i].MouseMoved(e);
                    }
                }
            }
            else if (_mouseInside)
            {
                // MouseExited is called before the flag is cleared for the same reason; reversing
                // the order would suppress the exit event.
                MouseExited(e);
                _mouseInside = false;
            }
        }

        /// <summary>
        /// No visibility check here. The broadcast reaches only children whose own flag is already
        /// set, because each child returns early otherwise.
        /// </summary>
        public void MouseEntered(MouseEvent e)
        {
            if (!Inputable || !_mouseInside)
            {
                return;
            }

            if (_mouseListener != null)
            {
                _mouseListener.MouseEntered(e);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].MouseEntered(e);
                }
            }
        }

        public void MouseExited(MouseEvent e)
        {
            if (!Inputable || !_mouseInside)
            {
                return;
            }

            if (_mouseListener != null)
            {
                _mouseListener.MouseExited(e);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].MouseExited(e);
                }
            }
        }

        public void TouchTapped(TouchEvent e)
        {
            // Touch events test the rectangle directly on each event instead of tracking an inside
            // flag the way mouse events do.
            if (!_visible || !Inputable || !_inputRectangle.Contains(e.InputX, e.InputY))
            {
                return;
            }

            if (_touchListener != null)
            {
                _touchListener.TouchTapped(e);

                // Only items with a touch listener turn a tap into a press, which arms the delayed
                // release. The sequence is TouchTapped, TouchPressed, then TouchReleased from
                // Update about _releasedAfterTapTime ms later.
                TouchPressed(e);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].TouchTapped(e);
                }
            }
        }

        public void TouchDoubleTapped(TouchEvent e)
        {
            if (!_visible || !Inputable || !_inputRectangle.Contains(e.InputX, e.InputY))
            {
                return;
            }

            if (_touchListener != null)
            {
                _touchListener.TouchDoubleTapped(e);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].TouchDoubleTapped(e);
                }
            }
        }

        public void TouchHold(TouchEvent e)
        {
            if (!_visible || !Inputable || !_inputRectangle.Contains(e.InputX, e.InputY))
            {
                return;
            }

            if (_touchListener != null)
            {
                _touchListener.TouchHold(e);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].TouchHold(e);
                }
            }
        }

        public void TouchScrolled(TouchEvent e)
        {
            if (!_visible || !Inputable || !_inputRectangle.Contains(e.InputX, e.InputY))
            {
                return;
            }

            if (_touchListener != null)
            {
                _touchListener.TouchScrolled(e);
            }

            if (BroadcastEventsToChildren)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].TouchScrolled(e);
                }
            }
        }

        public void TouchPressed(TouchEvent e)
        {
            if (!_visible || !Inputable || !_inputRectangle.Contains(e.InputX, e.InputY))
            {
                return;
            }

            // A new press restarts the countdown and replaces the stored event, so only the latest
            // press produces a release.
            _releasedAfterTapRemainingTime = _releasedAfterTapTime;
            _touchReleaseEvent = e;
            if (_touchListener != null)
            {
                _touchListener.TouchPressed(e);
            }
        }

        /// <summary>
        /// When called from Update, the coordinates are those of the stored press. If the item
        /// moved away from that point during the delay, the release is dropped.
        /// </summary>
        public void TouchReleased(TouchEvent e)
        {
            if (!_visible || !Inputable || !_inputRectangle.Contains(e.InputX, e.InputY))
            {
                return;
            }

            if (_touchListener != null)
            {
                _touchListener.TouchReleased(e);
            }
        }

        public override string ToString()
        {
            return _id;
        }

        public virtual bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                if (!_visible)
                {
                    // Clearing the flag makes a shown item wait for a new move before it accepts
                    // mouse events again; no MouseExited is sent.
                    _mouseInside = false;
                }
            }
        }

        public bool Updatable
        {
            get => _updatable;
            set
            {
                _updatable = value;
                if (!_updatable)
                {
                    _mouseInside = false;
                }
            }
        }

        public Color Color => _color;

        /// <summary>
        /// Set item color
        /// </summary>
        /// <param name="color">Color</param>
        /// <param name="recursive">If true, all children of item will be set as well (optimized so no recompute/round will be done for position of child)</param>
        public void ColorSet(Color color, bool recursive = false)
        {
            // Setting an equal color raises no flag, so no recolor or rebuild follows.
            if (_color != color)
            {
                _color = color;
                _colorChanged = true;
            }

            // Recursion happens even when this item's own color was already equal.
            if (recursive)
            {
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].ColorSet(color, true);
                }
            }
        }

        public virtual int X
        {
            get => _x;
            set
            {
                if (_x == value)
                {
                    return;
                }

                _x = value;
                // The PositionChanged setter spreads the flag to every descendant, so their input
                // rectangles are recomputed too.
                PositionChanged = true;
            }
        }

        public virtual int Y
        {
            get => _y;
            set
            {
                if (_y == value)
                {
                    return;
                }

                _y = value;
                PositionChanged = true;
            }
        }

        public int Z
        {
            get => _z;
            set
            {
                if (_z == value)
                {
                    return;
                }

                _z = value;
                // Z takes no part in either rectangle, yet a change still triggers a position
                // update and a batch rebuild.
                PositionChanged = true;
            }
        }

        public virtual int Width
        {
            get => _width;
            set
            {
                if (_width == value)
                {
                    return;
                }

                _width = value;
                // A geometry change recomputes both rectangles, the quad scale and the color, and
                // it also spreads to descendants.
                GeometryChanged = true;
            }
        }

        public virtual int Height
        {
            get => _height;
            set
            {
                if (_height == value)
                {
                    return;
                }

                _height = value;
                GeometryChanged = true;
            }
        }

        public int Scale
        {
            get => _scale;
            set
            {
                // Values of 0 or less are ignored without an error.
                if (_scale == value || value < 1)
                {
                    return;
                }

                _scale = value;
                GeometryChanged = true;

                // Every child is forced to this scale, and each child's setter raises its own
                // GeometryChanged. For example, setting 2 on a parent whose child is at 1 sets the
                // child, and that child's children, to 2.
                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].Scale = _scale;
                }
            }
        }

        public Rectangle ScissorRectangle
        {
            get => _scissorRectangle;
            // Overwritten by the next geometry or position update.
            set => _scissorRectangle = value;
        }

        public string Id => _id;

        public bool Need3DUpdate
        {
            get => _need3DUpdate;
            set => _need3DUpdate = value;
        }

        /// <summary>
        /// The live list is returned. Adding or changing quads through it does not rebuild the
        /// batch until Need3DUpdate or GeometryChanged is set.
        /// </summary>
        public List<Quad> Quads => _quads;

        public UiItem? ParentItem
        {
            get => _parentItem;
            set => _parentItem = value;
        }

        public List<UiItem> Children => _children;

        public virtual bool AddChildComponent(UiItem? childItem)
        {
            // Returns false for null or for an item already in this list. A child that already has
            // another parent stays in that parent's list; only ParentItem is overwritten.
            if (childItem == null || _children.Contains(childItem))
            {
                return false;
            }

            _children.Add(childItem);
            childItem.ParentItem = this;
            // The child takes on this item's scale, which flags its geometry if the scale differs.
            childItem.Scale = Scale;
            return true;
        }

        public virtual bool InsertChildComponent(int index, UiItem? childItem)
        {
            if (childItem == null || _children.Contains(childItem))
            {
                return false;
            }

            // List.Insert throws ArgumentOutOfRangeException for an index outside 0 to Count.
            _children.Insert(index, childItem);
            childItem.ParentItem = this;
            childItem.Scale = Scale;
            return true;
        }

        public virtual void RemoveAllChildComponent()
        {
            foreach (var child in _children)
            {
                child.ParentItem = null;
            }

            _children.Clear();
        }

        public virtual bool RemoveChildComponent(UiItem? childItem)
        {
            // Null counts as success, so the caller gets true.
            if (childItem == null)
            {
                return true;
            }

            var removed = _children.Remove(childItem);
            // ParentItem is cleared even when the item was not in this list.
            childItem.ParentItem = null;

            return removed;
        }

        public virtual bool RemoveChildComponent(Predicate<UiItem> predicate)
        {
            if (predicate == null)
            {
                return false;
            }

            // Matches are detached before RemoveAll, because after removal they can no longer be
            // found. The result is true when at least one child was removed.
            _children.FindAll(predicate).ForEach(component => { component.ParentItem = null; });

            return _children.RemoveAll(predicate) > 0;
        }

        public bool ColorChanged
        {
            get => _colorChanged;
            set => _colorChanged = value;
        }

        public bool PositionChanged
        {
            get => _positionChanged;
            set
            {
                if (value)
                {
                    // Setting true always requests a batch rebuild, even when the flag was already
                    // set.
                    _need3DUpdate = true;
                }

                // Descendants are flagged only when the flag goes from false to true. Setting
                // false clears this item alone and leaves its children flagged.
                if (_positionChanged == value)
                {
                    return;
                }

                _positionChanged = value;

                if (!_positionChanged)
                {
                    return;
                }

                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].PositionChanged = true;
                }
            }
        }

        public bool GeometryChanged
        {
            get => _geometryChanged;
            set
            {
                // Same rules as PositionChanged: setting true always requests a rebuild, only the
                // false-to-true change spreads to descendants, and false clears this item only.
                if (value)
                {
                    _need3DUpdate = true;
                }

                if (_geometryChanged == value)
                {
                    return;
                }

                _geometryChanged = value;

                if (!_geometryChanged)
                {
                    return;
                }

                for (var i = 0; i < _children.Count; i++)
                {
                    _children[i].GeometryChanged = true;
                }
            }
        }

        public Rectangle InputRectangle
        {
            get => _inputRectangle;
            // Overwritten by the next UpdateInputRectangle, including the one a parent runs for
            // its children.
            set => _inputRectangle = value;
        }

        /// <summary>
        /// Each input kind has one listener slot; setting a new one replaces the previous listener.
        /// </summary>
        public IKeyListener? KeyListener
        {
            get => _keyListener;
            set => _keyListener = value;
        }

        public IGamepadListener? GamepadListener
        {
            get => _gamepadListener;
            set => _gamepadListener = value;
        }

        public IMouseListener? MouseListener
        {
            get => _mouseListener;
            set => _mouseListener = value;
        }

        public ITouchListener? TouchListener
        {
            get => _touchListener;
            set => _touchListener = value;
        }
    }
}
