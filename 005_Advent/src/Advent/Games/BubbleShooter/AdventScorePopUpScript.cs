/*
 * Floating "+N" score text. After Setup, it rises at moveSpeed units per second, and once lifeTime
 * has run out its alpha drops by fadingSpeed per second.
 */
using TMPro;
using UnityEngine;

namespace Advent.Games.BubbleShooter
{
	public class AdventScorePopUpScript : MonoBehaviour
	{
		private TextMeshProUGUI _text;

		private float _lifeTime;

		private float _fadingSpeed;

		private float _moveSpeed;

		private void Awake()
		{
			_text = GetComponent<TextMeshProUGUI>();
		}

		/// <summary>
		/// Must run after Awake, because it writes through the text component that Awake cached.
		/// </summary>
		public void Setup(int scoreAmount, float fadingSpeed, float lifeTime, float moveSpeed)
		{
			_text.text = "+" + $"{scoreAmount}";
			_fadingSpeed = fadingSpeed;
			_lifeTime = lifeTime;
			_moveSpeed = moveSpeed;
		}

		private void Update()
		{
			base.transform.position += new Vector3(0f, _moveSpeed) * Time.deltaTime;
			_lifeTime -= Time.deltaTime;
			// With lifeTime 1 and fadingSpeed 2, an opaque text starts fading after one second and
			// reaches zero alpha about half a second later.
			if (_lifeTime < 0f)
			{
				Color color = _text.color;
				color.a = _text.color.a - _fadingSpeed * Time.deltaTime;
				_text.color = color;
				if (_text.color.a <= 0f)
				{
					Object.Destroy(this);
				}
			}
		}
	}
}
