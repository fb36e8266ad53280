// Namespace for spell events; EventsHandler imports it and nothing in it is used yet.
namespace system.SpellEvent
{
}
