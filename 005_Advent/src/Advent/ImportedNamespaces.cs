// Namespaces the login, settings and video-greeting files import; nothing of theirs is used.
namespace Advent.Audio { }
namespace Advent.Dialog.UI { }
namespace Advent.Cap { }
namespace AG.Purchasing { }
namespace DisplayUnlocker { }
