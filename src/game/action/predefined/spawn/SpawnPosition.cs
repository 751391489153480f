// VirtualGamepadComponent.cs imports this namespace and uses nothing from it.
namespace game.action.predefined.spawn { }
