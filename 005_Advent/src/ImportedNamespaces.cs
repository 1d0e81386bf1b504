// Own namespaces that 005's files import (`using`) but take nothing from: declared here so that
// the imports resolve.
namespace Utils { }
namespace Advent.Utilities { }
namespace Advent.Core.Minigame { }
namespace Advent.Audio { }
namespace Advent.Dialog.UI { }
namespace Advent.Cap { }
namespace AG.Purchasing { }
namespace Advent.Scavenger { }
namespace DisplayUnlocker { }
namespace Advent.CoreExtensions { }
