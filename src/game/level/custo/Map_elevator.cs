/*
 * Drives an elevator button panel. Before the map starts, each "button_" interactive's actor is
 * swapped for an ElevatorButton, the buttons go into a navigation list and an id map, and the
 * persisted floor is marked. The DISPLAY_PANEL and HIDE_PANEL script actions run a screen fade
 * whose listeners register or drop this map as an input listener and toggle Inputable. Input moves
 * the selection or queues a press that Update carries out under timer gates. Activated ids collect
 * in _buttonStack, where three bell presses lock the panel for a four-button code, and a
 * replacement ON_ITEM_EAT event can refuse eating.
 */
using System.Collections.Generic ;
using System.Linq ;
using game.action;
using game.actor;
using game.camera;
using game.component;
using game.input;
using game.interaction;
using game.interaction.action;
using game.interaction.action.advanced;
using game.interaction.evnt;
using game.interaction.evnt.map;
using game.interaction.evnt.tile;
using game.interactive ;
using game.logger;
using game.manager;
using game.persistence;
using game.sound;
using game.sprite;
using game.text;
using game.texture;
using game.tile;
using game.timer;
using game.ui;
using game.util;
using Microsoft.Xna.Framework.Input;

namespace game.level.custo
{
	public class Map_elevator : CustomMap, IActionListener, IAllInputListener, IKeyListener, IGamepadListener, IMouseListener, ITouchListener
	{

		private static readonly Logger Logger = LogManager.GetLogger ( typeof ( Map_elevator ) );

		private Actor _backgroundActor ;

		private ElevatorButton _buttonBell ;
		private ElevatorButton _buttonClose ;
		private ElevatorButton _button0 ;
		private ElevatorButton _button1 ;
		private ElevatorButton _button2 ;
		private ElevatorButton _button3 ;
		private ElevatorButton _button4 ;
		private ElevatorButton _button5 ;
		private ElevatorButton _button6 ;
		private ElevatorButton _button7 ;
		private ElevatorButton _button8 ;
		private ElevatorButton _button9 ;
		private ElevatorButton _button10 ;

		/// <summary>
		/// -1 means no selection; otherwise an index into _buttonList, updated by directional input
		/// and by PrepareNumbers.
		/// </summary>
		private int _selectedIndex           = - 1 ;
		private ElevatorButton _selectedButton ;

		private List < ElevatorButton > _buttonList ;
		private Dictionary < string , ElevatorButton > _buttonMap ;
		/// <summary>
		/// Ids of activated buttons in order; cleared by ShowPanel and by every LockSequence call.
		/// </summary>
		private List < string > _buttonStack = new List < string > ( ) ;

		private bool _panelDisplayed ;

		/// <summary>
		/// Expected code built in ShowPanel from the "corvo_code" variable, one "button_" id per
		/// character. It stays null until that variable exists.
		/// </summary>
		private List < string > _newCorvoList ;

		/// <summary>
		/// While true, every button but the close one has ScriptActivable off, and
		/// OnButtonActivated waits for four ids.
		/// </summary>
		private bool _lockSequence ;

		private ulong                _lastActionTime ;
		/// <summary>
		/// Both gates compare against GameTimer.TotalMilliseconds. The 150 gate sits between
		/// accepted inputs and shares _lastActionTime across actions, keys and gamepad buttons; the
		/// 1000 gate sits between presses carried out by Update.
		/// </summary>
		private readonly ulong       _timeInput = 150 ;
		private readonly ulong       _time_button = 1000 ;
		/// <summary>
		/// Set by the keyboard, gamepad and touch handlers and consumed once in Update, which then
		/// checks the 1000 gate against requestedButtonPressLastTime.
		/// </summary>
		private bool                 _requestedButtonPress ;
		private ulong requestedButtonPressLastTime ;

		private bool _inputable ;

		/// <summary>
		/// Toggled by the SET_EATING_* script actions and read by EatForbiddenAction when an item
		/// is eaten.
		/// </summary>
		private bool _eatForbidden ;

