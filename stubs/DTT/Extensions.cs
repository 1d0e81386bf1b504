// Stand-in for the DTT utilities package's extension namespace, which CharacterSequencer imports and
// takes nothing from.
namespace DTT.Utils.Extensions { internal class NamespaceMarker { } }
