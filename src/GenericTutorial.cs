/*
 * Shows a paged tutorial of sprites with a page counter, sliding the image out and back in when
 * the player steps forward or back. Start skips everything when the "skip_tutorial" preference is
 * 1, and StopTutorial sets that preference when the toggle is on. GoNext and GoPrevious start
 * coroutines that slide the image off, swap the sprite, then slide it in from the opposite side.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

public class GenericTutorial : MonoBehaviour
{
	[SerializeField] private GameObject _content;
	[SerializeField] private Toggle _toggle;
	[SerializeField] private Image _image;
	[SerializeField] private Text _text;
	[SerializeField] private Text _dontShowText;

	[SerializeField] private Color _backgroundColor;
	
	[SerializeField] private List<Sprite> _images;

	[SerializeField] private float _transitionTime;
	[SerializeField] private string _dontShowAgain;
	
	/// <summary>
	/// Zero-based position in _images, starting at 0.
	/// </summary>
	private int index;
	
	/// <summary>
	/// Blocks overlapping moves; it is cleared only after both slides and the counter update
	/// finish.
	/// </summary>
	private bool _inTransition;
	
	private void Start()
	{
		if (PlayerPrefs.GetInt("skip_tutorial") == 1)
		{
			return;
		}
		_dontShowText.text = _dontShowAgain;

		StartTutorial();
		UpdateText();
	}
	
	public void StartTutorial()
	{
		_content.SetActive(true);
		_image.sprite = _images[index];
	}
	
	public void StopTutorial()
	{
		_content.SetActive(false);

		if (_toggle.isOn)
		{
			PlayerPrefs.SetInt("skip_tutorial", 1);
		}
	}
	
	public void GoNext()
	{
		if (index == _images.Count - 1 || _inTransition)
		{
			return;
		}
		
		StartCoroutine(GoNextRoutine());
	}
	
	public void GoPrevious()
	{
		if (index == 0 || _inTransition)
		{
			return;
		}
		
		StartCoroutine(GoPrevRoutine());
	}
	
	private IEnumerator GoNextRoutine()
	{
		_inTransition = true;
		
		yield return StartCoroutine(PerformMovement(_image.transform, 0, -2136));

		// The index changes only while the image is off screen, so the sprite swap is hidden.
		index++;
		_image.sprite = _images[index];

		_image.transform.localPosition = Vector3.right * 2136;

		yield return StartCoroutine(PerformMovement(_image.transform, 2136, 0));

		UpdateText();
		
		_inTransition = false;
	}
	
	private IEnumerator GoPrevRoutine()
	{
		_inTransition = true;
		
		yield return StartCoroutine(PerformMovement(_image.transform, 0, 2136));

		index--;
		_image.sprite = _images[index];

		_image.transform.localPosition = Vector3.right * -2136;

		yield return StartCoroutine(PerformMovement(_image.transform, -2136, 0));

		UpdateText();
		
		_inTransition = false;
	}

	// ReSharper disable once TooManyArguments
	private IEnumerator PerformMovement(Transform toMove, float from, float to)
	{
		Vector3 startPos = Vector3.right * (from);
		Vector3 toPos = Vector3.right * (to);
		
		float startTime = Time.time;
		float duration = _transitionTime;
		
		toMove.localPosition = startPos;

		// t grows from 0 toward 1 over _transitionTime seconds; with 0.5 seconds, after 0.25
		// seconds the image is halfway. The loop can end before t reaches 1, so the final line
		// snaps to the target.
		while (Time.time < duration + startTime)
		{
			float t = (Time.time - startTime) / duration;
			toMove.localPosition = Vector3.Lerp(startPos, toPos, t);
			
			yield return null;
		}
		
		toMove.localPosition = toPos;
	}
	
	private void UpdateText()
	{
		// Shows a one-based count, so index 0 of 5 images reads "1 / 5".
		_text.text = $"{index+1} / {_images.Count}";
	}
	
	[ContextMenu("ClearPref")]
	private void ClearPref()
	{
		PlayerPrefs.DeleteKey("skip_tutorial");
	}
}
