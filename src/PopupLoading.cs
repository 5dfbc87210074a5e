using UnityEngine;

/// <summary>
/// Loading overlay (Prefab/UIRootLoading) shown while a server command runs. DataManager sets each
/// tween's delay, so a short command ends before the overlay fades in.
/// </summary>
public class PopupLoading : MonoBehaviour {

	public TweenColor _rabbitColor;
	public TweenColor _blockColor;
	public TweenColor _sphereColor;
	public TweenColor _boxColor;
	public TweenColor _textColor;

	void Start()
	{
		FadeIn(_rabbitColor);
		FadeIn(_blockColor);
		FadeIn(_sphereColor);
		FadeIn(_boxColor);
		FadeIn(_textColor);
	}

	// from clear to shown, after the tween's delay
	void FadeIn(TweenColor tween)
	{
		tween.from = Color.clear;
		tween.to = Color.white;
		tween.duration = 0.3f;
		tween.Reset();
		tween.Play(true);
	}
}
