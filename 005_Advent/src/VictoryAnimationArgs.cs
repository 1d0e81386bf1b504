/// <summary>
/// Payload of the "VictoryAnimationTriggered" event. It carries nothing: the listener
/// (VictoryAnimationController) only needs to hear that a game was won.
/// </summary>
public class VictoryAnimationArgs
{
}
