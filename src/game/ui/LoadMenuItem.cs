/*
 * One row of the load list, built from a stored save. It shows a date line and a name line on a
 * pink box that turns blue while the row is selected. Autosaves show a fixed bracketed label, and
 * other saves show their number and the translated map name. Hovering or touching selects the row
 * through LoadMenu.SelectItem without scrolling. Clicking, or releasing a touch, calls Load, which
 * fades out, quits the running game and restores the named state once the fade timer fires.
 */
using System;

using game.font;
using game.input;
using game.logger;
using game.ninepatch;
using game.persistence;
using game.persistence.pojo;
using game.component;
using game.sound;
using game.sprite;
using game.text;
using game.timer;
using game.util;

using Microsoft.Xna.Framework;

namespace game.ui
{
    public class LoadMenuItem : Ninepatch
    {
        private static readonly int ContentPadding = 2;

        private readonly LoadMenu _loadMenu;
        
        private readonly Label _nameLabel;
        private readonly Label _timeLabel;
        private string _stateName;
        private string _mapName;
        private DateTime _date;
        private bool _selected;
        private readonly bool _autosave;
        
        /// <summary>
        /// The width matches the list content. The initial height of 20 is replaced in the body.
        /// </summary>
        public LoadMenuItem(LoadMenu loadMenu, SavePojo savepojo, int index) : base("load-item-" + savepojo.Name, NinepatchManager.Instance.GetNinepatchData("ui_box_white"), 0, 0, 0, loadMenu.LoadNinepatch.ContentItem.Width, 20)
        {
            _loadMenu     = loadMenu;
            _stateName    = savepojo.Name;
            _mapName      = savepojo.Map;
            _date         = TimeUtil.FromUnixTimeMilliseconds(savepojo.Date);
            _autosave     = savepojo.AutosaveId != 0;
            // Two text lines, each with padding: a UiHeight of 18 gives 40.
            Height = (loadMenu.SimpleFont.UiHeight + ContentPadding) * 2;
            
            ColorSet(Pink);

            string menuText;
            
            if (_autosave)
            {
                menuText = string.Format("[{0}]", TextManager.Instance.GetText("text.save.automatic"));
            }
            else
            {
                // Index 3 with map key m gives "3. " followed by the text for m.
                menuText = string.Format("{0}. {1}", index, TextManager.Instance.GetText(_mapName));
            }

            // The date uses DateTime's default formatting for the current culture, indented by
            // five spaces.
            var menuTextDate = string.Format("     {0}", _date);

            // menu item sections
            _timeLabel = new Label(_stateName + "-time-text", loadMenu.SimpleFont, menuTextDate, ContentPadding, 0);
            _timeLabel.ColorSet(Color.Black);
            AddChildComponent(_timeLabel);
            // The name line sits one text line past the date line.
            _nameLabel = new Label(_stateName + "-item-text", loadMenu.SimpleFont, menuText, ContentPadding, _timeLabel.Y + loadMenu.SimpleFont.UiHeight);
            AddChildComponent(_nameLabel);
            UpdateGeometry(0);
            BroadcastEventsToChildren = false;

            // set callbacks
            
            MouseListener = new MouseAdapter()
            {
                MouseEnteredAction = (evnt) =>
                {
                    loadMenu.SelectItem(this, false);
                },
                MouseClickedAction = (evnt) =>
                {
                    Load();
                }
            };
            
            TouchListener = new TouchAdapter()
            {
                TouchPressedAction = (evnt) =>
                {
                    loadMenu.SelectItem(this, false);
                },
                TouchReleasedAction = (evnt) =>
                {
                    Load();
                }
            };
        }

        /// <summary>
        /// Menu input is turned off and the game frozen straight away. The state named by this row
        /// is restored only inside QuitGame's callback, after the fade timer fires.
        /// </summary>
        public virtual void Load()
        {
            LoadMenu.Logger.Info("Selected save item : {0}", _stateName);
            LoadMenu.Logger.Info("- Map : {0}", _mapName);
            LoadMenu.Logger.Info("- Time  : {0}", _date.ToString("F"));

            SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_accept"), null, null, 0, null);
            ScreenFaderComponent.Instance.StartFadeIn(1);
            _loadMenu.Inputable = false;
            TimerComponent.Instance.AddTimedCallback(UiComponent.FadeTimer, 1, true, true,() =>
            {
                UiComponent.Instance.QuitGame(null, () =>
                {
                    PersistenceManager.Instance.RestoreState(_stateName);
                });
            });
            UiComponent.Instance.FreezeGame(UiComponent.FreezeType.FREEZE_ALL);
            UiComponent.Instance.HideCurrentComponent();
        }
        
        public bool Selected
        {
            get => _selected;
            set
            {
                // Acting only on a change keeps repeated SelectItem calls from replaying the
                // switch sound.
                if (_selected != value)
                {
                    _selected = value;
                    if (_selected)
                    {
                        ColorSet(Blue2);
                        SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch"));
                    }
                    else
                    {
                        ColorSet(Pink);
                    }
                }
            }
        }

        public LoadMenu LoadMenu => _loadMenu;

        public string StateName => _stateName;
    }
}
