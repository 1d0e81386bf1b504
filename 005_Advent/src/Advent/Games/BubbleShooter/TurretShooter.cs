/*
 * Drives the turret's aiming, pose and shooting. Once the InputManager reports its controller,
 * Perform fires the manager's turret along the spawn point's up axis. Hover rotates the cannon
 * toward the pointer and freezes both animators on the first frame of a throw clip chosen by
 * screen region. Reloaded and Shot handlers are attached only after the manager raises Initialized
 * and Started. A shot runs a coroutine that lets the animators play, waits 0.3 s, plays the shoot
 * sound and spawns the bubble. Meanwhile, _isAnimated holds the pose until the animation-complete
 * event clears it.
 */
using System.Collections;
using System.Collections.Generic;
using Advent.Core;
using DTT.BubbleShooter;
using DTT.BubbleShooter.Demo;
using UnityEngine;

namespace Advent.Games.BubbleShooter
{
	public class TurretShooter : MonoBehaviour
	{
		[Header("Object references")]
		[SerializeField]
		private BubbleShooterManager _manager;

		[SerializeField]
		private AdventGridRenderer _renderer;

		[SerializeField]
		private InputManager _inputManager;

		[Header("Bubble spawning settings")]
		[SerializeField]
		private Transform _spawnPoint;

		[SerializeField]
		private AdventBubbleController _controllerTemplate;

		public Transform _canonTransform;

		[SerializeField]
		private SpriteRenderer heldBubbleSprite;

		[SerializeField]
		private SpriteRenderer onDeckBubbleSprite;

		[Header("Animation Settings")]
		[SerializeField]
		private Animator animator;

		[SerializeField]
		private Animator hatAnimator;

		[SerializeField]
		private List<AnimatorOverrideController> hatAnimatorControllers;

		[SerializeField]
		private float animationAmplitude = 1f;

		private float middleSectionPercentage = 0.2f;

		private string currentClipName;

		private bool _isAnimated;

		private void Awake()
		{
			// The manager's Turret is reached only once these events fire, so the turret handlers
			// are attached then instead of here.
			_manager.Initialized += delegate
			{
				_manager.Turret.Reloaded += HandleReload;
			};
			_manager.Started += delegate
			{
				_manager.Turret.Shot += HandleShot;
			};
			// The cannon is taken to be the first child, and this overwrites whatever the public
			// field held.
			_canonTransform = base.transform.GetChild(0);
			EventManager.instance.AddEventListener("BubbleShooter_Animation_Complete", OnAnimationComplete);
		}

		private void OnEnable()
		{
			_inputManager.ControllerInitialized += InitializeInput;
		}

		private void OnDisable()
		{
			_inputManager.ControllerInitialized -= InitializeInput;
		}

		private void InitializeInput()
		{
			_inputManager.Controller.Perform += delegate
			{
				_manager.ShootTurret(_spawnPoint.up);
			};
			_inputManager.Controller.Hover += OnMouseMovement;
			SetTurretSpriteToFirstFrame("Throw_Up_Left");
		}

		private void HandleReload(Bubble bubble)
		{
			// Reads the turret's current bubble rather than the argument, and treats bubbles
			// without a color as white. If that color has no entry, the held sprite and hat
			// controller stay as they were. The entry's index selects the hat override, so the
			// list order must match it.
			Bubble currentBubble = _manager.Turret.Bubble;
			Color bubbleColor = Color.white;
			if (currentBubble is ColoredBubble coloredBubble)
			{
				bubbleColor = coloredBubble.Color;
			}
			if (_manager.SpriteDictionary.ContainsKey(bubbleColor))
			{
				heldBubbleSprite.sprite = _manager.SpriteDictionary[bubbleColor].sprite;
				hatAnimator.runtimeAnimatorController = hatAnimatorControllers[_manager.SpriteDictionary[bubbleColor].index];
			}
		}

		private void HandleShot(Bubble bubble, Vector2 direction)
		{
			StartCoroutine(ShootAnimation(bubble, direction));
		}

		private void OnMouseMovement(Vector2 mousePosition)
		{
			// The cannon turns toward the pointer; the spawn point and the aim line sit under it.
			Vector2 aim = Camera.main.ScreenToWorldPoint(mousePosition) - _canonTransform.position;
			// Atan2(−x, y) measures the angle from straight up. A pointer directly above gives 0°,
			// and one directly to the right gives −90°, which turns the up axis rightward.
			_canonTransform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(-aim.x, aim.y) * Mathf.Rad2Deg);
			// On a 1000-pixel-wide screen with 0.2 in the middle section, the bounds are 400 and
			// 600. That maps below 400 to Left, 400–500 to Up_Left, 500–600 to Up_Right and above
			// 600 to Right.
			float center = Screen.width / 2f;
			float leftBound = center - Screen.width * (middleSectionPercentage / 2f);
			float rightBound = center + Screen.width * (middleSectionPercentage / 2f);
			// The cannon keeps rotating during a throw; only the pose change waits for the
			// animation to finish.
			if (!_isAnimated)
			{
				if (mousePosition.x < leftBound)
				{
					SetTurretSpriteToFirstFrame("Throw_Left");
				}
				else if (mousePosition.x >= leftBound && mousePosition.x <= center)
				{
					SetTurretSpriteToFirstFrame("Throw_Up_Left");
				}
				else if (mousePosition.x > center && mousePosition.x <= rightBound)
				{
					SetTurretSpriteToFirstFrame("Throw_Up_Right");
				}
				else
				{
					SetTurretSpriteToFirstFrame("Throw_Right");
				}
			}
		}

		/// <summary>
		/// Playing from time zero and setting speed to 0 holds the first frame. Both animators must
		/// have clips with these names.
		/// </summary>
		private void SetTurretSpriteToFirstFrame(string clipName)
		{
			animator.PlayInFixedTime(clipName, -1, 0f);
			animator.speed = 0f;
			hatAnimator.PlayInFixedTime(clipName, -1, 0f);
			hatAnimator.speed = 0f;
		}

		private void OnAnimationComplete(object e)
		{
			// This listener is the only place that clears the flag set when a shot starts.
			_isAnimated = false;
		}

		private IEnumerator ShootAnimation(Bubble bubble, Vector2 direction)
		{
			_isAnimated = true;
			// Restoring speed lets the frozen throw clip play on from its first frame.
			animator.speed = 1f;
			hatAnimator.speed = 1f;
			yield return new WaitForSeconds(0.3f);
			EventManager.instance.DispatchEvent(BubbleShooterSFXManager.PLAY_SHOOT_SFX, null);
			AdventBubbleController controller = Object.Instantiate(_controllerTemplate, _spawnPoint.position, Quaternion.identity);
			controller.Initialize(_manager, _renderer, bubble);
			_renderer.Render(bubble, controller, new Vector3(0f, 0f, 0f));
			// The direction is the one captured when the shot happened, not the aim after the
			// delay.
			controller.Movement.Initialize(direction);
			// The held bubble stays empty until the next Reloaded sets it again.
			heldBubbleSprite.sprite = null;
		}
	}
}
