// Stand-in for the JsonFx library's JsonFx.Json namespace: the game imports it but uses nothing
// from it (its JSON goes through JSONObject).
namespace JsonFx.Json { }
