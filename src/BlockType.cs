/// <summary>
/// eNone is 0; the five basic colours blockA to blockE take 1 to 5, so eNum equals 6.
/// </summary>
public enum BlockType
{
	eNone,
    blockA,
    blockB,
    blockC,
    blockD,
    blockE,
    /// <summary>
    /// eNum marks the end of the basic colours, so loops over blockA..blockE stop before it;
    /// inserting a colour shifts every later value.
    /// </summary>
    eNum,
    // Item
    blockBomb,
    blockBombSuper,
    blockRainbow,
    blockRainbowDouble,
    // Obstacle
    blockStone,
    blockIce,

    /// <summary>
    /// eExNum counts through the items and obstacles: blockBomb is 7 and blockIce is 12, so eExNum
    /// is 13.
    /// </summary>
    eExNum,			// 특수 블럭의 갯수를 나타낸다.

    // 동물종류 시작
    eAnimalStart = 100,	// 동물종류 시작은 100부터 .

    // 토기
    blockRabbit1,
    blockRabbit2,
    blockRabbit3,

    // 두더지
    blockMole1,
    blockMole2,
    blockMole3,
    
    // 양
    blockSheep1,
    blockSheep2,
    blockSheep3,

    // 여우
    blockFox1,
    blockFox2,
    blockFox3,

    // 너구리
    blockRaccoon1,
    blockRaccoon2,
    blockRaccoon3,

    // 사슴
    blockDeer1,
    blockDeer2,
    blockDeer3,

    // 개
    blockDog1,
    blockDog2,
    blockDog3,

    // 고양이
    blockCat1,
    blockCat2,
    blockCat3,

    // 얼룩말
    blockZebra1,
    blockZebra2,
    blockZebra3,

    // 원숭이
    blockMonkey1,
    blockMonkey2,
    blockMonkey3,

    // 양 2
    blockSheepBig1,
    blockSheepBig2,
    blockSheepBig3,

    // 멧돼지
    blockWildpig1,
    blockWildpig2,
    blockWildpig3,

    // 캥거루
    blockKangaroo1,
    blockKangaroo2,
    blockKangaroo3,

    // 늑대
    blockWolf1,
    blockWolf2,
    blockWolf3,

    // 곰
    blockBear1,
    blockBear2,
    blockBear3,

    // 치타
    blockCheetah1,
    blockCheetah2,
    blockCheetah3,

    // 코뿔소
    blockRhino1,
    blockRhino2,
    blockRhino3,

    // 사자
    blockLion1,
    blockLion2,
    blockLion3,

    // 독수리
    blockEagle1,
    blockEagle2,
    blockEagle3,

    // 호랑이
    blockTiger1,
    blockTiger2,
    blockTiger3,

    // 이벤트 토기
	blockEventRabbit1 = 300,

    // 이벤트 곰
	blockEventBear1,

    /// <summary>
    /// eAnimalNum is 302, one past the last event animal, not a count of animals.
    /// </summary>
    eAnimalNum,
}
