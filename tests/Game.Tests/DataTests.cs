/*
 * Runs a full login on the "data" folder and checks what DataManager leaves in Global: animal and
 * boss tables read by position, a constant and the strings looked up by EString. Login steps the
 * engine until DataManager reports its info loaded, failing after 30 seconds. The first test then
 * edits the cached encrypted copy and logs in again, so the cache is proven to be what is read.
 */
using System.IO;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>The data files and strings as DataManager and Global load them.</summary>
[Collection("Engine")]
public class DataTests
{
	/// <summary>
	/// fresh goes to Host.Start with the data folder; the cache test passes false on its second
	/// start so its edited file is still there to be read.
	/// </summary>
	static void Login(bool fresh)
	{
		Host.Start(Play.Folder("data"), fresh);
		Assert.True(Engine.RunUntil(() => DataManager._instance != null && DataManager._instance._isDataManagerInfoLoaded, 30));
	}

	[Fact]
	public void DataFilesReachGlobalByPositionAndTheCachedCopyIsUsedNextTime()
	{
		Login(true);
		// Index 1 is the second animal record, expected to be blockRabbit2, because records land
		// in the array by their position in the file.
		AnimalInfo rabbit2 = Global.instanse._animalLevelData[1];
		Assert.Equal(BlockType.blockRabbit2, rabbit2._type);
		Assert.Equal(45, rabbit2._power);
		Assert.Equal(AnimalProperty.BOMB, rabbit2._property);
		Assert.Equal(10, rabbit2._cost);
		Assert.Equal(10, Global.instanse._bossData.Count);
		Assert.Equal(2000, Global.instanse._bossData[1]._score);
		Assert.Equal(720, Global.cloverReloadDelta);

		// The cached data0a (kept encrypted) is read first; data0v's version does not ask for a new one.
		string cache = Path.Combine(Host.DataPath, "data0a");
		MemoryStream plain = new MemoryStream();
		using (FileStream f = File.OpenRead(cache)) SharpAESCrypt.SharpAESCrypt.Decrypt("YOUR_XML_KEY", f, plain);
		// The cache is decrypted into memory, one attribute changed from 45 to 99 and written back
		// with the same key, so a 99 after the next login can only have come from the cached copy.
		string xml = Encoding.UTF8.GetString(plain.ToArray()).Replace("power=\"45\"", "power=\"99\"");
		using (FileStream f = File.Create(cache)) SharpAESCrypt.SharpAESCrypt.Encrypt("YOUR_XML_KEY", new MemoryStream(Encoding.UTF8.GetBytes(xml)), f);
		Login(false);
		Assert.Equal(99, Global.instanse._animalLevelData[1]._power);
	}

	[Fact]
	public void StringsFollowTheEnumIncludingItsPinnedValues()
	{
		Login(true);
		Assert.Equal("Rabbit I", Global.instanse.GetString(EString.eAnimalName00));
		// eAnimalName00 + 59 must read the same string as value 230, and eNameBossPig + 9 the same
		// as 242, so the lookup follows the enum's numbers even where values are pinned.
		Assert.Equal(Global.instanse.GetString(EString.eAnimalName00 + 59), Global.instanse.GetString((EString)230));
		Assert.NotEqual(Global.instanse.GetString(EString.eAnimalNameEvent02), Global.instanse.GetString(EString.eBossName00));
		Assert.Equal(Global.instanse.GetString(EString.eNameBossPig + 9), Global.instanse.GetString((EString)242));
	}
}
