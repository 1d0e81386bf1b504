/*
 * Lifecycle contracts: set up with no input or from a T payload, then Dispose.
 */
namespace Templates.Whimsy.Games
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
