// Namespace for message prototypes; MTController imports it and nothing in it is used yet.
namespace proto
{
}
