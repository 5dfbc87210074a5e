/*
 * Plays rounds of the board game through host commands and then checks what BlockManager, Global
 * and the enemies hold. Each test first calls Round, which starts a round and caches
 * BlockManager.instanse in a static field that every helper reads. The test then sets chosen cells
 * to chosen types, plays pointer input as press, drag and release commands, and advances time with
 * wait commands or Engine.RunUntil. Tests in the xUnit "Engine" collection run one at a time, and
 * xUnit disposes the class after each test, so Dispose stops the host between tests.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The board: a round's rules through Block and BlockManager as GameManager starts them.</summary>
[Collection("Engine")]
public class BoardTests : System.IDisposable
{
	public void Dispose() { Host.Stop(); }

	/// <summary>
	/// Static and set only by Round, so a helper called before Round in a test still reads whatever
	/// the previous test left there.
	/// </summary>
	static BlockManager board;

	static void Round()
	{
		Play.Round("board");
		board = BlockManager.instanse;
	}

	/// <summary>
	/// Cells are indexed column first, as _block[x][y], with y = 0 the bottom row: the fall tests
	/// expect blocks to move toward row 0 and the refill to come in at the top.
	/// </summary>
	static Block At(int x, int y) { return board._block[x][y]; }

	/// <summary>
	/// Changes the type of the block already in the cell instead of replacing it. The returned
	/// reference is the same Block the tests later look for elsewhere after a fall.
	/// </summary>
	static Block Set(int x, int y, BlockType type) { At(x, y).Type = type; return At(x, y); }

	/// <summary>Press on the first cell, drag over the others, release.</summary>
	static void Chain(params int[] cells)
	{
		// Takes flat x, y pairs. For example, Chain(0, 0, 0, 1, 0, 2) sends press 0 0, drag 0 1,
		// drag 0 2 and release. An odd count of numbers reads past the end of the array at the
		// last pair.
		Host.Command("press " + cells[0] + " " + cells[1]);
		for (int i = 2; i < cells.Length; i += 2) Host.Command("drag " + cells[i] + " " + cells[i + 1]);
		Host.Command("release");
	}

	/// <summary>
	/// Three blockA from the bottom of column 0 pop as combo 1 for 3 × _pangScore and turn
	/// eDeltaPang. After wait 3 the same blocks are idle again, and the boss has lost 3 × block
	/// power, compared to 2 decimal places.
	/// </summary>
	[Fact]
	public void AChainOfThreeOfOneTypePopsScoresAndHitsTheBoss()
	{
		Round();
		Block[] chain = { Set(0, 0, BlockType.blockA), Set(0, 1, BlockType.blockA), Set(0, 2, BlockType.blockA) };
		Chain(0, 0, 0, 1, 0, 2);
		Assert.Equal(3 * Global._pangScore, Global._score);
		Assert.Equal(1, Global._comboCount);
		Assert.All(chain, b => Assert.Equal(BlockState.eDeltaPang, b.State));

		Boss boss = EnemyManager.instanse._targetEnemy[0];
		float energy = boss._energy;
		Host.Command("wait 3");
		Assert.All(chain, b => Assert.Equal(BlockState.eIdle, b.State));
		Assert.Equal(energy - 3 * Global.instanse.GetBlockPower(), boss._energy, 2);
	}

	/// <summary>
	/// The two-cell chain is too short and the three-cell one mixes in blockB, so neither pops: the
	/// score stays 0 and (0, 2) keeps its type.
	/// </summary>
	[Fact]
	public void AChainOfTwoOrOfMixedTypesDoesNotPop()
	{
		Round();
		Set(0, 0, BlockType.blockA); Set(0, 1, BlockType.blockA); Set(0, 2, BlockType.blockB);
		Chain(0, 0, 0, 1);
		Chain(0, 0, 0, 1, 0, 2);
		Host.Command("wait 1");
		Assert.Equal(0, Global._score);
		Assert.Equal(BlockType.blockB, At(0, 2).Type);
		Assert.True(board.AllBlockIdle());
	}

	[Fact]
	public void APoppedColumnFallsAndRefillsFromTheTop()
	{
		// Popping rows 0–2 of column 1 drops the block from row 3 to row 0. The three popped
		// blocks come back as rows 3–5, and every block's _indexY must again match its row.
		Round();
		Block[] chain = { Set(1, 0, BlockType.blockA), Set(1, 1, BlockType.blockA), Set(1, 2, BlockType.blockA) };
		Block above = At(1, 3);
		Chain(1, 0, 1, 1, 1, 2);
		Host.Command("wait 1.5");
		Assert.Same(above, At(1, 0));
		// odd columns sit half a row higher
		Assert.Equal(Global._blockStartY + Global._blockOffsetY * 0.5f, above.transform.localPosition.y, 2);
		for (int y = 3; y < 6; y++) Assert.Contains(At(1, y), chain);
		for (int y = 0; y < 6; y++) Assert.Equal(y, At(1, y)._indexY);
		// an ordinary block is drawn at the block size
		Assert.Equal(Global._blockSize, above._spriteBody.cachedTransform.localScale.x);
		Assert.True(board.AllBlockIdle());
	}

	[Fact]
	public void DraggingBackToTheBlockBeforeStepsBackAndIcedOrFarBlocksStayOut()
	{
		// (0, 0) and (0, 1) join the chain, while the iced (1, 1) and the non-touching (0, 3) are
		// skipped, leaving 2. Dragging back onto (0, 0) removes (0, 1) and returns it to eIdle,
		// and release empties the selection.
		Round();
		Set(0, 0, BlockType.blockA); Set(0, 1, BlockType.blockA); Set(0, 3, BlockType.blockA);
		Set(1, 1, BlockType.blockA).SetIce();
		Host.Command("press 0 0");
		Host.Command("drag 0 1");
		Host.Command("drag 1 1");	// iced
		Host.Command("drag 0 3");	// not touching
		Assert.Equal(2, board._selectBlocks.Count);
		Host.Command("drag 0 0");
		Assert.Single(board._selectBlocks);
		Assert.Equal(BlockState.eIdle, At(0, 1).State);
		Host.Command("release");
		Assert.Empty(board._selectBlocks);
	}

	[Fact]
	public void ABombClearsItsNeighbours()
	{
		Round();
		Block bomb = Set(3, 2, BlockType.blockBomb);
		// odd column 3 touches rows 2 and 3 of columns 2 and 4
		Block[] around = { At(3, 1), At(3, 3), At(2, 2), At(2, 3), At(4, 2), At(4, 3) };
		Block far = At(0, 0);
		Host.Command("press 3 2");
		Host.Command("release");
		// 7 is the bomb plus the six listed neighbours, each worth _pangScore × _pangScoreScale1,
		// with the total cut to int.
		Assert.Equal((int)(7 * Global._pangScore * Global._pangScoreScale1), Global._score);
		Host.Command("wait 1.5");
		Assert.NotEqual(BlockType.blockBomb, bomb.Type);
		Assert.Equal(4, bomb._indexY);
		// Column 3 loses rows 1, 2 and 3 (the bomb and its two vertical neighbours), so those
		// three blocks refill rows 3–5 and the bomb's block lands on row 4. Columns 2 and 4 lose
		// rows 2 and 3, so every popped neighbour ends at row 3 or above.
		foreach (Block b in around) Assert.True(b._indexY >= 3);
		Assert.Same(far, At(0, 0));
	}

	[Fact]
	public void ASuperBombReachesTwoRingsAndARainbowItsColour()
	{
		Round();
		int score = Global._score;
		board.BombSuperBlock(Set(3, 2, BlockType.blockBombSuper));
		// 19 is the super bomb, its six neighbours and the twelve blocks of the second ring, each
		// worth _pangScore × _pangScoreScale1.
		Assert.Equal(score + (int)(19 * Global._pangScore * Global._pangScoreScale1), Global._score);
		Host.Command("wait 1.5");

		Block rainbow = Set(0, 0, BlockType.blockRainbow);
		int colour = 0;
		foreach (Block b in board._randomBlocks) if (b.Type == BlockType.blockC) colour++;
		score = Global._score;
		board.RainbowBlock(rainbow, BlockType.blockC, BlockType.eNone);
		// The rainbow pops every blockC among _randomBlocks plus itself, hence colour + 1.
		Assert.Equal(score + (int)((colour + 1) * Global._pangScore * Global._pangScoreScale1), Global._score);
	}

	[Fact]
	public void ALongChainLeavesABombAndABigCherry()
	{
		Round();
		// Seven blockA run up column 0 and then over to (1, 5). At release the chain's last block
		// turns into blockBomb, and after wait 2 _cherryCount must equal _getBlueberryCount.
		for (int y = 0; y < 6; y++) Set(0, y, BlockType.blockA);
		Block end = Set(1, 5, BlockType.blockA);
		Chain(0, 0, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5, 1, 5);
		Assert.Equal(BlockType.blockBomb, end.Type);
		Host.Command("wait 2");
		Assert.Equal(Global._getBlueberryCount, Global._cherryCount);
	}

	[Fact]
	public void ChainsInQuickSuccessionComboAndTenCombosStartFever()
	{
		Round();
		Set(0, 0, BlockType.blockA); Set(0, 1, BlockType.blockA); Set(0, 2, BlockType.blockA);
		Set(6, 0, BlockType.blockB); Set(6, 1, BlockType.blockB); Set(6, 2, BlockType.blockB);
		Chain(0, 0, 0, 1, 0, 2);
		Chain(6, 0, 6, 1, 6, 2);
		Assert.Equal(2, Global._comboCount);
		// The second chain, made right after the first, counts as combo 2; the literal expects the
		// first chain at 30 and the second at 33.
		Assert.Equal(30 + 33, Global._score);

		Host.Command("wait 1.5");
		// Set to 9 so the next chain is the tenth combo, which must turn _fever on; _fever must be
		// off again once _feverTime + 1 has passed.
		Global._comboCount = 9;
		Set(2, 0, BlockType.blockC); Set(2, 1, BlockType.blockC); Set(2, 2, BlockType.blockC);
		Chain(2, 0, 2, 1, 2, 2);
		Assert.True(Global._fever);
		Host.Command("wait " + (board._feverTime + 1));
		Assert.False(Global._fever);
	}

	[Fact]
	public void TheWaitingAnimalsBlockComesInAndLeavingAtTheBottomCallsIt()
	{
		Round();
		// The animal held at the start of the round. After the first pop its block type must fill
		// (0, 3) and _requestAnimalBlock must clear.
		Animal animal = Animal._currentAnimal;
		Set(0, 0, BlockType.blockA); Set(0, 1, BlockType.blockA); Set(0, 2, BlockType.blockA);
		Chain(0, 0, 0, 1, 0, 2);
		Host.Command("wait 1");
		Assert.Equal(animal._info._type, At(0, 3).Type);
		Assert.False(board._requestAnimalBlock);

		// Setting the states directly pops rows 0–2 without a chain, which drops the animal's
		// block from row 3 to the bottom row; the animal must then attack or be gone.
		At(0, 0).State = BlockState.eDeltaPang;
		At(0, 1).State = BlockState.eDeltaPang;
		At(0, 2).State = BlockState.eDeltaPang;
		Assert.True(Engine.RunUntil(() => animal == null || animal._attack, 10));
	}

	[Fact]
	public void IceBreaksBesideAPopAndAStoneLeavingAtTheBottomFliesAtTheBoss()
	{
		Round();
		Set(0, 0, BlockType.blockA); Set(0, 1, BlockType.blockA); Set(0, 2, BlockType.blockA);
		Block iced = At(1, 1);
		iced.SetIce();
		Set(2, 1, BlockType.blockStone);
		EnemyManager._stoneCount = 1;
		Host.Command("wait 0.1");
		Chain(0, 0, 0, 1, 0, 2);
		// Popping (2, 0) drops the stone from (2, 1) to the bottom row. The chain in column 0 must
		// also break the ice on (1, 1).
		At(2, 0).State = BlockState.eDeltaPang;
		Host.Command("wait 1");
		Assert.Null(iced._blockIce);
		// The debug totals for block attacks and animals are taken out, so what remains is exactly
		// the three pops plus one iceScore.
		Assert.Equal(3 * Global._pangScore + Global.iceScore, Global._score - Global._debugBlockAttackScore - Global._debugAnimalScore);
		Assert.Equal(0, EnemyManager._stoneCount);
		Assert.Single(BlockStone._stoneList);

		// five thrown while the first still flies: each later one flies faster, and all of them end
		for (int x = 0; x < 4; x++) Set(x, 0, BlockType.blockStone).State = BlockState.eDeltaPang;
		// Four more stones popped together while the first still flies make five in _stoneList,
		// and the list must empty within the RunUntil bound.
		Host.Command("wait 0.1");
		Assert.Equal(5, BlockStone._stoneList.Count);
		Assert.True(Engine.RunUntil(() => BlockStone._stoneList.Count == 0, 20));
	}

	// what Boss reads and asks of the board
	[Fact]
	public void WithNoChainLeftTheBoardShufflesAndTheBossCanMakeOne()
	{
		Round();
		// columns of alternating colours: no three touch
		for (int x = 0; x < 7; x++) for (int y = 0; y < 6; y++) Set(x, y, (BlockType)(x % 2 == 0 ? 1 + y % 2 : 3 + y % 3));
		// The recount is requested with the game stopped, and it must find 0 chains.
		// FindAttaktBlock_forPang must then create exactly one chain of three, with the returned
		// block flagged 1.
		GameManager.instanse.State = GameState.eStop;
		board.call_UpdataCanPangCount++;
		Host.Command("wait 0.1");
		Assert.Equal(0, board._canPangCount);
		Block made = board.FindAttaktBlock_forPang();
		Host.Command("wait 0.1");
		Assert.Equal(1, board._canPangCount);
		Assert.Equal(3, board._canPangAllBlockCount);
		Assert.Equal(1, made._canPangFlag);
		Assert.Equal(0, board.FindAttaktBlock(true)._canPangFlag);

		// Switching made between blockA and blockE breaks that chain again. Once play resumes,
		// within wait 0.6 the board must have chains and allow selection again.
		made.Type = made.Type == BlockType.blockA ? BlockType.blockE : BlockType.blockA;
		board.call_UpdataCanPangCount++;
		GameManager.instanse.State = GameState.ePlay;
		Host.Command("wait 0.6");
		Assert.True(board._canPangCount > 0);
		Assert.True(BlockManager._canSelectBlock);
	}

	[Fact]
	public void TheRoundsItemsPaintRainbowsAndTime()
	{
		Round();
		board.UseItemPaint();
		BlockType paint = At(0, 0).Type;
		int painted = 0, rainbows = 0, items = 0;
		board.UseItemRainbowParty();
		board.SetTimeBonusItem();
		foreach (Block b in board._randomBlocks)
		{
			if (b.Type == paint) painted++;
			if (b.Type == BlockType.blockRainbow) rainbows++;
			if (b.itemItem != null) items++;
		}
		// 42 is the 7 × 6 cells. After the paint makes them all one type, the rainbow party turns
		// _rainbowPartyCount of them into rainbows, and the time bonus puts an item on exactly one
		// block.
		Assert.Equal(42 - board._rainbowPartyCount, painted);
		Assert.Equal(board._rainbowPartyCount, rainbows);
		Assert.Equal(1, items);
	}

	[Fact]
	public void ALuckyBlockScoresOnceWhenPicked()
	{
		Round();
		// A lucky block pressed and released alone scores _luckBlockScore once and loses its flag.
		Block lucky = Set(0, 0, BlockType.blockA);
		lucky._luckyBlock = true;
		Host.Command("press 0 0");
		Host.Command("release");
		Assert.Equal(Global._luckBlockScore, Global._score);
		Assert.False(lucky._luckyBlock);
	}

	// the bonus sweep sets off what is left
	[Fact]
	public void AtTimeUpTheBombsAndRainbowsLeftGoOff()
	{
		Round();
		Block bomb = Set(1, 1, BlockType.blockBomb);
		Block rainbow = Set(5, 3, BlockType.blockRainbow);
		// With only 0.1 left, time runs out almost at once. The leftover bomb and rainbow must
		// both change type within the bound, and the score must rise above 0.
		Global._leftGameTime = 0.1f;
		Assert.True(Engine.RunUntil(() => bomb.Type != BlockType.blockBomb && rainbow.Type != BlockType.blockRainbow, 30));
		Assert.True(Global._score > 0);
	}
}
