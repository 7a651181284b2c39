/*
 * Drives the sea map's random events and battles as a player would. The constructor registers two
 * scenes. b3_sea is built by BuildMap, which stores the new map in map. b3_sea_random is a bare
 * battle scene with one button in all three roles. Loading b3_sea gives every test a map. Fire
 * reseeds the random generator until FireEvent picks the wanted core event. Play runs a job on the
 * map and answers each chat and alert through Tap, collecting what they show in seen. Wrap sets
 * done when the job ends, so Tap stops only once the screen is empty.
 */
using System.Collections;
using System.Collections.Generic;
using Braveland.Book3;
using Braveland.Book3.GameData;
using Braveland.GameData;
using LitJson;
using PPTech;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Player = Braveland.Book3.GameData.Player;
using Progress = Braveland.Book3.GameData.Progress;

namespace Braveland.Tests
{
	public class SeaEventsTests : GameTest
	{
		SeaWorldMap map;
		readonly List<string> seen = new List<string>();
		bool done;

		/// <summary>
		/// The live variables object: writing to it changes the current save directly.
		/// </summary>
		static JObject Vars => Save.Current.Variables.Data;

		static Player Hero => Player.Current;

		static string M(string key) => Localization.GetMessage(key);

		public SeaEventsTests()
		{
			// These statics outlive a test, so they are cleared before the map loads; otherwise
			// that load could see a battle left over from another test.
			BattleScene.missionNode = BattleScene.missionEvent = null;
			AchievementManager.reported.Clear();
			SceneManager.Register("b3_sea", BuildMap);
			SceneManager.Register("b3_sea_random", () =>
			{
				var battle = new GameObject("Battle").AddComponent<BattleScene>();
				battle.exitButton = battle.specialButton = battle.rageButton = battle.gameObject.AddComponent<PPButtonBase>();
			});
			SceneManager.LoadScene("b3_sea");
		}

		[Fact]
		public void FireEvent_PlaysAnotherEncounterAndSavesIt()
		{
			// With 0 saved, the pick must be another event. After the reload the hero has 170
			// gold, up from 100, and the pick is saved as 1.
			Vars["sea"] = 0;
			Random.InitState(1);
			var shown = Play(SeaRandomEvents.FireEvent(map, "sea"), 0);
			Assert.Equal(new[] { "sea_event" }, AchievementManager.reported);
			Assert.Equal(M("B3Chat.Chest.7") + "|chest", shown[^1]);
			Save.Reload();
			Assert.Equal(170, Hero.Gold);
			Assert.Equal(1, Vars.Int("sea"));
		}

		[Fact]
		public void ShipBattle_RunsTheBattleAndBringsItsEndBack()
		{
			map.FindEvent("g_utility", "Kingdom").configW["lastSetIndex"] = 0;
			Vars["sea_traders_met"] = 1;
			var seed = 6006;
			// The search starts at seed 6006, and the first question is answered with 1.
			var shown = Play(Fire(3, ref seed), 1);
			// Declined, the kingdom's ship (met once traders were) attacks anyway.
			Assert.Equal(M("B3Chat.Ship.28"), shown[2]);
			Assert.Equal("b3_sea_random", SceneManager.GetActiveScene().name);
			Assert.Equal(("g_utility", "Kingdom", (string)null), (BattleScene.missionNode, BattleScene.missionEvent, BattleScene.checkpoint));
			// Dungeon 5, set 1: the set differs from the last one, 0.
			Assert.Same(Tables.Dungeons[5], DungeonSession.dungeon);
			Assert.Equal(1, DungeonSession.setIndex);
			// The battle (no field: lost at once) ends back on the map with its closing chat.
			Host.RunFrame();
			Tap();
			Assert.Equal(M("Battle.Lose"), shown[^1]);
			// map is a destroyed object, which tests false, until BuildMap runs again on the
			// return to b3_sea.
			Host.RunUntil(() => map);
			Assert.Equal(new[] { M("B3Chat.CommonBattle.1"), M("B3Chat.CommonBattle.2") }, Play(null));
			Assert.Equal(0, Vars.Int("sea_battle_count"));
			// A loss adds no battle and keeps the last set at 0; the win test below records the
			// new set.
			Assert.Equal(0, map.FindEvent("g_utility", "Kingdom").config.Int("lastSetIndex"));
		}

