using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The puzzle board: Global._blockWidthCount columns by _blockHeightCount rows of Block, _block[x][y]
/// with row 0 at the bottom and odd columns half a row higher, so a block touches six others. A press
/// starts a chain, a drag adds the touching block of the same colour (or steps back), a release pops a
/// chain of three or more; the blocks above fall and new ones come in from the top. Bombs, rainbows,
/// animal blocks, stones, ice, the lucky block, cherries and the round's items are dealt here too.
/// </summary>
public class BlockManager : MonoBehaviour {
	public static BlockManager instanse = null;

	// the board BlockStart deals, [row, column]; Block.Create reads its type here
	public static BlockType[,] _blockType;
	// open while the player may chain (GameManager opens it at GO); the clock and delayed pangs wait while shut
	public static bool _canSelectBlock = false;

	// prefabs
	public Block _objBlock;
	public BlockBack _objBlockBack;				// glass behind a selected block
	public BlockAnimalIcon _objBlockAnimalIcon;	// icon on an animal block
	public ItemCherry _objItemCherry;
	public ItemItem _objItemItem;				// the time item
	public EffectAttack _objEffectAttack;		// a popped block thrown at the boss
	public BlockStone _objStone;				// a stone leaving the board, thrown at the boss
	public GameObject _objEffectPangNormal;
	public GameObject _objExitBlockGuide;
	public GameObject _objIceBlock;
	public GameObject _objIceBreakEffect;
	public GameObject _objLuckyBlock;

	public UIPanel _panelBlock;			// parent of the blocks
	public UIPanel _panelGame;			// the bosses' panel: attacks, animals and stones fly in it
	public UIWidget _blockBackGround;
	public Texture textureThrow;		// what a block throws: the attack block of the player's upgrade

	// rules the code gives no number for
	public float _comboTime = 3.0f;		// seconds to the next chain that keeps the combo going
	public int _feverCombo = 10;		// the combo that starts fever
	public float _feverTime = 10.0f;	// seconds of fever
	public int _bombChain = 7;			// a chain this long leaves a bomb where it ended
	public int _rainbowPartyCount = 3;	// rainbows the Rainbow Party item deals

	[System.NonSerialized] public Block[][] _block;
	[System.NonSerialized] public List<Block> _randomBlocks = new List<Block>();	// every block, dealt in random order; never changes in a round
	[System.NonSerialized] public List<Block> _selectBlocks = new List<Block>();
	[System.NonSerialized] public List<AudioClip> _selectBlockAudio = new List<AudioClip>();
	[System.NonSerialized] public bool _requestAnimalBlock;		// the next new block is the waiting animal's

	// chains on the board (groups of three or more) and their blocks; Boss reads them
	[System.NonSerialized] public int _canPangCount;
	[System.NonSerialized] public int _canPangAllBlockCount;
	// recounts asked for; Boss waits for 0 before it trusts the counts
	[System.NonSerialized] public int call_UpdataCanPangCount;

	int _colorCount = 5;
	int _luckyLeft;			// chains until the next lucky block
	bool _itemTime;
	bool _itemRainbowParty;
	bool _itemPaint;
	bool _itemDoubleRainbow;
	HashSet<Block> _gone = new HashSet<Block>();	// popped blocks BlockUpdata has seen

	void Awake()
	{
		instanse = this;
		_canSelectBlock = false;
	}

	void OnDestroy()
	{
		if(instanse == this)
			instanse = null;
	}

