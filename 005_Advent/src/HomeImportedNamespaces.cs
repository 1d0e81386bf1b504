// Own namespaces that the home-scene, scavenger-hunt and daily-prompt files import (`using`) but take
// nothing from: declared here so that the imports resolve.
namespace Advent.Scavenger { }
namespace DisplayUnlocker { }
