/*
 * Retimes the hall map's "spitgirl_out" macro before base initialization: its first walk-right
 * move step gets a duration of 800 and a child action that turns the "spitgirl" actor to face
 * down. If the macro or the step is missing, nothing changes.
 */
using game.action ;
using game.interaction ;
using game.interaction.action ;
using game.interaction.action.actor ;
using game.interaction.evnt ;
using game.interactive ;
using game.item ;
using game.script ;
using game.sprite ;

namespace game.level.custo
{
	public class Map_dlc1_03_Security_Hall : CustomMap
	{

		public override void InitCustomMap ( )
		{

			InteractionMacro macro = Map.Macros.FindFirstChildrenInteraction ( interaction => interaction is InteractionMacro && ( interaction as InteractionMacro ).Id == "spitgirl_out" ) as InteractionMacro ;
			if ( macro != null )
			{
				ActorInputMoveAction move = macro.FindFirstChildrenInteraction ( interaction => interaction is ActorInputMoveAction && ( interaction as ActorInputMoveAction ).Action == GameActionType.WALK_RIGHT ) as ActorInputMoveAction ;
				if ( move != null )
				{
					move.Duration = 800 ;
					move.AddInteraction ( new ActorChangeOrientation ( )
					{
						Id = "spitgirl",
						OrientationType = OrientationType.DOWN.ToString ( )
					} ) ;

				}
			}

			base.InitCustomMap ( ) ;
		}
	}
}