		[Fact]
		public void ConfigureDungeonBattle_AvoidsTheLastSetWhenAnotherExists()
		{
			var config = new JObject();
			config["lastSetIndex"] = 1;
			for (var i = 0; i < 20; i++)
			{
				DungeonBattleEvent.ConfigureDungeonBattle(3, config);
				Assert.Equal(0, DungeonSession.setIndex);
			}
			config["lastSetIndex"] = 0;
			DungeonBattleEvent.ConfigureDungeonBattle(0, config);
			Assert.Equal(0, DungeonSession.setIndex);
			DungeonSession.dungeon = null;
		}

		[Fact]
		public void MapBackFromBattle_HandsTheWinToItsEvent()
		{
			// Simulates coming back from a won Kingdom battle on set 1.
			BattleScene.missionNode = "g_utility";
			BattleScene.missionEvent = "Kingdom";
			BattleResult.win = true;
			DungeonSession.setIndex = 1;
			SceneManager.LoadScene("b3_sea");
			var shown = Play(null);
			Assert.Equal(new[] { M("B3Chat.CommonBattle.3"), M("B3Chat.CommonBattle.4") }, shown);
			Assert.Equal(1, Vars.Int("sea_battle_count"));
			Assert.Equal(1, map.FindEvent("g_utility", "Kingdom").config.Int("lastSetIndex"));
			Assert.Null(BattleScene.missionNode);
		}

		[Fact]
		public void WonGhostBattles_PossessedJoinsFirstAndOnceArtefactOnce()
		{
			Hero.AddCreatures(CreatureMetadata.Find("Possessed"), 1);
			var ghosts = (SeaBattleUtilityEvent)map.FindEvent("g_utility", "Ghosts");
			var lines = new List<string>();
			for (var i = 0; i < 12; i++)
			{
				lines.AddRange(Play(SeaRandomEvents.ProcessNotification(ghosts, JValue.Parse("{\"win\":true}"))));
			}
			// The first win adds the Possessed line as the second line shown, and only once,
			// taking the army's Possessed to 2.
			Assert.Equal(M("B3Chat.GhostsBattle.5"), lines[1]);
			Assert.Single(lines, M("B3Chat.GhostsBattle.5"));
			Assert.Equal(2, Hero.AvailableArmy[0].Count);
			Assert.Single(lines, M("B3Chat.GhostsBattle.11"));
			Assert.Contains(Progress.Current.GetGeneratedItem("sea_ghosts"), Hero.Items);
			Assert.True(Hero.HasCurse);
			Assert.Equal(12, Vars.Int("sea_battle_count"));
		}

		[Fact]
		public void FireEvent_NeverRepeatsTheSavedPick()
		{
			var counts = new int[4];
			for (var i = 0; i < 400; i++)
			{
				// Reads -1 when nothing is saved yet. Each of the 400 picks differs from the one
				// before, and each of the four events falls between 70 and 130, around the even
				// 100.
				var previous = Vars.Int("sea", -1);
				SeaRandomEvents.FireEvent(map, "sea");
				Assert.NotEqual(previous, Vars.Int("sea"));
				counts[Vars.Int("sea")]++;
			}
			Assert.All(counts, count => Assert.InRange(count, 70, 130));
			// With an empty variable name nothing is stored, so sea stays the only variable.
			SeaRandomEvents.FireEvent(map, "");
			Assert.Single(Vars);
		}

