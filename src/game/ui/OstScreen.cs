/*
 * Builds and runs a full-screen soundtrack menu: a scrollable list of track rows inside a
 * ninepatch panel, with back and buy buttons, scroll arrows and a gamepad legend. Keyboard,
 * gamepad, mouse wheel and arrow clicks all move one shared selection index through PreviousItem
 * and NextItem, which pass through the close button at either end; touch drags scroll the list
 * directly. PlayItem toggles a track on the first music channel and marks its row, and Update
 * checks once a second so a finished track moves on to the next one, wrapping to the first.
 * Display attaches the rows and sets the scroll bounds, and Hide stops playback.
 */
using game.ninepatch;
using System.Collections.Generic;
using game.font;
using Microsoft.Xna.Framework;
using game.texture;
using Microsoft.Xna.Framework.Input;
using game.input;
using game.text;
using game.sprite;
using game.sound;
using game.util;
using game.manager;
using System;
using game.color;
using Microsoft.Xna.Framework.Graphics;
using game.debug;
using game.timer;
using game.logger;

namespace game.ui
{
  /// <summary>
  /// Owns every track row and the scroll state; rows become children of ContentNinepatch only when
  /// Display runs.
  /// </summary>
  public class OstScreen : UiItem
  {

    private static readonly Logger Logger = LogManager.GetLogger(typeof(OstScreen));

    private static readonly int DEFAULT_Z = 1;

    private static readonly int MENU_WIDTH = 280;
    private static readonly int MENU_HEIGHT = 196;

    private static int _contentPadding = 4;
    private static int _itemPadding = 1;

    protected internal readonly BitmapFontData SimpleFont;
    protected readonly BitmapFontData BoldFont;
    protected internal readonly Ninepatch ContentNinepatch;

    private readonly Image _blackBackgroundImage;
    private readonly Image _backgroundImage;
    private readonly Ninepatch _menu;
    private readonly Ninepatch _title;
    private readonly NinepatchData _menuNinepatchData;

    private readonly ImageButton _arrowDown;
    private readonly ImageButton _arrowUp;
    
    private readonly TextButton _closeButton;
    private readonly TextButton _buyButton;

    private readonly List<OstItem> _items;

    /// <summary>
    /// Interval in milliseconds between checks, in Update, for whether the playing track has ended.
    /// </summary>
    private readonly ulong _timeAutoplay = 1000;
    private readonly ulong _timeInput = 100;

    /// <summary>
    /// Timestamp of the last autoplay check; PlayItem and StopAll also reset it, so a check never
    /// comes sooner than _timeAutoplay after playback starts or stops.
    /// </summary>
    private ulong _timeAutoPlayChecked = 0;

    private readonly Image _gamepadButtonOk;
    private readonly Label _gamepadTextOk;
    private readonly Image _gamepadButtonCancel;
    private readonly Label _gamepadTextCancel;

    private ulong _timeDisplayed;
    /// <summary>
    /// Index of the selected row, or -1 when nothing is selected (IndexOf(null) in SelectItem
    /// yields -1).
    /// </summary>
    private int _itemIndex;
    
    /// <summary>
    /// _yTop and _yBottom bound _yScroll, the Y of the first row; Scroll clamps to this range.
    /// </summary>
    private int _yTop;
    private int _yBottom;
    private int _yScroll;

    /// <summary>
    /// When set, the back action calls this instead of hiding the current component.
    /// </summary>
    private Action _closeCallback = null;

