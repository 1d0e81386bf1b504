/*
 * Event-name constants shared by the event listeners and the analytics calls.
 */
namespace Advent.Analytics
{
    public class AnalyticsEvents
    {
        public const string SceneExit = "SceneExit";
        public const string AdventLaunched = "AdventLaunched";
        public const string PurchaseFailed = "PurchaseFailed";
    }
}
