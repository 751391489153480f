// StartMenu.cs and ZenmevoMenu.cs imports this namespace and uses nothing from it.
namespace game.graphics { }
