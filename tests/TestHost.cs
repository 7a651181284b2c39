using System;
using System.IO;
using Braveland.GameData;
using UnityEngine;
using Xunit;

// The game keeps static state (the save, singletons, the engine's objects): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Braveland.Tests
{
	/// <summary>
	/// Plays the host's part for a test: a clean engine, a fresh save folder, seeded randomness and
	/// the shipped locales.
	/// </summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "book3-test-" + Guid.NewGuid().ToString("N"));

		protected GameTest()
		{
			Host.Reset();
			Application.persistentDataPath = saveFolder;
			ProductsManager.CurrentProductId = 2;
			Save.Reload();
			UnityEngine.Random.InitState(1);
			PPTech.Localization.Reset();
			PPTech.Localization.Load();
		}

		public void Dispose()
		{
			Host.Reset();
			Save.Reload();
			if (Directory.Exists(saveFolder))
			{
				Directory.Delete(saveFolder, true);
			}
		}
	}
}
