/*
 * Button for one game type: shows its name and raises OnGameTypeSelected with that game type when
 * clicked.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Templates.Whimsy.Games.Puzzle
{
	public class GameTypeSelectBtn : MonoBehaviour
	{
		public event Action<GameTypeAssetsDTO> OnGameTypeSelected;
		
		private GameTypeAssetsDTO _dto;
		
		[SerializeField] protected Button _button = default;
		[SerializeField] protected TextMeshProUGUI _text = default;

		public virtual void Initialize(GameTypeAssetsDTO dto)
		{
			_dto = dto;
			_button.onClick.AddListener(OnClickCallback);

			// The label is optional; with no text component the button still works.
			if (_text != null)
			{
				_text.text = dto.GameName;
			}
		}
		
		protected virtual void OnClickCallback()
		{
			OnGameTypeSelected?.Invoke(_dto);
		}
	}
}