    public OstScreen() : base("menu-container", 0, 0, DEFAULT_Z, 1000, 1000, 1, false)
    {

      Visible = false;

      NinepatchData dataWhiteBox = NinepatchManager.Instance.GetNinepatchData("ui_box_white");
      NinepatchData dataPinkBox = NinepatchManager.Instance.GetNinepatchData("ui_box_pink");
      NinepatchData dataBlueBox = NinepatchManager.Instance.GetNinepatchData("ui_box_blue");

      SimpleFont = BitmapFontsManager.Instance.GetFont();
      BoldFont = BitmapFontsManager.Instance.GetBoldFont();

      _blackBackgroundImage = new Image("black-background", TextureManager.Instance.GetTexture("ui_box_white"), 0, 0,
        DEFAULT_Z);
      _blackBackgroundImage.ColorSet(Microsoft.Xna.Framework.Color.Black, false);
      AddChildComponent(_blackBackgroundImage);

      _backgroundImage = new Image("background",
        TextureManager.Instance.GetTexture("ui_start_background_02"), 0, 0,
        DEFAULT_Z);
      AddChildComponent(_backgroundImage);

      _menuNinepatchData = NinepatchManager.Instance.GetNinepatchData("ui_container_blue");
      _menu = new Ninepatch("menu-ninepatch", _menuNinepatchData, 0, 0, DEFAULT_Z, MENU_WIDTH, MENU_HEIGHT, false);
      AddChildComponent(_menu);

      int inset = 2;
      // The label is built only to measure the text width, so the button can be sized to fit it.
      string textClose = "<   " + TextManager.Instance.GetText("button.back");
      Label dummy = new Label("dummy", SimpleFont, textClose, 0, 0, 0);
      _closeButton = new TextButton("back", dataPinkBox, dataBlueBox, textClose, SimpleFont,
        Microsoft.Xna.Framework.Color.White, UiItem.Blue, _contentPadding + 1,
        0, 0, dummy.Width + inset * 4,
        SimpleFont.UiHeight + dataPinkBox.InsetBottom + dataPinkBox.InsetTop);
      // All back inputs (Escape, gamepad back, select while the close button is hovered) go
      // through OnUse and end up here.
      _closeButton.Callback = () =>
      {
        if (_closeCallback != null)
        {
          _closeCallback();
        }
        else
        {
          UiComponent.Instance.HideCurrentComponent();
        }
      };
      _menu.AddChildComponent(_closeButton);

      string textBuy = "> " + TextManager.Instance.GetText("ost.buy");
      dummy = new Label("dummy", SimpleFont, textBuy, 0, 0, 0);
      _buyButton = new TextButton("buy", dataPinkBox, dataBlueBox, textBuy, SimpleFont,
        Microsoft.Xna.Framework.Color.White, UiItem.Blue, 0,
        0, 0, dummy.Width + 12,
        _closeButton.Height);
      // Update runs before Width is read, so the right alignment on the next line uses the
      // button's computed size.
      _buyButton.Update(0);
      _buyButton.X = _menu.Width - _buyButton.Width - _contentPadding - 13;
      _buyButton.Callback = () => { OSUtil.OpenWebpage(
        "https://soundtrack.example/album/original-soundtrack"); };
      _menu.AddChildComponent(_buyButton);
      
      int contentWidth = _menu.ContentItem.Width - _contentPadding * 2;
      int contentX = _contentPadding;
      int contentHeight = 146;
      // Together with the next line this gives padding + closeButton.Y + closeButton.Height, so
      // the content box starts just past the close button row.
      int contentY = _contentPadding + _closeButton.Height / 2;
      contentY += _closeButton.Y + _closeButton.Height  / 2;
      ContentNinepatch = new Ninepatch("load-container", NinepatchManager.Instance.GetNinepatchData("ui_box_blue2"), contentX, contentY,
        DEFAULT_Z, contentWidth, contentHeight, false);
      _menu.AddChildComponent(ContentNinepatch);

      _arrowDown = new ImageButton("arrow-down-" + Id,
        TextureManager.Instance.GetTexture("ui_dialog_arrow_down"), 0, 0, DEFAULT_Z);
      _menu.AddChildComponent(_arrowDown);
      // The down arrow sits centred on the content box's lower edge (its Y) and the up arrow on
      // its upper edge; both start hidden until Scroll decides.
      _arrowDown.X = (ContentNinepatch.Width - _arrowDown.Width) / 2;
      _arrowDown.Y = ContentNinepatch.Y - _arrowDown.Height / 2;
      _arrowDown.UpdateGeometry(0);
      _arrowDown.Visible = false;

      _arrowUp = new ImageButton("arrow-up-" + Id,
        TextureManager.Instance.GetTexture("ui_dialog_arrow_up"), 0, 0, DEFAULT_Z);
      _menu.AddChildComponent(_arrowUp);
      _arrowUp.X = (ContentNinepatch.Width - _arrowDown.Width) / 2;
      _arrowUp.Y = ContentNinepatch.Y + ContentNinepatch.Height - _arrowDown.Height / 2;
      _arrowUp.UpdateGeometry(0);
      _arrowUp.Visible = false;


      List<string> musicNames = new List<string>()
      {
"Meet_and_greet_01",
"A Great Place to Work",
"Meet and Greet_New_01",
"somethings not right",
"scary talk - serious",
"Tooth and Nail",
"Sintranet_01",
"10 Hall of Records",
"Library",
"Mummy",
"Spider",
"Kitchen",
"Hive Hall",
"The Girl",
"Groam",
"Tabla",
"Pleasure No Vapor",
"Hunter Boy",
"Forest Elf",
"Malone",
"Graveyard",
"It Hurts Do You Look Like The Devil",
"Pleasure Swing",
"Crossing Over",
"Dark Place",
"Witch Theme",
"Purge by Fire",
"Dance of the Dead",
"Dont Look Rip Them Out",
"Office Rumor",
"Damned company",
"A Sheep in Wolfs Clothing",
"For Them I Will",
"Admiration",
"Water Office",
"Snake appears",
"Whole Again",
"Rei Boss",
"Collagues",
"Still",
"Starry Eyes"

      };
      // Each row gets its list position as its Index, which AutoplayNextItem uses to find the next
      // track.
      _items = new List<OstItem>(musicNames.Count);
      for (int i = 0; i < musicNames.Count; i++)
      {
        string musicName = musicNames[i];
        _items.Add(new OstItem(this, musicName, i));
      }

      Label titleText = new Label("title-text", BoldFont, TextManager.Instance.GetText("button.ost").ToUpperInvariant(), 0, 0, 0);
      titleText.ColorSet(UiItem.Blue, false);
      Image imageTexture = new Image("title-image",
        TextureManager.Instance.GetTexture("ui_ico_ost"), 0, 0, 0);

      inset = 2;
      int titleWidth = imageTexture.Width + titleText.Width + 12 + inset*3;
      int titleHeight = imageTexture.Height + dataWhiteBox.InsetTop + dataWhiteBox.InsetBottom;

      _title = new Ninepatch("title-container", dataWhiteBox, 0, 0, 0,
        titleWidth,
        titleHeight, false);
      _title.X = _contentPadding +1;
      _title.Y = ContentNinepatch.Y + ContentNinepatch.Height + _contentPadding;
      _menu.AddChildComponent(_title);

      _title.AddChildComponent(titleText);
      _title.AddChildComponent(imageTexture);

      int imageOff = imageTexture.Width + inset * 2;
      // Centres the text in the width left after the icon; for example, a 100-wide title, imageOff
      // 20 and 50-wide text give X = 20 + 15 = 35.
      titleText.X = imageOff + (_title.Width - imageOff - titleText.Width) / 2;
      titleText.Y = BitmapFontsManager.Instance.IsCJK() ? -3 : -1;
      imageTexture.X = inset;
      imageTexture.Y = 0;

      var legendFont = BitmapFontsManager.Instance.GetFont();
      _gamepadButtonOk = new Image(
        "legend_ok_image",
        TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_SELECT.TextureLegendName),
        0, 0, 0
      );
      AddChildComponent(_gamepadButtonOk);
      _gamepadTextOk = new Label("legend_ok_text", legendFont,
        " : " + TextManager.Instance.GetText("button.select"), 0, 0, 0);
      _gamepadTextOk.ColorSet(LegendTextColor, false);
      _gamepadTextOk.SetShadow(LegendTextShadowColor, 1, 0);
      AddChildComponent(_gamepadTextOk);