	/// <summary>
	/// Deals the board: random colours (blockA to blockE, blockA to blockD with the colour-removal item
	/// or in the credit game), the power-up items' blocks, and drops every block in from above.
	/// </summary>
	public void BlockStart()
	{
		_canSelectBlock = false;
		int width = Global._blockWidthCount;
		int height = Global._blockHeightCount;
		_colorCount = (Global._itemRemoveColor || Global.craditGame) ? 4 : 5;
		textureThrow = Resources.Load("Texture/ThrowShop/" + string.Format("{0:D3}", Global._userUpgrade)) as Texture;

		_blockType = new BlockType[height, width];
		for(int y = 0; y < height; y++)
			for(int x = 0; x < width; x++)
				_blockType[y, x] = RandomColor();
		// the item shop's rainbow, the double rainbow offer and the super bomb each start on the board
		List<int> cells = Shuffle(Count(width * height));
		if(Global._itemAddRainbow)
			_blockType[cells[0] / width, cells[0] % width] = BlockType.blockRainbow;
		if(Global._specialDoubleRainbow)
			_blockType[cells[1] / width, cells[1] % width] = BlockType.blockRainbowDouble;
		if(Global._itemSuperBomb)
			_blockType[cells[2] / width, cells[2] % width] = BlockType.blockBombSuper;

		_block = new Block[width][];
		_randomBlocks.Clear();
		for(int x = 0; x < width; x++) {
			_block[x] = new Block[height];
			for(int y = 0; y < height; y++) {
				Block block = NGUITools.AddChild(_panelBlock.gameObject, _objBlock.gameObject).GetComponent<Block>();
				block._tweenPos.enabled = false;
				block._tweenScale.enabled = false;
				block.Create(y, x);
				Place(block, x, y);
				block._transform.localPosition = new Vector3(PosX(x), PosY(x, y + height), 0);
				if(Global.instanse._bonusStage)
					block.SetCherry();
				block.Reposition(0);
			}
		}
		foreach(int cell in cells)
			_randomBlocks.Add(_block[cell % width][cell / width]);

		Block._objLucky = null;
		_luckyLeft = Random.Range(Global._luckLevelBlockMakeMin, Global._luckLevelBlockMakeMax + 1);
		_requestAnimalBlock = !Global.instanse._bonusStage;
		_selectBlocks.Clear();
		Global._comboTimer = 0;
		UseItems();
		call_UpdataCanPangCount++;
	}

	public void ShowAllBlocks()
	{
		_panelBlock.gameObject.SetActive(true);
	}

	public void HideAllBlocks()
	{
		_panelBlock.gameObject.SetActive(false);
	}

	/// <summary>
	/// Nothing selected, popping, exploding or falling.
	/// </summary>
	public bool AllBlockIdle()
	{
		if(_block == null)
			return true;
		foreach(Block block in _randomBlocks) {
			if(block._state != BlockState.eIdle || block._tweenPos.enabled)
				return false;
		}
		return true;
	}

	/// <summary>
	/// A press: a colour block starts a chain; a bomb, super bomb or rainbow goes off.
	/// </summary>
	public void StartBlockSelect(Block block)
	{
		if(!_canSelectBlock || block._state != BlockState.eIdle)
			return;
		CancleBlockSelect();

		if(IsColor(block._type)) {
			Select(block);
		} else if(block._type == BlockType.blockBomb) {
			block.State = BlockState.eBomb;
		} else if(block._type == BlockType.blockBombSuper) {
			block.State = BlockState.eBombSuper;
		} else if(block._type == BlockType.blockRainbow || block._type == BlockType.blockRainbowDouble) {
			block.State = BlockState.eRainbow;
		}
	}

	/// <summary>
	/// The finger moved (NGUI tells the pressed block): the block under it joins the chain when it
	/// touches the last one and has the chain's colour; back on the one before, the last one leaves.
	/// </summary>
	public void DragBlockSelect()
	{
		if(!_canSelectBlock || _selectBlocks.Count == 0)
			return;
		Block block = BlockUnder(UICamera.hoveredObject);
		int count = _selectBlocks.Count;
		if(block == null || block == _selectBlocks[count - 1])
			return;

		if(count >= 2 && block == _selectBlocks[count - 2]) {
			Block last = _selectBlocks[count - 1];
			_selectBlocks.RemoveAt(count - 1);
			last.State = BlockState.eIdle;
			return;
		}
		if(block._state != BlockState.eIdle || !block.canSelect || block._blockIce != null)
			return;
		if(block._type != _selectBlocks[0]._type || Distance(block, _selectBlocks[count - 1]) != 1)
			return;
		Select(block);
	}

	/// <summary>
	/// The finger lifts: three or more pop, fewer go back.
	/// </summary>
	public void EndBlockSelect()
	{
		if(_selectBlocks.Count < 3 || !_canSelectBlock) {
			CancleBlockSelect();
			return;
		}
		List<Block> chain = new List<Block>(_selectBlocks);
		_selectBlocks.Clear();
		PangChain(chain);
	}

