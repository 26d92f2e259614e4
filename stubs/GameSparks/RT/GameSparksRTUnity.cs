// Stand-in for the GameSparks SDK's real-time namespace (GameSparks.RT): the game imports it and opens
// no real-time session. A namespace with no type is not in the assembly, so an internal marker keeps it there.
namespace GameSparks.RT { internal static class NamespaceMarker { } }
