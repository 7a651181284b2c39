/*
 * Tracks the running product and loads scenes. Initialize picks Book 3 only while no product is
 * set, and the save file name includes CurrentProductId.
 */
using UnityEngine.SceneManagement;

namespace Braveland.GameData
{
	public static class ProductsManager
	{
		/// <summary>
		/// The one product this code holds.
		/// </summary>
		public const int Book3ProductId = 2;

		public static int CurrentProductId { get; set; }

		public static void Initialize()
		{
			if (CurrentProductId == 0)
			{
				CurrentProductId = Book3ProductId;
			}
		}

		public static void LoadLevel(string name)
		{
			SceneManager.LoadScene(name);
		}
	}
}