		public Map_elevator ( ) : base ( )
		{
			CustomActions [ "DISPLAY_PANEL" ] = new JavaActionExec<JavaAction, Actor> ( ( action, actor ) => { ShowPanel ( ); } );
			CustomActions [ "HIDE_PANEL" ]    = new JavaActionExec<JavaAction, Actor> ( ( action, actor ) => { HidePanel ( ); } );

			CustomActions [ "SET_EATING_ALLOWED" ]   = new JavaActionExec<JavaAction, Actor> ( ( action, actor ) => { _eatForbidden = false ; } );
			CustomActions [ "SET_EATING_FORBIDDEN" ] = new JavaActionExec<JavaAction, Actor> ( ( action, actor ) => { _eatForbidden = true ; } );
		}

		public override void InitCustomMap ( )
		{
			// Button and display setup waits for the map's ON_BEFORE_START event, while the eating
			// hook is installed right away.
			InteractionAction preparationAction = new LambdaAction ( ( activator ) =>
			{
				PrepareMap ( ) ;
			} );

			Map.AddInteractionToEvent ( MapEventType.ON_BEFORE_START , preparationAction ) ;

			AddEatForbiddenLogicToMap ( ) ;

			base.InitCustomMap ( ) ;
		}

		private void PrepareMap ( )
		{
			Logger.Debug ( "Preparing map" ) ;
			PrepareDisplay ( ) ;
			PrepareButtons ( ) ;
			PrepareNumbers ( ) ;
			// PrepareNumbers just selected the current floor, but this clears it again: index -1
			// gives a null button with every button unselected, until ShowPanel calls
			// PrepareNumbers once more. PrepareButtons must run first because PrepareNumbers reads
			// _buttonMap and _buttonList.
			SetSelectedButtonIndex ( - 1 ) ;
		}

		private void PrepareDisplay ( )
		{
			Logger.Debug ( "Preparing map" ) ;

			// check background
			_backgroundActor = InteractivesComponent.Instance.GetInteractiveObject ( "background" ).Actor ;
			_backgroundActor.ParentLayer.TileGrids.ForEach ( tileGrid => tileGrid.Visible = false ) ;

			// Input handlers return early until ShowPanelCallbackListener sets this back to true.
			Inputable = false ;
		}

