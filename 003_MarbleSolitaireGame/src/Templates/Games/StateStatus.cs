/*
 * Marks whether a state runs; NotRunning is zero and so the default.
 */
namespace Templates.Games
{
    public enum StateStatus
    {
        NotRunning = 0,
        Running = 1
    }
}
