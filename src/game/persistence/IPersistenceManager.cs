using System.Collections.Generic;
using game.persistence.pojo;
using game.sprite;

namespace game.persistence
{
    /// <summary>
    /// Save state management; it also exposes the actor, inventory and variable stores.
    /// </summary>
    public interface IPersistenceManager 
    {

        /// <summary>
        /// Restore latest saved state.
        /// </summary>
        public void RestoreLastState();

        /// <summary>
        /// Restore a specific state.
        /// </summary>
        public void RestoreState(string stateName);

        /// <summary>
        /// Save the current state
        /// </summary>
        public void SaveState();

        /// <summary>
        /// Save the current state, with specific parameters.
        /// </summary>
        public void SaveState(string stateName);

        /// <summary>
        /// Save the current state, from an automatic save.
        /// </summary>
        public void SaveStateAuto(string enteringMap, int enteringX, int enteringY, OrientationType orientation);


        /// <summary>
        /// Delete a saved state
        /// </summary>
        public void DeleteState(string name);

        /// <summary>
        /// List states
        /// </summary>
        public List<SavePojo> ListPojoByDate();

        /// <summary>
        /// Get records count
        /// </summary>
        /// <returns></returns>
        public int GetRecordCount();

        /// <summary>
        /// Reset the current state of the game
        /// </summary>
        public void ResetCurrentState();


        /// <summary>
        /// Ensure current saved states are consistent
        /// </summary>
        public bool CheckConsistency();


        /// <summary>
        /// Sub-stores for actors, inventory and variables.
        /// </summary>
        public IActorPersistenceManager ActorPersistenceManager { get; }

        public IInventoryPersistenceManager InventoryPersistenceManager { get; }


        public IVariablePersistenceManager VariablePersistenceManager { get; }
    }
}
