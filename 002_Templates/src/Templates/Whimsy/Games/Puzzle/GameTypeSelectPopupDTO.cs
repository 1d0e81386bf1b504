/*
 * Popup payload: the game type asset list and the selection callback.
 */
using System;

namespace Templates.Whimsy.Games.Puzzle
{
	public class GameTypeSelectPopupDTO : BasePopupDTO
	{
		public BaseGameTypeAssetsSO GameTypeAssetsSO;
		public Action<GameTypeAssetsDTO> OnGameTypeSelected;
	}
}
