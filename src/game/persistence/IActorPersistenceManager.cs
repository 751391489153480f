/*
 * Contract pairing SaveActors with RestoreActors, which returns the restored actors as a list.
 */
using System.Collections.Generic;
using game.actor;

namespace game.persistence
{
	public interface IActorPersistenceManager
	{
        public void SaveActors();

        public List<Actor> RestoreActors(bool initialLoading);

    }
}
