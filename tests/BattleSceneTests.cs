using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Braveland.Book3;
using Braveland.GameData;
using PPTech;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Braveland.Tests
{
	public class BattleSceneTests : GameTest
	{
		// Made after GameTest has reset the engine.
		private readonly BattleHost host;

		public BattleSceneTests()
		{
			host = new BattleHost();
		}

		private BattleScene scene
		{
			get { return host.scene; }
		}

		// Taps through that many chat lines, as "face:text ...".
		private string Talk(int lines)
		{
			var said = "";
			for (var i = 0; i < lines; i++)
			{
				Host.RunUntil(() => host.chat != null);
				said += host.chat.face + ":" + host.chat.text + " ";
				host.chat.tapButton.UserTap();
				Host.RunFrame();
			}
			return said;
		}

		private static string Lines(string part, int first, params string[] faces)
		{
			return string.Concat(faces.Select((face, i) => face + ":" + Localization.GetMessage("B3Chat.Mission_H0_1." + part + "." + (first + i)) + " "));
		}

		[Fact]
		public void Mission_H0_1_ShowsItsEnemiesAndGoesOnToTheComics()
		{
			SceneManager.Register("b3_comics_start_explode", () => { });
			BattleScene.missionNode = "node";
			var right = host.Tile(100);
			host.Stack("Pirate", 5, host.Tile(-100));
			var mission = scene.gameObject.AddComponent<Mission_H0_1>();
			scene.script = mission;
			mission.spawn = new[] { new Mission_H0_1_Spawn { creature = host.Prototype("Ghost"), count = 1, tile = right } };
			mission.spawnAnimation = scene.gameObject.AddComponent<AnimationChain>();
			mission.spawnAnimation.duration = 1f;
			mission.spawnLightnings = scene.gameObject.AddComponent<Mission_H0_1_Lightnings>();
			PPTextureManager.current.isLoading = true;

			var show = Talk(2);
			Assert.False(scene.exitButton.IsEnabled);
			Assert.Null(BattleScene.missionNode);
			var ghost = right.creature;
			Assert.Equal(new[] { right }, mission.spawnLightnings.targets);
			Host.RunUntil(() => false, 60);
			Assert.Equal(0f, ghost.creature.sprite.opacity);
			PPTextureManager.current.isLoading = false;
			show += Talk(4);
			Assert.Equal(1f, ghost.creature.sprite.opacity);
			Assert.Equal(Lines("Show", 1, "face_shipboy", "face_ghost") + Lines("Show", 3, "face_captain_01", "face_captain_01", "face_hero_captain", "face_captain_01"), show);

			// The ghost (initiative 8) hits first; the user's pirates strike back until it falls.
			Host.RunUntil(() => { scene.TapTile(right); return ghost.isDead; });
			Assert.Equal(Lines("Win", 1, "face_captain_01", "face_ghost", "face_shipboy", "face_captain_01", "face_shipboy"), Talk(5));
			Assert.Equal("b3_comics_start_explode", SceneManager.GetActiveScene().name);
			Assert.True(BattleResult.win);
			Assert.Equal(100, Save.Current.Player.Gold);
		}

		[Fact]
		public void SpellsPopup_OffersTheSpellsTheRageAllowsAndKeepsTheChosenOne()
		{
			Save.Current.Player.Spells[0] = new PlayerSpell(Spell.Find("CannonShot"));
			Save.Current.Player.Spells[1] = new PlayerSpell(Spell.Find("Rum"));
			var ghost = host.Stack("Ghost", 1, host.Tile(100));
			host.Stack("Pirate", 1, host.Tile(-100));
			Host.RunFrame();
			scene.userPlayer.courage = 2;
			scene.rageButton.UserTap();
			var popup = scene.userPlayer.currentSpellsPopup;
			Host.RunUntil(() => popup.isReady);
			Assert.Equal("2/20", BattleHost.Find<TextMesh>(popup, "Rage").text);
			Assert.Equal("lightning", BattleHost.Find<PPSprite>(popup, "Locked(Clone)").transform.parent.name);
			var slots = popup.GetComponentsInChildren<PirateSpellsPopupSpell>();
			var cannon = slots.Single(slot => slot.transform.parent.name == "cannonshot");
			var rum = slots.Single(slot => slot.transform.parent.name == "rum");
			Assert.Equal("4", cannon.cost.text);

			// Above the current rage: the tap does nothing.
			cannon.button.UserTap();
			Host.RunFrame();
			Assert.True(popup.isReady);
			Assert.Null(popup.selectedSpell);

			cannon.helpButton.UserTap();
			var info = (AlertPopup)scene.GetComponentInChildren<AlertPopup>();
			Assert.Equal("Cannon shot", info.titleMesh.text);
			Host.RunUntil(() => info.isReady);
			Assert.False(popup.isReady);
			info.okButton.UserTap();
			Assert.True(Host.RunUntil(() => popup.isReady));

			Assert.True(popup.GetSpellPosition(rum.spell, out var position));
			Assert.Equal(rum.transform.parent.position, position);
			rum.button.UserTap();
			Host.RunUntil(() => !popup);
			Assert.Equal("rum", scene.selectedSpell.className);

			// The cast costs 2 and deals no damage; the next turn adds 1.
			scene.TapTile(ghost.tile);
			Host.RunFrame();
			Assert.Equal(1, scene.userPlayer.courage);
			Assert.Equal(25, ghost.hitPoints);

			var closed = false;
			scene.rageButton.UserTap();
			popup = scene.userPlayer.currentSpellsPopup;
			popup.close = p => closed = true;
			Host.RunUntil(() => popup.isReady);
			BattleHost.Find<PPButtonBase>(popup, "Close").UserTap();
			Host.RunUntil(() => !popup);
			Assert.True(closed);
			Assert.Null(scene.selectedSpell);
		}
	}
}
