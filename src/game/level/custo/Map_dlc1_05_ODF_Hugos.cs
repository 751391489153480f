/*
 * Latches whether the "hugotoad" character has spotted a being and exposes that flag to scripts.
 * InitCustomMap looks up the toad and clears the flag. Update then polls the toad's watch each
 * frame and sets _detected once a spotted being is also inside the detect zone. The ON_DETECT
 * custom event tests the flag through InnerJavaEventTest, and the RESET_DETECT action clears it
 * before resolving its child actions.
 */
using game.actor;
using game.component;
using game.input;
using game.interaction;
using game.interaction.action.advanced;
using game.interaction.behaviour;
using game.interaction.evnt;
using game.interactive;
using game.logger;
using game.ui;
using Microsoft.Xna.Framework.Input;

namespace game.level.custo
{
	public class Map_dlc1_05_ODF_Hugos : CustomMap
	{
		private bool _detected ;

		private InteractiveCharacter _toad ;

		public Map_dlc1_05_ODF_Hugos ( ) : base ( )
		{
			CustomActions [ "RESET_DETECT" ] = new JavaActionExec<JavaAction, Actor> ( ( action, actor ) =>
			{
				_detected = false ;
				action.ResolveChildActions ( actor );
			} );

			CustomEvents [ "ON_DETECT" ] = new InnerJavaEventTest ( this ) ;
		}

		public override void InitCustomMap ( )
		{
			_toad = ( InteractiveCharacter ) InteractivesComponent.Instance.GetInteractiveObject ( "hugotoad" ) ;
			_detected = false ;
			base.InitCustomMap ( ) ;
		}

		public override void Update ( int elapsedMilliseconds )
		{
			// Polling stops once the flag is set, and a disabled or missing toad never sets it;
			// RESET_DETECT starts it again.
			if ( _toad != null && _toad.Enabled && ! _detected  )
			{
				Watch watch = ( ( Being ) _toad.Actor ).BehaviourStateMachine.Watch ;
				if ( watch != null )
				{
					if ( watch.SpottedBeing != null && watch.IsInDetectZone )
					{
						_detected = true ;
					}
				}
			}

			base.Update ( elapsedMilliseconds ) ;
		}

		private static readonly Logger Logger = LogManager.GetLogger ( typeof ( Map_dlc1_05_ODF_Hugos ) );

		private class InnerJavaEventTest : JavaEventTest
		{

			private readonly Map_dlc1_05_ODF_Hugos _map ;

			public InnerJavaEventTest ( Map_dlc1_05_ODF_Hugos map )
			{
				_map = map ;
			}

			public override bool Init ( InteractionContainer parentJavaEvent )
			{
				ParentJavaEvent = parentJavaEvent ;
				Repeat = false ;
				Timer = 10 ;
				return true ;
			}

			public override bool Test ( )
			{
				return _map._detected ;
			}

		}
	}
}
