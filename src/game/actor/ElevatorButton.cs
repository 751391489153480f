/*
 * Drives one elevator-panel button through a timed press. Press starts a countdown and a sound.
 * Update counts the countdown down each frame and, when it reaches zero, restores the texture and
 * runs the activation. Blocked and Selected only change which texture UpdateState picks, except
 * that blocking also suppresses the activation.
 */
using System;
using game.component;
using game.interaction.evnt.tile;
using game.sound;
using game.texture;

namespace game.actor
{
    /// <summary>
    /// A button of the elevator panel. Its textures are the resting, pressed and selected ones,
    /// each with a "blocked" variant. Press shows the pressed texture for PressTime ms (Pressed is
    /// true meanwhile); then, unless the button is blocked, it runs its object's ON_ACTIVATE
    /// scripts (when ScriptActivable) and calls OnActivate. A blocked button plays an error sound.
    /// </summary>
    public class ElevatorButton : Actor
    {
        /// <summary>
        /// Static, so it is shared by every button; it is read when a press starts, so changing it
        /// does not shorten a press already running.
        /// </summary>
        public static int PressTime = 300;

        private readonly string _repose;
        private readonly string _blockedRepose;
        private readonly string _pressed;
        private readonly string _blockedPressed;
        private readonly string _selected;
        private readonly string _blockedSelected;
        private bool _blocked;
        private bool _isSelected;
        /// <summary>
        /// Milliseconds left in the current press, and zero when the button is up; Pressed tests
        /// exactly this.
        /// </summary>
        private int _pressRemaining;

        public ElevatorButton(string id, int x, int y, int z, string repose, string blockedRepose, string pressed, string blockedPressed, string selected, string blockedSelected) : base(id, x, y, z)
        {
            _repose = repose;
            _blockedRepose = blockedRepose;
            _pressed = pressed;
            _blockedPressed = blockedPressed;
            _selected = selected;
            _blockedSelected = blockedSelected;
        }

        public Action<ElevatorButton> OnActivate { get; set; }

        public bool ScriptActivable { get; set; } = true;

        public bool Pressed => _pressRemaining > 0;

        public bool Selected => _isSelected;

        public bool Blocked
        {
            get => _blocked;
            set
            {
                _blocked = value;
                UpdateState();
            }
        }

        public void SetSelected(bool selected, bool withFeedback)
        {
            // The select sound plays only on a change from unselected to selected, so selecting an
            // already selected button is silent.
            if (withFeedback && selected && !_isSelected)
            {
                PlaySound("fx_elevator_select");
            }
            _isSelected = selected;
            UpdateState();
        }

        public void Press()
        {
            // A press during a press is ignored rather than restarting the countdown.
            if (Pressed)
            {
                return;
            }
            _pressRemaining = PressTime;
            // The sound follows the blocked state at press time, but whether to activate is
            // decided with the blocked state at the end of the press.
            PlaySound(_blocked ? "fx_error_machine" : "fx_elevator_button");
            UpdateState();
        }

        public override void UpdateState()
        {
            // Pressed wins over selected, which wins over resting; each one then takes its blocked
            // variant when blocked.
            string name = Pressed ? (_blocked ? _blockedPressed : _pressed) : _isSelected ? (_blocked ? _blockedSelected : _selected) : (_blocked ? _blockedRepose : _repose);
            Texture texture = TextureManager.Instance.GetTexture(name);
            // A name with no texture leaves the current texture in place.
            if (texture != null)
            {
                SetTexture(texture);
            }
        }

        public override void Update(int elapsedMilliseconds)
        {
            if (_pressRemaining > 0)
            {
                // At least 1 ms per update, so a press still ends when frames report 0 elapsed. At
                // 16 ms per frame, 300 falls to 284, and so on, reaching -4 on the 19th update,
                // which is then clamped to 0.
                _pressRemaining -= Math.Max(1, elapsedMilliseconds);
                if (_pressRemaining <= 0)
                {
                    _pressRemaining = 0;
                    UpdateState();
                    if (!_blocked)
                    {
                        if (ScriptActivable)
                        {
                            InteractiveObject?.FireEvent(TileEventType.ON_ACTIVATE, InteractivesComponent.Instance.GetHero(false));
                        }
                        OnActivate?.Invoke(this);
                    }
                }
            }
            base.Update(elapsedMilliseconds);
        }

        private void PlaySound(string id)
        {
            SoundFx sound = SoundMusicComponent.Instance.GetSound(id);
            if (sound != null)
            {
                SoundMusicComponent.Instance.Play(sound, this);
            }
        }
    }
}
