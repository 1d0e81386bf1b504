/*
 * Game type assets are set in the inspector; the event manager and selection callback are assigned
 * at runtime.
 */
using System;
using Advent.Core;

namespace Templates.Whimsy.Games.Puzzle
{
	[Serializable]
	public class GameSelectStateDTO : BaseStateDTO
	{
		public BaseGameTypeAssetsSO GameTypeAssetsSO;
		[NonSerialized] public EventManager EventManager;
		[NonSerialized] public Action<GameTypeAssetsDTO> OnGameTypeSelected;
	}
}