		private void PrepareButtons ( )
		{
			Logger.Debug ( "Preparing buttons" ) ;

			// _buttonList is filled at the end in left-right pairs: close, close, 0, bell, 1, 2,
			// 3, 4 and so on up to 9, 10, fourteen entries. Even indices form the left column,
			// which directional navigation relies on.
			_buttonList = new List < ElevatorButton > ( 12 ) ;
			_buttonMap  = new Dictionary < string , ElevatorButton > ( 12 ) ;

			InteractivesComponent.Instance.InteractiveObjects.Where ( interactiveObject => interactiveObject.Id.StartsWith ( "button_" ) ).ToList ( ).ForEach ( buttonObject =>
			{
				string id      = buttonObject.Id ;
				Actor  actor   = buttonObject.Actor ;

				ElevatorButton button ;
				if ( id == "button_bell" )
					button = new ElevatorButton ( id , 0 , 0 , 0 , "number_bell_repose" , "number_bell_repose" , "number_bell_pressed" ,
						"number_bell_pressed" , "number_bell_selected" , "number_bell_selected" ) ;
				else if ( id == "button_exit" )
					button = new ElevatorButton ( id , 0 , 0 , 0 , "number_exit_repose" , "number_exit_b_repose" , "number_exit_pressed" ,
						"number_exit_b_pressed" , "number_exit_selected" , "number_exit_b_selected" ) ;
				else
				{
					// For "button_7" the suffix is "7", giving sprite names such as
					// "number_7_repose" and "number_7_b_repose". Bell and exit use fixed names,
					// and bell repeats each name for the b variant.
					string number = id.Substring ( "button_".Length ) ;
					button = new ElevatorButton ( id , 0 , 0 , 0 , "number_" + number + "_repose" , "number_" + number + "_b_repose" , "number_" + number + "_pressed" ,
						"number_" + number + "_b_pressed" , "number_" + number + "_selected" , "number_" + number + "_b_selected" ) ;
				}

				// An id matched by no case still goes into _buttonMap but gets no field, so it
				// never reaches _buttonList and cannot be navigated to.
				switch ( id )
				{
					case "button_bell" :
						_buttonBell = button ;
						break ;

					case "button_exit" :
						_buttonClose = button ;
						break ;

					case "button_0" :
						_button0 = button ;
						break ;

					case "button_1" :
						_button1 = button ;
						break ;

					case "button_2" :
						_button2 = button ;
						break ;

					case "button_3" :
						_button3 = button ;
						break ;

					case "button_4" :
						_button4 = button ;
						break ;

					case "button_5" :
						_button5 = button ;
						break ;

					case "button_6" :
						_button6 = button ;
						break ;

					case "button_7" :
						_button7 = button ;
						break ;

					case "button_8" :
						_button8 = button ;
						break ;

					case "button_9" :
						_button9 = button ;
						break ;

					case "button_10" :
						_button10 = button ;
						break ;
				}

				button.Id = id ;

				_buttonMap [ id ] = button ;

				// replace in interactive objects
				buttonObject.Actor = button ;

				// replace in layers
				TileGrid grid = actor.ParentGrid ;
				// The original actor leaves the tile layer, and the button takes its grid and
				// position; the interactive object was already pointed at the button.
				TileLayerComponent.Instance.RemoveSprite ( actor ) ;
				TileLayerComponent.Instance.AddSprite ( grid , button ) ;
				button.X = actor.X ;
				button.Y = actor.Y ;

				// Buttons start unselected, then get a fresh state machine, zones and state for
				// their new actor. OnActivate routes every activation into OnButtonActivated.
				button.SetSelected ( false , false ) ;

				// reinit
				button.InitStateMachine ( ) ;
				button.InitZones ( ) ;
				button.UpdateState ( ) ;

				button.OnActivate = OnButtonActivated ;
			} );

			// Demo builds block eight of the number buttons; a listed id missing from _buttonMap
			// makes the indexer throw KeyNotFoundException.
			if ( VersionUtil.IsDemoVersion ( ) )
			{
				new List < string > ( )
				{
					"button_1" ,
					"button_2" ,
					"button_3" ,
					"button_4" ,
					"button_6" ,
					"button_7" ,
					"button_8" ,
					"button_9"
				}.ForEach ( buttonName => _buttonMap [ buttonName ].Blocked = true ) ;
			}

			// close
			_buttonClose.InteractiveObject.AddInteractionToEvent ( TileEventType.ON_ACTIVATE , new LambdaAction ( activator =>
			{
				// Runs from the close button's ON_ACTIVATE event, which the Escape/Back and
				// gamepad back handlers also resolve, so each of those paths hides the panel.
				HidePanel ( ) ;
			} ) ) ;

			// list
			_buttonList.AddRange ( new List < ElevatorButton > ( )
			{
				_buttonClose ,
				_buttonClose ,
				_button0 ,
				_buttonBell ,
				_button1 ,
				_button2 ,
				_button3 ,
				_button4 ,
				_button5 ,
				_button6 ,
				_button7 ,
				_button8 ,
				_button9 ,
				_button10
			} ) ;
		}

		private void PrepareNumbers ( )
		{
			Logger.Debug ( "Preparing numbers" ) ;

			string currentFloor ;
			// The current floor comes from the persisted "FLOOR" variable and defaults to "0" when
			// it is missing.
			if ( PersistenceManager.Instance.VariablePersistenceManager.IsVarExist ( "FLOOR" ) )
			{
				currentFloor = PersistenceManager.Instance.VariablePersistenceManager.GetVarString ( "FLOOR" ) ;
			}
			else
			{
				currentFloor = "0" ;
			}


			// check number
			InteractivesComponent.Instance.InteractiveObjects.Where ( interactiveObject => interactiveObject.Id.StartsWith ( "number_" ) ).ToList ( ).ForEach ( numberObject =>
			{
				string id = numberObject.Id.Substring ( "number_".Length ) ;
				// Only the "number_" display object whose suffix equals the floor stays visible.
				// With FLOOR "3", "number_3" shows and the rest hide.
				numberObject.Visible = currentFloor == id ;
			} ) ;

			// check buttons
			foreach ( ElevatorButton elevatorButton in _buttonMap.Values )
			{
				elevatorButton.SetSelected ( false , false ) ;
			}

			// A floor with no "button_" entry makes this indexer throw KeyNotFoundException. With
			// FLOOR "3", button_3 sits at index 6 of _buttonList.
			ElevatorButton floorButton = _buttonMap [ "button_" + currentFloor ] ;
			if ( floorButton != null )
			{
				floorButton.SetSelected ( true , false ) ;
				// Selection index and button follow the current floor, so navigation and a press
				// start there.
				_selectedIndex = _buttonList.IndexOf ( floorButton ) ;
				_selectedButton = floorButton ;
			}

		}