		[Fact]
		public void Stranger_ArtefactOnceRecruitBelowTheCap()
		{
			// 19 shipboys, so one recruit reaches 20.
			Hero.AddCreatures(CreatureMetadata.Find("Shipboy"), 19);
			var seed = 0;
			var lines = new List<string>();
			for (var i = 0; i < 20; i++)
			{
				// The ref seed carries on from the last match, so each round finds a new seed.
				lines.AddRange(Play(Fire(0, ref seed), 0));
			}
			Assert.Single(lines, M("B3Chat.Stranger.7"));
			Assert.Contains(Progress.Current.GetGeneratedItem("sea_stranger"), Hero.Items);
			Assert.Single(lines, M("B3Chat.Stranger.10"));
			Assert.Equal(20, Hero.AvailableArmy[0].Count);
		}

		[Fact]
		public void Stranger_TheftTakesWhatThereIsUpTo300()
		{
			foreach (var gold in new[] { 500, 120, 0 })
			{
				Hero.SetGold(gold);
				var seed = 1000;
				var shown = Play(Fire(0, ref seed), 0);
				// Gold 500 leaves 200, 120 leaves 0, 0 stays 0. The message shows the amount
				// taken, up to 300, or the empty-pocket line when there was nothing.
				Assert.Equal(System.Math.Max(0, gold - 300), Hero.Gold);
				Assert.Equal(gold > 0 ? string.Format(M("B3Chat.Stranger.16"), System.Math.Min(300, gold), M("B3Chat.Stranger.19")) : M("B3Chat.Stranger.15"), shown[^1]);
			}
		}

		[Fact]
		public void ChestAndBottle_ShowEachOutcome()
		{
			var seed = 0;
			var lines = new List<string>();
			for (var i = 0; i < 30; i++)
			{
				lines.AddRange(Play(Fire(1, ref seed), 0));
				// The bottle asks nothing, so Play passes no answers.
				lines.AddRange(Play(Fire(2, ref seed)));
			}
			// Gold, an empty chest and a curse; the bottle's four messages.
			Assert.Subset(new HashSet<string>(lines), new HashSet<string> { M("B3Chat.Chest.7") + "|chest", M("B3Chat.Chest.8"), M("B3Chat.Chest.10") + "|curse",
				M("PirateRandom.Bottle.0"), M("PirateRandom.Bottle.1"), M("PirateRandom.Bottle.2"), M("PirateRandom.Bottle.3") });
			// After the reload the curse from the chest remains. Answering the chest with 1 then
			// shows Chest.5 and leaves the gold unchanged.
			Save.Reload();
			Assert.True(Hero.HasCurse);
			var gold = Hero.Gold;
			Assert.Equal(M("B3Chat.Chest.5"), Play(Fire(1, ref seed), 1)[^1]);
			Assert.Equal(gold, Hero.Gold);
		}

		[Fact]
		public void Ship_NoBattleFromFiveWinsOldManFromThirdMeetingOnce()
		{
			Vars["sea_battle_count"] = 5;
			var seed = 0;
			var lines = new List<string>();
			for (var i = 0; i < 12; i++)
			{
				// Answers 0 then 1. From five wins no battle starts, so the scene stays b3_sea.
				lines.AddRange(Play(Fire(3, ref seed), 0, 1));
			}
			Assert.Equal("b3_sea", SceneManager.GetActiveScene().name);
			Assert.Equal(12, Vars.Int("sea_traders_met"));
			Assert.Single(lines, M("B3Chat.Ship.14"));
			// The old man comes once, after the Ship.6 line has been shown at least twice.
			Assert.True(lines.GetRange(0, lines.IndexOf(M("B3Chat.Ship.14"))).FindAll(l => l == M("B3Chat.Ship.6")).Count >= 2);
		}

