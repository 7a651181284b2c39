/*
 * Tests the skills popup end to end. Each test builds in code a popup shaped like its prefab, sets
 * the player's points, skills and save variables, and clones the popup. It then steps host frames
 * until the popup is ready. Tooltips, effects and tutorial messages are found through
 * Made.current, because each prototype carries a Made component. Tests tap buttons and check the
 * texts, the saved progress and the slot states, starting from the clean save that GameTest gives
 * them.
 */
using System;
using System.Reflection;
using Braveland.Book3.GameData;
using Braveland.Book3.UI;
using Braveland.GameData;
using PPTech;
using UnityEngine;
using Xunit;
using Player = Braveland.Book3.GameData.Player;

namespace Braveland.Tests
{
	public class SkillsPopupTests : GameTest
	{
		// On prototypes: the last object made of one.
		class Made : SingletonBehaviour<Made>
		{
		}

		// Parts carry an opacity controller.
		static T Add<T>(Component parent, bool active = true, string name = "") where T : Component
		{
			// The object gets its active state before it is parented.
			var g = new GameObject(name);
			g.SetActive(active);
			g.transform.parent = parent ? parent.transform : null;
			g.AddComponent<PPOpacityController>();
			// Checking for an existing component first means Add<Transform> and
			// Add<PPOpacityController> return the component already there instead of adding a
			// second one.
			return g.GetComponent<T>() ?? g.AddComponent<T>();
		}

		static T On<T>(Component c) where T : Component => c.gameObject.AddComponent<T>();

		/// <summary>
		/// "a,,b" gives ["a","b"], and "" gives an empty array, so Open(2, "") adds no skills and
		/// sets no variables.
		/// </summary>
		static string[] List(string s) => s.Split(',', StringSplitOptions.RemoveEmptyEntries);

		// The popup as its prefab is, over a world map; other prefabs in an inactive holder.
		static SkillsPopup Open(int points, string skills, string variables = "")
		{
			// Player and save state must be set before the clone is made, because the popup reads
			// them when it starts.
			Player.Current.AvailableSkillPoints = points;
			Player.Current.Skills.UnionWith(List(skills));
			Array.ForEach(List(variables), v => Save.Current.Variables.Data[v] = true);
			Player.Current.NotifyHero = true;

			// The popup prototype also sits in this holder; only the clone returned at the end is
			// made without a parent.
			var assets = Add<Transform>(null, false);
			var message = Add<BattleTutorialMessage>(assets);
			On<Made>(message);
			message.textMesh = On<PPTextMesh>(message);
			Add<WorldMap>(null).tutorialMessagePrototype = message;
			var hero = Add<Popup>(assets);
			On<Made>(hero);

			var p = Add<SkillsPopup>(assets);
			On<PPTouchLayer>(p);
			var anchors = p.slotsContainer = Add<Transform>(p);
			// There is one anchor per skill, named by its id, in table order.
			foreach (var skill in Tables.Skills)
			{
				// Slot 2 above and right of the middle.
				var side = anchors.childCount == 2 ? 1 : -1;
				// The third anchor (childCount 2) goes to (200, 50) and every other anchor to
				// (-200, -50).
				Add<Transform>(anchors, true, skill.Id).position = new Vector3(side * 200, side * 50, 0);
			}
			Add<Transform>(anchors);
			p.ropesContainer = Add<Transform>(p);
			// Two ropes join anchor 0 to 2 and anchor 1 to 3, so learning slot 0 can burn the rope
			// of its sibling, slot 1.
			for (var i = 0; i < 2; i++)
			{
				var rope = Add<SkillsPopupRope>(p.ropesContainer);
				On<PPSprite>(rope);
				rope.from = anchors.GetChild(i).gameObject;
				rope.to = anchors.GetChild(i + 2).gameObject;
			}
			var slot = p.slotPrototype = Add<SkillsPopupSlot>(p, false);
			slot.icon = On<PPSprite>(slot);
			slot.button = On<PPSpriteButton>(slot);
			slot.button.ComponentReference = slot;
			slot.opacityController = slot.GetComponent<PPOpacityController>();
			slot.cost = Add<PPOpacityController>(slot);
			slot.costText = On<PPTextMesh>(slot.cost);

			var tip = p.tooltipPrototype = Add<SkillTooltip>(p, false);
			On<Made>(tip);
			On<PPSprite>(tip);
			var layer = On<TouchLayerArea>(tip);
			var content = Add<Transform>(tip);
			foreach (var field in "layer content titleText textMesh costText messageText".Split(' '))
			{
				// The fields are private, so reflection sets them. Every name except layer and
				// content gets its own text mesh under content. In tooltip order this makes
				// Text(0) the title, Text(1) the description, Text(2) the cost and Text(3) the
				// message.
				typeof(SkillTooltip).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(tip, field == "layer" ? layer : field == "content" ? content : Add<PPTextMesh>(content));
			}
			tip.button = Add<PPSpriteButton>(content);

			// This prototype is active and named "Effect", so the clone made by learning becomes
			// Made.current and is named "Effect(Clone)".
			p.learnEffectPrototype = Add<Made>(assets, true, "Effect").gameObject;
			p.unlockAnimationPrototype = Add<Animator>(p, false);
			p.unlockAnimationPrototype.transitions = new[] { "Fall>End" };
			p.okButton = Add<PPSpriteButton>(p);
			p.armyButton = Add<PPSpriteButton>(p);
			p.heroButton = Add<PPSpriteButton>(p);
			// The hero popup carries Made, so the first test can find it after the hero button is
			// tapped.
			p.heroButton.ComponentReference = hero;
			p.starsText = Add<PPTextMesh>(p);
			p.tutorialArrows = new[] { Add<PPOpacityController>(p, false) };
			p.burnMaterial = new Material();
			return UnityEngine.Object.Instantiate(p);
		}

