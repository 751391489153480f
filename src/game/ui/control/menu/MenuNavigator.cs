using System.Collections.Generic;
using game.input;
using Microsoft.Xna.Framework.Input;

namespace game.ui.control.menu
{
    /// <summary>
    /// Keyboard and gamepad navigation over a column of buttons, as the menus do it: up and down
    /// move the highlight with wrap-around, select uses the highlighted button, back uses the back
    /// button. The highlight is the button's hover state, so the mouse and the keys share it.
    /// </summary>
    public class MenuNavigator
    {
        private readonly List<Button> _buttons = new List<Button>();
        private int _selectedIndex = -1;

        /// <summary>
        /// Used by Escape and the pad's back button; may be one of the column's buttons or not.
        /// </summary>
        public Button BackButton { get; set; }

        public IReadOnlyList<Button> Buttons => _buttons;

        public int SelectedIndex => _selectedIndex;

        public void Add(Button button)
        {
            if (button != null && !_buttons.Contains(button))
            {
                _buttons.Add(button);
            }
        }

        public void Clear()
        {
            _buttons.Clear();
            _selectedIndex = -1;
        }

        /// <summary>
        /// Highlights the button at the index; an index out of the list clears the highlight.
        /// </summary>
        public void Select(int index)
        {
            _selectedIndex = index >= 0 && index < _buttons.Count ? index : -1;
            for (var i = 0; i < _buttons.Count; i++)
            {
                if (i == _selectedIndex)
                {
                    _buttons[i].OnEnter();
                }
                else
                {
                    _buttons[i].OnExit();
                }
            }
        }

        /// <summary>
        /// Highlights without the hover sound, as when a menu opens with a gamepad.
        /// </summary>
        public void SelectSilently(int index)
        {
            if (index >= 0 && index < _buttons.Count)
            {
                var button = _buttons[index];
                var silent = button.Silent;
                button.Silent = true;
                Select(index);
                button.Silent = silent;
            }
            else
            {
                Select(index);
            }
        }

        public void Previous()
        {
            if (_buttons.Count == 0)
            {
                return;
            }

            Select(_selectedIndex <= 0 ? _buttons.Count - 1 : _selectedIndex - 1);
        }

        public void Next()
        {
            if (_buttons.Count == 0)
            {
                return;
            }

            Select(_selectedIndex >= _buttons.Count - 1 ? 0 : _selectedIndex + 1);
        }

        /// <summary>
        /// Uses the highlighted button, or the one under the mouse; false when there is none.
        /// </summary>
        public bool UseSelected()
        {
            Button button = null;
            if (_selectedIndex >= 0 && _selectedIndex < _buttons.Count)
            {
                button = _buttons[_selectedIndex];
            }
            else
            {
                foreach (var candidate in _buttons)
                {
                    if (candidate.IsMouseOver())
                    {
                        button = candidate;
                        break;
                    }
                }
            }

            if (button == null)
            {
                return false;
            }

            button.OnUse();
            return true;
        }

        public bool UseBack()
        {
            if (BackButton == null)
            {
                return false;
            }

            BackButton.OnUse();
            return true;
        }

        /// <summary>
        /// Up, down, select (interact, Enter, Space) and back (Escape); repeats are ignored. True
        /// when the key was used.
        /// </summary>
        public bool HandleKey(KeyEvent e)
        {
            if (e.AutoRepeat)
            {
                return false;
            }

            if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up)
            {
                Previous();
                return true;
            }

            if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Keys.Down)
            {
                Next();
                return true;
            }

            if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter || e.Key == Keys.Space)
            {
                return UseSelected();
            }

            if (e.Key == Keys.Escape)
            {
                return UseBack();
            }

            return false;
        }

        public bool HandleButton(GamepadEvent gamepadEvent)
        {
            if (gamepadEvent.AutoRepeat)
            {
                return false;
            }

            if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
            {
                Previous();
                return true;
            }

            if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
            {
                Next();
                return true;
            }

            if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
            {
                return UseSelected();
            }

            if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
            {
                return UseBack();
            }

            return false;
        }
    }
}