		public override void Update ( int elapsedMilliseconds )
		{

			// A queued press is consumed whether or not it runs. It runs only if more than 1000
			// have passed since the last accepted request, no button is pressed and one is
			// selected. A request at 1500 after one accepted at 800 is dropped with a warning.
			if ( _requestedButtonPress )
			{
				_requestedButtonPress = false ;
				if ( GameTimer.TotalMilliseconds - requestedButtonPressLastTime > _time_button )
				{
					if ( ! IsOneButtonPressed ( ) && _selectedButton != null )
						_selectedButton.Press ( ) ;
					requestedButtonPressLastTime = GameTimer.TotalMilliseconds ;
				}
				else
				{
					Logger.Warn ( "Stop the spamming already" ) ;
				}
			}

			// Base update runs on every frame, a press queued or not.
			base.Update ( elapsedMilliseconds ) ;

		}

		public override void ExitCustomMap ( )
		{
			Logger.Debug ( "exit map" ) ;

			base.ExitCustomMap ( ) ;
		}

		private bool IsOneButtonPressed ( )
		{
			// While any listed button reports Pressed, navigation, presses and closing are
			// ignored.
			for ( int i = 0 ; i < _buttonList.Count ; i ++ )
			{
				if ( _buttonList [ i ].Pressed )
				{
					return true ;
				}
			}
			return false ;
		}

		//////// ACTION
		public void ReceiveAction ( GameAction action )
		{
			// Inputable is true from the end of the show fade until the hide fade ends or the
			// secret macro starts.
			if ( ! Inputable )
			{
				// not inputable yet
				return ;
			}

			Logger.Debug ( "receiving map action : {0}" , action ) ;

			// Actions closer than 150 to the last accepted one are dropped without updating
			// _lastActionTime.
			if ( GameTimer.TotalMilliseconds - _lastActionTime > _timeInput )
			{


				// check actions
				if ( ! IsOneButtonPressed ( ) )
				{
					if ( action.IsWalkAction )
					{
						int index = _selectedIndex ;

						// x orientation special case
						if ( action.XOrientation == 1 || action.XOrientation == - 1 )
						{
							// move up if on even index, move down if on odd index
							bool even = _selectedIndex % 2 == 0 ;
							// Horizontal moves swap within a pair: index 4 (button_1) goes to 5
							// (button_2), and 5 goes back to 4. With no selection, -1 % 2 is -1 in
							// C#, so the index drops to -2 before the vertical step and the
							// wraparound.
							int move1 = even ? 1 : - 1 ;
							index += move1 ;
						}

						// move 1 = 1 floor
						// move 2 = 2 floors
						int move2 = 2 * action.YOrientation ;
						// Vertical moves jump a whole pair: YOrientation 1 from index 5 gives 7
						// (button_4), and -1 gives 3 (bell).
						index += move2 ;

						// round index
						if ( index < 0 )
						{
							// One wrap is enough because a step moves at most three. For example,
							// -2 becomes 12 (button_9), and 12 + 2 = 14 becomes 0 (close).
							index += _buttonList.Count ;
						}

						if ( index >= _buttonList.Count )
						{
							index -= _buttonList.Count ;
						}

						SetSelectedButtonIndex ( index ) ;

					}

					// The activate action presses at once, bypassing the queued request and its
					// 1000 gate.
					if ( action == GameAction.ActivateObjectAction )
					{
						if ( _selectedButton != null )
							_selectedButton.Press ( ) ;
					}
					
				}

				// This is set even when a pressed button made the action do nothing, so the 150
				// gate still restarts.
				_lastActionTime = GameTimer.TotalMilliseconds ;
				
			}


		}

