using UnityEngine;

/// <summary>
/// Prefabs of the windows: what the prefabs held beyond what the engine makes by itself (array
/// elements, the window manager's prefab references, tweens on the object itself). Scenes.cs holds
/// Prefab/UIRootLoading and Prefab/UIRootExit, Hud.cs Prefab/PopupPause and Prefab/TimesUp.
/// </summary>
public static class Popups
{
	public static void Register()
	{
		// The window manager of the Menu and Game scenes (the scene adds one, before GameManager).
		Engine.RegisterPrefab("Prefab/TopUIManager", go => {
			TopUIManager m = go.GetComponent<TopUIManager>();
			m._panelTop = Build.Child<UIPanel>(go, "_panelTop");
			m._topUI = Build.Child<TopUI>(go, "_topUI");
			m._objFlyItem = Engine.Prefab("Prefab/FlyItem").GetComponent<FlyItem>();
		});

		// The flying icon: it moves (then EndMove), fades (then End) and grows; the code plays
		// each tween.
		Engine.RegisterPrefab("Prefab/FlyItem", go => {
			go.AddComponent<UITexture>();
			TweenPosition move = go.AddComponent<TweenPosition>();
			move.duration = 0.6f;
			move.eventReceiver = go;
			move.callWhenFinished = "EndMove";
			move.enabled = false;
			TweenColor fade = go.AddComponent<TweenColor>();
			fade.from = Color.white;
			fade.to = Color.clear;
			fade.duration = 0.3f;
			fade.eventReceiver = go;
			fade.callWhenFinished = "End";
			fade.enabled = false;
			TweenScale grow = go.AddComponent<TweenScale>();
			grow.duration = 0.3f;
			grow.enabled = false;
		});

		Engine.RegisterPrefab("Prefab/PopupMessage", go => {
			PopupMessage p = go.GetComponent<PopupMessage>();
			p._btnText = Build.Children<UISprite>(go, "_btnText", 2);
		});

		Engine.RegisterPrefab("Prefab/PopupJewelryShop", go => {
			PopupJewelryShop p = go.GetComponent<PopupJewelryShop>();
			p.items = new JewelryItem[5];
			for (int i = 0; i < 5; i++)
			{
				GameObject item = new GameObject("items" + i);
				item.transform.parent = go.transform;
				p.items[i] = new JewelryItem {
					_cherryCount = Build.Child<UILabel>(item, "_cherryCount"),
					_priceCount = Build.Child<UILabel>(item, "_priceCount"),
					_bonusCount = Build.Child<UILabel>(item, "_bonusCount") };
			}
			p._btnBackground = Build.Children<UISprite>(go, "_btnBackground", 5);
			p._currSwaps = Build.Children<UISprite>(go, "_currSwaps", 5);
			p._events = Build.Children<UISprite>(go, "_events", 5);
			p._description = Build.Children<UITexture>(go, "_description", 2);
			p._textureList = Build.Children<UITexture>(go, "_textureList", 5);
		});

		// notice, credit, tutorial, help, sound effect, BGM, LINE message
		Engine.RegisterPrefab("Prefab/PopupOption", go =>
			go.GetComponent<PopupOption>()._btnBackground = Build.Children<UISprite>(go, "_btnBackground", 7));
		Engine.RegisterPrefab("Prefab/PopupItemShop", go =>
			go.GetComponent<PopupItemShop>()._clover = Build.Children<UISprite>(go, "_clover", 5));

		Engine.RegisterPrefab("Prefab/PopupResult", go => {
			PopupResult p = go.GetComponent<PopupResult>();
			p._lifeClover = Build.Children<UISprite>(go, "_lifeClover", 5);
			p._btn = Build.Objects(go, "_btn", 2);
		});

		Engine.RegisterPrefab("Prefab/PopupUpgradeShop", go => {
			PopupUpgradeShop p = go.GetComponent<PopupUpgradeShop>();
			p._subTitle = Build.Children<UILabel>(go, "_subTitle", 2);
			p._btnText = Build.Children<UISprite>(go, "_btnText", 3);
		});
		Engine.RegisterPrefab("Prefab/PopupUpgradeShopN", go =>
			go.GetComponent<PopupUpgradeShopN>()._btnText = Build.Children<UISprite>(go, "_btnText", 2));

		// the three invite animals (10, 30, 50 invites)
		Engine.RegisterPrefab("Prefab/PopupInvite", go => {
			PopupInvite p = go.GetComponent<PopupInvite>();
			p._animal = Build.Children<TweenRotation>(go, "_animal", 3);
			p._animalInfo = Build.Children<UILabel>(go, "_animalInfo", 3);
			p._animalName = Build.Children<UILabel>(go, "_animalName", 3);
			p._animalComplete = Build.Children<UILabel>(go, "_animalComplete", 3);
			p._animalBg = Build.Children<UISlicedSprite>(go, "_animalBg", 3);
		});

		// The centre slot of the equip window: the window clones it left and right and reads its
		// children by name.
		Engine.RegisterPrefab("Prefab/PopupEquip", go => {
			PopupEquip p = go.GetComponent<PopupEquip>();
			p._animal = Build.Objects(go, "_animal", 1)[0];
			Build.Child<UITexture>(p._animal, "tree");
			p._textBg = new UISlicedSprite[Global._maxSlotCount];
			p._powerCount = new UILabel[Global._maxSlotCount];
			p._textBg[1] = Build.Child<UISlicedSprite>(p._animal, "textBg");
			p._powerCount[1] = Build.Child<UILabel>(p._animal, "Label");
		});

		// light and rabbit pictures of the offers before a round
		Engine.RegisterPrefab("Prefab/PopupRainbowParty", go =>
			go.GetComponent<PopupRainbowParty>()._texture = Build.Children<UITexture>(go, "_texture", 2));
		Engine.RegisterPrefab("Prefab/PopupTimeBonus", go =>
			go.GetComponent<PopupTimeBonus>()._texture = Build.Children<UITexture>(go, "_texture", 2));
		Engine.RegisterPrefab("Prefab/PopupimaPainter", go =>
			go.GetComponent<PopupimaPainter>()._textureList = Build.Children<UITexture>(go, "_textureList", 2));
		Engine.RegisterPrefab("Prefab/PopupDoubleRainbow", go =>
			go.GetComponent<PopupDoubleRainbow>()._texture = Build.Children<UITexture>(go, "_texture", 2));
		Engine.RegisterPrefab("Prefab/PopupMagicSeconds", go =>
			go.GetComponent<PopupMagicSeconds>()._texture = Build.Children<UITexture>(go, "_texture", 2));
		Engine.RegisterPrefab("Prefab/PopupFPAnimalEvent", go =>
			go.GetComponent<PopupFPAnimalEvent>()._texture = Build.Children<UITexture>(go, "_texture", 4));
	}
}
