using System;
using System.IO;

/// <summary>
/// Each test gets a data folder of its own (PlayerPrefs, Steam Cloud, Workshop), removed afterwards.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string dataFolder;

	protected GameTest()
	{
		dataFolder = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataFolder);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataFolder);
	}

	public void Dispose()
	{
		UnityEngine.EngineHost.Reset();
		try { Directory.Delete(dataFolder, true); } catch (IOException) { }
	}
}
