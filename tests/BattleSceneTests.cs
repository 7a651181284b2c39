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

		[Fact]
		public void Turns_GoByInitiative_AndAVetoedStepStartsOver()
		{
			var set = new DungeonInfo.EnemySet { Creatures = new[] { "Ghost", "Shipboy" }, Counts = new[] { 1, 3 } };
			DungeonSession.dungeon = new DungeonInfo { EnemySets = new[] { set } };
			DungeonSession.setIndex = 0;
			Save.Current.Player.AddCreatures(CreatureMetadata.Find("Archer"), 2);
			var tiles = new[] { host.Tile(-100), host.Tile(100), host.Tile(200) };
			var free = host.Tile(-200);
			var recorder = scene.gameObject.AddComponent<Recorder>();
			scene.tutorial = recorder;
			Host.RunFrame();
			Assert.Null(DungeonSession.dungeon);
			Assert.Equal(new[] { "archer", "ghost", "shipboy" }, tiles.Select(tile => tile.creature.creature.metadata.className));
			Assert.Equal(3, tiles[2].creature.count);

			scene.TapTile(free);
			Host.RunFrame();
			Assert.Equal(tiles[0], scene.currentStack.tile);
			scene.TapTile(free);
			Host.RunFrame();
			Assert.Equal(free, scene.currentStack.tile);
			Assert.Null(tiles[0].creature);
			scene.TapTile(tiles[1]);
			Host.RunFrame();
			Assert.Equal("ghost.SelectStart ghost.SelectEnd archer.SelectStart archer.SelectEnd archer.SelectStart archer.SelectEnd archer.SelectStart archer.SelectEnd " +
				"shipboy.SelectStart shipboy.SelectEnd ghost.SelectStart ghost.SelectEnd archer.SelectStart ", recorder.log);
		}

		[Fact]
		public void Attacks_TakeHitPointsUntilTheStackDies_AndCourageGrowsEachUserTurn()
		{
			Save.Current.Player.AddCreatures(CreatureMetadata.Find("Archer"), 2);
			var shipboys = host.Stack("Shipboy", 3, host.Tile(100));
			host.Tile(-100);
			Host.RunFrame();
			Assert.Equal(4, scene.userPlayer.courage);
			scene.TapTile(shipboys.tile);
			Host.RunFrame();
			var lost = 24 - (shipboys.count - 1) * 8 - shipboys.hitPoints;
			Assert.InRange(lost, 2 * 2, 2 * 5);
			Assert.InRange(shipboys.hitPoints, 1, 8);
			Assert.Equal(5, scene.userPlayer.courage);

			scene.userPlayer.courage = scene.userPlayer.maxCourage;
			var tile = shipboys.tile;
			Host.RunUntil(() => { scene.TapTile(tile); return shipboys.isDead; });
			Assert.Null(tile.creature);
			Assert.Empty(scene.cpuPlayer.aliveArmy);
			Assert.Equal(20, scene.userPlayer.courage);
			Assert.True(BattleResult.win);
		}

		[Fact]
		public void Exit_LosesTheBattle_ChangesGoldAndReturnsToThePreviousScene()
		{
			SceneManager.Register("worldmap", () => { });
			BattleScene.previousScene = "worldmap";
			var script = scene.gameObject.AddComponent<GoldScript>();
			scene.script = script;
			host.Stack("Pirate", 1, host.Tile(-100));
			host.Stack("Ghost", 1, host.Tile(100));
			Host.RunFrame();
			scene.exitButton.UserTap();
			var popup = (AlertPopup)scene.GetComponentInChildren<AlertPopup>();
			Assert.Equal(Localization.GetMessage("Battle.Lose"), popup.textMesh.text);
			Assert.Equal("lose", script.end);
			Assert.False(BattleResult.win);
			Assert.Equal(100 + 30 - 5, Save.Current.Player.Gold);
			Host.RunUntil(() => popup.isReady);
			popup.okButton.UserTap();
			Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "worldmap"));
		}

		private class GoldScript : BattleSceneScript
		{
			public string end;

			protected override IEnumerator OnConfigureBattleResult()
			{
				BattleResult.goldPlus = 30;
				BattleResult.goldMinus = 5;
				return null;
			}

			protected override IEnumerator OnLose()
			{
				end = "lose";
				return null;
			}
		}

		// Logs each phase with the current stack; vetoes the first move.
		private class Recorder : BattleTutorialLogic
		{
			public string log = "";
			private bool vetoed;

			public override IEnumerator<BattleTutorialState> Logic()
			{
				yield return new State { owner = this };
			}

			private class State : BattleTutorialState
			{
				public Recorder owner;

				public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
				{
					owner.log += scene.currentStack.creature.metadata.className + "." + phase + " ";
					if (phase == BattleTutorialPhase.SelectEnd && scene.playerAction == BattleScenePlayerAction.Move && !owner.vetoed)
					{
						owner.vetoed = true;
						scene.playerAction = BattleScenePlayerAction.None;
					}
					done = false;
					return false;
				}
			}
		}
	}
}