		static SkillsPopupSlot[] Ready(SkillsPopup popup)
		{
			Assert.True(Host.RunUntil(() => popup.isReady));
			// The tests index these slots as they index Tables.Skills.
			return popup.GetComponentsInChildren<SkillsPopupSlot>();
		}

		/// <summary>
		/// This throws when the latest Made object has fewer than i + 1 components of type T.
		/// </summary>
		static T Part<T>(int i = 0) => Made.current.GetComponentsInChildren<T>()[i];

		static string Text(int i) => Part<PPTextMesh>(i).text;

		static string Message(string key) => Localization.GetMessage(key);

		[Fact]
		public void FirstVisitAndLearningASkill()
		{
			var popup = Open(2, "");
			var arrow = popup.tutorialArrows[0];
			var slots = Ready(popup);
			// Opening the popup clears the flag that Open set.
			Assert.False(Player.Current.NotifyHero);
			Assert.Equal(Message("Tutorial3.Skills.1"), Text(0));
			popup.okButton.UserTap();
			// After OK, the popup must still exist, and slot 0 must get a tap handler.
			Assert.True(Host.RunUntil(() => slots[0].button.Tap != null) && popup);
			Assert.Equal(Message("Tutorial3.Skills.2"), Text(0));

			slots[0].button.UserTap();
			Host.RunFrame();
			Assert.Equal(Message("PirateSkills.EnduranceGeneral.Title"), Text(0));
			// The description is wrapped at 33 characters.
			Assert.Equal(PPText.Wrap(Message("PirateSkills.EnduranceGeneral.Description"), 33), Text(1));
			Assert.Equal("1", Text(2));
			Part<PPSpriteButton>().UserTap();
			Assert.Equal("Effect(Clone)", Made.current.name);
			// Reloading the save proves that the skill and the finished tutorial were stored, not
			// just held in memory.
			Save.Reload();
			Assert.Contains("EnduranceGeneral", Player.Current.Skills);
			Assert.Contains(SkillsPopup.TutorialId, Save.Current.Progress.completedTutorials);
			// Two points minus the cost of 1 leaves 1.
			Assert.Equal("1", popup.starsText.text);

			// The sibling is locked for good: its rope burns.
			var ropes = popup.ropesContainer.GetComponentsInChildren<PPSprite>();
			// The burning rope holds a material until the burn ends. The tutorial arrow is gone by
			// then.
			Assert.True(ropes[1].material && Host.RunUntil(() => !ropes[1].material) && !arrow);
			Assert.Equal(new[] { 1f, 0f }, new[] { ropes[0].opacity, ropes[1].opacity });

			// The harmless mistake, too few points: the button is hidden and idle. This tooltip faces the middle.
			slots[2].button.UserTap();
			Host.RunFrame();
			Assert.Equal(Message("PirateSkills.NotEnoughPoints"), Text(3));
			var learn = Part<PPSpriteButton>();
			learn.UserTap();
			// The learn button stays hidden, and the tap spends nothing.
			Assert.Equal(0f, learn.OpacityController.opacity);
			Assert.Equal(1, Player.Current.AvailableSkillPoints);
			var image = Part<PPSprite>();
			// Slot 2's anchor is at x = 200, so the sprite is mirrored and its content sits at x =
			// -252.
			Assert.Equal("tultip_1", image.spriteName);
			Assert.Equal(new Vector2(-1, 1), image.scale);
			Assert.Equal(-252, Part<Transform>(1).localPosition.x);
			Assert.Equal(image.GetSpriteArea(), Part<TouchLayerArea>().TouchArea);

			// A touch on the popup's own layer closes the tooltip, which leaves no Made object.
			popup.touchLayer.Feed(PPTouchState.Began);
			Host.RunFrame();
			Assert.Null(Made.current);
			popup.heroButton.UserTap();
			Assert.True(Host.RunUntil(() => !popup) && Made.current.GetComponent<Popup>().isVisible);
		}

