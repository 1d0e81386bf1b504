/*
 * Starts play as soon as the object starts. It makes sure a BoardManager exists, hands it and the
 * canvas's x scale to the shared DTO, and switches to a new PlayableState through ChangeState.
 */
using DG.Tweening;
using Templates.Games;
using UnityEngine;
using UnityEngine.UI;

namespace TrainBuilder
{
    public class GameStateMachine : MonoBaseStateMachine
    {
        [SerializeField] private PlayableStateDTO _gamePlayableStateDTO;
        
        [SerializeField] private BoardManager _boardPrefab;
        [SerializeField] private BoardManager _boardManager;
        [SerializeField] private Transform _boardContainer;
        [SerializeField] private Canvas _canvas;
        
        private void Start()
        {
            this.StartGame();
        }

        public void StartGame()
        {
            this.StartGamePlayState();
        }
        
        private void StartGamePlayState()
        {
            // A board assigned in the scene is reused; otherwise the prefab is instantiated under
            // _boardContainer and kept for later calls.
            if(this._boardManager == null)
            {
                this._boardManager = Instantiate(this._boardPrefab, this._boardContainer);
            }
            this._gamePlayableStateDTO.BoardManager = this._boardManager;
            this._gamePlayableStateDTO.Scale = this._canvas.transform.localScale.x;
            ChangeState(new PlayableState(this._gamePlayableStateDTO));
        }

    }
}
