/// <summary>
/// Event-name keys shared by the snowman builder's sound dispatchers and the sound controller's
/// listeners.
/// </summary>
public static class SnowmanBuilderSoundEvents
{
    public static string OpenLeftTray = "SnowmanBuilderEvents.OpenLeftTray";
    public static string TrayCycle = "SnowmanBuilderEvents.TrayCycle";
}