	public void CancleBlockSelect()
	{
		foreach(Block block in _selectBlocks) {
			if(block._state == BlockState.eSelected)
				block.State = BlockState.eIdle;
		}
		_selectBlocks.Clear();
	}

	void Select(Block block)
	{
		// ActionSelected shows a lucky block the first time it is picked
		bool lucky = block._luckyBlock && Block._objLucky == null;
		_selectBlocks.Add(block);
		block.State = BlockState.eSelected;
		if(lucky) {
			UIManager.instanse.AddScore(Global._luckBlockScore, block._transform.position, 70);
			Global.AudioPlay(Global.instanse._audioLuckyYam);
			Destroy(Block._objLucky, 1.0f);
		}
	}

	/// <summary>
	/// Combo (another chain within _comboTime), fever at _feverCombo, the score, a rainbow when the
	/// rainbow points are full, a bomb at the end of a long chain, a big cherry on a chain of
	/// makeBigCherry, then each block pops _pangLeftDelay after the one before.
	/// </summary>
	void PangChain(List<Block> chain)
	{
		int count = chain.Count;
		Global._comboCount = Global._comboTimer > 0 ? Global._comboCount + 1 : 1;
		Global._comboTimer = _comboTime;
		AudioClip[] combo = Global.instanse._audioCombo;
		if(Global._comboCount >= 2 && combo != null && combo.Length > 0)
			Global.AudioPlay(combo[Mathf.Min(Global._comboCount - 2, combo.Length - 1)]);
		if(!Global._fever && Global._comboCount >= _feverCombo)
			StartFever();

		AddPangScore(count, 1.0f, chain[count - 1]._transform.position);

		Global._rainbowPoint += count;
		int rainbowPoint = Global._rainbowMakeScore + Global._rainbowCount * Global._rainbowMakeAddScore;
		if(Global._rainbowPoint >= rainbowPoint) {
			Global._rainbowPoint -= rainbowPoint;
			Global._rainbowCount++;
			MakeSpecial(chain, BlockType.blockRainbow, Global.instanse._audioBlockRainbowGet);
		}
		if(count >= _bombChain)
			MakeSpecial(chain, BlockType.blockBomb, Global.instanse._audioBlockBombGet);
		if(count >= (Global.instanse._bonusStage ? Global.makeBigCherryBS : Global.makeBigCherry))
			chain[0].SetCherry(true);
		_luckyLeft--;

		for(int i = 0; i < chain.Count; i++)
			Pang(chain[i], Global._pangFirstDelay + Global._pangLeftDelay * i);
	}

	// the chain's last block stays as the special block
	void MakeSpecial(List<Block> chain, BlockType type, AudioClip audio)
	{
		Block block = chain[chain.Count - 1];
		chain.RemoveAt(chain.Count - 1);
		block.Type = type;
		block.State = BlockState.eIdle;
		Global.AudioPlay(audio);
	}

	// the block pops after delay (Block.Update), breaking its ice first
	void Pang(Block block, float delay)
	{
		block.PangIce();
		block._deltaPangTimer = delay;
		block.State = BlockState.eDeltaPang;
	}

	/// <summary>
	/// Pang score: _pangScore a block, times scale, plus _comboScore for each combo past the first,
	/// doubled (_pangScoreScale2) in fever.
	/// </summary>
	void AddPangScore(int count, float scale, Vector3 position)
	{
		float score = count * Global._pangScore * scale * (1.0f + Global._comboScore * Mathf.Max(0, Global._comboCount - 1));
		if(Global._fever)
			score *= Global._pangScoreScale2;
		Global._debugBlockPangScore += (int)score;
		UIManager.instanse.AddScore((int)score, position, 50);
	}

	/// <summary>
	/// A popped block throws the attack block at the front boss with the player's block power.
	/// </summary>
	public void AttackEnemy(Block block, float power)
	{
		if(power <= 0 || Global.instanse._bonusStage)
			return;
		Global._debugBlockAttackCount++;
		EffectAttack effect = NGUITools.AddChild(_panelGame.gameObject, _objEffectAttack.gameObject).GetComponent<EffectAttack>();
		effect._damage = power;
		effect._startPos = _panelGame.transform.InverseTransformPoint(block._transform.position);
		effect._transform.localPosition = effect._startPos;
		StartCoroutine(CoAttackEnd(effect));
	}

