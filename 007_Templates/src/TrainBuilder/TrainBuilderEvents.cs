/*
 * String names for train builder events, each value prefixed with the class name.
 */
namespace TrainBuilder
{
    public static class TrainBuilderEvents
    {
        public static string MoveToOnboardingStep = "TrainBuilderEvents.MoveToOnboardingStep";
        public static string ResetTrain = "TrainBuilderEvents.ResetTrain";
        public static string ShowResetTrainBtn = "TrainBuilderEvents.HideResetTrainBtn";
    }
}
