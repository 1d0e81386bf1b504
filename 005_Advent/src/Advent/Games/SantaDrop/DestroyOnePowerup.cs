/*
 * Lets the player remove one game piece by clicking it while the powerup is active. Update
 * raycasts at the click point and starts a removal coroutine for each enabled piece hit. That
 * coroutine waits for the piece's out animation, then has the game manager remove the piece and
 * reports the powerup as used and deactivated.
 */
using System.Collections;
using UnityEngine;

namespace Advent.Games.SantaDrop
{
	public class DestroyOnePowerup : Powerup
	{
        [SerializeField]
        private AudioClip UsedPowerupSFX;

		protected override void Awake()
		{
			base.Awake();
		}

		private void Update()
		{
			if (isActive)
			{
				// If player clicks on a GamePiece while the powerup is active, remove that GamePiece
				if (Input.GetMouseButtonDown(0))
				{
					Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
					// A zero-direction ray collects every collider lying under the clicked point.
					RaycastHit2D[] hits = Physics2D.RaycastAll(new Vector2(mousePosition.x, mousePosition.y), Vector2.zero);
					foreach (RaycastHit2D hit in hits)
					{
						global::Advent.Games.SantaDrop.GamePiece gp = hit.collider.gameObject.GetComponent<global::Advent.Games.SantaDrop.GamePiece>();
						if (gp != null && !gp.Disabled)
						{
                            StartCoroutine(RemoveGamePiece(gp));

                            if (sfxManager != null)
                            {
                                sfxManager.PlaySFX(UsedPowerupSFX);
                            }
                        }
					}
				}
			}
		}

		private IEnumerator RemoveGamePiece(global::Advent.Games.SantaDrop.GamePiece gp)
		{
			gp.StartCombineAnimation();
			// Clip names are one-based, so a piece of Type 0 looks up "Piece1_Out".
			string animation = string.Format("Piece{0}_Out", gp.Type + 1);
			AnimationClip clip = gp.FindAnimation(gp.MyAnimatior, animation);
			// The piece stays until its out animation has fully played.
			yield return new WaitForSeconds(clip.length);

			gameManager.RemoveGamePiece(gp);
			OnPowerupUsed();
			DeactivatePowerup?.Invoke();
		}
	}
}
