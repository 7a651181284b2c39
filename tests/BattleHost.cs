/*
 * Assembles battle scenes for the tests entirely in code through the static Add helper, which
 * makes a named GameObject under a parent at a given local x and returns its existing or new
 * component of the asked type. The constructor wires the scene's three buttons and a spells popup
 * prototype, setting the popup's private fields by reflection. Tile and Stack then place tiles and
 * stacks in the scene, and Creature gives a stack, or the prototypes holder, a creature carrying
 * metadata looked up by name and a sprite. Stack needs an existing tile, since it takes that
 * tile's x.
 */
using System.Linq;
using System.Reflection;
using Braveland.Book3;
using UnityEngine;

namespace Braveland.Tests
{
	// Builds a battle scene in code: buttons, a spells popup prototype, tiles and stacks under the
	// scene (x < 0: the user's side), prototypes under an inactive holder. It starts next frame.
	public class BattleHost
	{
		public readonly BattleScene scene;
		public readonly Transform prefabs;

		public BattleHost()
		{
			scene = new GameObject("Battle").AddComponent<BattleScene>();
			scene.exitButton = Add<PPButtonBase>(scene.transform, "Exit");
			scene.specialButton = Add<PPButtonBase>(scene.transform, "Special");
			scene.rageButton = Add<PPButtonBase>(scene.transform, "Rage");
			prefabs = new GameObject("Prefabs").transform;
			prefabs.gameObject.SetActive(false);

			var popup = Add<PirateSpellsPopup>(prefabs, "SpellsPopup");
			popup.opacityController = popup.gameObject.AddComponent<PPOpacityController>();
			var slot = Add<PirateSpellsPopupSpell>(prefabs, "Slot");
			var go = slot.gameObject;
			slot.opacityController = go.AddComponent<PPOpacityController>();
			slot.cost = go.AddComponent<TextMesh>();
			slot.icon = go.AddComponent<PPSprite>();
			slot.button = go.AddComponent<PPButtonBase>();
			slot.helpButton = go.AddComponent<PPButtonBase>();
			slot.button.ComponentReference = slot.helpButton.ComponentReference = slot;
			var container = Add<Transform>(popup.transform, "Spells");
			foreach (var name in new[] { "cannonshot", "rum", "lightning" })
			{
				// The x is read before Add parents the new child, so cannonshot sits at 0, rum at
				// 50 and lightning at 100.
				Add<Transform>(container, name, container.childCount * 50f);
			}
			// As the popup's prefab sets them.
			void Set(string field, object value) => typeof(PirateSpellsPopup).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(popup, value);
			// If a field is renamed, GetField returns null and the Set call throws, failing every
			// test built on this host.
			Set("_spellPrototype", slot);
			Set("_spellLockedPrototype", Add<PPSprite>(prefabs, "Locked"));
			Set("_closeButton", Add<PPButtonBase>(popup.transform, "Close"));
			Set("_spellContainer", container);
			Set("_rageValue", Add<TextMesh>(popup.transform, "Rage"));
			scene.spellsPopupPrototype = popup;
		}

		public FieldTile Tile(float x)
		{
			// The name carries the x, so Tile(-100) is named "Tile-100".
			return Add<FieldTile>(scene.transform, "Tile" + x, x);
		}

		// A stack placed in the scene before it starts.
		public CreatureStack Stack(string name, int count, FieldTile tile)
		{
			var stack = Add<CreatureStack>(scene.transform, name, tile.transform.position.x);
			stack.creature = Creature(stack.transform, name);
			stack.count = count;
			stack.tile = tile;
			return stack;
		}

		public static T Add<T>(Transform parent, string name, float x = 0f) where T : Component
		{
			var go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.localPosition = new Vector3(x, 0f, 0f);
			// Every new GameObject already has a Transform, so Add<Transform> returns that one
			// rather than adding a second.
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		public static T Find<T>(Component root, string name) where T : Component
		{
			// First throws when no component of type T has that name, which fails the calling
			// test.
			return root.GetComponentsInChildren<T>().First(c => c.name == name);
		}

		// A creature from its data ("Ghost"); a prototype under prefabs.
		public Creature Creature(Transform parent, string name)
		{
			var creature = Add<Creature>(parent, name);
			creature.metadata = CreatureMetadata.Find(name);
			creature.sprite = creature.gameObject.AddComponent<PPSprite>();
			return creature;
		}
	}
}