		public void KeyPressed ( KeyEvent e )
		{
			if ( ! Inputable )
			{
				// not inputable yet
				return ;
			}

			if ( e.Key == Keys.Enter )
			{
				if ( GameTimer.TotalMilliseconds - _lastActionTime > _timeInput )
				{
					_requestedButtonPress = true ;
					_lastActionTime       = GameTimer.TotalMilliseconds ;
				}
			}

			if ( e.Key == Keys.B )
			{
				// With Game.Debug set, B toggles Blocked on the selected button; this path leaves
				// _lastActionTime unchanged.
				if ( Game.Debug )
				{
					if ( GameTimer.TotalMilliseconds - _lastActionTime > _timeInput )
					{
						if ( _selectedButton != null )
							_selectedButton.Blocked = ! _selectedButton.Blocked ;
					}
				}
			}

			if ( e.Key == Keys.Escape || e.Key == Keys.Back )
			{
				// handle close
				if ( GameTimer.TotalMilliseconds - _lastActionTime > _timeInput )
				{
					// Closing resolves the close button's ON_ACTIVATE event with the hero as
					// activator, which runs the HidePanel action added in PrepareButtons. It is
					// skipped while a button is pressed or the close button is blocked, yet the
					// 150 gate restarts either way.
					if ( ! IsOneButtonPressed ( ) && ! _buttonClose.Blocked )
					{
						_buttonClose.InteractiveObject.GetEventForType ( TileEventType.ON_ACTIVATE ).Resolve ( InteractivesComponent.Instance.GetHero ( true ) , _buttonClose ) ;
					}
					_lastActionTime = GameTimer.TotalMilliseconds ;
				}
			}
		}

		public void KeyLongPressed ( KeyEvent e )
		{
		}

		public void KeyReleased ( KeyEvent e )
		{
		}

		public void ButtonPressed ( GamepadEvent gamepadEvent )
		{
			if ( ! Inputable )
			{
				// not inputable yet
				return ;
			}

			// Mirrors KeyPressed for gamepads: activate or UI select queues a press, and UI back
			// closes under the same checks.
			if ( InputComponent.BUTTON_ACTIVATE.IsTriggeredFor ( gamepadEvent ) || InputComponent.BUTTON_UI_SELECT.IsTriggeredFor ( gamepadEvent ) )
			{
				if ( GameTimer.TotalMilliseconds - _lastActionTime > _timeInput )
				{
					_requestedButtonPress = true ;
					_lastActionTime       = GameTimer.TotalMilliseconds ;
				}
			}

			if ( InputComponent.BUTTON_UI_BACK.IsTriggeredFor ( gamepadEvent ) )
			{
				// handle close
				if ( GameTimer.TotalMilliseconds - _lastActionTime > _timeInput )
				{
					if ( ! IsOneButtonPressed ( ) && ! _buttonClose.Blocked )
					{
						_buttonClose.InteractiveObject.GetEventForType ( TileEventType.ON_ACTIVATE ).Resolve ( InteractivesComponent.Instance.GetHero ( true ) , _buttonClose ) ;
					}
					_lastActionTime = GameTimer.TotalMilliseconds ;
				}
			}
		}

		public void ButtonLongPressed ( GamepadEvent gamepadEvent )
		{
		}

		public void ButtonReleased ( GamepadEvent gamepadEvent )
		{
		}

		public void MousePressed ( MouseEvent e )
		{
		}

		public void MouseLongPressed ( MouseEvent e )
		{
		}

		public void MouseReleased ( MouseEvent e )
		{
		}

		public void MouseClicked ( MouseEvent e )
		{
		}

		public void MouseDoubleClicked ( MouseEvent e )
		{
		}

		public void MouseScrolled ( MouseEvent e )
		{
		}

		public void MouseMoved ( MouseEvent e )
		{
		}

		public void MouseEntered ( MouseEvent e )
		{
		}

		public void MouseExited ( MouseEvent e )
		{
		}

		public void TouchTapped ( TouchEvent e )
		{
			// must convert tapped area and buttons zone into the same scale
			ElevatorButton selectedButton = null ;

			// Screen coordinates become world coordinates. With Scale 2 and camera X 100, an
			// InputX of 300 maps to 300 / 2 + 100 = 250, in the same space as RectDraw.
			int x = ( int ) ( e.InputX / DisplayManager.Instance.Scale + Camera.Get ( ).X ) ;
			int y = ( int ) ( e.InputY / DisplayManager.Instance.Scale + Camera.Get ( ).Y ) ;

			// now we check for each button
			for ( int i = 0 ; i < _buttonList.Count ; i ++ )
			{
				ElevatorButton elevatorButton = _buttonList [ i ] ;
				if ( elevatorButton.RectDraw.Contains ( x , y ) )
				{
					selectedButton = elevatorButton ;
					break ;
				}
			}

			// A tap outside every button clears the selection. _selectedIndex is left as it was,
			// so later directional moves start from the previous index.
			SetSelectedButton ( selectedButton ) ;
				
			// After a delay of 100, a press is queued if a button is still selected; it then
			// passes through Update's 1000 gate.
			TimerComponent.Instance.AddTimedCallback ( 100 , ( ) =>
			{
				if ( _selectedButton != null )
					_requestedButtonPress = true ;
			} ) ;
		}