      _gamepadButtonCancel = new Image(
        "legend_cancel_image",
        TextureManager.Instance.GetTexture(InputComponent.BUTTON_UI_BACK.TextureLegendName),
        0, 0, 0
      );
      AddChildComponent(_gamepadButtonCancel);
      _gamepadTextCancel = new Label("legend_cancel_text", legendFont,
        TextManager.Instance.GetText("button.back") + " : ", 0, 0, 0);
      _gamepadTextCancel.ColorSet(LegendTextColor, false);
      _gamepadTextCancel.SetShadow(LegendTextShadowColor, 1, 0);
      AddChildComponent(_gamepadTextCancel);

      // Legend visibility is decided once here; it does not follow a gamepad connected later.
      if (GamepadManager.Instance.HasGamepad)
      {
        _gamepadButtonOk.Visible = true;
        _gamepadTextOk.Visible = true;
        _gamepadButtonCancel.Visible = true;
        _gamepadTextCancel.Visible = true;
      }
      else
      {
        _gamepadButtonOk.Visible = false;
        _gamepadTextOk.Visible = false;
        _gamepadButtonCancel.Visible = false;
        _gamepadTextCancel.Visible = false;
      }

      SoundFx soundHover = SoundMusicComponent.Instance.GetSound("fx_ui_switch_options");
      SoundFx soundUse = SoundMusicComponent.Instance.GetSound("fx_ui_accept");

