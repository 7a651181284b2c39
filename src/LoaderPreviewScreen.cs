/*
 * Sets up a Russian-only launch. Awake initializes the products, drops every locale except Russian
 * and selects Russian. Start finishes the main loading, waits one frame and then loads "mainmenu".
 */
using System.Collections;
using System.Collections.Generic;
using Braveland.GameData;
using PPTech;
using UnityEngine;

namespace Braveland.Book3
{
    public class LoaderPreviewScreen : MonoBehaviour
    {		
        private void Awake()
        {
            ProductsManager.Initialize();
			Localization.LoadLanguages += delegate(object sender, LoadLocalesEventArgs e)
			{
				var keys = new System.Collections.Generic.List<UnityEngine.SystemLanguage>(e.locales.Keys);
				for (int i = 0; i < keys.Count; i++)
				{
					if (keys[i] != UnityEngine.SystemLanguage.Russian)
					{
						e.locales.Remove(keys[i]);
					}
				}
			};
			PPTech.Localization.currentLocale = UnityEngine.SystemLanguage.Russian;
        }

        private IEnumerator Start()
        {
            Loader.FinishLoadingMain();
            // One frame passes between finishing the main load and switching levels.
            yield return null;

            ProductsManager.LoadLevel("mainmenu");
        }
    }
}