		[Fact]
		public void OldMan_SellsHisItemFor400()
		{
			Vars["sea_battle_count"] = 5;
			foreach (var gold in new[] { 399, 400 })
			{
				// Reset each round so the old man meets the hero again on seed 4.
				Vars["sea_traders_met"] = 2;
				Vars.Remove("sea_oldman_met");
				Hero.SetGold(gold);
				var seed = 4;
				var shown = Play(Fire(3, ref seed), 0, 0);
				Assert.Contains(M(gold < 400 ? "B3Chat.Ship.22" : "B3Chat.Ship.20"), shown);
				// 399 is refused (Ship.22) and kept; 400 buys (Ship.20) and leaves 0.
				Assert.Equal(gold % 400, Hero.Gold);
			}
			Assert.Contains(Progress.Current.GetGeneratedItem("sea_oldman"), Hero.Items);
			Assert.Equal(new[] { "sea_event", "sea_event", "oldman_treasure" }, AchievementManager.reported.GetRange(AchievementManager.reported.Count - 3, 3));
		}

		// The host's sea map: the map with its script and the g_utility battle events.
		void BuildMap()
		{
			map = new GameObject("Map").AddComponent<SeaWorldMap>();
			map.script = map.gameObject.AddComponent<WorldMapScript>();
			// One node named g_utility holding the four battle events that FindEvent looks up by
			// name.
			var node = new GameObject("g_utility").AddComponent<WorldMapNode>();
			node.transform.parent = map.transform;
			node.map = map;
			foreach (var name in new[] { "Traders", "Bandits", "Kingdom", "Ghosts" })
			{
				var e = new GameObject(name).AddComponent<SeaBattleUtilityEvent>();
				e.transform.parent = node.transform;
				e.node = node;
			}
		}

		// A seed from `seed` on whose roll FireEvent picks core event `core`; returns its job.
		IEnumerator Fire(int core, ref int seed)
		{
			while (true)
			{
				// Removing v means no earlier pick is avoided, so the seed alone decides. The
				// post-increment leaves seed one past the matching one. If core is never picked,
				// the loop does not end.
				Vars.Remove("v");
				Random.InitState(seed++);
				var job = SeaRandomEvents.FireEvent(map, "v");
				if (Vars.Int("v") == core)
				{
					return job;
				}
			}
		}

		// Runs the job as a user would: reads each chat line and popup, taps on, answering the
		// questions in order (then 0); returns what was shown.
		List<string> Play(IEnumerator job, params int[] answers)
		{
			// Play returns the shared seen list, so later Tap calls keep adding to it, as
			// ShipBattle relies on; callers that keep lines copy them.
			seen.Clear();
			done = false;
			map.StartCoroutine(Wrap(job));
			Tap(answers);
			return seen;
		}

		void Tap(params int[] answers)
		{
			var next = 0;
			// Each frame, for up to 2000 frames: a chat is recorded and answered with the next
			// answer, or 0 when answers run out, or tapped on; a ready alert is recorded as its
			// text plus "|" and its sprite name, then dismissed.
			Assert.True(Host.RunUntil(() =>
			{
				var chat = Object.FindObjectOfType<Chat>();
				var alert = Object.FindObjectOfType<AlertPopup>();
				if (chat)
				{
					seen.Add(chat.text);
					if (chat.answerButtons != null)
					{
						chat.answerButtons[next < answers.Length ? answers[next++] : 0].UserTap();
					}
					else
					{
						chat.tapButton.UserTap();
					}
				}
				else if (alert && alert.isReady)
				{
					seen.Add(alert.textMesh.text + (alert.image ? "|" + alert.image.spriteName : ""));
					alert.okButton.UserTap();
				}
				return done && !chat && !alert;
			}, 2000));
		}

		IEnumerator Wrap(IEnumerator job)
		{
			// Yielding the enumerator runs the job as a nested coroutine, so done is set only
			// after it ends; a null job waits one frame.
			yield return job;
			done = true;
		}
	}
}
