using DTT.BubbleShooter;

namespace Advent.Games.BubbleShooter
{
    /// <summary>
    /// Gives a bubble's controller the look of its bubble.
    /// </summary>
    public interface IAdventBubbleRenderer
    {
        void Render(Bubble bubble, AdventBubbleController controller);
    }
}
