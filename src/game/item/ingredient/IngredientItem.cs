// CompactPersistenceManager.cs imports this namespace and uses nothing from it.
namespace game.item.ingredient { }
