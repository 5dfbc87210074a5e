/*
 * Controls one board piece. Setting Type rebuilds its look (sprite, depth, scale, collider, animal
 * icon, exit guide). Setting State runs the action for that state: selection highlight, pop
 * effect, bombs or rainbow clears, all carried out through BlockManager. Update animates bomb and
 * rainbow frames, counts down delayed pops and blinks hints, and LateUpdate sets candyRatio from
 * the block's height. Press and drag input is forwarded to BlockManager. Create relies on Awake
 * having already cached _transform.
 */
using UnityEngine;
using JsonFx.Json;
using System;

public class Block : MonoBehaviour {
	/// <summary>
	/// Cleared on the first selection that finds no lucky marker, so each lucky block triggers the
	/// lucky effect at most once.
	/// </summary>
	[System.NonSerialized] public bool _luckyBlock;

	/// <summary>
	/// Lucky marker shared by all blocks; while it is non-null, selecting another lucky block does
	/// not trigger the effect.
	/// </summary>
	public static GameObject _objLucky = null;

	public BlockType _type = BlockType.blockA;
	/// <summary>
	/// Any old animal icon and exit guide are destroyed before new ones are built, so repeated type
	/// changes never stack children. Turning into either bomb type pops any cherry or item already
	/// on the block.
	/// </summary>
	public BlockType Type {
		set {
			_type = value;
			
			//動物アイコンがあったら消す
			if(_animalIcon != null)
			{
				Destroy(_animalIcon.gameObject);
				_animalIcon = null;
			}

			if(_type == BlockType.blockRainbow)
			{
				// Gives each rainbow block a random starting frame in 0–6 that Update then
				// advances. For example, 4.7 shows frame rainbow4.
				_rainbowIndexTimer = UnityEngine.Random.value*6.0f;
				
				// With the remove-colour item the frame wraps at 8 instead of 10. ActionRainbow
				// halves this same index to pick a colour, so the shorter cycle covers one colour
				// fewer.
				if(Global._itemRemoveColor) {
					_spriteBody.spriteName = "rainbow"+((int)_rainbowIndexTimer%8);
				} else {
					_spriteBody.spriteName = "rainbow"+((int)_rainbowIndexTimer%10);
				}
				_spriteBody.depth = 2;
			}
			else if(_type == BlockType.blockRainbowDouble)
			{
				// Double rainbows start in 0–5. With the item active only rainbowD2 to rainbowD4
				// are shown, matching the pairs ActionRainbow can pick.
				_rainbowIndexTimer = UnityEngine.Random.value*5.0f;

				if(Global._itemRemoveColor) {
					_spriteBody.spriteName = "rainbowD"+(2+((int)_rainbowIndexTimer%3));
				} else {
					_spriteBody.spriteName = "rainbowD"+((int)_rainbowIndexTimer%5);
				}
				_spriteBody.depth = 2;
			}
			//爆弾表示
			else if(_type == BlockType.blockBomb)
			{
				// Chooses one of three frames from game time at ten frames per second; Update
				// keeps cycling them while the block is idle.
				_spriteBody.spriteName = "blockBomb"+((int)(Time.time*10.0f)%3);
				_spriteBody.depth = 2;
			}
			else if(_type == BlockType.blockBombSuper)
			{
				_spriteBody.spriteName = "blockBombS"+((int)(Time.time*10.0f)%3);
				_spriteBody.depth = 2;
			}
			//動物ブロック表示
			else if((int)_type > (int)BlockType.eAnimalStart) {
				//アイコン
				_animalIcon = NGUITools.AddChild(this.gameObject, BlockManager.instanse._objBlockAnimalIcon.gameObject).GetComponent<BlockAnimalIcon>();
				// Animal types (those after eAnimalStart) get a child icon that sits in front of
				// the body.
				_animalIcon._transform.localPosition = new Vector3(0,0,-2);
				
				// The material is cleared before the texture, loaded by type name from
				// AnimalIcon/, is assigned; the resulting material is then moved one render-queue
				// slot earlier.
				_animalIcon._texture.material = null;
				_animalIcon._texture.mainTexture = Resources.Load("AnimalIcon/"+_type.ToString()) as Texture;
				_animalIcon._texture.MakePixelPerfect();
				_animalIcon._texture.material.renderQueue = _animalIcon._texture.material.renderQueue-1;
				
				// Scales the icon so its larger axis becomes 70 while keeping its aspect ratio.
				// For example, a pixel-perfect 140 by 100 becomes 70 by 50.
				float scale = _animalIcon._transform.localScale.x;
				if(_animalIcon._transform.localScale.y > scale)
				{
					scale = _animalIcon._transform.localScale.y;
				}
				_animalIcon._transform.localScale = _animalIcon._transform.localScale / scale * 70.0f;
				
				//枠
				foreach(AnimalInfo info in Global.instanse._animalLevelData)
				{
					// The frame sprite comes from the first level-data entry for this type; if
					// none matches, the previous sprite name stays.
					if(info._type == _type)
					{
						_spriteBody.spriteName = "blockL"+info._class;
						break;
					}
				}
				_spriteBody.depth = 1;
			}
			else
			{
				_spriteBody.spriteName = _type.ToString();
				_spriteBody.depth = 1;
			}
			
			//動物なら当たり判定消す
			if((int)_type > (int)BlockType.eExNum)
			{
				// Types after eExNum cannot be touched. All other types re-enable the collider,
				// since a previous type may have turned it off.
				collider.enabled = false;
			}
			else
			{
				collider.enabled = true;
			}

								
			//出口ブロックガイド
			if(exitGuide != null)
			{
				Destroy(exitGuide);
				exitGuide = null;
			}
			// Types between eExNum and eAnimalNum, plus stone, use the animal size and get an exit
			// guide placed 40 units below the block.
			if(((int)_type > (int)BlockType.eExNum && (int)_type < (int)BlockType.eAnimalNum)
				||_type == BlockType.blockStone)
			{
				_spriteBody.cachedTransform.localScale = Global._blockAnimalSize;
				
				if(exitGuide == null)
				{
					// The guide is created in the block panel and then reparented to this block,
					// so it follows the block as it moves.
					exitGuide = NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objExitBlockGuide);
					exitGuide.transform.parent = _transform;
					exitGuide.transform.localPosition = new Vector3(0,-40.0f,-1);
					exitGuide.transform.localScale = Vector3.one*31.0f;
				}
			}
			//色変えブロック	
			else if(_type == BlockType.blockBomb
				||_type == BlockType.blockRainbow) {
				_spriteBody.cachedTransform.localScale = Vector2.one * Global._blockSize;
			}
			else if(_type == BlockType.blockBombSuper
				||_type == BlockType.blockRainbowDouble) {
				// Super bombs and double rainbows are drawn 5% larger than the base block size.
				_spriteBody.cachedTransform.localScale = Vector2.one * Global._blockSize*1.05f;
			}
			else
			{
				_spriteBody.cachedTransform.localScale = Vector2.one * Global._blockSize;
			}
			
						
			if(_type == BlockType.blockBomb
				||_type == BlockType.blockBombSuper) {
				PangCherry();
				PangItem();
			} else if(_type == BlockType.blockRainbow) {
			}
		}

