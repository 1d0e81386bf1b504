using Advent.Core;

namespace Advent.Generated
{
    /// <summary>
    /// Typed dispatchers for the app's named events.
    /// </summary>
    public static class EventHelpers
    {
        public const string ON_LOGOUT_SUCCESSFUL = "onLogoutSuccessful";

        public static void DispatchOnLogoutSuccessfulEvent()
        {
            EventManager.instance.DispatchEvent(ON_LOGOUT_SUCCESSFUL, null);
        }
    }
}
