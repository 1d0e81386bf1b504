/*
 * One selectable game type: Initialize keeps the game type data, shows its GameName on the label
 * and wires the button so a click raises OnGameTypeSelected with that data.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

namespace Templates.Games.Puzzle
{
    public class GameTypeSelectBtn : MonoBehaviour
    {
        [SerializeField] protected Button _button;
        [SerializeField] protected TextMeshProUGUI _text;

        private GameTypeAssetsDTO _dto;

        public event Action<GameTypeAssetsDTO> OnGameTypeSelected;

        public virtual void Initialize(GameTypeAssetsDTO dto)
        {
            _dto = dto;
            _button.onClick.AddListener(OnClickCallback);

            if (_text != null)
            {
                _text.text = dto.GameName;
            }
        }

        protected virtual void OnClickCallback()
        {
            // With no subscribers the click does nothing.
            this.OnGameTypeSelected?.Invoke(this._dto);
        }

    }
}
