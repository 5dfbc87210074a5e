using System.Collections;
using System.Collections.Generic;
using LFC;
using UnityEngine;

/// <summary>
/// The scene table: each scene's root objects with the values the scene held, and the prefabs
/// whose path differs from their component. A scene object X is a clone of the prefab `Prefab/X`,
/// so the part that knows X's values registers them on that path; a field that held a prefab
/// points at an asset `Scene/<name>`.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
		Engine.RegisterScene("Load", () => {
			// The objects kept across scenes are made here only; their singletons destroy later copies.
			Global global = Root<Global>();
			BossValues(global);
			Root<DataManager>();
			Root<CommandManager>();
			Root<ViewLoad>();
			Root<LFCUnityBehavior>().name = LFCUnityBehavior.gGameObjectName;
		});
		Engine.RegisterScene("Menu", () => {
			UIRoot(Root<TopUIManager>());
			UIRoot(Root<M_Script>()).name = "Menu";	// adds Prefab/MenuUIRoot
		});
		Engine.RegisterScene("Game", () => {
			// TopUIManager first: GameManager.Awake opens the tutorial through it. The panels of the
			// HUD, the board and the bosses share the UI root's scale (world positions pass between them).
			UIRoot(Root<TopUIManager>());
			UIRoot(Root<UIManager>());
			Root<LevelManager>();
			BlockManager board = UIRoot(Root<BlockManager>());
			Board.SetUp(board, UIRoot(Root<EnemyManager>())._panelGame);
			Root<AnimalManager>();
			Root<GameManager>();
		});
		Engine.RegisterScene("Empty", () => { });
		// Scenes whose scripts the code lacks: they go on to the scene that follows them.
		Jump("Prologue", "Game");
		Jump("LevelUp", "Menu");
		Jump("RankUp", "Menu");

		Engine.RegisterPrefab("Prefab/Global", GlobalValues);
		Engine.RegisterPrefab("Prefab/ViewLoad", go => Audio(go, "Audio/title"));	// the jingle ViewLoad waits for
		Engine.RegisterPrefab("Prefab/MenuUIRoot", MenuUIRoot);
		Engine.RegisterPrefab("Prefab/EnemyManager", go => {
			EnemyManager e = go.GetComponent<EnemyManager>();
			e.objEnemy = Asset<Boss>("Boss");
			e._objEffectAttack = Asset<EffectEnemyAttack>("EffectEnemyAttack");
			e._objEffectAttackB = Asset<EffectEnemyAttack>("EffectEnemyAttackB");
			e._objEffectDamage0 = Engine.Prefab("Scene/EffectDamage0");
			e._effectSmokeBurst = Engine.Prefab("Scene/EffectSmokeBurst");
		});
		Engine.RegisterPrefab("Prefab/AnimalManager", go => {
			AnimalManager a = go.GetComponent<AnimalManager>();
			a.objAnimalBlock = Asset<AnimalBlock>("AnimalBlock");
			a._objAnimal = Asset<Animal>("Animal");
			a.objAnimaIcon = Engine.Prefab("Scene/AnimalIcon");
			a._effectAttack = Engine.Prefab("Scene/EffectAnimalHit");	// a particle effect, not a block's EffectAttack throw
			a._effectPoison = Engine.Prefab("Scene/EffectPoison");
		});
		// The animal's collider is a trigger; its attack clip runs it along the bosses' row, from three
		// slots before the front boss to past the fifth (Animal.OnTriggerEnter hits each on the way).
		Engine.RegisterPrefab("Scene/Animal", go => {
			go.AddComponent<BoxCollider>().isTrigger = true;
			go.AddComponent<Animation>().paths.Add(new ClipPath { clip = "animal attack", points = new[] { BossSlot(-3), BossSlot(5) } });
		});
		// The boss walks by a tween on itself. Its model holds the Rigidbody and the collider whose bounds
		// the code aims by (off: hits go to the body below, two levels under the Boss, where
		// Animal.OnTriggerEnter looks for the Boss).
		Engine.RegisterPrefab("Scene/Boss", go => {
			Boss b = go.GetComponent<Boss>();
			b._tweenPos = go.AddComponent<TweenPosition>();
			b._model = Build.Child<Rigidbody>(go, "_model").gameObject;
			BoxCollider bounds = b._model.AddComponent<BoxCollider>();
			bounds.enabled = false;
			BoxCollider body = Build.Child<BoxCollider>(b._model, "body");
			bounds.center = body.center = new Vector3(0, 100, 0);
			bounds.size = body.size = new Vector3(120, 200, 120);
		});
		Engine.RegisterPrefab("Prefab/GameManager", go => {
			GameManager g = go.GetComponent<GameManager>();
			Audio(go, "Audio/stageBgm");
			g._5second = Audio(Build.Child<AudioSource>(go, "_5second").gameObject, "Audio/5second").gameObject;
			g._objText = Engine.Prefab("Scene/CountText");
		});

		// prefabs named otherwise than their component
		Engine.RegisterPrefab("Prefab/UIRootLoading", go => go.AddComponent<PopupLoading>());	// DataManager.ShowLoading
		Engine.RegisterPrefab("Prefab/UIRootExit", go => go.AddComponent<PopupExit>());	// the Back key outside a round
		for (int i = 1; i <= 3; i++) Engine.RegisterPrefab("Prefab/SceneLoading" + i, SceneLoading);
		Engine.RegisterPrefab("BonusStage up", go => go.AddComponent<BonusStage>());
		Engine.RegisterPrefab("Scene/ItemRank", RankRow);
		Engine.RegisterPrefab("Prefab/LastRankItem", go => go.GetComponent<LastRankItem>().textureMedal = Medal(go));
		// Only the player's own row has the comment field (ItemRank.OnSubmit changes the player's comment).
		ItemRank other = Engine.Prefab("Scene/ItemRank").GetComponent<ItemRank>();
		Object.DestroyImmediate(other.inputText.gameObject);
		other.inputText = null;
		// The upper bonus-stage prefab has no dancing animals (BonusStage.Start tells the two apart
		// by danceAnimal1), so the children the engine made for them go again.
		BonusStage up = Engine.Prefab("BonusStage up").GetComponent<BonusStage>();
		Object.DestroyImmediate(up.danceAnimal1);
		Object.DestroyImmediate(up.danceAnimal2);
		Object.DestroyImmediate(up.danceAnimal3);
		up.danceAnimal1 = up.danceAnimal2 = up.danceAnimal3 = null;
	}

	/// <summary>A root object of the scene being built: a clone of `Prefab/T`, named T.</summary>
	static T Root<T>() where T : Component
	{
		GameObject go = (GameObject)Object.Instantiate(Engine.Prefab("Prefab/" + typeof(T).Name));
		go.name = typeof(T).Name;
		return go.GetComponent<T>();
	}

	/// <summary>A prefab a scene object held in a field, carrying T.</summary>
	static T Asset<T>(string name) where T : Component
	{
		return Engine.Prefab("Scene/" + name).GetComponent<T>();
	}

	/// <summary>NGUI's UIRoot scales the UI to 2/screen height world units (rows hide beyond y +-2).</summary>
	static T UIRoot<T>(T ui) where T : Component
	{
		ui.transform.localScale = Vector3.one * (2f / Screen.height);
		return ui;
	}

	/// <summary>The object's AudioSource (a built object gets one when asked) with a blank clip.</summary>
	static AudioSource Audio(GameObject go, string clip)
	{
		AudioSource a = go.GetComponent<AudioSource>();
		a.clip = new AudioClip { name = clip };
		return a;
	}

	/// <summary>Where EnemyManager and Boss stand the k-th boss of the row in the bosses' panel.</summary>
	static Vector3 BossSlot(float k)
	{
		return new Vector3(150 + 130 * k, 702 + 15 * k, 368 + 30 * k);
	}

	static void Jump(string scene, string next)
	{
		Engine.RegisterScene(scene, () => new GameObject(scene).AddComponent<SceneJump>().next = next);
	}

	// ---- Global ----

	static void GlobalValues(GameObject go)
	{
		Global g = go.GetComponent<Global>();
		Audio(go, "Audio/button");	// AudioPlayButton
		// The animals in BlockType order, as data0a and the EString names (171 + index) follow them.
		List<AnimalInfo> animals = new List<AnimalInfo>();
		for (BlockType t = BlockType.blockRabbit1; t <= BlockType.blockTiger3; t++) animals.Add(new AnimalInfo { _type = t });
		animals.Add(new AnimalInfo { _type = BlockType.blockEventRabbit1 });
		animals.Add(new AnimalInfo { _type = BlockType.blockEventBear1 });
		g._animalLevelData = animals.ToArray();
		// Gem packs: the bonus (inspector only) is the gain in gems per price over the first pack of data0l.
		int[] gems = { 6, 20, 36, 75, 160 };
		float[] bonus = { 0, 11, 20, 25, 33 };
		g._GemPriceNew = new GemPriceNew[5];
		for (int i = 0; i < 5; i++) g._GemPriceNew[i] = new GemPriceNew { _gemCount = gems[i], _bonus = bonus[i], _productID = i + 1 };
		int[] cherryGems = { 5, 10, 20, 50, 100 };
		int[] cherries = { 5000, 10500, 22000, 57500, 120000 };
		g._GemToCherryDataNew = new GemToCherryNew[5];
		for (int i = 0; i < 5; i++) g._GemToCherryDataNew[i] = new GemToCherryNew { _gemCount = cherryGems[i], _cherryCount = cherries[i], _bonusOld = 0.05f * i };	// data0l's bonus
		// Rebuilt from data0l's block table at login.
		g._blockAttackData = new BlockAttackInfo[20];
		for (int i = 0; i < 20; i++) g._blockAttackData[i] = new BlockAttackInfo();
		g._audioBlockSelectNormal = Clips("Audio/blockSelect", 5);
		g._audioBlockSelect = Clips("Audio/blockSelectItem", 5);
		g._audioPangAnimal = Clips("Audio/pangAnimal", 3);
		g._audioCombo = Clips("Audio/combo", 10);
		g.version = 0.01f;
	}

	/// <summary>BossData is not a serializable class, so Instantiate leaves these lists out: the scene sets them.</summary>
	static void BossValues(Global g)
	{
		// Bosses 001..010 (Texture/Boss/NNN); data0e gives their values by position.
		g._bossData = new List<BossData>();
		for (int i = 0; i < 10; i++) g._bossData.Add(new BossData { _startEnergy = 300 + 200 * i });
		// The credits game's bosses (Texture/Boss/cNNN, voices Audio/credit/pN).
		g._creditData = new BossData[5];
		for (int i = 0; i < g._creditData.Length; i++) g._creditData[i] = new BossData { _startEnergy = 100 };
	}

	static AudioClip[] Clips(string name, int n)
	{
		AudioClip[] list = new AudioClip[n];
		for (int i = 0; i < n; i++) list[i] = new AudioClip { name = name + (i + 1) };
		return list;
	}

	// ---- Menu: M_Script adds Prefab/MenuUIRoot, with a top bar of its own ----

	static void MenuUIRoot(GameObject go)
	{
		M_UIManager ui = Build.Child<M_UIManager>(go, "M_UIManager");
		ui._root = go.AddComponent<UIRoot>();
		Build.Child<TopUI>(go, "TopUI");	// the lobby's own bar: M_UIManager hides TopUIManager's
		Audio(ui.gameObject, "Audio/menuBgm").loop = true;
		ViewRank rank = Build.Child<ViewRank>(go, "ViewRank");
		rank._lifeClover = Build.Children<UISprite>(rank.gameObject, "_lifeClover", 5);
		rank._btnBackground = Build.Children<UISprite>(rank.gameObject, "_btnBackground", 3);
		// the start button opens the item shop (ViewRank.Start makes it BtnStart below the shop level)
		rank._btnStart = Build.Child<UIButtonPoko>(rank.gameObject, "_btnStart");
		rank._btnStart.target = rank.gameObject;
		rank._btnStart.functionName = "BtnReady";
		// the list: the dragged panel (its y is how far the list is scrolled) holds the rows' grid
		rank._clippedViewPanel = Build.Child<UIPanel>(rank.gameObject, "_clippedViewPanel");
		rank._clippedViewPanel.gameObject.AddComponent<UIDraggablePanel>();
		rank._gridTransform = rank._clippedViewPanel.transform;
		rank._grid = Build.Child<UIGrid>(rank._gridTransform.gameObject, "_grid");
		rank._rankItemPrefab = Asset<ItemRank>("ItemRank").gameObject;
		rank._rankItemMyPrefab = Asset<ItemRank>("ItemRankMy").gameObject;
		rank._inviteItemPrefab = Engine.Prefab("Scene/InviteRow");	// the row that ends the list (not a PopupInvite row)
	}

	/// <summary>A ranking row: rank 1 keeps the prefab's medal, the clover button calls the row.</summary>
	static void RankRow(GameObject go)
	{
		ItemRank row = go.GetComponent<ItemRank>();
		row.textureMedal = Medal(go);
		UIButtonPoko button = Build.Child<UIButtonPoko>(go, "btnClover");
		button.target = go;
		button.functionName = "BtnClover";
		row.btnClover = button.gameObject;
	}

	/// <summary>A ranking row's medal: the prefab's sprite is rank 1's.</summary>
	static UISprite Medal(GameObject row)
	{
		UISprite medal = Build.Child<UISprite>(row, "textureMedal");
		medal.spriteName = "1st";
		return medal;
	}

	// ---- prefabs ----

	/// <summary>The loading screen: Loading, with the tip (PopupTipLoad) under its tip anchor.</summary>
	static void SceneLoading(GameObject go)
	{
		Loading loading = go.AddComponent<Loading>();
		loading._uiAnchorTip = Build.Child<UIAnchor>(go, "_uiAnchorTip");
		Build.Child<PopupTipLoad>(loading._uiAnchorTip.gameObject, "PopupTipLoad");
	}
}

/// <summary>Stands in for the scripts of Prologue, LevelUp and RankUp: a moment, then the next scene.</summary>
public class SceneJump : MonoBehaviour
{
	public string next;

	IEnumerator Start()
	{
		yield return new WaitForSeconds(1f);
		Global.LoadingScene(next);
	}
}