		public void TouchDoubleTapped ( TouchEvent e )
		{
		}

		public void TouchScrolled ( TouchEvent e )
		{
		}

		public void TouchHold ( TouchEvent e )
		{
		}

		public void TouchPressed ( TouchEvent e )
		{
		}

		public void TouchReleased ( TouchEvent e )
		{
		}
		
		public void SetSelectedButtonIndex ( int index )
		{
			_selectedIndex = index ;
			SetSelectedButton ( index == - 1 ? null : _buttonList [ index ] ) ;
		}

		public void SetSelectedButton ( ElevatorButton selectedButton )
		{
			_selectedButton = selectedButton ;
			// Every listed button is set selected or not, so at most one stays selected; close is
			// visited twice since it is listed twice.
			for ( int i = 0 ; i < _buttonList.Count ; i ++ )
			{
				ElevatorButton button = _buttonList [ i ] ;
				button.SetSelected ( button == selectedButton , true ) ;
			}
		}

		public void ShowPanel ( )
		{
			Logger.Debug ( "show panel" ) ;
			
			// enforce disable vg
			VirtualGamepadComponent.Instance.ForceHide = true ;

			// While another fade listener is registered, ShowPanel retries after 50 until none is,
			// so this fade does not start over a pending one. ForceHide is simply set again on
			// each retry.
			if ( ScreenFaderComponent.Instance.HasFadeListener ( ) )
			{
				TimerComponent.Instance.AddTimedCallback ( 50 , ( ) => { ShowPanel ( ); } ) ;
				return ;
			}
			// The rest of the showing happens in the listener's OnFinish, when the fader calls it;
			// input is frozen for 500 meanwhile.
			ScreenFaderComponent.Instance.AddFadeListener ( new ShowPanelCallbackListener ( this ) ) ;
			InputComponent.Instance.FreezeInput ( 500 );
			ScreenFaderComponent.Instance.StartFadeIn ( 250 );

			// These run right away, before the fade ends: the floor button becomes selected again
			// and the code state is reset.
			PrepareNumbers ( ) ;

			_buttonStack.Clear ( ) ;
			LockSequence ( false ) ;

			// check new code
			if ( PersistenceManager.Instance.VariablePersistenceManager.IsVarExist ( "corvo_code" ) )
			{
				_newCorvoList = new List < string > ( ) ;
				string code = PersistenceManager.Instance.VariablePersistenceManager.GetVarString ( "corvo_code" ) ;
				// Each character adds one id, so "52" gives button_5, button_2. Without the
				// variable, a list from an earlier showing is kept.
				foreach ( char c in code )
				{
					_newCorvoList.Add ( "button_" + c ) ;
				}
			}
		}

		public void HidePanel ( )
		{
			Logger.Debug ( "hide panel" ) ;

			// hide
			ScreenFaderComponent.Instance.AddFadeListener ( new HidePanelCallbackListener ( this ) ) ;
			// Unlike ShowPanel, this does not check for a pending fade listener.
			InputComponent.Instance.FreezeInput ( 500 ) ;
			ScreenFaderComponent.Instance.StartFadeIn ( 250 ) ;

		}

