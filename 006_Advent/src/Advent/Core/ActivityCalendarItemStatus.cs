/*
 * Names four calendar item states: locked, unlocked, visited and current.
 */
namespace Advent.Core
{
    internal enum ActivityCalendarItemStatus
    {
        LOCKED,
        UNLOCKED,
        VISITED,
        CURRENT
    }
}
