// Own namespaces that the arcade games' files import (`using`) but take nothing from: declared
// here so that the imports resolve.
namespace Utils { }
namespace Advent.Utilities { }
namespace Advent.Core.Minigame { }
namespace Advent.Analytics { }
namespace Advent.IAP { }
