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
			message.textMesh = message.gameObject.AddComponent<PPTextMesh>();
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

		[Fact]
		public void FirstOpeningTeachesWithTwoMessagesAndBlocksTheHeaderUntilASlotIsTapped()
		{
			var popup = Open(1, "", tutorialDone: false);
			var arrows = popup.tutorialArrows;
			Assert.True(Host.RunUntil(() => popup.isReady));
			Assert.Equal(Localization.GetMessage("Tutorial3.Skills.1"), Made.current.GetComponent<PPTextMesh>().text);
			popup.okButton.UserTap();
			popup.heroButton.UserTap();
			Assert.True(Host.RunUntil(() => arrows[1].gameObject.activeInHierarchy));
			var second = Made.current;
			Assert.Equal(Localization.GetMessage("Tutorial3.Skills.2"), second.GetComponent<PPTextMesh>().text);
			Assert.Same(second.transform, arrows[0].transform.parent);
			var slot = Slots(popup)[0];
			Assert.True(Host.RunUntil(() => slot.button.Tap != null));
			Assert.True(popup);

			slot.button.UserTap();
			Assert.True(Host.RunUntil(() => !second && !arrows[0]));
			Save.Reload();
			Assert.Contains(SkillsPopup.TutorialId, Save.Current.Progress.completedTutorials);
			popup.okButton.UserTap();
			Assert.True(Host.RunUntil(() => !popup));
			Assert.Null(Made.current);
		}

		[Fact]
		public void TheEnabledCourageBranchLosesItsCoversOnce()
		{
			var popup = Open(1, "", "enableCourageBranch");
			Host.RunFrame();
			var slots = Slots(popup);
			Assert.Equal(new[] { "zaglushka", "zaglushka" }, new[] { slots[4].icon.spriteName, slots[5].icon.spriteName });
			Assert.Equal(0f, slots[4].cost.opacity);
			Assert.True(Save.Current.Variables.Data.Bool(SkillsPopup.EnableCourageBranchAnimated));
			Assert.True(Host.RunUntil(() => popup.isReady));
			var cover = slots[4].transform.parent.GetComponentInChildren<Animator>();
			Assert.True(cover);
			Assert.True(Host.RunUntil(() => slots[4].cost.opacity == 1f && slots[5].cost.opacity == 1f));
			Assert.False(cover);
			Assert.Equal(new string[2], new[] { slots[4].icon.spriteName, slots[5].icon.spriteName });
		}

		// States in table order: A acquired, F locked for good, L locked by its variable, + available, - unavailable.
		[Theory]
		[InlineData("", "", "++--LL++")]
		[InlineData("EnduranceGeneral", "", "AF++LL++")]
		[InlineData("EnduranceHealth,EnduranceTough,PowerFury", "enableCourageBranch,enableCourageBranchAnimated", "FAAF++FA")]
		public void SlotsShowTheirStateAndTheirTooltipsTellWhy(string skills, string variables, string states)
		{
			var popup = Open(1, skills, variables);
			Assert.True(Host.RunUntil(() => popup.isReady));
			var slots = Slots(popup);
			for (var i = 0; i < slots.Length; i++)
			{
				var s = slots[i];
				var state = s.isAcquired ? 'A' : s.isFinallyLocked ? 'F' : s.isLocked ? 'L' : s.isAvailable ? '+' : '-';
				Assert.Equal(states[i], state);
				Assert.Equal(state == 'A' ? "frame_gold" : state == 'F' || state == 'L' ? "zaglushka" : null, s.icon.spriteName);
				Assert.Equal(state == '+' ? 1f : 0f, s.cost.opacity);
				Assert.Equal(Tables.Skills[i].Cost.ToString(), s.costText.text);

				s.button.UserTap();
				Host.RunFrame();
				if (state == 'F' || state == 'L')
				{
					Assert.Null(Made.current);
					continue;
				}
				var reason = state == 'A' ? "AlreadyLearned" : state == '-' ? "PreviousRequired" : Tables.Skills[i].Cost > 1 ? "NotEnoughPoints" : null;
				Assert.Equal(reason == null ? "" : Localization.GetMessage("PirateSkills." + reason), TooltipTexts()[3].text);
				Assert.Equal(reason == null ? 1f : 0f, Made.current.GetComponentInChildren<PPSpriteButton>().OpacityController.opacity);
			}
		}

		[Theory]
		[InlineData(0, "", false, false)]
		[InlineData(1, "PowerFury", false, false)]
		[InlineData(1, "", true, false)]
		[InlineData(1, "", false, true)]
		public void NoTutorialWithoutPointsOrAfterSkillsOrWhenDoneOrTurnedOff(int points, string skills, bool done, bool off)
		{
			var popup = Open(points, skills, "", done, off);
			Assert.True(Host.RunUntil(() => popup.isReady));
			Assert.Null(Made.current);
			Assert.True(popup.okButton.ShouldReceiveInput);
		}

		// Anchors lie left/right and below/above the middle by table order.
		[Theory]
		[InlineData(0, null, 1, 20, -250)]
		[InlineData(6, null, -1, -20, -250)]
		[InlineData(7, "tultip_1", -1, -252, -496)]
		public void TooltipsTurnTowardTheMiddle(int slot, string sprite, float scaleX, float contentX, float areaX)
		{
			var popup = Open(5, "");
			Assert.True(Host.RunUntil(() => popup.isReady));
			Slots(popup)[slot].button.UserTap();
			Host.RunFrame();
			var image = Made.current.GetComponent<PPSprite>();
			var area = Made.current.GetComponent<TouchLayerArea>().TouchArea;
			Assert.Equal(sprite, image.spriteName);
			Assert.Equal(new Vector2(scaleX, 1), image.scale);
			Assert.Equal(contentX, Made.current.transform.GetChild(0).localPosition.x);
			Assert.Equal(areaX, area.x);
			Assert.Equal(image.GetSpriteArea(), area);
		}
	}
}
