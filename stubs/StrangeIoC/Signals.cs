// Stand-in for the StrangeIoC signals namespace (strange.extensions.signal.impl): the game's code
// names it in a `using` line and uses none of its types. A namespace with no type is not in the
// assembly, so an internal marker keeps it there.
namespace strange.extensions.signal.impl { internal static class NamespaceMarker { } }
