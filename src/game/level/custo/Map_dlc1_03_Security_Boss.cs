/*
 * Gives the boss map a RESET_BOSS script action that resets the boss actor and then resolves the
 * action's child actions. InitCustomMap stores that actor, found under the "boss" interactive id,
 * so the action works only after initialization. InitCustomMap also drops the FreezeGameAll step
 * from the "socket_1st" macro when both exist, then runs base initialization.
 */
using game.action;
using game.actor;
using game.actor.security;
using game.component;
using game.interaction ;
using game.interaction.action;
using game.interaction.action.actor;
using game.interaction.action.advanced;
using game.interaction.action.general;
using game.interaction.condition;
using game.interaction.evnt;
using game.interaction.evnt.tile;
using game.interactive;
using game.item;
using game.logger;
using game.script;
using game.sound;
using Microsoft.Xna.Framework.Input;

namespace game.level.custo
{
	public class Map_dlc1_03_Security_Boss : CustomMap
	{

		private SecurityBoss _boss;

		public Map_dlc1_03_Security_Boss ( ) : base ( )
		{

			CustomActions [ "RESET_BOSS" ] = new JavaActionExec<JavaAction, Actor> ( ( action, actor ) =>
			{
				_boss.Reset ( );
				action.ResolveChildActions ( actor ) ;
			} );

		}

		public override void InitCustomMap ( )
		{

			// The cast throws InvalidCastException if that object's actor is not a SecurityBoss.
			_boss = ( SecurityBoss ) InteractivesComponent.Instance.GetInteractiveObject ( "boss" ).Actor ;

			InteractionMacro macro = Map.Macros.FindFirstChildrenInteraction ( interaction => interaction is InteractionMacro && ( interaction as InteractionMacro ).Id == "socket_1st" ) as InteractionMacro ;
			if ( macro != null )
			{
				FreezeGameAll freezeGameAll = macro.FindFirstChildrenInteraction ( interaction => interaction is FreezeGameAll ) as FreezeGameAll ;
				if ( freezeGameAll != null )
				{
					freezeGameAll.ParentContainer.RemoveInteraction ( freezeGameAll ) ;
				}
			}

			base.InitCustomMap ( ) ;

		}

		private static readonly Logger Logger = LogManager.GetLogger ( typeof ( Map_dlc1_03_Security_Boss ) );

	}
}
