/// <summary>
/// Payload of the builder events (a move made, the design cleared); the listeners need only the
/// event itself.
/// </summary>
public class BuilderEventData
{
}
