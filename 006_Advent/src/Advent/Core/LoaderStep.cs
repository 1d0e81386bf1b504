/*
 * Delegate for one loader step, with an optional async flag that defaults to false.
 */
namespace Advent.Core
{
    public delegate void LoaderStep(bool isAsync = false);
}