      _closeButton.SoundHover = soundHover;
      _closeButton.SoundUse = soundUse;

      KeyListener = new KeyAdapter
      {
        KeyPressedAction = (e) =>
        {
          if (!e.AutoRepeat)
          {
            // Auto-repeat presses are ignored above, so holding a key moves the selection only one
            // step.
            if (e.Key == Keys.Escape || e.Key == Keys.Back)
            {
              _closeButton.OnUse();
              e.Consumed = true;
            }
            else if (InputComponent.KEY_UP.IsTriggeredFor(e) || e.Key == Keys.Up)
            {
              PreviousItem();
              e.Consumed = true;
            }
            else if (InputComponent.KEY_DOWN.IsTriggeredFor(e) || e.Key == Keys.Down)
            {
              NextItem();
              e.Consumed = true;
            }
            else if (InputComponent.KEY_INTERACT.IsTriggeredFor(e) || e.Key == Keys.Enter || e.Key == Keys.Space)
            {
              // With no row selected, _itemIndex is -1 and PlayItem falls back to the first track.
              if (_closeButton.IsMouseOver())
              {
                _closeButton.OnUse();
              }
              else
              {
                PlayItem(_itemIndex, false);
              }
              e.Consumed = true;
            }
          }
        }
      };

      // Same mapping as the keyboard listener, but the gamepad events are never marked consumed.
      GamepadListener = new GamepadAdapter
      {
        ButtonPressedAction = (gamepadEvent) =>
        {
          if (!gamepadEvent.AutoRepeat)
          {
            Logger.Trace("receiving button : {0}", gamepadEvent);
            if (InputComponent.BUTTON_UP.IsTriggeredFor(gamepadEvent))
            {
              PreviousItem();
            }
            else
            {
              if (InputComponent.BUTTON_DOWN.IsTriggeredFor(gamepadEvent))
              {
                NextItem();
              }
              else
              {
                if (InputComponent.BUTTON_UI_SELECT.IsTriggeredFor(gamepadEvent))
                {
                  if (_closeButton.IsMouseOver())
                  {
                    _closeButton.OnUse();
                  }
                  else
                  {

                    PlayItem(_itemIndex, false);
                  }
                }
                else if (InputComponent.BUTTON_UI_BACK.IsTriggeredFor(gamepadEvent))
                {
                  _closeButton.OnUse();
                }
              }
            }
          }
        }
      };

      // The first mouse movement clears the keyboard/gamepad selection so hover can take over;
      // Hide resets this adapter so it fires again next time.
      MouseListener = new InitialMoveMouseAdapter(() =>
      {
        _itemIndex = -1;
        SelectItem(-1);
      });

      _arrowDown.MouseListener = new MouseAdapter
      {
        MouseClickedAction = evnt =>
        {
          NextItem();
        }
      };

      _arrowUp.MouseListener = new MouseAdapter
      {
        MouseClickedAction = evnt =>
        {
          PreviousItem();
        }
      };
      
      ContentNinepatch.MouseListener = new MouseAdapter()
      {
        MouseScrolledAction = (evnt) =>
        {
          // A wheel step moves the selection (and scrolls to it as a side effect) rather than
          // scrolling the list freely.
          if (evnt.ScrollEvent && evnt.ScrollVDiff != 0)
          {
            if (evnt.ScrollVDiff > 0)
            {
              NextItem();
            }
            else if (evnt.ScrollVDiff < 0)
            {
              PreviousItem();          
            }
          }
        }
      };
      TouchListener = new TouchAdapter()
      {
        TouchScrolledAction = (evnt) =>
        {
          if (evnt.ScrollEvent && evnt.ScrollVDiff != 0)
          {
            // The drag distance is divided by the UI scale to convert it to UI units, and negated
            // so the list follows the finger.
            Scroll(-evnt.ScrollVDiff / DisplayManager.Instance.UiScale);
          }
        }
      };

    }


