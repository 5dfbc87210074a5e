/*
 * Shows the selected friend's photo in a frame. After StartCall, it lights the panel, moves it and
 * spins a glow.
 */
using UnityEngine;
using System.Collections;

public class FriendPower : MonoBehaviour 
{
	public UITexture _texturePhoto;
	public UITexture _textureLight;
	public UITexture _textureFrame;
	
	bool _callAnimal;
	// Use this for initialization
	IEnumerator Start () 
	{
		_textureLight.gameObject.SetActiveRecursively(false);
		
		// The frame's higher queue draws it over the photo.
		_texturePhoto.material.renderQueue = 3001;
		_textureFrame.material.renderQueue = 3002;

		
		if(PopupItemShop._selectFriend != null && PopupItemShop._selectFriend._user._photoURL != null && PopupItemShop._selectFriend._user._photoURL.Length > 0)
		{
			Texture _photoTexture = null;
			IEnumerator loader = DataManager.WWW_LoadImage(PopupItemShop._selectFriend._user._photoURL);
			// The loader is stepped by hand so each of its yields passes to Unity, and its last
			// Current is taken as the downloaded texture.
			while (loader.MoveNext())
			{
				yield return loader.Current;
			}
			if (null != loader.Current) {
				_photoTexture = loader.Current as Texture;
			}
			
			if(_photoTexture)
			{
				_texturePhoto.material = null;
				_texturePhoto.mainTexture = (Texture2D)_photoTexture;
				_texturePhoto.material.renderQueue = 3001;
				_texturePhoto.color = Color.white;
			}
		}
	}
	
	public void	StartCall()
	{
		_textureLight.gameObject.SetActiveRecursively(true);
		_callAnimal = true;
		
		TweenPosition tweenPosition = GetComponent<TweenPosition>();
		// Starting from the old destination makes the tween move from where the panel rests to
		// (-200, 320, 0).
		tweenPosition.from = tweenPosition.to;
		tweenPosition.to = new Vector3 (-200 , 320f , 0);
		tweenPosition.delay = 0f;
		tweenPosition.Reset();
		tweenPosition.Play(true);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(_callAnimal)
		{
			_textureLight.transform.Rotate(Vector3.forward * Global._deltaTime * 100.0f);
		}
	}
}
