namespace Advent.Core
{
    /// <summary>
    /// Marks a component that InteractionManager hands clicks to; the IAdvent* interfaces say
    /// what the click does.
    /// </summary>
    public interface InteractiveObject
    {
    }
}
