using System.Collections.Generic;
using System.IO;
using game.logger;
using game.persistence.pojo;
using game.sprite;

namespace game.persistence
{
    /// <summary>
    /// The game's entry point to saves: forwards to the implementation given at creation (for
    /// example a CompactPersistenceManager), and (de)serializes records in the project's binary form.
    /// </summary>
    public class PersistenceManager : IPersistenceManager
    {
        private static readonly Logger Logger = LogManager.GetLogger(typeof(PersistenceManager));

        /// <summary>
        /// The last manager created; null until the game's after-init action creates it.
        /// </summary>
        public static PersistenceManager Instance { get; private set; }

        private readonly IPersistenceManager _impl;

        public PersistenceManager(IPersistenceManager impl)
        {
            _impl = impl;
            Instance = this;
            Logger.Info("Persistence manager set : {0}", impl.GetType().Name);
        }

        public static void Serialize(Stream stream, ISerializable serializable)
        {
            BinarySerializer serializer = new BinarySerializer(stream);
            serializable.Export(serializer);
            serializer.Flush();
        }

        /// <summary>
        /// Throws on a null stream (a missing file), on truncated data or on an unknown record type;
        /// the callers catch.
        /// </summary>
        public static T Deserialize<T>(Stream stream) where T : ISerializable, new()
        {
            T serializable = new T();
            serializable.Import(new BinaryDeserializer(stream));
            return serializable;
        }

        public void RestoreLastState()
        {
            _impl.RestoreLastState();
        }

        public void RestoreState(string stateName)
        {
            _impl.RestoreState(stateName);
        }

        public void SaveState()
        {
            _impl.SaveState();
        }

        /// <summary>
        /// The pause menu's debug save: a new manual save.
        /// </summary>
        public void ManualSave()
        {
            SaveState();
        }

        public void SaveState(string stateName)
        {
            _impl.SaveState(stateName);
        }

        public void SaveStateAuto(string enteringMap, int enteringX, int enteringY, OrientationType orientation)
        {
            _impl.SaveStateAuto(enteringMap, enteringX, enteringY, orientation);
        }

        public void DeleteState(string name)
        {
            _impl.DeleteState(name);
        }

        public List<SavePojo> ListPojoByDate()
        {
            return _impl.ListPojoByDate();
        }

        public int GetRecordCount()
        {
            return _impl.GetRecordCount();
        }

        public void ResetCurrentState()
        {
            _impl.ResetCurrentState();
        }

        public bool CheckConsistency()
        {
            return _impl.CheckConsistency();
        }

        public IActorPersistenceManager ActorPersistenceManager => _impl.ActorPersistenceManager;

        public IInventoryPersistenceManager InventoryPersistenceManager => _impl.InventoryPersistenceManager;

        public IVariablePersistenceManager VariablePersistenceManager => _impl.VariablePersistenceManager;
    }
}
