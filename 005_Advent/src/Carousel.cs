/*
 * Makes a horizontal ScrollRect loop endlessly. Start clones enough options to fill the viewport
 * onto both ends of the content, then offsets the content so the original set is in view. Update
 * jumps the content by one full set width whenever it scrolls past either edge, and reapplies the
 * scroll velocity on the following frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class Carousel : MonoBehaviour
{
	public ScrollRect scroller;
	public RectTransform viewPortTranform;
	public RectTransform contentPanelTransform;
	public HorizontalLayoutGroup horiz;
	public RectTransform[] options;
	Vector2 oldVel;
	bool isUpdated;
	void Start()
	{
		isUpdated = false;

		oldVel = Vector2.zero;

		// Example: a viewport 1000 wide with options 300 wide and spacing 20 gives ceil(1000/320)
		// = 4 clones per side. Every option is assumed to share options[0]'s width.
		int visibleOptionCount = Mathf.CeilToInt(viewPortTranform.rect.width / (options[0].rect.width + horiz.spacing));

		// dynamically create back end
		for (int count = 0; count < visibleOptionCount; ++count)
		{
			RectTransform rectTransform = Instantiate(options[count % options.Length], contentPanelTransform) as RectTransform;
			rectTransform.SetAsLastSibling();
		}

		// dynamically create front end
		for (int count = 0; count < visibleOptionCount; ++count)
		{
			// Walks backwards from the last option and wraps negative indices, so the front clones
			// repeat the tail of the list in its original order.
			int index = options.Length - count - 1;
			while(index < 0)
			{
				index += options.Length;
			}
			RectTransform rectTransform = Instantiate(options[index], contentPanelTransform) as RectTransform;
			rectTransform.SetAsFirstSibling();
		}


		// adjust center wrt visible optionms
		contentPanelTransform.localPosition = new Vector3(0f - (options[0].rect.width + horiz.spacing) * visibleOptionCount, contentPanelTransform.localPosition.y, contentPanelTransform.localPosition.z);
	}

	void OnValueChange(Vector2 v)
	{
	}

	void Update()
	{
		if(isUpdated)
		{
			// Reapplies the velocity captured just before the previous frame's jump, so the scroll
			// keeps its motion after the reposition.
			isUpdated = false;
			scroller.velocity = oldVel;
		}

		// The content has reached its left edge, with the front clones fully showing, so it is
		// shifted left by one set width to the matching spot among the originals.
		if (contentPanelTransform.localPosition.x >= -0.05f)
		{
			oldVel = scroller.velocity;
			contentPanelTransform.localPosition -= new Vector3(options.Length * (options[0].rect.width + horiz.spacing), 0f, 0f);
			isUpdated = true;
			Canvas.ForceUpdateCanvases();
			return;
		}

		// The content has scrolled more than one set width left, so it is shifted right by one set
		// width.
		if (contentPanelTransform.localPosition.x < ( 0f - options.Length * (options[0].rect.width + horiz.spacing)) )
		{
			oldVel = scroller.velocity;
			contentPanelTransform.localPosition += new Vector3(options.Length * (options[0].rect.width + horiz.spacing), 0f, 0f);
			isUpdated = true;
			Canvas.ForceUpdateCanvases();
		}
	}
}
