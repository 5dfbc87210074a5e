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
			// the yes button's word, which MessageItem finds by name in a clone of the button
			p._btnYes = Build.Child<UIButtonPoko>(go, "_btnYes");
			p._buttonYes = Build.Child<UISprite>(p._btnYes.gameObject, "Sprite (yes_e)");
		});

		// the message box's list and last week's ranking: rows in a column
		Engine.RegisterPrefab("Prefab/PopupGift", go => {
			PopupGift p = go.GetComponent<PopupGift>();
			p._gridTransform = Build.Child<UIDraggablePanel>(go, "_gridTransform").transform;
			p._grid = Column(p._gridTransform.gameObject, 120f);
			p._grid.sorted = true;	// the rows' D3 names keep the list's order
		});
		Engine.RegisterPrefab("Prefab/PopupLastWeekRanking", go =>
			go.GetComponent<PopupLastWeekRanking>()._grid = Column(go, 130f));

		Engine.RegisterPrefab("Prefab/PopupJewelryShop", go => {
			PopupJewelryShop p = go.GetComponent<PopupJewelryShop>();
			p.items = Items(go);
			p._btnBackground = Build.Children<UISprite>(go, "_btnBackground", 5);
			p._currSwaps = Build.Children<UISprite>(go, "_currSwaps", 5);
			p._events = Build.Children<UISprite>(go, "_events", 5);
			p._description = Build.Children<UITexture>(go, "_description", 2);
			p._textureList = Build.Children<UITexture>(go, "_textureList", 5);
		});

		// the cherry shop's five rates; the clover shop's offer, which no data file prices
		Engine.RegisterPrefab("Prefab/PopupCherryShop", go => {
			PopupCherryShop p = go.GetComponent<PopupCherryShop>();
			p.items = Items(go);
			p._events = Build.Children<UISprite>(go, "_events", 5);
		});
		Engine.RegisterPrefab("Prefab/PopupCloverShop", go => {
			PopupCloverShop p = go.GetComponent<PopupCloverShop>();
			p._offerClover = 5;
			p._offerGem = 5;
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
			// ready-and-start: the item shop (PopupResult.Start makes it BtnPlay below the shop level)
			p._btnStart = Build.Child<UIButtonPoko>(p._btn[1], "_btnStart");
			p._btnStart.target = go;
			p._btnStart.functionName = "BtnReady";
		});

		Engine.RegisterPrefab("Prefab/PopupUpgradeShop", go => {
			PopupUpgradeShop p = go.GetComponent<PopupUpgradeShop>();
			p._subTitle = Build.Children<UILabel>(go, "_subTitle", 2);
			p._btnText = Build.Children<UISprite>(go, "_btnText", 3);
			// the block upgrade button, its cherry icon two levels below it (off at the top level)
			UIButtonPoko upgrade = Build.Child<UIButtonPoko>(go, "btnBlockUpgrade");
			upgrade.target = go;
			upgrade.functionName = "BtnBlockUpgradeQuestion";
			p._blockAttackCherry = Build.Objects(Build.Objects(upgrade.gameObject, "price", 1)[0], "_blockAttackCherry", 1)[0];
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
			// the list: a dragged panel holding a column of 120-high rows, the help row first
			p._gridTransform = Build.Child<UIDraggablePanel>(go, "_gridTransform").transform;
			p._grid = Column(p._gridTransform.gameObject, 120f);
			p._helpItem = Build.Objects(p._grid.gameObject, "_helpItem", 1)[0];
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
		// The friend call: its noise shakes as the window opens, then (EndNoise) shows the friend's animal.
		Engine.RegisterPrefab("Prefab/PopupFriendPoint", go => {
			TweenNoise noise = go.GetComponent<PopupFriendPoint>()._noise = Build.Child<TweenNoise>(go, "_noise");
			noise.duration = 1.5f;
			noise.eventReceiver = go;
			noise.callWhenFinished = "EndNoise";
		});
		// The summon: the lanes' noise plays as the window opens, then (EndNoise) the animal shows,
		// its animation in a holder that the window places.
		Engine.RegisterPrefab("Prefab/PopupAniSumm", go => {
			PopupAniSumm p = go.GetComponent<PopupAniSumm>();
			p._s = Build.Child<UITexture>(go, "_s");
			TweenNoise noise = p._s.gameObject.AddComponent<TweenNoise>();
			noise.duration = 1.5f;
			noise.eventReceiver = go;
			noise.callWhenFinished = "EndNoise";
			p._animalAnimation = Build.Objects(Build.Objects(go, "animalHolder", 1)[0], "_animalAnimation", 1)[0];
		});
		// A page of the animal lists: the windows clone its first item, Line1, into the page.
		Engine.RegisterPrefab("Prefab/AnimalListItem", go => Page<AnimalListItem>(go));
		Engine.RegisterPrefab("Prefab/AnimalListMiniItem", go => Page<AnimalListMiniItem>(go));
		// the monster book's row
		Engine.RegisterPrefab("Prefab/PopupMonsterList", go =>
			go.GetComponent<PopupMonsterList>()._objItem = Engine.Prefab("Prefab/MonsterItem"));
		Engine.RegisterPrefab("Prefab/PopupFPAnimalEvent", go =>
			go.GetComponent<PopupFPAnimalEvent>()._texture = Build.Children<UITexture>(go, "_texture", 4));
	}

	/// <summary>A shop's five offers, each with its count, price and bonus labels.</summary>
	static JewelryItem[] Items(GameObject go)
	{
		JewelryItem[] items = new JewelryItem[5];
		for (int i = 0; i < 5; i++)
		{
			GameObject item = new GameObject("items" + i);
			item.transform.parent = go.transform;
			items[i] = new JewelryItem {
				_cherryCount = Build.Child<UILabel>(item, "_cherryCount"),
				_priceCount = Build.Child<UILabel>(item, "_priceCount"),
				_bonusCount = Build.Child<UILabel>(item, "_bonusCount") };
		}
		return items;
	}

	/// <summary>A list's grid: its rows in a column, height apart.</summary>
	static UIGrid Column(GameObject parent, float height)
	{
		UIGrid grid = Build.Child<UIGrid>(parent, "_grid");
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = height;
		return grid;
	}

	/// <summary>A list page: no item on the page itself, its first item T in child Line1.</summary>
	static void Page<T>(GameObject go) where T : Component
	{
		Object.DestroyImmediate(go.GetComponent<T>());
		Build.Child<T>(go, "Line1");
	}
}
