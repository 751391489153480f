/*
 * Shows the owned items one page of Columns by Rows cells (6 × 3 = 18) at a time. Display resets
 * to page 0. LoadPage asks the inventory persistence for that page, fills the cells and rebuilds
 * the page label. SelectSlot keeps _selectedIndex, the cells' Selected flags and the name and
 * description texts in step. Every LoadPage here is followed by a SelectSlot, which re-checks the
 * index against the new page. Key and gamepad handlers route arrows to Move, back to the close
 * button, and Enter on food to eating it.
 */
using System;
using System.Collections.Generic;
using game.input;
using game.item;
using game.logger;
using game.persistence;
using game.text;
using game.ui.control.menu;
using game.ui.control.menu.level;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace game.ui
{
    /// <summary>
    /// The in-game inventory: the items the hero owns, a page of cells at a time, with the name
    /// and description of the highlighted one. Arrows (keys or pad) move the highlight and turn the
    /// pages at the left and right edges; the pointer highlights the cell under it. Back or Escape
    /// runs the close callback (back to the pause menu).
    /// </summary>
    public class Inventory : MenuScreen
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(Inventory));

        private static readonly int MenuWidth = 320;
        private static readonly int MenuHeight = 200;
        private static readonly int Columns = 6;
        private static readonly int Rows = 3;
        private static readonly int SlotSize = 28;
        private static readonly int SlotSeparation = 2;

        /// <summary>
        /// Every ItemType value is passed as the filter, so no owned item is left out.
        /// </summary>
        private static readonly List<ItemType> AllItemTypes = new List<ItemType>((ItemType[]) Enum.GetValues(typeof(ItemType)));

        private readonly List<ItemSlot> _slots = new List<ItemSlot>();
        private readonly List<Item> _pageItems = new List<Item>();
        private readonly Label _nameLabel;
        private readonly BitmapText _descriptionText;
        private readonly Label _pageLabel;

        private int _page;
        private bool _hasNextPage;
        /// <summary>
        /// -1 means no cell is selected; otherwise the value is always a valid index into
        /// _pageItems.
        /// </summary>
        private int _selectedIndex = -1;

        public Inventory() : base("inventory-container", "button.inventory", "ui_ico_menu", "ui_start_background_02", MenuWidth, MenuHeight)
        {
            // Three rows of 28 with two gaps of 2 give 3 × 28 + 2 × 2 = 88 pixels.
            int gridHeight = Rows * SlotSize + (Rows - 1) * SlotSeparation;
            // The midpoint of the content area plus half the grid height, so the grid is centred
            // vertically with its top here, since y grows upward.
            int gridTop = ContentAreaBottom + (ContentAreaTop - ContentAreaBottom + gridHeight) / 2;

            for (var i = 0; i < Columns * Rows; i++)
            {
                // A copy per iteration, because a C# for-loop variable is shared by all iterations
                // and the lambdas would all see 18.
                int index = i;
                var slot = new ItemSlot("slot-" + i, BoxWhite, SimpleFont, SlotSize);
                slot.X = ContentPadding + (i % Columns) * (SlotSize + SlotSeparation);
                // Slot 7 is column 1 and row 1: X = ContentPadding + 30 and Y = gridTop - 28 - 30,
                // rows going downward.
                slot.Y = gridTop - SlotSize - (i / Columns) * (SlotSize + SlotSeparation);
                slot.MouseListener = new MouseAdapter
                {
                    MouseEnteredAction = evnt => SelectSlot(index)
                };
                slot.TouchListener = new TouchAdapter
                {
                    TouchPressedAction = evnt => SelectSlot(index)
                };
                Menu.AddChildComponent(slot);
                _slots.Add(slot);
            }

            // The text column starts after the 6 × 30 = 180 pixels of the grid plus three
            // paddings.
            int textX = ContentPadding * 3 + Columns * (SlotSize + SlotSeparation);
            int textWidth = Menu.ContentItem.Width - textX - ContentPadding;

            _nameLabel = new Label("item-name", BoldFont, "", textX, gridTop - BoldFont.UiHeight);
            _nameLabel.ColorSet(Color.White);
            Menu.AddChildComponent(_nameLabel);

            _descriptionText = new BitmapText("item-description", SimpleFont, "", textX, _nameLabel.Y - SimpleFont.UiHeight, 0,
                textWidth, gridHeight - BoldFont.UiHeight, true);
            _descriptionText.ColorSet(Color.LightGray);
            Menu.AddChildComponent(_descriptionText);

            _pageLabel = new Label("page", SimpleFont, "", 0, ContentAreaBottom - SimpleFont.UiHeight);
            _pageLabel.ColorSet(Color.White);
            Menu.AddChildComponent(_pageLabel);

            Navigator.Add(CloseButton);
        }

        public override void Display()
        {
            // Each opening starts again at the first page.
            _page = 0;
            LoadPage();
            base.Display();
            SelectSlot(_pageItems.Count > 0 ? 0 : -1);
        }

        /// <summary>
        /// Fills the cells with the current page of owned items, sorted.
        /// </summary>
        private void LoadPage()
        {
            _pageItems.Clear();
            try
            {
                // Fills _pageItems with up to one page of items (18) for page _page; the returned
                // flag becomes _hasNextPage.
                _hasNextPage = PersistenceManager.Instance.InventoryPersistenceManager.FilterItem(_pageItems, _page,
                    _slots.Count, AllItemTypes, true);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error while listing the inventory");
                // On failure the page shows empty, with no further page to turn to.
                _hasNextPage = false;
            }

            for (var i = 0; i < _slots.Count; i++)
            {
                // Cells past the item count are cleared, so a short last page shows empty cells.
                _slots[i].Item = i < _pageItems.Count ? _pageItems[i] : null;
            }

            // Page index 1 with more items after gives "< 2 >"; page index 0 with none after gives
            // an empty label.
            _pageLabel.Text = _page > 0 || _hasNextPage ? string.Format("{0}{1}{2}", _page > 0 ? "< " : "", _page + 1, _hasNextPage ? " >" : "") : "";
            // The label's geometry is updated first so its new Width is used to right-align it.
            _pageLabel.UpdateGeometry(0);
            _pageLabel.X = Menu.ContentItem.Width - _pageLabel.Width - ContentPadding;
        }

        private void SelectSlot(int index)
        {
            // Any index outside the current items, including empty cells on a short page, becomes
            // -1.
            _selectedIndex = index >= 0 && index < _pageItems.Count ? index : -1;
            for (var i = 0; i < _slots.Count; i++)
            {
                _slots[i].Selected = i == _selectedIndex;
            }

            var item = _selectedIndex >= 0 ? _pageItems[_selectedIndex] : null;
            _nameLabel.Text = item != null ? TextManager.Instance.GetText(item.NameKey) : "";
            _descriptionText.Text = item != null ? TextManager.Instance.GetText(item.DescriptionKey) : "";
            if (item != null)
            {
                // While an item is highlighted, the close button is put back to its not-hovered
                // state.
                CloseButton.OnExit();
            }
        }

        private void Move(int columnDelta, int rowDelta)
        {
            if (_pageItems.Count == 0)
            {
                return;
            }

            // The first arrow with nothing selected only selects the first cell.
            if (_selectedIndex < 0)
            {
                SelectSlot(0);
                return;
            }

            // Selected 11 is column 5 and row 1. Right gives column 6, so the next page opens at
            // min(count - 1, 1 × 6) = 6, the first cell of the same row.
            int column = _selectedIndex % Columns + columnDelta;
            int row = _selectedIndex / Columns + rowDelta;
            if (column < 0)
            {
                // The left edge turns back a page, landing on that page's last column.
                if (_page > 0)
                {
                    _page--;
                    LoadPage();
                    // Row 1 gives 1 × 6 + 5 = 11, the last cell of that row, clamped to the last
                    // item when the page is shorter.
                    SelectSlot(Math.Min(_pageItems.Count - 1, row * Columns + Columns - 1));
                }

                return;
            }

            if (column >= Columns)
            {
                if (_hasNextPage)
                {
                    _page++;
                    LoadPage();
                    SelectSlot(Math.Min(_pageItems.Count - 1, row * Columns));
                }

                return;
            }

            // Up or down past the first or last row does nothing; only the sides turn pages.
            if (row < 0 || row >= Rows)
            {
                return;
            }

            int index = row * Columns + column;
            // Moving onto an empty cell of a short page is ignored.
            if (index < _pageItems.Count)
            {
                SelectSlot(index);
            }
        }

        protected override bool OnKeyPressed(KeyEvent e)
        {
            // Repeats are swallowed, so holding a key moves one step only.
            if (e.AutoRepeat)
            {
                return true;
            }

            if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up)
            {
                Move(0, -1);
            }
            else if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Keys.Down)
            {
                Move(0, 1);
            }
            else if (InputComponent.KEY_LEFT.IsTriggeredFor(e) || e.Key == Keys.Left)
            {
                Move(-1, 0);
            }
            else if (InputComponent.KEY_RIGHT.IsTriggeredFor(e) || e.Key == Keys.Right)
            {
                Move(1, 0);
            }
            else if (e.Key == Keys.Escape || e.Key == Keys.Back)
            {
                CloseButton.OnUse();
            }
            else if ((e.Key == Keys.Enter || InputComponent.KEY_INTERACT.IsTriggeredFor(e)) && _selectedIndex >= 0 && _pageItems[_selectedIndex] is game.item.food.FoodItem food)
            {
                // The page is reloaded only if Eat returns true and this screen is still the
                // current UI item. The selection is clamped: eating the last item of a page of 3
                // at index 2 leaves index 1, and an emptied page leaves -1.
                if (food.Eat(component.InteractivesComponent.Instance.GetHero(false)) && UiComponent.Instance.CurrentUiItem == this)
                {
                    LoadPage();
                    SelectSlot(Math.Min(_selectedIndex, _pageItems.Count - 1));
                }
            }
            else
            {
                // Unhandled keys return false; every handled key returns true.
                return false;
            }

            return true;
        }

        protected override bool OnButtonPressed(GamepadEvent gamepadEvent)
        {
            if (gamepadEvent.AutoRepeat)
            {
                return true;
            }

            // The gamepad has moves and close but no eat action.
            if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
            {
                Move(0, -1);
            }
            else if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
            {
                Move(0, 1);
            }
            else if (InputComponent.BUTTON_LEFT.IsTriggeredFor(gamepadEvent))
            {
                Move(-1, 0);
            }
            else if (InputComponent.BUTTON_RIGHT.IsTriggeredFor(gamepadEvent))
            {
                Move(1, 0);
            }
            else if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent) || InputComponent.BUTTON_MENU.IsTriggeredFor(gamepadEvent))
            {
                CloseButton.OnUse();
            }
            else
            {
                return false;
            }

            return true;
        }
    }
}
