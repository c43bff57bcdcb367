/*
 * Scales a UI element on press and release with 0.2-second DOTween tweens and raises pointer input
 * again from Update: BtnDown fires every frame while the element is held, and BtnUp fires once
 * after release. A static counter shared by all instances counts held buttons, so a button without
 * multi-touch stays silent while another is also held.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonListener : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	private static int CountDownBtn = 0;
	private bool _pressed;
	private PointerEventData _currentEvent;
	[SerializeField] private bool _isMultiTouch;
	[SerializeField] private float _maxScale = 1f;

	public event Action<PointerEventData> BtnDown;

	public event Action<PointerEventData> BtnUp;

	public void OnPointerDown(PointerEventData eventData)
	{
		CountDownBtn++;
		// Only the sign of each axis is kept, so a mirrored element with x scale -2 tweens toward
		// -_maxScale and stays flipped.
		var defaultScale = new Vector3(Mathf.Sign(transform.localScale.x), Mathf.Sign(transform.localScale.y),
			Mathf.Sign(transform.localScale.z));
		transform.DOScale(_maxScale * defaultScale, 0.2f);
		_currentEvent = eventData;
		_pressed = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		CountDownBtn--;
		// Clamped at zero so a release without a matching press, or one after ResetButtonListener,
		// cannot push the count negative.
		CountDownBtn = Math.Max(0, CountDownBtn);
		var defaultScale = new Vector3(Mathf.Sign(transform.localScale.x), Mathf.Sign(transform.localScale.y),
			Mathf.Sign(transform.localScale.z));
		transform.DOScale(defaultScale, 0.2f);
		_currentEvent = eventData;
		_pressed = false;
	}

	private void Update()
	{
		if (_currentEvent != null)
		{
			if (_pressed)
			{
				if (BtnDown != null)
				{
					if (CountDownBtn == 1 || _isMultiTouch)
					{
						BtnDown(_currentEvent);
					}
				}
			}
			else
			{
				if (BtnUp != null)
				{
					BtnUp(_currentEvent);
				}

				_currentEvent = null;
			}
		}
	}

	private void OnApplicationFocus(bool hasFocus)
	{
		if (!hasFocus)
		{
			var defaultScale = new Vector3(Mathf.Sign(transform.localScale.x), Mathf.Sign(transform.localScale.y),
				Mathf.Sign(transform.localScale.z));
			transform.DOScale(defaultScale, 0.2f);
		}
	}

	public static void ResetButtonListener()
	{
		CountDownBtn = 0;
	}
}