	// the throw is gone half a second after it lands (the round's end waits for every throw)
	IEnumerator CoAttackEnd(EffectAttack effect)
	{
		yield return null;
		yield return null;
		while(effect != null && effect._tweenPos.enabled)
			yield return null;
		if(effect != null)
			Destroy(effect.gameObject, 0.5f);
	}

	/// <summary>
	/// A block popped: ice next to it breaks, an animal block calls its animal, a stone flies at the
	/// boss. Once a column has no delayed pang left (so a chain keeps its shape while it pops), its
	/// blocks fall and the popped ones come back from the top as new blocks.
	/// </summary>
	public void BlockUpdata()
	{
		if(_block == null)
			return;
		foreach(Block gone in _randomBlocks) {
			if(gone._state != BlockState.ePang || _gone.Contains(gone))
				continue;
			_gone.Add(gone);
			foreach(Block block in _randomBlocks) {
				if(block._state != BlockState.ePang && block._blockIce != null && Distance(gone, block) == 1)
					block.PangIce();
			}
			if((int)gone._type > (int)BlockType.eAnimalStart)
				AnimalManager.instanse.CallAnimalBlock(gone);
			else if(gone._type == BlockType.blockStone)
				ThrowStone(gone);
		}

		int height = Global._blockHeightCount;
		for(int x = 0; x < _block.Length; x++) {
			bool wait = false;
			foreach(Block block in _block[x])
				wait |= block._state == BlockState.eDeltaPang;
			if(wait)
				continue;
			List<Block> gones = new List<Block>();
			int y = 0;
			for(int i = 0; i < height; i++) {
				Block block = _block[x][i];
				if(block._state == BlockState.ePang) {
					gones.Add(block);
					continue;
				}
				if(block._indexY != y) {
					Place(block, x, y);
					block.Reposition(0);
				}
				y++;
			}
			for(int k = 0; k < gones.Count; k++, y++) {
				Block block = gones[k];
				_gone.Remove(block);
				Place(block, x, y);
				block._luckyBlock = false;
				// idle first: the type then sets the look and the collider of an animal block
				block.State = BlockState.eIdle;
				block.Type = NewType();
				block._transform.localPosition = new Vector3(PosX(x), PosY(x, height + k), 0);
				if(IsColor(block._type)) {
					if(_luckyLeft <= 0 && !LuckyOnBoard()) {
						block._luckyBlock = true;
						_luckyLeft = Random.Range(Global._luckBlockMakeMin, Global._luckBlockMakeMax + 1);
					}
					if(Global.instanse._bonusStage)
						block.SetCherry();
				}
				block.Reposition(0);
			}
		}
		call_UpdataCanPangCount++;
	}

	// a new block: the waiting animal's block once it asked for one, else a random colour
	BlockType NewType()
	{
		Animal animal = Animal._currentAnimal;
		if(_requestAnimalBlock && animal != null && animal._info != null && !animal._attack) {
			_requestAnimalBlock = false;
			return animal._info._type;
		}
		return RandomColor();
	}

	bool LuckyOnBoard()
	{
		foreach(Block block in _randomBlocks) {
			if(block._luckyBlock)
				return true;
		}
		return false;
	}

	void ThrowStone(Block block)
	{
		EnemyManager._stoneCount--;
		BlockStone stone = Instantiate(_objStone) as BlockStone;
		stone.transform.parent = _panelGame.transform;
		stone.transform.position = block._transform.position;
	}

	/// <summary>
	/// A bomb pops itself and the six blocks around it, the ring _bombDelta later.
	/// </summary>
	public void BombBlock(Block block)
	{
		Blast(block, 1, Global.instanse._audioBlockBomb);
	}

	/// <summary>
	/// A super bomb reaches two rings.
	/// </summary>
	public void BombSuperBlock(Block block)
	{
		Global.AudioPlay(Global.instanse._audioBigBombShuu);
		Blast(block, 2, Global.instanse._audioBigBomb);
	}