		[Fact]
		public void CourageBranchLosesItsCoversOnce()
		{
			// With the tutorial off, no tutorial message becomes Made.current.
			Save.Current.Progress.disableTutorial = true;
			var popup = Open(1, "", "enableCourageBranch");
			var slot = Ready(popup)[4];
			var cover = slot.transform.parent.GetComponentInChildren<Animator>();
			// The cover animator exists and the save records that the branch animation has played.
			Assert.True(cover && Save.Current.Variables.Data.Bool(SkillsPopup.EnableCourageBranchAnimated));
			// The cost badge appears only after the cover is gone.
			Assert.True(Host.RunUntil(() => slot.cost.opacity == 1f) && !cover);
			Assert.Null(slot.icon.spriteName);
			popup.okButton.UserTap();
			Assert.True(Host.RunUntil(() => !popup));
		}

		// A acquired, F locked for good, L locked by its variable, + available, - not yet. No tutorial: no points, or skills.
		[Theory]
		[InlineData(0, "", "", "++--LL++")]
		[InlineData(1, "EnduranceHealth,EnduranceTough,PowerFury", "enableCourageBranch,enableCourageBranchAnimated", "FAAF++FA")]
		public void SlotStatesAndTheirTooltips(int points, string skills, string variables, string states)
		{
			var slots = Ready(Open(points, skills, variables));
			for (var i = 0; i < slots.Length; i++)
			{
				var s = slots[i];
				// The checks run in priority order, so an acquired slot is never reported as
				// locked.
				var state = s.isAcquired ? 'A' : s.isFinallyLocked ? 'F' : s.isLocked ? 'L' : s.isAvailable ? '+' : '-';
				var locked = state == 'F' || state == 'L';
				Assert.Equal(states[i], state);
				Assert.Equal(state == 'A' ? "frame_gold" : locked ? "zaglushka" : null, s.icon.spriteName);
				Assert.Equal(state == '+' ? 1f : 0f, s.cost.opacity);
				Assert.Equal(Tables.Skills[i].Cost.ToString(), s.costText.text);

				s.button.UserTap();
				Host.RunFrame();
				// In the first row, slot 0 is available, but its cost of 1 exceeds 0 points, so it
				// expects NotEnoughPoints. A slot that can be learned expects an empty message.
				var reason = state == 'A' ? "AlreadyLearned" : state == '-' ? "PreviousRequired" : Tables.Skills[i].Cost > points ? "NotEnoughPoints" : null;
				// A locked slot opens no tooltip, so no message is expected.
				Assert.Equal(locked ? null : reason == null ? "" : Message("PirateSkills." + reason), Made.current ? Text(3) : null);
			}
		}
	}
}