		public void OnButtonActivated ( ElevatorButton button )
		{
			Logger.Debug ( "Button activated : {0}" , button ) ;

			_buttonStack.Add ( button.Id ) ;

			if ( _lockSequence )
			{
				Logger.Debug ( "Locked sequence" ) ;
				// Locked mode checks the sequence once the fourth id arrives, after a delay of
				// 200.
				if ( _buttonStack.Count == 4 )
				{
					TimerComponent.Instance.AddTimedCallback ( 200 , ( ) =>
					{
						// The secret code is tested before the fixed 2-4-6-8 sequence. It needs a
						// non-empty list and GAMEST not holding "floortwo", and starting its macro
						// also turns input off. For example, code "1234" followed by presses of 1,
						// 2, 3, 4 runs macro_secret_corvo.
						if ( _newCorvoList != null && _newCorvoList.Count > 0 && _newCorvoList.SequenceEqual ( _buttonStack ) && ! PersistenceManager.Instance.VariablePersistenceManager.IsVarHasValue ( "GAMEST" , "floortwo" ) )
						{
							// macro_secret_corvo
							InteractionMacro macro = InteractionMacro.GetMacro ( "macro_secret_corvo" ) ;
							if ( macro != null )
							{
								Inputable = false ;
								macro.Resolve ( null , null ) ;
							}
						}
						else if ( new List < string > ( ) { "button_2" , "button_4" , "button_6"  , "button_8" }.SequenceEqual ( _buttonStack ) )
						{
							InteractionMacro macro = InteractionMacro.GetMacro ( "macro_water_sintra" ) ;
							if ( macro != null )
							{
								macro.Resolve ( null , null ) ;
							}
						}

						// Whatever matched, the panel unlocks, which restores ScriptActivable and
						// clears the stack for a new attempt.
						LockSequence ( false ) ;
					} ) ;
				}
			}
			else if ( _buttonStack.Count >= 3 )
			{
				// Unlocked, the last three ids are checked from the end, so a stack of [button_3,
				// button_bell, button_bell, button_bell] locks. LockSequence also empties the
				// stack, so the code is counted from zero.
				int count = _buttonStack.Count ;
				if ( "button_bell" == _buttonStack [ -- count ] )
				{
					if ( "button_bell" == _buttonStack [ -- count ] )
					{
						if ( "button_bell" == _buttonStack [ -- count ] )
						{
							LockSequence ( true ) ;
						}
					}
				}
			}
		}

		private void LockSequence ( bool locked )
		{
			Logger.Debug ( "{0}ocking sequence" , locked ? "L" : "Unl" ) ;

			_lockSequence = locked ;
			// Only the close button keeps its ScriptActivable, so it still works while locked;
			// because it is listed twice, both entries are skipped.
			foreach ( ElevatorButton button in _buttonList )
			{
				if ( button == _buttonClose )
					continue ;
				button.ScriptActivable = ! locked ;
			}
			_buttonStack.Clear ( ) ;
		}

		public bool Inputable { get => _inputable  ; set => _inputable = value  ; }

		private void AddEatForbiddenLogicToMap ( )
		{
			// The map's existing ON_ITEM_EAT event, if any, is taken out of MapEvents but kept, so
			// EatForbiddenAction can still resolve it when eating is allowed.
			MapEvent originalEatEvent = Map.GetEventForType ( MapEventType.ON_ITEM_EAT ) ;
			if ( originalEatEvent != null )
				Map.MapEvents.RemoveInteraction ( originalEatEvent );

			OnItemEat onItemEat = new OnItemEat ( ) ;
			Map.MapEvents.AddInteraction ( onItemEat ) ;

			onItemEat.AddInteraction ( new EatForbiddenAction ( this , originalEatEvent ) ) ;
		}

		private class ShowPanelCallbackListener : CallbackListenerImpl
		{
			private readonly Map_elevator _map ;

			public ShowPanelCallbackListener ( Map_elevator map ) : base ( null , null , null , null , null , null )
			{
				_map = map ;
			}

			public override void OnFinish ( )
			{
				// Removing this listener first lets ShowPanel's pending-listener check pass again.
				ScreenFaderComponent.Instance.RemoveFadeListener ( this ) ;
				// hero FROZEN
				InteractivesComponent.Instance.GetHero ( true ).Enabled = false ;
				// autofocus on theme
				Camera theCamera = Camera.Get ( ) ;
				theCamera.TrackedSprite = _map._backgroundActor ;
				theCamera.CenterOnSprite ( ) ;
				// display background
				_map._backgroundActor.ParentLayer.TileGrids.ForEach ( tileGrid =>
				{
					tileGrid.Visible = true ;
					TileGridSet tileGridSet = TileLayerComponent.Instance.GetTileGridSet ( tileGrid ) ;
					if ( tileGridSet != null )
					{
						tileGridSet.NeedZOrdering    = true ;
						tileGridSet.NeedCullingUpdate = true ;
					}
				} ) ;

				// Input listeners are registered only after the fade, so no panel input arrives
				// before the panel is visible; action-UI handling stays off while the panel is
				// shown.
				InputComponent.Instance.AddRegisteredListeners ( _map ) ;
				InputComponent.Instance.HandleActionUi = false ;
				KeyboardManager.Instance.AddListener ( _map ) ;
				GamepadManager.Instance.AddListener ( _map ) ;
				TouchManager.Instance.AddListener ( _map ) ;

				_map.Inputable        = true ;
				_map._panelDisplayed = true ;
				ScreenFaderComponent.Instance.StartFadeOut ( 250 ) ;
				Logger.Debug ( "show panel done" ) ;

				base.OnFinish ( ) ;
			}
		}