    public override TextureAtlas TextureAtlas
    {
      get { return UiComponent.UiAtlas; }
    }

    /// <summary>
    /// Positions everything with Update(0) first, then rebuilds the row children from scratch, so
    /// showing the screen again does not duplicate rows.
    /// </summary>
    public override void Display()
    {
      Update(0);

      ContentNinepatch.RemoveAllChildComponent();
      if (_items.Count > 0)
      {
        foreach (OstItem item in _items)
        {
          ContentNinepatch.AddChildComponent(item);
        }

        // _yTop puts the first row at the top of the content area. _yBottom is the scroll value at
        // which the last row reaches the bottom. Example: content height 140, row height 12,
        // padding 1 and n rows give _yTop = 128 and _yBottom = 13 * (n - 1) + 3.
        _yTop = ContentNinepatch.ContentItem.Height - _items[0].Height;
        _yBottom = (_items[0].Height + _itemPadding) * (_items.Count - 1) + 3;

        _yScroll = _yTop;
        // Scroll(0) only lays out the rows and sets the arrow visibility at the top position.
        Scroll(0);

        if (GamepadManager.Instance.HasGamepad)
        {
          // Only gamepad users get a preselected row; mouse users start with none.
          SelectItem(0);
        }
      }

      base.Display();

      Inputable = true;
      _timeDisplayed = GameTimer.TotalMilliseconds;

      UiComponent.Instance.SetEffectCrt();
    }

    public override void Update(int elapsedMilliseconds)
    {
      // Layout is recomputed every frame from the parent size, so the screen follows window
      // resizes.
      Width = this.ParentItem.Width;
      Height = this.ParentItem.Height;
      Y = 0;


      _blackBackgroundImage.X = 0;
      _blackBackgroundImage.Y = 0;
      _blackBackgroundImage.Width = Width;
      _blackBackgroundImage.Height = Height;

      _backgroundImage.X = (Width - _backgroundImage.Width) / 2;
      _backgroundImage.Y = (Height - _backgroundImage.Height) / 2;

      _menu.X = (Width - _menu.Width) / 2;
      // The menu is centred, then shifted by the container's top inset.
      _menu.Y = (Height - _menu.Height) / 2 + _menuNinepatchData.InsetTop;

      {
        int gamepadLegendY = _menu.Y - _gamepadButtonOk.Height - 6;
        _gamepadButtonOk.X = _menu.X;
        _gamepadButtonOk.Y = gamepadLegendY;
        _gamepadTextOk.X = _menu.X + _gamepadButtonOk.Width + 0;
        _gamepadTextOk.Y = gamepadLegendY + (_gamepadButtonOk.Height - _gamepadTextOk.Height) / 2;

        _gamepadButtonCancel.X = _menu.X + _menu.Width - _gamepadButtonCancel.Width;
        _gamepadButtonCancel.Y = gamepadLegendY;
        _gamepadTextCancel.X = _gamepadButtonCancel.X - _gamepadTextCancel.Width;
        _gamepadTextCancel.Y = _gamepadTextOk.Y;
      }

      // A polling check rather than a completion event: once per interval it lets AutoplayNextItem
      // detect a track that has ended.
      if (GameTimer.TotalMilliseconds > _timeAutoPlayChecked + _timeAutoplay)
      {
        _timeAutoPlayChecked = GameTimer.TotalMilliseconds;
        AutoplayNextItem();
      }
      
      base.Update(elapsedMilliseconds);
    }

    private void ResetScroll()
    {
      // A large negative step always clamps to _yTop, scrolling back to the first row.
      Scroll(-100000);
    }

