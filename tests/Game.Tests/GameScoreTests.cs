/*
 * Traces GameScore's extra data: "a143012xNice" reads as animal 143 (blockBear1), 12 kills, flag
 * off and comment "Nice"; flag on with no comment packs to "a1430120", and a "b" prefix gives
 * eNone.
 */
using Xunit;

public class GameScoreTests
{
	[Fact]
	public void RankingExtraDataPacksAnimalKillsFlagAndComment()
	{
		GameScore score = new GameScore();
		score.SetExdataInfo("a143012xNice");
		Assert.Equal(BlockType.blockBear1, score._bestAnimal);
		Assert.Equal(12, score._enemyKillCount);
		Assert.False(score._reveiveClover);
		Assert.Equal("Nice", score._comment);

		score._reveiveClover = true;
		score._comment = "";
		Assert.Equal("a1430120", score.GetExdataInfo());

		score.SetExdataInfo("b1430120");
		Assert.Equal(BlockType.eNone, score._bestAnimal);
		Assert.True(score._reveiveClover);
	}
}
