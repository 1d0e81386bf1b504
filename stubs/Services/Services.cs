// Stand-in for Unity Gaming Services (core initialization, Analytics) and the GA4 sender
// (AltaNix.GoogleAnalytics): nothing leaves this machine; recorded events are kept in Recorded.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized, Initializing, Initialized }
    public class InitializationOptions
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public InitializationOptions SetOption(string key, object value) { values[key] = value; return this; }
    }
    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }
        public static string Environment { get; private set; }
        static UnityServices() { StandIn.StandInHooks.OnReset += () => { State = ServicesInitializationState.Uninitialized; Environment = null; }; }
        public static Task InitializeAsync() => InitializeAsync(new InitializationOptions());
        /// <summary>
        /// Initialization completes at once in this stub, with no network call and no failure, and
        /// the state never passes through Initializing as it does in Unity.
        /// </summary>
        public static Task InitializeAsync(InitializationOptions options)
        {
            Environment = options.values.TryGetValue("com.unity.services.core.environment-name", out var e) ? (string)e : "production";
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }
    }
}

namespace Unity.Services.Core.Environments
{
    public static class EnvironmentsOptionsExtensions
    {
        public static Unity.Services.Core.InitializationOptions SetEnvironmentName(this Unity.Services.Core.InitializationOptions options, string environmentName)
            => options.SetOption("com.unity.services.core.environment-name", environmentName);
    }
}

namespace Unity.Services.Analytics
{
    public class CustomEvent : Dictionary<string, object>
    {
        public string Name { get; }
        public CustomEvent(string name) { Name = name; }
    }
    public interface IAnalyticsService
    {
        void StartDataCollection();
        void RecordEvent(CustomEvent e);
    }
    public class AnalyticsService : IAnalyticsService
    {
        public static AnalyticsService Instance { get; } = new AnalyticsService();
        public bool Collecting { get; private set; }
        /// <summary>Every event recorded while collecting.</summary>
        public readonly List<CustomEvent> Recorded = new List<CustomEvent>();
        AnalyticsService() { StandIn.StandInHooks.OnReset += () => { Collecting = false; Recorded.Clear(); }; }
        public void StartDataCollection() => Collecting = true;
        public void RecordEvent(CustomEvent e) { if (Collecting) Recorded.Add(e); }
    }
}

namespace AltaNix
{
    public class GoogleAnalytics
    {
        public static GoogleAnalytics Instance { get; } = new GoogleAnalytics();
        /// <summary>Every tracked event: its name and parameters.</summary>
        public readonly List<(string name, Dictionary<string, object> parameters)> Tracked = new List<(string, Dictionary<string, object>)>();
        GoogleAnalytics() { StandIn.StandInHooks.OnReset += () => Tracked.Clear(); }
        public void TrackEvent(string eventName, Dictionary<string, object> parameters) => Tracked.Add((eventName, parameters));
    }
}

// Imported by a file that takes nothing from it; a namespace exists in a built assembly only
// through a type.
namespace UnityEngine.Analytics { internal static class Marker { } }