	void Blast(Block center, int radius, AudioClip audio)
	{
		CancleBlockSelect();
		Global.AudioPlay(audio);
		int count = 0;
		foreach(Block block in _randomBlocks) {
			int distance = Distance(center, block);
			if(distance > radius || (block != center && block._state != BlockState.eIdle))
				continue;
			Pang(block, Global._bombDelta * distance);
			count++;
		}
		AddPangScore(count, Global._pangScoreScale1, center._transform.position);
		TweenNoise noise = _panelBlock.GetComponent<TweenNoise>();
		noise.Play(true);
		noise.Reset();
	}

	/// <summary>
	/// A rainbow pops itself and every block of its colour (from), a double rainbow of its two colours
	/// (from and to), nearest first.
	/// </summary>
	public void RainbowBlock(Block block, BlockType from, BlockType to)
	{
		CancleBlockSelect();
		List<Block> targets = new List<Block>();
		foreach(Block target in _randomBlocks) {
			if(target._state == BlockState.eIdle && target._type != BlockType.eNone && (target._type == from || target._type == to))
				targets.Add(target);
		}
		targets.Sort((a, b) => Distance(block, a).CompareTo(Distance(block, b)));
		Pang(block, 0);
		for(int i = 0; i < targets.Count; i++)
			Pang(targets[i], Global._pangLeftDelay * (i + 1));
		AddPangScore(targets.Count + 1, Global._pangScoreScale1, block._transform.position);
	}

	/// <summary>
	/// A bomb animal's hit: a random colour block becomes a bomb.
	/// </summary>
	public void MakeBomb()
	{
		Block block = RandomBlock(false);
		if(block == null)
			return;
		block.Type = BlockType.blockBomb;
		Global.AudioPlay(Global.instanse._audioBlockBombGet);
		call_UpdataCanPangCount++;
	}

	/// <summary>
	/// The block a boss attacks (stone, ice or a new colour): a random idle colour block; with few
	/// chains left (outsideChains) one that is in no chain, so the attack does not take the last ones.
	/// </summary>
	public Block FindAttaktBlock(bool outsideChains)
	{
		Block block = RandomBlock(outsideChains);
		if(block != null)
			call_UpdataCanPangCount++;
		return block;
	}

	/// <summary>
	/// With at most one chain left the boss makes one: a block in no chain takes the colour that
	/// joins it to two or more of that colour.
	/// </summary>
	public Block FindAttaktBlock_forPang()
	{
		foreach(Block block in Shuffle(new List<Block>(_randomBlocks))) {
			if(block._state != BlockState.eIdle || !Linkable(block) || block._canPangFlag > 0)
				continue;
			for(int t = 1; t <= _colorCount; t++) {
				BlockType type = (BlockType)t;
				if(type == block._type)
					continue;
				if(Group(block, type).Count >= 3) {
					block.Type = type;
					call_UpdataCanPangCount++;
					return block;
				}
			}
		}
		return null;
	}

