// An own namespace that the scavenger-hunt and menu files import (`using`) but take nothing from:
// declared here so that the imports resolve (DisplayUnlocker is declared in Advent/ImportedNamespaces.cs).
namespace Advent.Scavenger { }
