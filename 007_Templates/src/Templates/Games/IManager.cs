/*
 * Declares a two-value run status and two lifecycle contracts, one with no argument and one taking
 * a typed setup object.
 */
namespace Templates.Games
{
    public enum StateStatus
    {
        NotRunning,
        Running
    }

    public interface IManager
    {
        void Initialize();
        void Dispose();
    }

    public interface IManager<T>
    {
        void Initialize(T dto);
        void Dispose();
    }
}
