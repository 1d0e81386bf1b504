/*
 * Two run statuses; a state's Enter returns early when already Running.
 */
namespace Templates.Whimsy.Games
{
	public enum StateStatus { NotRunning, Running, }
}
