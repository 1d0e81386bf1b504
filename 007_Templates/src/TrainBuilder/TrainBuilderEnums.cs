/*
 * Names the three screens and the two directions a track can run.
 */
namespace TrainBuilder
{
    public enum ScreenTypes
    {
        StartScreen,
        TrainBuildScreen,
        GameScreen
    }

    public enum TrainTrackDirection
    {
        Left,
        Right
    }
}
