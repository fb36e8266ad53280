// Stand-in for Stompy Robot's SRF namespace (shipped with SRDebugger): the game imports it but uses
// nothing from it.
namespace SRF { }
