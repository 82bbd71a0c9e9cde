using System;
using System.Collections.Generic;
using UnityEngine;

// Tweens its own object over game time, after the hash's delay, then calls the callback. A new tween of a kind
// replaces the running one of that kind (whose callback is then not called).
public class ITweenMover : MonoBehaviour
{
	private class Tween
	{
		public ITweenHash Hash;
		public float Elapsed;
		public Func<Action<float>> Begin;
		public Action<float> Apply;
		public Action OnComplete;
	}
	
	private Dictionary<string, Tween> _tweens = new Dictionary<string, Tween>();
	
	// World position.
	public void MoveTo(Vector3 target, ITweenHash hash, Action onComplete = null)
	{
		startTween("Move", hash, onComplete, () =>
		{
			Vector3 from = transform.position;
			return t => transform.position = Vector3.Lerp(from, target, t);
		});
	}
	
	// Local euler angles, each turned the short way.
	public void RotateTo(Vector3 eulerTarget, ITweenHash hash, Action onComplete = null)
	{
		startTween("Rotate", hash, onComplete, () =>
		{
			Vector3 from = transform.localEulerAngles;
			Vector3 delta = new Vector3(Mathf.DeltaAngle(from.x, eulerTarget.x), Mathf.DeltaAngle(from.y, eulerTarget.y), Mathf.DeltaAngle(from.z, eulerTarget.z));
			return t => transform.localEulerAngles = from + delta * t;
		});
	}
	
	public void ScaleTo(Vector3 target, ITweenHash hash, Action onComplete = null)
	{
		startTween("Scale", hash, onComplete, () =>
		{
			Vector3 from = transform.localScale;
			return t => transform.localScale = Vector3.Lerp(from, target, t);
		});
	}
	
	public void AnchoredPositionTo(Vector2 target, ITweenHash hash, Action onComplete = null)
	{
		startTween("AnchoredPosition", hash, onComplete, () =>
		{
			RectTransform rectTransform = GetComponent<RectTransform>();
			Vector2 from = rectTransform.anchoredPosition;
			return t => rectTransform.anchoredPosition = Vector2.Lerp(from, target, t);
		});
	}
	
	// The field of view of the Camera on this object.
	public void FieldOfViewTo(float target, ITweenHash hash, Action onComplete = null)
	{
		startTween("FieldOfView", hash, onComplete, () =>
		{
			Camera camera = GetComponent<Camera>();
			float from = camera.fieldOfView;
			return t => camera.fieldOfView = Mathf.Lerp(from, target, t);
		});
	}
	
	// The start value is read when the delay is over, as iTween does.
	private void startTween(string kind, ITweenHash hash, Action onComplete, Func<Action<float>> begin)
	{
		_tweens[kind] = new Tween { Hash = hash, Begin = begin, OnComplete = onComplete };
	}
	
	private void Update()
	{
		foreach (KeyValuePair<string, Tween> pair in new List<KeyValuePair<string, Tween>>(_tweens))
		{
			Tween tween = pair.Value;
			Tween current;
			if (!_tweens.TryGetValue(pair.Key, out current) || current != tween)
			{
				continue; // replaced by a callback earlier in this frame
			}
			tween.Elapsed += Time.deltaTime;
			if (tween.Elapsed < tween.Hash.Delay)
			{
				continue;
			}
			if (tween.Apply == null)
			{
				tween.Apply = tween.Begin();
			}
			float progress = tween.Hash.TimeToTravel > 0f ? (tween.Elapsed - tween.Hash.Delay) / tween.Hash.TimeToTravel : 1f;
			tween.Apply(Mathf.Clamp01(progress));
			if (progress >= 1f)
			{
				_tweens.Remove(pair.Key);
				if (tween.OnComplete != null)
				{
					tween.OnComplete();
				}
			}
		}
	}
}