	Block RandomBlock(bool outsideChains)
	{
		List<Block> list = new List<Block>();
		foreach(Block block in _randomBlocks) {
			if(block._state == BlockState.eIdle && IsColor(block._type) && block._blockIce == null
				&& (!outsideChains || block._canPangFlag == 0))
				list.Add(block);
		}
		if(list.Count == 0)
			return null;
		return list[Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Fever ends: its music stops (GameManager plays the round's again when play goes on).
	/// </summary>
	public void EndFever()
	{
		if(!Global._fever)
			return;
		Global._fever = false;
		Global._feverTimer = 0;
		audio.Stop();
	}

	void StartFever()
	{
		Global._fever = true;
		Global._feverCount++;
		Global._feverTimer = _feverTime;
		Global.AudioPlay(Global.instanse._audioFeverStart);
		GameManager.instanse.audio.Pause();
		if(Global.instanse._soundBgm)
			audio.Play();
	}

	/// <summary>
	/// Time Bonus: a time item on a block of the board.
	/// </summary>
	public void SetTimeBonusItem()
	{
		_itemTime = true;
		if(_block != null)
			UseItems();
	}

	/// <summary>
	/// Rainbow Party: _rainbowPartyCount rainbow blocks.
	/// </summary>
	public void UseItemRainbowParty()
	{
		_itemRainbowParty = true;
		if(_block != null)
			UseItems();
	}

	/// <summary>
	/// I am a Painter: every colour block takes one colour.
	/// </summary>
	public void UseItemPaint()
	{
		_itemPaint = true;
		if(_block != null)
			UseItems();
	}

	/// <summary>
	/// Double Rainbow (PopupDoubleRainbow): a double rainbow block.
	/// </summary>
	public void UseItemDoubleRainbow()
	{
		_itemDoubleRainbow = true;
		if(_block != null)
			UseItems();
	}

	// the offers come before BlockStart deals the board; they take effect on it
	void UseItems()
	{
		if(_itemPaint) {
			BlockType type = RandomColor();
			foreach(Block block in _randomBlocks) {
				if(block._state == BlockState.eIdle && IsColor(block._type))
					block.Type = type;
			}
		}
		for(int i = 0; _itemRainbowParty && i < _rainbowPartyCount; i++) {
			Block block = RandomBlock(false);
			if(block != null)
				block.Type = BlockType.blockRainbow;
		}
		if(_itemDoubleRainbow) {
			Block block = RandomBlock(false);
			if(block != null)
				block.Type = BlockType.blockRainbowDouble;
		}
		if(_itemTime) {
			Block block = RandomBlock(false);
			if(block != null)
				block.SetItem();
		}
		_itemTime = _itemRainbowParty = _itemPaint = _itemDoubleRainbow = false;
		call_UpdataCanPangCount++;
	}

	void Update()
	{
		if(_block == null || GameManager.instanse == null)
			return;

		// one select sound a frame
		if(_selectBlockAudio.Count > 0) {
			Global.AudioPlay(_selectBlockAudio[_selectBlockAudio.Count - 1]);
			_selectBlockAudio.Clear();
		}
		if(call_UpdataCanPangCount > 0)
			UpdataCanPangCount();

		GameState state = GameManager.instanse.State;
		if((state != GameState.ePlay && state != GameState.eEnd) || !_canSelectBlock)
			return;

		if(Global._comboTimer <= 0 && Global._comboCount > 0)
			Global._comboCount = 0;
		if(Global._fever && state == GameState.ePlay) {
			Global._feverTimer -= Global._deltaTime;
			if(Global._feverTimer <= 0) {
				EndFever();
				GameManager.instanse.PlayBGM();
			}
		}

		// an animal or stone block that reached the bottom row leaves the board
		for(int x = 0; x < _block.Length; x++) {
			Block block = _block[x][0];
			if(block._state == BlockState.eIdle && !block._tweenPos.enabled
				&& ((int)block._type > (int)BlockType.eAnimalStart || block._type == BlockType.blockStone)) {
				block.State = BlockState.ePang;
				BlockUpdata();
			}
		}

		// no chain and nothing to set off: the board is shuffled
		if(state == GameState.ePlay && _canPangCount == 0 && _selectBlocks.Count == 0 && !SpecialOnBoard() && AllBlockIdle())
			Shuffle();
	}

	/// <summary>
	/// Counts the chains of three or more touching blocks of one colour; _canPangFlag marks the blocks
	/// of a chain with its number.
	/// </summary>
	void UpdataCanPangCount()
	{
		call_UpdataCanPangCount = 0;
		_canPangCount = 0;
		_canPangAllBlockCount = 0;
		foreach(Block block in _randomBlocks) {
			block._tempFindFlag = false;
			block._canPangFlag = 0;
			block._canPangCheckCount = 0;
		}
		foreach(Block block in _randomBlocks) {
			if(block._tempFindFlag || !Linkable(block))
				continue;
			List<Block> group = Group(block, block._type, false);
			if(group.Count < 3)
				continue;
			_canPangCount++;
			_canPangAllBlockCount += group.Count;
			foreach(Block member in group) {
				member._canPangFlag = _canPangCount;
				member._canPangCheckCount = group.Count;
			}
		}
	}

	// the blocks of type that touch start (start counted as that type)
	List<Block> Group(Block start, BlockType type, bool clear = true)
	{
		if(clear) {
			foreach(Block block in _randomBlocks)
				block._tempFindFlag = false;
		}
		List<Block> group = new List<Block>();
		group.Add(start);
		start._tempFindFlag = true;
		for(int i = 0; i < group.Count; i++) {
			foreach(Block block in _randomBlocks) {
				if(!block._tempFindFlag && block._type == type && Linkable(block) && Distance(group[i], block) == 1) {
					block._tempFindFlag = true;
					group.Add(block);
				}
			}
		}
		return group;
	}

	/// <summary>
	/// The colour blocks trade places (gliding there) until a chain is on the board.
	/// </summary>
	void Shuffle()
	{
		List<Block> blocks = new List<Block>();
		foreach(Block block in _randomBlocks) {
			if(block._state == BlockState.eIdle && IsColor(block._type) && block._blockIce == null)
				blocks.Add(block);
		}
		if(blocks.Count < 3)
			return;
		List<int> xs = new List<int>();
		List<int> ys = new List<int>();
		foreach(Block block in blocks) {
			xs.Add(block._indexX);
			ys.Add(block._indexY);
		}
		for(int tries = 0; tries < 20 && _canPangCount == 0; tries++) {
			Shuffle(blocks);
			for(int i = 0; i < blocks.Count; i++)
				Place(blocks[i], xs[i], ys[i]);
			UpdataCanPangCount();
		}
		if(_canPangCount == 0) {
			FindAttaktBlock_forPang();
			UpdataCanPangCount();
		}
		foreach(Block block in blocks)
			block.RepositionRainbow();
		StartCoroutine(CoShuffle());
	}

	IEnumerator CoShuffle()
	{
		_canSelectBlock = false;
		yield return new WaitForSeconds(0.4f);
		_canSelectBlock = true;
	}

	// a block's cell, named after it
	void Place(Block block, int x, int y)
	{
		block._indexX = x;
		block._indexY = y;
		block._firstPosX = PosX(x);
		block.name = "Block" + x + "_" + y;
		_block[x][y] = block;
	}

	bool SpecialOnBoard()
	{
		foreach(Block block in _randomBlocks) {
			if(block._state == BlockState.eIdle && block._type >= BlockType.blockBomb && block._type <= BlockType.blockRainbowDouble)
				return true;
		}
		return false;
	}

	// the block whose object (or a child of it) is under the finger
	Block BlockUnder(GameObject obj)
	{
		for(Transform t = obj != null ? obj.transform : null; t != null; t = t.parent) {
			foreach(Block block in _randomBlocks) {
				if(block.gameObject == t.gameObject)
					return block;
			}
		}
		return null;
	}

	static bool IsColor(BlockType type)
	{
		return type >= BlockType.blockA && type <= BlockType.blockE;
	}

	// a colour block that may join a chain
	static bool Linkable(Block block)
	{
		return (block._state == BlockState.eIdle || block._state == BlockState.eSelected)
			&& IsColor(block._type) && block._blockIce == null && block.canSelect;
	}

	BlockType RandomColor()
	{
		return (BlockType)Random.Range(1, _colorCount + 1);
	}

	/// <summary>
	/// Steps between two cells; odd columns sit half a row higher, so (x, y) touches (x, y±1) and in
	/// the columns beside it y and y-1 (even x) or y and y+1 (odd x).
	/// </summary>
	static int Distance(Block a, Block b)
	{
		int q = b._indexX - a._indexX;
		int r = (b._indexY - (b._indexX - (b._indexX & 1)) / 2) - (a._indexY - (a._indexX - (a._indexX & 1)) / 2);
		return (Mathf.Abs(q) + Mathf.Abs(r) + Mathf.Abs(q + r)) / 2;
	}

	static float PosX(int x)
	{
		return (x - (Global._blockWidthCount - 1) * 0.5f) * Global._blockOffsetX;
	}

	static float PosY(int x, int y)
	{
		float offsetY = (x % 2) == 1 ? Global._blockOffsetY * 0.5f : 0;
		return Global._blockStartY + Global._blockOffsetY * y + offsetY;
	}

	static List<int> Count(int n)
	{
		List<int> list = new List<int>();
		for(int i = 0; i < n; i++)
			list.Add(i);
		return list;
	}

	static List<T> Shuffle<T>(List<T> list)
	{
		for(int i = list.Count - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			T t = list[i];
			list[i] = list[j];
			list[j] = t;
		}
		return list;
	}
}
