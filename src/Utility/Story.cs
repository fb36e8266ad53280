// Namespace for story helpers; FactoryModal imports it and nothing in it is used yet.
namespace Utility.Story
{
}
