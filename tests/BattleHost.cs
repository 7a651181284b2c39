using System.Linq;
using Braveland.Book3;
using UnityEngine;

namespace Braveland.Tests
{
	/// <summary>
	/// Builds a battle scene in code as a host does: the scene with its buttons and a spells popup
	/// prototype; tiles and stacks under it (x &lt; 0 is the user's side); prototypes under an
	/// inactive holder. The scene starts at the next frame.
	/// </summary>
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
			slot.opacityController = slot.gameObject.AddComponent<PPOpacityController>();
			slot.cost = Add<TextMesh>(slot.transform, "Cost");
			slot.icon = Add<PPSprite>(slot.transform, "Icon");
			slot.button = Add<PPButtonBase>(slot.transform, "Button");
			slot.helpButton = Add<PPButtonBase>(slot.transform, "Help");
			slot.button.ComponentReference = slot.helpButton.ComponentReference = slot;
			var container = Add<Transform>(popup.transform, "Spells");
			foreach (var name in new[] { "cannonshot", "rum", "lightning" })
			{
				Add<Transform>(container, name, container.childCount * 50f);
			}
			Set(popup, "_spellPrototype", slot);
			Set(popup, "_spellLockedPrototype", Add<PPSprite>(prefabs, "Locked"));
			Set(popup, "_closeButton", Add<PPButtonBase>(popup.transform, "Close"));
			Set(popup, "_spellContainer", container);
			Set(popup, "_rageValue", Add<TextMesh>(popup.transform, "Rage"));
			scene.spellsPopupPrototype = popup;
		}

		public Chat chat
		{
			get { return scene.GetComponentInChildren<Chat>(); }
		}

		public FieldTile Tile(float x)
		{
			return Add<FieldTile>(scene.transform, "Tile" + x, x);
		}

		// A creature prototype made from its data ("Ghost").
		public Creature Prototype(string name)
		{
			return Creature(prefabs, name);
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
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		public static T Find<T>(Component root, string name) where T : Component
		{
			return root.GetComponentsInChildren<T>().First(c => c.name == name);
		}

		// A private serialized field, as a prefab sets it.
		public static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
		}

		private static Creature Creature(Transform parent, string name)
		{
			var creature = Add<Creature>(parent, name);
			creature.metadata = CreatureMetadata.Find(name);
			creature.sprite = creature.gameObject.AddComponent<PPSprite>();
			return creature;
		}
	}
}
