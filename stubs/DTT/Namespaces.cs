// Stand-in for namespaces of vendor kits (the DTT asset kits, the alverio library, AO models) that
// the app's files import but take nothing from (the kits themselves are not here). A namespace only exists in a built assembly through a
// type, so each holds an internal marker.
namespace DTT.WhimsyPuzzle { internal static class Marker { } }
namespace DTT.MiniGame.WordFinder.Utility.Helpers { internal static class Marker { } }
namespace DTT.UI { internal static class Marker { } }
namespace DTT.MinigameBoard.TrayButtonSystem { internal static class Marker { } }
namespace alverio.advent.lib.scene { internal static class Marker { } }
namespace AO.Models { internal static class Marker { } }
