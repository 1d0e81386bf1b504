/*
 * Pairs Initialize with Dispose; the generic form takes a DTO in Initialize.
 */
namespace Templates.Games
{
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
