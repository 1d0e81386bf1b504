// Stand-in for namespaces of the DTT asset kits that the app's files import but take nothing
// from (the kits themselves are not here). A namespace only exists in a built assembly through a
// type, so each holds an internal marker.
namespace DTT.WhimsyPuzzle { internal static class Marker { } }
namespace DTT.MiniGame.WordFinder.Utility.Helpers { internal static class Marker { } }
namespace DTT.UI { internal static class Marker { } }
