/*
 * Implements a toggle button that draws itself with four child images, one for each pairing of
 * checked state and mouse hover. Mouse clicks, enters and exits reach OnUse, OnEnter and OnExit
 * through the MouseAdapter. OnUse flips Selected, which runs SelectedSet to swap the visible image
 * and, when a callback is set, play the use sound and invoke the callback. The _selected and
 * _hover flags are the shared state that every handler reads to decide which image to show.
 */
using game.common;
using game.font;
using game.input;
using game.sound;
using game.texture;
using Microsoft.Xna.Framework;
using System;

namespace game.ui
{
    public class Checkbox : Button 
    {
        /// <summary>
        /// Unhovered images for the unchecked and checked states; the hover pair below may reuse
        /// the same textures with a different tint.
        /// </summary>
        private readonly Image _checkbox;
        private readonly Image _checkboxChecked;
        private readonly Image _checkboxHover;
        private readonly Image _checkboxCheckedHover;

        private readonly Color _colorUp;
        private readonly Color _colorHover;

        /// <summary>
        /// _hover records whether the pointer is over the control, so SelectedSet can choose the
        /// hover or the plain image; the Inputable and Visible setters clear it.
        /// </summary>
        private bool _selected;
        private bool _hover;
        private Action _callback;

        /// <summary>
        /// Both hover images reuse the base textures, and every image is tinted white.
        /// </summary>
        public Checkbox(string id, Texture checkboxTexture, Texture checkboxCheckedTexture, int x, int y, int z) :
            this(id, checkboxTexture, checkboxCheckedTexture, Color.White, Color.White, x, y, z)
        {
        }

        /// <summary>
        /// The hover images reuse the unhovered textures, so hovering only changes the tint from
        /// colorUp to colorHover.
        /// </summary>
        public Checkbox(string id, Texture checkboxTexture, Texture checkboxCheckedTexture, Color colorUp, Color colorHover, int x, int y, int z) :
            this(id, checkboxTexture, checkboxCheckedTexture, colorUp, checkboxTexture, checkboxCheckedTexture, colorHover, x, y, z)
        {
        }

        /// <summary>
        /// The control takes its width and height from the unchecked texture alone.
        /// </summary>
        public Checkbox(string id, Texture checkboxTexture, Texture checkboxCheckedTexture, Color colorUp, Texture checkboxHover, Texture checkboxCheckedHover, Color colorHover, int x, int y, int z) :
            base(id, x, y, z, checkboxTexture.Width, checkboxTexture.Height)
        {
            _checkbox = new Image("checkbox-" + id, checkboxTexture, 0, 0, 1);
            // Each image starts hidden; the OnExit call at the end of the constructor reveals the
            // one that fits the starting state.
            _checkbox.Visible = false;
            _checkbox.UpdateGeometry(0);
            AddChildComponent(_checkbox);

            _checkboxChecked = new Image("checkbox-checked-" + id, checkboxCheckedTexture, 0, 0, 1);
            _checkboxChecked.Visible = false;
            _checkboxChecked.UpdateGeometry(0);
            AddChildComponent(_checkboxChecked);

            _colorUp = colorUp;
            _checkbox.ColorSet(_colorUp, false);
            _checkboxChecked.ColorSet(_colorUp, false);

            _checkboxHover = new Image("checkbox-" + id, checkboxHover, 0, 0, 1);
            _checkboxHover.Visible = false;
            _checkboxHover.UpdateGeometry(0);
            AddChildComponent(_checkboxHover);

            _checkboxCheckedHover = new Image("checkbox-checked-" + id, checkboxCheckedHover, 0, 0, 1);
            _checkboxCheckedHover.Visible = false;
            _checkboxCheckedHover.UpdateGeometry(0);
            AddChildComponent(_checkboxCheckedHover);

            _colorHover = colorHover;
            _checkboxHover.ColorSet(_colorHover, false);
            _checkboxCheckedHover.ColorSet(_colorHover, false);

            MouseListener = new MouseAdapter
            {
                MouseClickedAction = (MouseEvent evnt) => OnUse(),
                MouseEnteredAction = (MouseEvent evnt) => OnEnter(),
                MouseExitedAction = (MouseEvent evnt) => OnExit()
            };

            // With _selected and _hover both false, this shows only the plain unchecked image.
            OnExit();
        }

        public override void OnUse()
        {
            // Goes through the property so that a click both redraws the control and fires the
            // callback.
            Selected = !_selected;
        }

        public override void OnEnter()
        {
            _hover = true;
            // The hover sound plays on every enter, whether or not a callback is set.
            SoundMusicComponent.Instance.Play(SoundHover);

            if (_selected)
            {
                _checkbox.Visible = false;
                _checkboxChecked.Visible = false;
                _checkboxHover.Visible = false;
                _checkboxCheckedHover.Visible = true;
            }
            else
            {
                _checkbox.Visible = false;
                _checkboxChecked.Visible = false;
                _checkboxHover.Visible = true;
                _checkboxCheckedHover.Visible = false;
            }
        }

        public override void OnExit()
        {
            _hover = false;

            if (_selected)
            {
                _checkbox.Visible = false;
                _checkboxChecked.Visible = true;
                _checkboxHover.Visible = false;
                _checkboxCheckedHover.Visible = false;
            }
            else
            {
                _checkbox.Visible = true;
                _checkboxChecked.Visible = false;
                _checkboxHover.Visible = false;
                _checkboxCheckedHover.Visible = false;
            }
        }

        public Action Callback 
        { 
            get => _callback; 
            
            set => _callback = value; 
        }

        public override bool Inputable
        {
            get => base.Inputable;
            set
            {
                // Clearing _hover makes the next SelectedSet show a plain image rather than a
                // hover image; the images already shown stay until the next enter, exit or
                // selection change.
                _hover = false;
                base.Inputable = value;
            }
        }

        public override bool Visible
        {
            get => base.Visible;
            set
            {
                // Same reset as Inputable: a hidden control cannot still count as hovered.
                _hover = false;
                base.Visible = value;
            }
        }

        public bool Selected
        {
            get => _selected;
            set => SelectedSet(value);
        }

        /// <summary>
        /// With changeDisplay false only the flag changes and the current images stay. With
        /// fireEvent false neither the use sound nor the callback runs. Both still run when the new
        /// value equals the old one.
        /// </summary>
        public void SelectedSet(bool selected, bool changeDisplay = true, bool fireEvent = true)
        {
            _selected = selected;

            if (changeDisplay)
            {
                if (_selected)
                {
                    _checkbox.Visible = false;
                    // For example, checked while hovered shows only _checkboxCheckedHover, and
                    // checked without hover shows only _checkboxChecked.
                    _checkboxChecked.Visible = !_hover;
                    _checkboxHover.Visible = false;
                    _checkboxCheckedHover.Visible = _hover;
                } 
                else
                {
                    _checkbox.Visible = !_hover;
                    _checkboxChecked.Visible = false;
                    _checkboxHover.Visible = _hover;
                    _checkboxCheckedHover.Visible = false;
                }
            }

            // Without a callback, the use sound does not play either.
            if (fireEvent && _callback != null)
            {
                SoundMusicComponent.Instance.Play(SoundUse);
                _callback.Invoke();
            } 
        }


        /// <summary>
        /// Reports the unchecked image's atlas as the atlas for the whole control.
        /// </summary>
        public override TextureAtlas TextureAtlas => _checkbox.TextureAtlas;
    }
}
