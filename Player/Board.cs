using UnityEngine;

/// <summary>
/// The board's part: scene Game's BlockManager ("Prefab/BlockManager", as its inspector held it) and
/// the prefabs BlockManager and Block make blocks, items and effects from.
/// </summary>
public static class Board
{
	public static void Register()
	{
		// scene Game's BlockManager: the block panel with the board's background, and its prefabs
		Engine.RegisterPrefab("Prefab/BlockManager", go => {
			BlockManager board = go.GetComponent<BlockManager>();
			board._panelBlock = Build.Child<UIPanel>(go, "PanelBlock");
			board._panelBlock.gameObject.AddComponent<TweenNoise>();	// shaken by bombs and the bosses' attacks
			board._blockBackGround = Build.Child<UISprite>(board._panelBlock.gameObject, "BlockBackGround");
			board._objBlock = Engine.Prefab("Prefab/Block").GetComponent<Block>();
			board._objBlockBack = Engine.Prefab("Prefab/BlockBack").GetComponent<BlockBack>();
			board._objBlockAnimalIcon = Engine.Prefab("Prefab/BlockAnimalIcon").GetComponent<BlockAnimalIcon>();
			board._objItemCherry = Engine.Prefab("Prefab/ItemCherry").GetComponent<ItemCherry>();
			board._objItemItem = Engine.Prefab("Prefab/ItemItem").GetComponent<ItemItem>();
			board._objEffectAttack = Engine.Prefab("Prefab/EffectAttack").GetComponent<EffectAttack>();
			board._objStone = Engine.Prefab("Prefab/BlockStone").GetComponent<BlockStone>();
			board._objEffectPangNormal = Engine.Prefab("Prefab/EffectPangNormal");
			board._objExitBlockGuide = Engine.Prefab("Prefab/ExitBlockGuide");
			board._objIceBlock = Engine.Prefab("Prefab/BlockIce");
			board._objIceBreakEffect = Engine.Prefab("Prefab/EffectIceBreak");
			board._objLuckyBlock = Engine.Prefab("Prefab/LuckyBlock");
		});

		// a block: it moves and scales itself (Reposition, the selection's pop), its sprite is a child
		Engine.RegisterPrefab("Prefab/Block", go => {
			Block block = go.GetComponent<Block>();
			block._spriteBody = Build.Child<UIBlockSprite>(go, "Body");
			block._tweenPos = go.AddComponent<TweenPosition>();
			block._tweenScale = go.AddComponent<TweenScale>();
			go.AddComponent<BoxCollider>();
		});

		// the icon's texture sits on the icon, which Block sizes by it
		Engine.RegisterPrefab("Prefab/BlockAnimalIcon", go => {
			go.GetComponent<BlockAnimalIcon>()._texture = go.AddComponent<UITexture>();
		});

		// a popped block's throw flies itself to the boss
		Engine.RegisterPrefab("Prefab/EffectAttack", go => {
			go.GetComponent<EffectAttack>()._tweenPos = go.AddComponent<TweenPosition>();
			go.AddComponent<TweenScale>();
		});

		Engine.RegisterPrefab("Prefab/BlockIce", go => go.AddComponent<UISprite>().spriteName = "blockIce");
		Engine.RegisterPrefab("Prefab/ExitBlockGuide", go => go.AddComponent<UISprite>().spriteName = "exitGuide");
		Engine.RegisterPrefab("Prefab/LuckyBlock", go => go.AddComponent<UISprite>().spriteName = "lucky");
		Engine.RegisterPrefab("Prefab/EffectPangNormal", go => Effect(go, "pang"));
		Engine.RegisterPrefab("Prefab/EffectIceBreak", go => Effect(go, "iceBreak"));
	}

	/// <summary>
	/// Scene Game's BlockManager flies animals, throws and stones in the bosses' panel.
	/// </summary>
	public static void SetUp(BlockManager board, UIPanel panelGame)
	{
		board._panelGame = panelGame;
	}

	// a sprite sequence that goes when it has played
	static void Effect(GameObject go, string prefix)
	{
		go.AddComponent<UISprite>();
		EffectSprite effect = go.AddComponent<EffectSprite>();
		effect._prefix = prefix;
		effect._frameCount = 5;
	}
}