		private class HidePanelCallbackListener : CallbackListenerImpl
		{
			private readonly Map_elevator _map ;

			public HidePanelCallbackListener ( Map_elevator map ) : base ( null , null , null , null , null , null )
			{
				_map = map ;
			}

			public override void OnFinish ( )
			{
				// Undoes ShowPanelCallbackListener: the camera goes back to the hero, the
				// listeners are removed, the background is hidden, and the hero and virtual
				// gamepad are restored.
				ScreenFaderComponent.Instance.RemoveFadeListener ( this ) ;
				_map._panelDisplayed = false ;
				//unfocus from theme
				Camera theCamera = Camera.Get ( ) ;
				theCamera.TrackedSprite = InteractivesComponent.Instance.GetHero ( true ) ;
				theCamera.CenterOnSprite ( ) ;

				InputComponent.Instance.RemoveRegisteredListeners ( _map ) ;
				InputComponent.Instance.HandleActionUi = true ;

				KeyboardManager.Instance.RemoveListener ( _map ) ;
				GamepadManager.Instance.RemoveListener ( _map ) ;
				TouchManager.Instance.RemoveListener ( _map ) ;

				_map.Inputable = false ;

				_map._backgroundActor.ParentLayer.TileGrids.ForEach ( tileGrid =>
				{
					tileGrid.Visible = false ;

					TileGridSet tileGridSet = TileLayerComponent.Instance.GetTileGridSet ( tileGrid ) ;
					if ( tileGridSet != null )
					{
						tileGridSet.NeedZOrdering    = true ;
						tileGridSet.NeedCullingUpdate = true ;
					}
				} ) ;

				// hero UNFROZEN
				InteractivesComponent.Instance.GetHero ( true ).Enabled = true ;

				VirtualGamepadComponent.Instance.ForceHide = false ;

				ScreenFaderComponent.Instance.StartFadeOut ( 250 ) ;
				Logger.Debug ( "hide panel done" ) ;

				base.OnFinish ( ) ;
			}

		}

		private class EatForbiddenAction : InteractionAction
		{

			private Map_elevator _map ;
			private MapEvent _originalEatEvent ;

			public EatForbiddenAction ( Map_elevator map , MapEvent originalEatEvent ) : base ( InteractionActionType.ADVANCED_JAVA_ACTION )
			{
				_map           = map ;
				_originalEatEvent = originalEatEvent ;
			}

			public override void Resolve ( Actor activator , Actor activated )
			{
				// When eating is forbidden, the eat gets an error sound and a dialog instead of
				// the original event.
				if ( _map._eatForbidden )
				{
					SoundMusicComponent.Instance.Play ( SoundMusicComponent.Instance.GetSound ( "fx_error_machine" ) ) ;
					UiComponent.Instance.HideCurrentComponent ( ) ;
					TimerComponent.Instance.AddTimedCallback ( 1 , 1 , true , false , ( ) =>
					{
						UiComponent.Instance.ShowDialog ( DialogTheme.DEFAULT , TextManager.Instance.GetText ( "name.Devil" ) , TextManager.Instance.GetText ( "actor.INI.Water.Office.Devil.Mouth.03" ) , TextureManager.Instance.GetTexture ( "people_brian_devil_mask_normal_c" ) , null , new int [ 2 ] , false , true , 0 , null , ( ) =>
						{
							UiComponent.Instance.HideCurrentComponent ( ) ;
						} ) ;
					} ) ;
					int.Parse ( "" ) ;
				}
				else if ( _originalEatEvent != null )
				{
					// Allowed eating runs the event that was in place before this map replaced it;
					// base Resolve is used when there was none.
					_originalEatEvent.Resolve ( activator , activated ) ;
				}
				else
				{
					base.Resolve ( activator , activated ) ;
				}
			}

		}

	}

}