    /// <summary>
    /// Adds y to the scroll offset within [_yTop, _yBottom], then restacks the rows from _yScroll
    /// downward: each later row gets a Y smaller by its height plus _itemPadding. Example: _yScroll
    /// 128 and rows 12 high give Y values of 128, 115, 102 and so on.
    /// </summary>
    private void Scroll(int y)
    {
      if (_yScroll + y < _yTop)
      {
        _yScroll = _yTop;
      }
      else if (_yScroll + y > _yBottom)
      {
        _yScroll = _yBottom;
      }
      else
      {
        _yScroll += y;
      }

      y = _yScroll;
      foreach (OstItem item in _items)
      {
        item.Y = y;
        y -= item.Height + _itemPadding;
      }

      // An arrow is shown only while there is more list in its direction.
      _arrowUp.Visible = _yScroll != _yTop;
      _arrowDown.Visible = _yScroll != _yBottom;
    }

    /// <summary>
    /// Moves the list just enough to bring a row in: a row below the visible area (Y &lt; 0) is
    /// shifted up to Y = 0, and a row above _yTop moves the list back by a fixed 29.
    /// </summary>
    private void ScrollTo(OstItem ostItem)
    {
      if (ostItem != null)
      {
        int itemY = ostItem.Y;
        if (itemY < 0)
        {
          Scroll(-itemY);
        }

        if (ostItem.Y > _yTop)
        {
          Scroll(-29);
        }
      }
    }

    /// <summary>
    /// Out-of-range numbers, such as -1, clear every row's selection.
    /// </summary>
    public void SelectItem(int num)
    {
      if (num >= 0 && num < _items.Count)
      {
        SelectItem(_items[num], true);
      }
      else
      {
        SelectItem(null, true);
      }
    }
    public void SelectItem(OstItem ostItem, bool autoScroll)
    {
      
      // Setting Selected on every row is cheap; only rows whose state changes recolour and play
      // the switch sound.
      if (_items.Count > 0)
      {
        foreach (OstItem item in _items)
        {
          item.Selected = item == ostItem;
        }

        // Clears hover from the close button so that only one of close or a row appears focused.
        _closeButton.OnExit();
        _itemIndex = _items.IndexOf(ostItem);
        if (autoScroll)
        {
          if (_itemIndex == 0)
          {
            ResetScroll();
          }
          else
          {
            ScrollTo(ostItem);
          }
        }
      }
    }

    public void PreviousItem()
    {
      if (_items.Count > 0)
      {
        // When the close button has focus, going up wraps to the last row.
        if (_closeButton.IsMouseOver())
        {
          _itemIndex = _items.Count - 1;
          SelectItem(_itemIndex);
        }
        else
        {
          if (_itemIndex > 0)
          {
            _itemIndex--;
            SelectItem(_itemIndex);
          }
          else
          {
            // Moving past either end of the list, or up from no selection, clears the track
            // selection and hands focus to the close button.
            SelectItem(-1);
            _closeButton.OnEnter();
          }
        }
      }
    }

    public void NextItem()
    {
      if (_items.Count > 0)
      {
        // When the close button has focus, going down wraps to the first row. From no selection
        // (-1), the increment below also lands on row 0.
        if (_closeButton.IsMouseOver())
        {
          _itemIndex = 0;
          SelectItem(_itemIndex);
        }
        else
        {
          // Going past the last row deselects all rows and hands focus to the close button.
          if (_itemIndex != _items.Count - 1)
          {
            _itemIndex++;
            SelectItem(_itemIndex);
          }
          else
          {
            SelectItem(-1);
            _closeButton.OnEnter();
          }
        }
      }
    }

    public void PlayItem(int indexItem, bool autoscroll)
    {
      // Any out-of-range index plays the first track. This lets autoplay wrap after the last track
      // (Index + 1 == Count) and lets select with no selection start at row 0.
      if(indexItem >= _items.Count || indexItem<0) indexItem = 0;
      PlayItem(_items[indexItem], autoscroll);
    }
    
