// Stand-in for the SimpleJSON library: the game's code names the namespace in `using` lines and uses
// none of its types (its JSON goes through Newtonsoft.Json). A namespace with no type is not in the
// assembly, so an internal marker keeps it there.
namespace SimpleJSON { internal static class NamespaceMarker { } }
