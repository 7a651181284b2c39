/*
 * Sets Book3 as the current product and, before the base loader starts, hooks locale loading so
 * that only the languages listed in allowedLanguages remain.
 */
using Braveland.GameData;
using PPTech;
using UnityEngine;

namespace Braveland.Book3
{
    public class LoaderBookScreen : global::LoaderBookScreen
    {
        public SystemLanguage[] allowedLanguages;

        protected override void Awake()
        {
            ProductsManager.CurrentProductId = ProductsManager.Book3ProductId;
            Localization.LoadLanguages += delegate(object sender, LoadLocalesEventArgs e)
            {
                // The keys are copied to a list first, so entries can be removed from locales
                // while looping.
                var keys = new System.Collections.Generic.List<SystemLanguage>(e.locales.Keys);
                for (int i = 0; i < keys.Count; i++)
                {
                    // An empty allowedLanguages list removes every locale.
                    if (System.Array.IndexOf(allowedLanguages, keys[i]) < 0)
                    {
                        e.locales.Remove(keys[i]);
                    }
                }
            };
            // Runs last, after the product id and the locale filter are in place.
            base.Awake();
        }
    }
}