    public void PlayItem(OstItem item, bool autoscroll)
    {
      // Read before StopAll clears the flags: using the row that is already playing stops it and
      // does not restart, so PlayItem acts as a toggle.
      bool play = !item.Playing;
      StopAll();

      if (play)
      {
        MusicPlay music = new MusicPlay();
        music.Channel = SoundMusicComponent.CHANNEL_MUSIC_1;
        music.Music = SoundMusicComponent.Instance.GetMusic(item.MusicName);
        music.Volume = 1f;
        // Looping is off so the track ends and autoplay can move on to the next one.
        music.Loop = false;
        music.Paused = false;
        _timeAutoPlayChecked = GameTimer.TotalMilliseconds;
        
        item.Play();
        SoundMusicComponent.Instance.Play(music, 0, null);

        if (autoscroll)
        {
          if (item.Index == 0)
          {
            ResetScroll();
          }
          else
          {
            ScrollTo(item);
          }
        }
      }
    }

    public void StopAll()
    {
      SoundMusicComponent.Instance.StopMusic(SoundMusicComponent.CHANNEL_MUSIC_1, 0, null);
      // Only the first music channel is stopped, and every row's play marker is cleared.
      _items.ForEach(ostItem => { if (ostItem.Playing) ostItem.Stop(); });
      _timeAutoPlayChecked = GameTimer.TotalMilliseconds;
    }

    /// <summary>
    /// Uses the first row marked as playing. When the channel has gone silent, plays the next index
    /// with autoscroll so the new row comes into view.
    /// </summary>
    public void AutoplayNextItem()
    {
      OstItem itemPlaying = null;
      for (int i = 0; i < _items.Count; i++)
      {
        OstItem item = _items[i];
        if (item.Playing)
        {
          itemPlaying = item;
          break;
        }
      }

      if (itemPlaying != null && !SoundMusicComponent.Instance.IsMusicChannelPlaying(SoundMusicComponent.CHANNEL_MUSIC_1))
      {
        PlayItem(itemPlaying.Index+1, true);
      }
    }
    
    public override void Hide()
    {
      // Input is turned off and music is stopped before the extras menu is shown, so no track
      // keeps playing after leaving.
      Inputable = false;
      UiComponent.Instance.SetEffectNone();
      StopAll();
      UiComponent.Instance.ShowExtrasMenu();
      ((InitialMoveMouseAdapter) MouseListener).Reset();
      base.Hide();
    }
    
    public Action CloseCallback
    {
      get { return _closeCallback; }
      set { _closeCallback = value; }
    }
  }

  public partial class OstItem : Ninepatch
  {
    private static readonly Logger Logger = LogManager.GetLogger(typeof(OstItem));

    private static readonly int CONTENT_PADDING = 2;

    /// <summary>
    /// Position in the screen's list, used by the screen for autoplay and scroll decisions.
    /// </summary>
    private string _musicName;
    private int _index;

    /// <summary>
    /// Marker shown only while this track is playing.
    /// </summary>
    private Label _playLabel;
    private bool _selected = false;
    private bool _playing = false;

    /// <summary>
    /// Marks the row as playing. The colour changes only when the row is not selected, so the
    /// selection highlight stays until it is removed.
    /// </summary>
    public void Play()
    {
      _playing = true;
      _playLabel.Visible = true;
      if (!_selected)
      {
        ColorSet(_playing ? UiItem.Gray : UiItem.Pink, false);
      }
    }

    /// <summary>
    /// Clears the playing state; an unselected row returns to pink at once, and a selected one
    /// turns pink when it is deselected.
    /// </summary>
    public void Stop()
    {
      _playing = false;
      _playLabel.Visible = false;
      if (!_selected)
      {
        ColorSet(_playing ? UiItem.Gray : UiItem.Pink, false);
      }
    }

    public string MusicName
    {
      get { return _musicName; }
    }

    public int Index
    {
      get { return _index; }
    }

    public bool Playing
    {
      get { return _playing; }
    }

    public bool Selected
    {
      get { return _selected; }
      set
      {
        // The early return keeps the hover sound from replaying when the screen reassigns the same
        // state to every row.
        if (_selected == value) return;
        _selected = value;
        if (_selected)
        {
          ColorSet(UiItem.Blue2, false);
          SoundMusicComponent.Instance.Play(SoundMusicComponent.Instance.GetSound("fx_ui_switch_options"), null, null, 0, null);
        }
        else
        {
          // On deselection the colour reflects playback: gray while playing, pink otherwise.
          ColorSet(_playing ? UiItem.Gray : UiItem.Pink, false);
        }
      }
    }

  }
}
