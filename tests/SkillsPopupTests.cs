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
		// Put on the prototypes the popup instantiates: the last one made.
		class Made : SingletonBehaviour<Made>
		{
		}

		static Transform Child(string name, Component parent, bool active = true)
		{
			var g = new GameObject(name);
			g.SetActive(active);
			g.transform.parent = parent ? parent.transform : null;
			return g.transform;
		}

		static T Add<T>(string name, Component parent, bool active = true) where T : Component => Child(name, parent, active).gameObject.AddComponent<T>();

		static void Set(object o, string field, object value) => o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);

		// The save as given, then the popup built as its prefab is over a world map; separate prefabs wait under an inactive holder.
		static SkillsPopup Open(int points, string skills, string variables = "", bool tutorialDone = true, bool tutorialOff = false)
		{
			var save = Save.Current;
			Player.Current.AvailableSkillPoints = points;
			Array.ForEach(skills.Split(',', StringSplitOptions.RemoveEmptyEntries), id => Player.Current.Skills.Add(id));
			Array.ForEach(variables.Split(',', StringSplitOptions.RemoveEmptyEntries), v => save.Variables.Data[v] = true);
			if (tutorialDone)
			{
				save.Progress.completedTutorials.Add(SkillsPopup.TutorialId);
			}
			save.Progress.disableTutorial = tutorialOff;
			save.Store();
			Save.Reload();
			Player.Current.NotifyHero = true;

			var assets = Child("Prefabs", null, false);
			var message = Add<BattleTutorialMessage>("Message", assets);
			message.gameObject.AddComponent<Made>();
			message.opacityController = message.gameObject.AddComponent<PPOpacityController>();
			Add<WorldMap>("Map", null).tutorialMessagePrototype = message;
			var hero = Add<Popup>("Hero", assets);
			hero.gameObject.AddComponent<PPOpacityController>();
			hero.gameObject.AddComponent<Made>();

			var p = Add<SkillsPopup>("Skills", assets);
			p.gameObject.AddComponent<PPOpacityController>();
			p.gameObject.AddComponent<PPTouchLayer>();
			p.slotsContainer = Child("Slots", p);
			for (var i = 0; i < Tables.Skills.Length; i++)
			{
				Child(Tables.Skills[i].Id, p.slotsContainer).localPosition = new Vector3(i * 100 - 350, i % 2 * 100 - 50, 0);
			}
			Child("Frame", p.slotsContainer);
			p.ropesContainer = Child("Ropes", p);
			for (var i = 0; i < 2; i++)
			{
				var rope = Add<SkillsPopupRope>("Rope", p.ropesContainer);
				rope.gameObject.AddComponent<PPSprite>();
				rope.from = p.slotsContainer.GetChild(i).gameObject;
				rope.to = p.slotsContainer.GetChild(i + 2).gameObject;
			}

			var slot = p.slotPrototype = Add<SkillsPopupSlot>("Slot", p, false);
			slot.icon = slot.gameObject.AddComponent<PPSprite>();
			slot.button = slot.gameObject.AddComponent<PPSpriteButton>();
			slot.button.ComponentReference = slot;
			slot.opacityController = slot.gameObject.AddComponent<PPOpacityController>();
			slot.cost = Add<PPOpacityController>("Cost", slot);
			slot.costText = slot.cost.gameObject.AddComponent<PPTextMesh>();

			var tip = p.tooltipPrototype = Add<SkillTooltip>("Tooltip", p, false);
			tip.gameObject.AddComponent<Made>();
			tip.gameObject.AddComponent<PPSprite>().size = new Vector2(500, 100);
			tip.gameObject.AddComponent<TouchLayerArea>().TouchArea = new Rect(-250, -50, 500, 100);
			Set(tip, "layer", tip.GetComponent<TouchLayerArea>());
			var content = Child("Content", tip);
			content.localPosition = new Vector3(20, 10, -0.5f);
			Set(tip, "content", content);
			foreach (var field in new[] { "titleText", "textMesh", "costText", "messageText" })
			{
				Set(tip, field, Add<PPTextMesh>(field, content));
			}
			tip.button = Add<PPSpriteButton>("Learn", content);
			tip.button.gameObject.AddComponent<PPOpacityController>();

			p.learnEffectPrototype = Add<Made>("LearnEffect", assets).gameObject;
			p.unlockAnimationPrototype = Add<Animator>("Unlock", p, false);
			p.unlockAnimationPrototype.transitions = new[] { "Fall>End" };
			p.unlockAnimationPrototype.gameObject.AddComponent<PPOpacityController>();
			p.okButton = Add<PPSpriteButton>("OK", p);
			p.armyButton = Add<PPSpriteButton>("Army", p);
			p.heroButton = Add<PPSpriteButton>("Hero", p);
			p.armyButton.ComponentReference = p.heroButton.ComponentReference = hero;
			p.starsText = Add<PPTextMesh>("Stars", p);
			p.tutorialArrows = new[] { Add<PPOpacityController>("Arrow", p, false), Add<PPOpacityController>("Arrow", p, false) };
			p.burnMaterial = new Material();
			return UnityEngine.Object.Instantiate(p);
		}

		static SkillsPopupSlot[] Slots(SkillsPopup popup) => popup.GetComponentsInChildren<SkillsPopupSlot>();

		static PPTextMesh[] TooltipTexts() => Made.current.GetComponentsInChildren<PPTextMesh>();

		[Fact]
		public void LearningASkillSpendsPointsAndBurnsTheRopeOfItsSibling()
		{
			var popup = Open(2, "");
			Assert.True(Host.RunUntil(() => popup.isReady));
			var slots = Slots(popup);
			Assert.Equal(Tables.Skills.Length, slots.Length);
			Assert.Equal("2", popup.starsText.text);
			Assert.False(Player.Current.NotifyHero);

			slots[0].button.UserTap();
			Host.RunFrame();
			var tooltip = Made.current;
			var texts = TooltipTexts();
			Assert.Equal(Localization.GetMessage("PirateSkills.EnduranceGeneral.Title"), texts[0].text);
			Assert.Equal(PPText.Wrap(Localization.GetMessage("PirateSkills.EnduranceGeneral.Description"), 33), texts[1].text);
			Assert.Equal(new[] { "1", "" }, new[] { texts[2].text, texts[3].text });
			tooltip.GetComponentInChildren<PPSpriteButton>().UserTap();
			Assert.False(tooltip);
			Assert.Equal("LearnEffect(Clone)", Made.current.name);
			Assert.Equal(new Vector3(-350, -50, -4), Made.current.transform.position);
			Save.Reload();
			Assert.Contains("EnduranceGeneral", Player.Current.Skills);
			Assert.Equal(1, Player.Current.AvailableSkillPoints);
			Assert.Equal("1", popup.starsText.text);

			// The sibling is locked for good: its rope burns away, the other stays.
			var ropes = popup.ropesContainer.GetComponentsInChildren<PPSprite>();
			Assert.True(slots[1].isFinallyLocked);
			Assert.NotNull(ropes[1].material);
			Host.RunUntil(() => ropes[1].material == null);
			Assert.Equal(new[] { 1f, 0f }, new[] { ropes[0].opacity, ropes[1].opacity });

			// The harmless mistake: a skill dearer than the points left shows why, and its button does nothing.
			slots[2].button.UserTap();
			Host.RunFrame();
			Assert.Equal(Localization.GetMessage("PirateSkills.NotEnoughPoints"), TooltipTexts()[3].text);
			var learn = Made.current.GetComponentInChildren<PPSpriteButton>();
			Assert.Equal(0f, learn.OpacityController.opacity);
			learn.UserTap();
			Assert.Equal(1, Player.Current.AvailableSkillPoints);
			Assert.DoesNotContain("EnduranceTough", Player.Current.Skills);

			popup.touchLayer.Feed(PPTouchState.Began);
			Host.RunFrame();
			Assert.Null(Made.current);

			popup.heroButton.UserTap();
			Assert.True(Host.RunUntil(() => !popup));
			Assert.True(Made.current.GetComponent<Popup>().isVisible);
		}
	}
}
