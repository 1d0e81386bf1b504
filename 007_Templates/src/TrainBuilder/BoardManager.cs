/*
 * Switches between the TrainBuilder game screens. Initialize shows the start screen and listens
 * for onboarding steps; each later switch hides the current screen, hands data across in
 * SwitchScreens, then shows the target. Onboarding steps jump to fixed screens with animations
 * skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Templates.Games;
using UnityEngine;
using Advent.Core;
using UnityEngine.UI;

namespace TrainBuilder
{
    public class BoardManager : BaseMonoBehaviorManager<BoardManagerDTO>
    {
        [SerializeField] private List<BaseGameScreen> _gameScreens;

        private BaseGameScreen _currentScreen;
        private bool _skipScreensAnimations;

        public override void Initialize(BoardManagerDTO dto)
        {
            base.Initialize(dto);

            this.SetActiveScreen(ScreenTypes.StartScreen);
            EventManager.instance.AddEventListener(TrainBuilderEvents.MoveToOnboardingStep, OnMoveToOnboardingStep);
        }
        
        /// <summary>
        /// Casts an int to ScreenTypes, so the number must match a ScreenTypes value; any other
        /// number matches no screen.
        /// </summary>
        public void SetActiveScreen(int nr)
        {
            this.SetActiveScreen((ScreenTypes) nr);
        }

        private void OnMoveToOnboardingStep(object e)
        {
            // The payload must be a boxed int, otherwise unboxing throws InvalidCastException.
            this.MoveToOnboardingStep((int) e);
        }

        private void MoveToOnboardingStep(int stepNr)
        {
            this._skipScreensAnimations = true;

            // Steps 1 and 7 open the train build screen scrolled to the left, step 5 opens the
            // game screen, and other steps change nothing.
            if (stepNr == 1 || stepNr == 7)
            {
                foreach (BaseGameScreen baseGameScreen in this._gameScreens)
                {
                    var trainBuildScreen = baseGameScreen as TrainBuildScreen;
                    if (trainBuildScreen != null)
                    {
                        trainBuildScreen.ScrollToLeft = true;
                    }
                }

                this.SetActiveScreen(ScreenTypes.TrainBuildScreen);
            }

            if (stepNr == 5)
            {
                this.SetActiveScreen(ScreenTypes.GameScreen);
            }

            // The flag is also read inside the HideScreen callback, so the show animation is
            // skipped only if that callback runs before this reset.
            this._skipScreensAnimations = false;
        }

        private void SetActiveScreen(ScreenTypes screenType, Action onComplete = null)
        {
            // First call: show the target without skipping its animation and set every other
            // screen's GameObject inactive, except the train build screen, which is set active.
            if (this._currentScreen == null)
            {
                foreach (BaseGameScreen gameScreen in this._gameScreens)
                {
                    if (gameScreen.ScreenType == screenType)
                    {
                        this._currentScreen = gameScreen;
                        this._currentScreen.ShowScreen(onComplete, false);
                        continue;
                    }

                    var isScreenActive = (gameScreen.ScreenType == ScreenTypes.TrainBuildScreen);
                    gameScreen.gameObject.SetActive(isScreenActive);
                }
            }
            else
            {
                // The target is shown only after the current screen finishes hiding, and
                // SwitchScreens runs before _currentScreen is replaced.
                this._currentScreen.HideScreen(() =>
                {
                    foreach (BaseGameScreen gameScreen in this._gameScreens)
                    {
                        if (gameScreen.ScreenType == screenType)
                        {
                            this.SwitchScreens(this._currentScreen, gameScreen);
                            
                            this._currentScreen = gameScreen;
                            this._currentScreen.ShowScreen(onComplete, this._skipScreensAnimations);
                            break;
                        }
                    }
                }, this._skipScreensAnimations);
            }
        }

        private void SwitchScreens(BaseGameScreen from, BaseGameScreen to)
        {
            // The casts rely on each screen's ScreenType matching its class; the built train goes
            // from the build screen to the game screen, and the DTO's Scale is applied when
            // leaving the start screen.
            if (from.ScreenType == ScreenTypes.TrainBuildScreen && to.ScreenType == ScreenTypes.GameScreen)
            {
                var trainBuildScreen = (TrainBuildScreen)from;
                var gameScreen = (GameScreen)to;

                IList<TrainPieceController> trainPieces = trainBuildScreen.GetTrain();
                gameScreen.AssignTrain(trainPieces);
            }
            else if (from.ScreenType == ScreenTypes.StartScreen && to.ScreenType == ScreenTypes.TrainBuildScreen)
            {
                var trainBuildScreen = (TrainBuildScreen)to;
                trainBuildScreen.Scale = this._dto.Scale;
            }
        }

        public override void Dispose()
        {
            base.Dispose();

            EventManager.instance.RemoveEventListener(TrainBuilderEvents.MoveToOnboardingStep, OnMoveToOnboardingStep);
        }
    }
}
