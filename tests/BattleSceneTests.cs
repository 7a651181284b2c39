/*
 * Drives a BattleHost scene through frames with Host.RunFrame and Host.RunUntil, tapping buttons
 * and tiles as a user would. The tests check turn order, chats, the spells popup, the exit path,
 * gold and the saved army. Each test finishes its setup (save contents, mission script, dungeon
 * session) before its first RunFrame. Two nested helpers observe the scene: GoldScript sets the
 * battle's gold and notes the loss, while Recorder logs each SelectStart's stack and vetoes one
 * move.
 */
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
		private readonly BattleHost host;
		private readonly BattleScene scene;

		public BattleSceneTests()
		{
			// After GameTest's reset.
			host = new BattleHost();
			scene = host.scene;
		}

		// Taps through the chat lines; the faces shown.
		private string Talk(int lines)
		{
			var faces = "";
			Chat chat = null;
			for (var i = 0; i < lines; i++)
			{
				// The Chat found, or null, decides the wait through Object's conversion to bool,
				// so the wait ends at the first live Chat under the scene.
				Host.RunUntil(() => chat = scene.GetComponentInChildren<Chat>());
				// Each face is followed by a space, so two lines give "a b ", matching the
				// expected strings.
				faces += chat.face + " ";
				chat.tapButton.UserTap();
				Host.RunFrame();
			}
			return faces;
		}

		// Won and lost, the battle ends with the same chat.
		[Theory]
		[InlineData(5, true)]
		[InlineData(1, false)]
		public void Mission_H0_1_RunsItsBattle(int pirates, bool win)
		{
			// The scene the mission loads at its end, registered with an empty loader so the test
			// can check its name.
			SceneManager.Register("b3_comics_start_explode", () => { });
			BattleScene.missionNode = "node";
			var right = host.Tile(100);
			var pirate = host.Stack("Pirate", pirates, host.Tile(-100));
			var mission = scene.gameObject.AddComponent<Mission_H0_1>();
			scene.script = mission;
			// The ghosts number 6 minus the pirates: 5 pirates face 1 ghost for the win, and 1
			// pirate faces 5 ghosts for the loss.
			mission.spawn = new[] { new Mission_H0_1_Spawn { creature = host.Creature(host.prefabs, "Ghost"), count = 6 - pirates, tile = right } };
			mission.spawnAnimation = scene.gameObject.AddComponent<AnimationChain>();
			mission.spawnLightnings = scene.gameObject.AddComponent<Mission_H0_1_Lightnings>();
			// While this is set, the spawned ghost stays at opacity 0. It is cleared only after
			// the wait below.
			PPTextureManager.current.isLoading = true;

			var show = Talk(2);
			Assert.False(scene.exitButton.IsEnabled);
			Assert.Null(BattleScene.missionNode);
			var ghost = right.creature;
			Assert.Equal(new[] { right }, mission.spawnLightnings.targets);
			// A condition that never holds makes the host run up to its limit of 60, giving the
			// ghost time to appear if loading did not hold it back.
			Host.RunUntil(() => false, 60);
			Assert.Equal(0f, ghost.creature.sprite.opacity);
			PPTextureManager.current.isLoading = false;
			show += Talk(4);
			Assert.Equal(1f, ghost.creature.sprite.opacity);
			Assert.Equal("face_shipboy face_ghost face_captain_01 face_captain_01 face_hero_captain face_captain_01 ", show);

			// The ghost (initiative 8) hits first; the pirates strike back until a side falls.
			Host.RunUntil(() => { scene.TapTile(right); return ghost.isDead || pirate.isDead; });
			Assert.Equal("face_captain_01 face_ghost face_shipboy face_captain_01 face_shipboy ", Talk(5));
			Assert.Equal("b3_comics_start_explode", SceneManager.GetActiveScene().name);
			Assert.Equal(win, BattleResult.win);
			// Gold stays at the save's starting 100 both when the battle is won and when it is
			// lost.
			Assert.Equal(100, Save.Current.Player.Gold);
		}

		[Fact]
		public void PirateSpellsPopup_ChoosesASpell()
		{
			var spells = Save.Current.Player.Spells;
			spells[0] = new PlayerSpell(Spell.Find("CannonShot"));
			spells[1] = new PlayerSpell(Spell.Find("Rum"));
			var ghost = host.Stack("Ghost", 1, host.Tile(100));
			host.Stack("Pirate", 1, host.Tile(-100));
			Host.RunFrame();
			scene.userPlayer.courage = 2;
			scene.rageButton.UserTap();
			var popup = scene.userPlayer.currentSpellsPopup;
			Host.RunUntil(() => popup.isReady);
			Assert.Equal("2/20", BattleHost.Find<TextMesh>(popup, "Rage").text);
			// Only two spells are given, so the third place, lightning, gets a clone of the locked
			// prototype.
			Assert.Equal("lightning", BattleHost.Find<PPSprite>(popup, "Locked(Clone)").transform.parent.name);
			var slots = popup.GetComponentsInChildren<PirateSpellsPopupSpell>();
			var cannon = slots[0];
			var rum = slots[1];

			// Above the current rage: the tap does nothing.
			cannon.button.UserTap();
			Host.RunFrame();
			Assert.True(popup.isReady);
			Assert.Null(popup.selectedSpell);

			cannon.helpButton.UserTap();
			var info = scene.GetComponentInChildren<AlertPopup>();
			Assert.Equal("Cannon shot", info.titleMesh.text);
			Host.RunUntil(() => info.isReady);
			// While the help alert is open, the spells popup is not ready; it becomes ready again
			// once the alert is dismissed.
			Assert.False(popup.isReady);
			info.okButton.UserTap();
			Host.RunUntil(() => popup.isReady);

			rum.button.UserTap();
			// Choosing a spell closes the popup, and the wait ends when the popup object is
			// destroyed.
			Host.RunUntil(() => !popup);
			Assert.Equal("rum", scene.selectedSpell.className);
			// The cast costs 2 and deals 10; the next turn adds 1.
			scene.TapTile(ghost.tile);
			Host.RunFrame();
			// Courage goes 2 − 2 + 1 = 1, and the ghost's 25 hit points drop by 10 to 15.
			Assert.Equal((1, 15), (scene.userPlayer.courage, ghost.hitPoints));

			var closed = false;
			scene.rageButton.UserTap();
			popup = scene.userPlayer.currentSpellsPopup;
			// The popup's close callback is replaced so the Close button's effect can be observed.
			popup.close = p => closed = true;
			Host.RunUntil(() => popup.isReady);
			BattleHost.Find<PPButtonBase>(popup, "Close").UserTap();
			Assert.True(closed);
		}

		[Fact]
		public void Turns_ByInitiative_VetoRestartsStep_AttacksKill()
		{
			// The enemy side is one ghost and three shipboys, and the user's side is four archers
			// from the save.
			var set = new DungeonInfo.EnemySet { Creatures = new[] { "Ghost", "Shipboy" }, Counts = new[] { 1, 3 } };
			DungeonSession.dungeon = new DungeonInfo { EnemySets = new[] { set } };
			DungeonSession.setIndex = 0;
			Save.Current.Player.AddCreatures(CreatureMetadata.Find("Archer"), 4);
			var tiles = new[] { host.Tile(-100), host.Tile(100), host.Tile(200), host.Tile(-200) };
			var recorder = scene.gameObject.AddComponent<Recorder>();
			scene.tutorial = recorder;
			Host.RunFrame();
			// The scene takes the dungeon's enemy set on its first frame and clears the session.
			Assert.Null(DungeonSession.dungeon);
			Assert.Equal("Archer Ghost Shipboy", string.Join(" ", tiles.Take(3).Select(tile => tile.creature.name)));
			var shipboys = tiles[2].creature;

			// The first move is vetoed at SelectEnd, the second one made; the attack ends the turn.
			for (var i = 0; i < 2; i++)
			{
				scene.TapTile(tiles[3]);
				Host.RunFrame();
				// For i = 0 the vetoed move leaves the archer on tiles[0]; for i = 1 the move is
				// made and it stands on tiles[3].
				Assert.Equal(tiles[3 * i], scene.currentStack.tile);
			}
			scene.TapTile(tiles[2]);
			Host.RunFrame();
			// Each "archer" is one SelectStart: before the vetoed move, before the made move and
			// before the attack. After it come the shipboys, the ghost and the archer's next turn.
			Assert.Equal("ghost archer archer archer shipboy ghost archer ", recorder.log);
			// The three shipboys start at 24 hit points in all (8 each), so the damage is 24 minus
			// what remains. Four archers deal 2 to 5 each, for 8 to 20; for example one dead
			// shipboy and 5 left on the next gives 24 − 8 − 5 = 11.
			Assert.InRange(24 - (shipboys.count - 1) * 8 - shipboys.hitPoints, 4 * 2, 4 * 5);
			// This fits one point added per user turn: a start of 3, plus the archer's two turns
			// so far.
			Assert.Equal(3 + 2, scene.userPlayer.courage);

			scene.userPlayer.courage = 20;
			Host.RunUntil(() => { scene.TapTile(tiles[2]); return shipboys.isDead; });
			Assert.Null(tiles[2].creature);
			Assert.Single(scene.cpuPlayer.aliveArmy);
			// Courage already at 20, the maximum the popup shows, stays there through the further
			// turns.
			Assert.Equal(20, scene.userPlayer.courage);
		}

		[Fact]
		public void Exit_Loses_ChangesGold_ReturnsToPreviousScene()
		{
			SceneManager.Register("worldmap", () => { });
			BattleScene.previousScene = "worldmap";
			var script = scene.gameObject.AddComponent<GoldScript>();
			scene.script = script;
			Save.Current.Player.AddCreatures(CreatureMetadata.Find("Shipboy"), 3);
			Save.Current.Player.AddCreatures(CreatureMetadata.Find("Archer"), 1);
			host.Stack("Pirate", 1, host.Tile(-100));
			host.Stack("Ghost", 1, host.Tile(100));
			host.Tile(-200);
			host.Tile(-300);
			Host.RunFrame();
			// One of the saved shipboys dies, and the archer.
			var army = scene.userPlayer.totalArmy;
			// Going by the saved result, index 1 holds the shipboys and 8 is one shipboy's whole
			// health; index 2 is the archer.
			army[1].Damage(8);
			army[2].Damage(14);
			scene.exitButton.UserTap();
			var popup = scene.GetComponentInChildren<AlertPopup>();
			Assert.Equal(Localization.GetMessage("Battle.Lose"), popup.textMesh.text);
			Assert.True(script.lost);
			Assert.False(BattleResult.win);
			Host.RunUntil(() => popup.isReady);
			popup.okButton.UserTap();
			Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().name == "worldmap"));
			Save.Reload();
			var hero = Save.Current.Player;
			// GoldScript's plus 30 and minus 5 both apply on a loss: 100 + 30 − 5 = 125. Two
			// shipboys are left in the army.
			Assert.Equal((100 + 30 - 5, "shipboy 2"), (hero.Gold, string.Join(" ", hero.AvailableArmy.Select(s => s.Creature.className + " " + s.Count))));
		}

		private class GoldScript : BattleSceneScript
		{
			public bool lost;

			/// <summary>
			/// Returns null: it only sets values and has nothing to wait on.
			/// </summary>
			protected override IEnumerator OnConfigureBattleResult()
			{
				BattleResult.goldPlus = 30;
				BattleResult.goldMinus = 5;
				return null;
			}

			protected override IEnumerator OnLose()
			{
				lost = true;
				return null;
			}
		}

		// Logs the current stack at each SelectStart; vetoes a move at the archer's first step.
		private class Recorder : BattleTutorialLogic
		{
			public string log = "";

			public override IEnumerator<BattleTutorialState> Logic()
			{
				yield return new State { owner = this };
			}

			private class State : BattleTutorialState
			{
				public Recorder owner;

				/// <summary>
				/// Every phase returns false with done false, so this state never ends. The move is
				/// vetoed only while the log is exactly "ghost archer ", and the next SelectStart
				/// adds another "archer ", so the second move passes.
				/// </summary>
				public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
				{
					if (phase == BattleTutorialPhase.SelectStart)
					{
						owner.log += scene.currentStack.creature.metadata.className + " ";
					}
					else if (scene.playerAction == BattleScenePlayerAction.Move && owner.log == "ghost archer ")
					{
						scene.playerAction = BattleScenePlayerAction.None;
					}
					done = false;
					return false;
				}
			}
		}
	}
}
