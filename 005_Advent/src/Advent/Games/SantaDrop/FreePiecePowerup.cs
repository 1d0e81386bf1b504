/*
 * Swaps the held piece for a free piece: clicking activates the powerup through ActivatePowerup,
 * and the powerup counts as used once a dropped piece of type -1 is reported while it is active.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Advent.Games.SantaDrop
{
	public class FreePiecePowerup : Powerup
	{
		protected override void Awake()
		{
			base.Awake();
			PieceDropper.onPieceDropped += OnPieceDropped;
		}

		private void OnPieceDropped(global::Advent.Games.SantaDrop.GamePiece gamePiece)
		{
			// Type -1 marks the free piece that the game manager spawns from FreePieceData.
			if (gamePiece.Type == -1) 
            {
                if (isActive) 
                {
				    OnPowerupUsed();
                }
			}
		}

        public override void OnClick() 
        {
            if (!isUsable) {
                return;
            }

            if (!isActive) 
            {
                ActivatePowerupIcon();
                isActive = true;
                ActivatePowerup();
                PlaySelectedSFX();
            }
        }
    }
}