		get { return _type; }
	}
	[System.NonSerialized] public Transform _transform;
	public UIBlockSprite _spriteBody;
	public TweenPosition _tweenPos;
	public TweenScale _tweenScale;
	
	private BlockState _stateBefore;
	public BlockState _state;
	/// <summary>
	/// Stores the previous state before switching. Entering eDeltaPang saves the grid indices, and
	/// any state other than eSelected destroys the glass background.
	/// </summary>
	public BlockState State {
		set {
			_stateBefore = _state;
			_state = value;

			// Clears the shake offset that Update applies during eDeltaPang.
			_spriteBody.cachedTransform.localPosition = Vector3.zero;
			
			if(_state == BlockState.eSelected) {
				ActionSelected();
			} else if(_state == BlockState.eIdle) {
				ActionIdle();
			} else if(_state == BlockState.ePang) {
				ActionPang();
			} else if(_state == BlockState.eBomb) {
				ActionBomb();
			} else if(_state == BlockState.eBombSuper) {
				ActionBombSuper();
			} else if(_state == BlockState.eRainbow) {
				ActionRainbow();
			} else if(_state == BlockState.eDeltaPang) {
				_pangSaveIndexX = _indexX;
				_pangSaveIndexY = _indexY;
			}

			//選択背景ガラス
			if(_state != BlockState.eSelected
				&&objBlockBack != null)
			{
				Destroy(objBlockBack);
				objBlockBack = null;
			}
		}
		get { return _state;}
	}
	[System.NonSerialized] public bool _tempFindFlag;
	[System.NonSerialized] public int _canPangFlag;
	[System.NonSerialized] public int _canPangCheckCount;
	/// <summary>
	/// When false, press and drag on this block are ignored.
	/// </summary>
	[System.NonSerialized] public bool canSelect = true;
	/// <summary>
	/// Seconds left before a delayed pop; Update lowers it with unscaled time while the block is in
	/// eDeltaPang.
	/// </summary>
	[System.NonSerialized] public float _deltaPangTimer;

	public int _indexX = 0;
	public int _indexY = 0;

	/// <summary>
	/// Random phase from 0 to 1 that offsets this block's delayed-pop shake from other blocks'.
	/// </summary>
	float _randomValue;
	Vector3 _clliderSize;
	
	
	float _rainbowIndexTimer;
	//選択背景ガラス
	GameObject objBlockBack;
	
	[System.NonSerialized] public ItemCherry itemCherry;
	[System.NonSerialized] public ItemItem itemItem;

	//動物アイコン
	BlockAnimalIcon _animalIcon;
	
	[System.NonSerialized] public BlockIce _blockIce;

	[System.NonSerialized] public bool _bHint;

	GameObject exitGuide;


	/// <summary>
	/// Takes the type from the shared grid at [y, x]. The state is written to the field directly,
	/// so ActionIdle does not run here.
	/// </summary>
	public Block Create(int in_indexY,int in_indexX)
	{
		
		//ブロックのタイプを変更
		Type = BlockManager._blockType[in_indexY,in_indexX];

		_state = BlockState.eIdle;
		
		_indexY = in_indexY;
		_indexX = in_indexX;
		
		return null;
	}
	
	void Awake()
	{
		
		_transform = transform;
		_randomValue = UnityEngine.Random.value;
	}
	
	void Start () {
	}
	
	/// <summary>
	/// Ordinary types (before eNum) set candyRatio from how far the block sits above a threshold,
	/// with odd columns using a threshold 47.25 higher. At or below the threshold the ratio is 1,
	/// and more than one row offset above gives 0. In between it rises from -1 toward 0; for
	/// example, 20 above with an offset of 40 gives -0.5.
	/// </summary>
	void LateUpdate()
	{
		if((int)_type < (int)BlockType.eNum)
		{
			float offsetYFromPang = 0;
			if((_indexX%2) == 0)
			{
				offsetYFromPang = (551.5f-_transform.localPosition.y);
			}
			else
			{
				offsetYFromPang = (598.75f-_transform.localPosition.y);
			}
			if(offsetYFromPang < 0)
			{
				if(-offsetYFromPang > Global._blockOffsetY)
				{
					_spriteBody.candyRatio = 0.0f;
				}
				else
				{
					_spriteBody.candyRatio = -(1.0f-Mathf.Clamp01(-offsetYFromPang/Global._blockOffsetY));
				}
			}
			else
			{
				_spriteBody.candyRatio = 1.0f;
			}
		}
		else
		{
			_spriteBody.candyRatio = 1.0f;
		}
	}
		
	void Update()
	{
		// Blocks animate and react only in the play or end state.
		if(GameManager.instanse.State != GameState.ePlay
			&&GameManager.instanse.State != GameState.eEnd)
		{
			return;
		}

		if(_state == BlockState.eIdle && _type == BlockType.blockBomb)
		{
				_spriteBody.spriteName = "blockBomb"+((int)(Time.time*10.0f)%3);
		}
		else if(_state == BlockState.eIdle && _type == BlockType.blockBombSuper)
		{
				_spriteBody.spriteName = "blockBombS"+((int)(Time.time*10.0f)%3);
		}




		// Everything below is skipped while the manager forbids selection, so delayed pops and
		// rainbow cycling pause as well.
		if(BlockManager._canSelectBlock == false) {
			return;
		}

		if(_state ==BlockState.eSelected) {
		} else if(_state == BlockState.eDeltaPang) {
			_deltaPangTimer -= Global._deltaTimeNoScale;

			// Shakes the sprite within ±0.04 on each axis, at a different speed per axis.
			_spriteBody.cachedTransform.localPosition = new Vector3(
				Mathf.PingPong( (Time.time+_randomValue)*4.0f, 0.08f) - 0.04f,
				Mathf.PingPong( (Time.time+_randomValue)*3.0f, 0.08f) - 0.04f,
				0.0f);
			// When the timer runs out the block pops, damages the enemy with the current block
			// power, then asks the manager to update the board.
			if(_deltaPangTimer < 0.0f) {
				State = BlockState.ePang;
				BlockManager.instanse.AttackEnemy(this, Global.instanse.GetBlockPower());

				BlockManager.instanse.BlockUpdata();
			}
		} else if(_state == BlockState.eIdle) {
			if(_type == BlockType.blockRainbow)
			{
				// Advances the frame timer by unscaled time multiplied by the level's change
				// speed; the whole part, wrapped by the cycle length, picks the frame.
				_rainbowIndexTimer += Global._deltaTimeNoScale*LevelManager.instanse._rainbowChangeSpeed;

				if(Global._itemRemoveColor) {
					_spriteBody.spriteName = "rainbow"+((int)_rainbowIndexTimer%8);
				} else {
					_spriteBody.spriteName = "rainbow"+((int)_rainbowIndexTimer%10);
				}
			}
			else if(_type == BlockType.blockRainbowDouble)
			{
			_rainbowIndexTimer += Global._deltaTimeNoScale*LevelManager.instanse._rainbowChangeSpeed;

				if(Global._itemRemoveColor) {
					_spriteBody.spriteName = "rainbowD"+(2+((int)_rainbowIndexTimer%3));
				} else {
					_spriteBody.spriteName = "rainbowD"+((int)_rainbowIndexTimer%5);
				}
			}
			else if(_type == BlockType.blockBomb)
			{
			}
			
			
			//ヒントブロック点滅
			if(_bHint) {
				// Pulses colour and alpha between 0.6 and 1.0; HintHide restores white.
				_spriteBody.color = Color.white*Mathf.Clamp01(0.8f+Mathf.Sin(Time.time*10.0f)*0.2f);	
			}
		}

	}
	
	/// <summary>
	/// Drags during play extend the selection through the manager; unselectable and iced blocks are
	/// ignored.
	/// </summary>
	void OnDrag(Vector2 delta)
	{
		if(GameManager.instanse.State != GameState.ePlay) {
			return ;
		}


		if(canSelect == false || _blockIce != null) {
			return;
		}
		BlockManager.instanse.DragBlockSelect();

	}
	
	/// <summary>
	/// A press starts a selection from this block and a release ends it, behind the same guards as
	/// OnDrag.
	/// </summary>
	void OnPress(bool isPressed)
	{
		if(GameManager.instanse.State != GameState.ePlay) {
			return ;
		}

		
		if(canSelect == false || _blockIce != null) {
			return;
		}
		
		if(isPressed) {
			BlockManager.instanse.StartBlockSelect(this);
		}
		else {
			BlockManager.instanse.EndBlockSelect();
		}


	}
	
	/// <summary>
	/// Eases back over 0.4 s to the slot for the current indices; odd columns are offset by half a
	/// row.
	/// </summary>
	public void RepositionRainbow()
	{
		_tweenPos.method = UITweener.Method.EaseOut;
		_tweenPos.from = _transform.localPosition;
		
		float offsetY = 0;
		if((_indexX%2) == 1) {
			offsetY = Global._blockOffsetY * 0.5f;
		}
		
		_tweenPos.duration = 0.4f;
		_tweenPos.to = new Vector3(_firstPosX, Global._blockStartY+Global._blockOffsetY*_indexY+offsetY, _tweenPos.from.z);
		
		_tweenPos.Reset();
		_tweenPos.Play(true);
	}
	
	/// <summary>
	/// Tweens to the grid slot and returns the duration used. A zero duration is computed from rows
	/// travelled times _blockMoveMu, then clamped, so 3 rows with a factor of 0.1 gives 0.3 s. A
	/// tween still running switches to ease-out, while a fresh one uses ease-in-out.
	/// </summary>
	public float Reposition(float in_duration) {
		
		float offsetY = 0;
		if((_indexX%2) == 1) {
			offsetY = Global._blockOffsetY * 0.5f;
		}
		
		if(_tweenPos.enabled) {
			_tweenPos.method = UITweener.Method.EaseOut;
		} else {
			_tweenPos.method = UITweener.Method.EaseInOut;
		}
		
		// Starting from the current position lets a move restart mid-tween without jumping.
		_tweenPos.from = _transform.localPosition;
		_tweenPos.to = new Vector3(_firstPosX, Global._blockStartY+Global._blockOffsetY*_indexY+offsetY, _tweenPos.from.z);
		
		if(in_duration == 0.0f) {
			_tweenPos.duration = Mathf.Clamp(Mathf.Abs(_tweenPos.from.y-_tweenPos.to.y)/Global._blockOffsetY*Global._blockMoveMu, Global._blockMoveMin, Global._blockMoveMax);
		} else {
			_tweenPos.duration = in_duration;
		}
		
		_tweenPos.Reset();
		_tweenPos.Play(true);
		
		return _tweenPos.duration;
	}
	
	/// <summary>
	/// Every selection queues a select sound indexed by the selection count, cycling through the
	/// list. For example, a count of 5 with 4 sounds gives index 0.
	/// </summary>
	void ActionSelected()
	{
		//ラッキーブロック初回ピックアップ
		if(_luckyBlock && _objLucky == null)
		{
			_luckyBlock = false;
			UIManager.instanse.ShowLucky(_transform.position);
			
			_objLucky = NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objLuckyBlock);
			_objLucky.transform.position = _transform.position;
			
			Global.AudioPlay(Global.instanse._audioLucky);
		}
		
		//音声追加
		int soundIndex = (BlockManager.instanse._selectBlocks.Count-1)%Global.instanse._audioBlockSelectNormal.Length;
		BlockManager.instanse._selectBlockAudio.Add( Global.instanse._audioBlockSelectNormal[soundIndex] );

		//アクションスプライト
		_spriteBody.spriteName = _type.ToString()+"_";
		
		//グラス背景
		objBlockBack = NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objBlockBack.gameObject);
		// The glass background is parented under the scaling transform, so the scale pop from 0.7
		// to 1 enlarges it with the block.
		BlockBack blockBackScript = objBlockBack.GetComponent<BlockBack>();
		blockBackScript._block = this;
		blockBackScript._transform.parent = _tweenScale.cachedTransform;
		_tweenScale.from = Vector3.one*0.7f;
		_tweenScale.to = Vector3.one;
		
		_tweenScale.Reset();
		_tweenScale.Play(true);
		
		// Stops the selected block from taking input until ActionIdle turns the collider back on.
		collider.enabled = false;
	}

	
	/// <summary>
	/// Restores the collider, visibility and plain sprite, but super bombs keep their animated
	/// frame. In a bonus stage, going idle removes the cherry.
	/// </summary>
	void ActionIdle()
	{
		collider.enabled = true;
		_spriteBody.enabled = true;

		if(_type != BlockType.blockBombSuper)
		{
			_spriteBody.spriteName = _type.ToString();
		}

		if(Global.instanse._bonusStage) {
			RemoveCherry();
		}

	}
	
	void ActionPang()
	{
		_spriteBody.enabled = false;
		
		GameObject effect = NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objEffectPangNormal.gameObject);
		effect.transform.localPosition = _transform.localPosition;
		
		// pangAudioFrame is shared by all blocks, so many blocks popping in one frame play the
		// sound only once.
		if(pangAudioFrame != Time.frameCount) {
			pangAudioFrame = Time.frameCount;
			
			if(Global._fever) {
				Global.AudioPlay( Global.instanse._audioFeverPang );
			} else {
				Global.AudioPlay( Global.instanse._audioBlockPang );
			}
		}

		PangCherry();
		PangItem();
	}
	
	public void HintShow()
	{
		_bHint = true;
	}
	
	public void HintHide()
	{
		_spriteBody.color = Color.white;
		_bHint = false;
	}
	
	void ActionBombSuper()
	{
		BlockManager.instanse.BombSuperBlock(this);
	}
	
	void ActionBomb()
	{
		BlockManager.instanse.BombBlock(this);
	}
	
	/// <summary>
	/// Turns the current frame index into colours. Double rainbows clear an adjacent pair, so index
	/// 3 clears C and A. Single rainbows halve the index and add 1 to get the type; for example,
	/// frame 7 gives 3 and so enum value 4.
	/// </summary>
	void ActionRainbow()
	{
		if(Type == BlockType.blockRainbowDouble)
		{
			int doubleRainbowIndex = (int)_rainbowIndexTimer%5;
			if(Global._itemRemoveColor) {
				doubleRainbowIndex = 2+((int)_rainbowIndexTimer%3);
			}
			if(doubleRainbowIndex == 0)
			{
				BlockManager.instanse.RainbowBlock(this, BlockType.blockB, BlockType.blockE);
			}
			else if(doubleRainbowIndex == 1)
			{
				BlockManager.instanse.RainbowBlock(this, BlockType.blockE, BlockType.blockD);
			}
			else if(doubleRainbowIndex == 2)
			{
				BlockManager.instanse.RainbowBlock(this, BlockType.blockD, BlockType.blockC);
			}
			else if(doubleRainbowIndex == 3)
			{
				BlockManager.instanse.RainbowBlock(this, BlockType.blockC, BlockType.blockA);
			}
			else
			{
				BlockManager.instanse.RainbowBlock(this, BlockType.blockA, BlockType.blockB);
			}
		}
		else
		{
			int rainbowIndex = (int)_rainbowIndexTimer%10/2;
			if(Global._itemRemoveColor) {
				rainbowIndex = (int)_rainbowIndexTimer%8/2;
			}
			BlockManager.instanse.RainbowBlock(this, (BlockType)(rainbowIndex+1), BlockType.eNone);
		}
		Global.AudioPlay( Global.instanse._audioBlockRainbow);
	}


	/// <summary>
	/// Adds a cherry only if none is attached; the blueberry event forces the bonus flag.
	/// </summary>
	public void SetCherry(bool in_bonus = false)
	{
		if(Global._gameEventBlueberry) {
			in_bonus = true;
		}

		if(itemCherry == null) {
			itemCherry = NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objItemCherry.gameObject).GetComponent<ItemCherry>();
			itemCherry._transform.parent = _transform;
			itemCherry._transform.localPosition = new Vector3(0,0,-1);
			itemCherry._bigCherry = in_bonus;
		}
	}

	public void SetIce()
	{
		// Attaches at most one ice child; while it exists the block ignores press and drag.
		if(_blockIce == null) {
			_blockIce = NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objIceBlock).GetComponent<BlockIce>();
			_blockIce.transform.parent = _transform;
			_blockIce.transform.localPosition = new Vector3(0,0,-1);
		}
	}
	
	public void PangIce()
	{
		// Breaks the ice once and clears the reference, so the block can be selected again.
		if(_blockIce != null) {
			_blockIce.OnPang();
			_blockIce = null;
		}
	}


	public void RemoveCherry()
	{
		// Differs from PangCherry only in the callback the cherry receives; both clear the
		// reference, so repeated calls do nothing.
		if(itemCherry != null) {
			itemCherry.OnRemove ();
			itemCherry = null;
		}
	}

	void PangCherry() {
		if(itemCherry != null) {
			itemCherry.OnPang();
			itemCherry = null;
		}
	}

	public void SetItem()
	{
		if(itemItem == null) {
			itemItem = NGUITools.AddChild(BlockManager.instanse._panelBlock.gameObject, BlockManager.instanse._objItemItem.gameObject).GetComponent<ItemItem>();
			// The item is parented under the scaling transform at (20, 20), so it scales with the
			// selection pop.
			itemItem._transform.parent = _tweenScale.cachedTransform;
			itemItem._transform.localPosition = new Vector3(20,20,-2);
		}
	}
	
	void PangItem() {
		if(itemItem != null) {
			itemItem.OnPang();
			itemItem = null;
		}
	}

	/// <summary>
	/// Grid indices saved on entering eDeltaPang.
	/// </summary>
	int _pangSaveIndexX;
	int _pangSaveIndexY;

	float _posX;
	/// <summary>
	/// X position of the block's column; both reposition methods tween to it.
	/// </summary>
	[System.NonSerialized] public float _firstPosX;

	float _rainbowTiemr;

	static int pangAudioFrame = 0;
}
