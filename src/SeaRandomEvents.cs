/*
 * Plays random sea-voyage encounters on a SeaWorldMap as coroutines. FireEvent draws one of four
 * core encounters by weight through FindEvent, optionally excluding the encounter stored last time
 * under a save variable, and returns that encounter's coroutine for the caller to run. Most
 * encounters then call FindEvent again on their own weighted table, whose conditions read save
 * variables and the player's army, and branch on the index drawn. Ship encounters may start a
 * battle through StartRandomBattle. ProcessNotification later takes that battle's result, counts
 * wins and picks the follow-up dialogue. Save variables such as sea_traders_met, sea_battle_count
 * and the artefact flags carry state between these calls.
 */
using System.Collections;
using UnityEngine;
using LitJson;
using RalteNex;
using Braveland.GameData;
using Braveland.Book3.GameData;
using PPTech;
using Player = Braveland.Book3.GameData.Player;
using Progress = Braveland.Book3.GameData.Progress;

namespace Braveland.Book3 {
	public static class SeaRandomEvents {
		/// <summary>
		/// One entry in a weighted table; FindEvent returns the entry's index, so each table's
		/// order must match the branches of the method that draws from it.
		/// </summary>
		private struct Event
		{
			/// <summary>
			/// Relative chance among eligible entries; int.MaxValue makes FindEvent return this
			/// entry at once whenever it is eligible.
			/// </summary>
			public int weight;
			/// <summary>
			/// Null means always eligible; a false result drops the entry from this draw only.
			/// </summary>
			public System.Func<SeaWorldMap, bool> condition;
			/// <summary>
			/// Read only by FireEvent from CoreEvents; the sub-tables leave it null because their
			/// callers branch on the index themselves.
			/// </summary>
			public System.Func<SeaWorldMap, IEnumerator> action;
		}

		/// <summary>
		/// Random.Range with ints excludes its upper bound, so bottle message suffixes run from 0
		/// to 3.
		/// </summary>
		const int BottleMessagesCount = 4;
		/// <summary>
		/// These names are passed to StartRandomBattle to find the g_utility event and matched
		/// again in ProcessNotification, so both uses must agree.
		/// </summary>
		const string TradersBattleEvent = "Traders";
		const string BanditsBattleEvent = "Bandits";
		const string KingdomBattleEvent = "Kingdom";
		const string GhostsBattleEvent = "Ghosts";

		/// <summary>
		/// Indices 0-3 are stored in the caller's save variable. With equal weights each has a 1 in
		/// 4 chance, or 1 in 3 when the previous index is excluded.
		/// </summary>
		static readonly Event[] CoreEvents = {
			new Event { weight = 30, action = OnStranger },
			new Event { weight = 30, action = OnChest },
			new Event { weight = 30, action = OnBottle },
			new Event { weight = 30, action = OnShip }
		};

		/// <summary>
		/// Indices map to OnStranger's branches: 0 artefact, 1 shipboy joins, 2 robbery, 3 peasant
		/// gold. With both conditions true the total is 100, so the artefact comes up 10% of the
		/// time.
		/// </summary>
		static readonly Event[] StrangerEvents = {
			new Event { weight = 10, condition = map => (!Save.Current.Variables.Data.Bool("sea_stranger_artefact_received") && Progress.Current.GetGeneratedItem("sea_stranger")) },
			new Event { weight = 30, condition = map => {
				// Eligible when some Shipboy stack in the available army is below its creature's
				// maxCreatures, so a full stack blocks the recruit branch.
				var player = Player.Current;
				for (int i = 0; i < player.AvailableArmy.Count; ++i) {
					var army = player.AvailableArmy[i];
					if (army.Creature.name == "Shipboy" && army.Count < army.Creature.maxCreatures) {
						return true;
					}
				}
				return false;
			}},
			new Event { weight = 30 },
			new Event { weight = 30 }
		};
		/// <summary>
		/// Indices: 0 gold, 1 empty chest, 2 curse. The total is 110, so gold comes up about 45% of
		/// the time.
		/// </summary>
		static readonly Event[] ChestEvents = {
			new Event { weight = 50 },
			new Event { weight = 30 },
			new Event { weight = 30 }
		};
		/// <summary>
		/// Indices: 0 traders, 1 kingdom, 2 bandits, 3 ghosts. Once five battles have been won,
		/// only traders remain; kingdom also needs at least one earlier trader meeting.
		/// </summary>
		static readonly Event[] ShipEvents = {
			new Event { weight = 60 },
			new Event { weight = 40, condition = map => (Save.Current.Variables.Data.Int("sea_traders_met") > 0 && BattleCondition(map)) },
			new Event { weight = 30, condition = BattleCondition },
			new Event { weight = 40, condition = BattleCondition }
		};
		/// <summary>
		/// Indices: 0 gold gift, 1 assassin battle, 2 old man. OnShip increments sea_traders_met
		/// only after this draw, so the old man needs two earlier meetings and then outweighs the
		/// rest (100 of 190).
		/// </summary>
		static readonly Event[] ShipTradersEvents = {
			new Event { weight = 60 },
			new Event { weight = 30, condition = BattleCondition },
			new Event { weight = 100, condition = map => (Save.Current.Variables.Data.Int("sea_traders_met") >= 2 && !Save.Current.Variables.Data.Bool("sea_oldman_met")) },
		};
		/// <summary>
		/// Indices: 0 nothing, 1 possessed joins, 2 curse, 3 artefact.
		/// </summary>
		static readonly Event[] ShipGhostsEvents = {
			new Event { weight = 30 },
			new Event { weight = int.MaxValue, condition = map => {
				if (Save.Current.Variables.Data.Bool("sea_possessed_joined")) {
					return false;
				}
				var player = Player.Current;
				for (int i = 0; i < player.AvailableArmy.Count; ++i) {
					var army = player.AvailableArmy[i];
					if (army.Creature.name == "Possessed") {
						return true;
					}
				}
				return false;
			}},
			new Event { weight = 30 },
			new Event {
				weight = 20,
				condition = map => (!Save.Current.Variables.Data.Bool("sea_ghosts_artefact_received") && Progress.Current.GetGeneratedItem("sea_ghosts"))
			}
		};

		/// <summary>
		/// Calling with the same variable each time prevents the same core encounter from firing
		/// twice in a row. The achievement report runs on every call, before the draw.
		/// </summary>
		public static IEnumerator FireEvent(SeaWorldMap map, string variable)
		{
			AchievementHelper.ReportSeaEvent();
			// A missing or empty variable gives -1, which matches no index, so nothing is
			// excluded.
			var previous = !string.IsNullOrEmpty(variable) ? Save.Current.Variables.Data.Int(variable, -1) : -1;
			var eventIndex = FindEvent(map, CoreEvents, previous);
			if (!string.IsNullOrEmpty(variable)) {
				// The choice is stored before the action runs, so it counts as the previous result
				// even if the coroutine is never finished.
				Save.Current.Variables.Data[variable] = eventIndex;
			}
			return CoreEvents[eventIndex].action(map);
		}

		/// <summary>
		/// Only wins increment sea_battle_count, the counter that BattleCondition caps. An event
		/// name other than the four battle names yields an empty enumerator, so the caller can
		/// always iterate the result.
		/// </summary>
		public static IEnumerator ProcessNotification(SeaBattleUtilityEvent e, JValue notification)
		{
			if (notification.Bool("win")) {
				// Records the current DungeonSession.setIndex in the event's writable config under
				// lastSetIndex.
				e.configW["lastSetIndex"] = DungeonSession.setIndex;
				Braveland.GameData.Save.Current.Variables.Data["sea_battle_count"] = Braveland.GameData.Save.Current.Variables.Data.Int("sea_battle_count") + 1;
			}

			IEnumerator action = null;
			if (e.name == TradersBattleEvent || e.name == BanditsBattleEvent || e.name == KingdomBattleEvent) {
				action = OnCommonBattle(e.node.map as SeaWorldMap, notification.Bool("win"));
			} else if (e.name == GhostsBattleEvent) {
				action = OnGhostsBattle(e.node.map as SeaWorldMap, notification.Bool("win"));
			}
			return action ?? (new object[0]).GetEnumerator();
		}
		
		/// <summary>
		/// True while fewer than five battles have been won; after the fifth win every battle entry
		/// in ShipEvents and ShipTradersEvents is excluded.
		/// </summary>
		static bool BattleCondition(SeaWorldMap map)
		{
			return Save.Current.Variables.Data.Int("sea_battle_count") < 5;
		}

		/// <summary>
		/// Any answer other than the first one to the opening question ends the encounter before
		/// the stranger table is drawn.
		/// </summary>
		static IEnumerator OnStranger(SeaWorldMap map)
		{
			var chat = map.OpenChat();
			yield return chat.SpeakLeft("face_shipboy", Localization.GetMessage("B3Chat.Stranger.1"));
			yield return chat.Question(Localization.GetMessage("B3Chat.Stranger.2"), Localization.GetMessage("B3Chat.Stranger.3"), Localization.GetMessage("B3Chat.Stranger.4"));

			if (chat.lastAnswer != 0) {
				yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Stranger.5"));
				yield return chat.Close();
				yield break;
			}

			yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Stranger.6"));

			// -1 excludes nothing, so every stranger encounter draws afresh from all eligible
			// entries.
			var i = FindEvent(map, StrangerEvents, -1);
			if (i == 0) {
				yield return chat.SpeakRight("face_neophyte2", Localization.GetMessage("B3Chat.Stranger.7"));
				yield return chat.SpeakRight("face_neophyte2", Localization.GetMessage("B3Chat.Stranger.8"));
				yield return chat.Close();
				yield return map.script.AddItem(Progress.Current.GetGeneratedItem("sea_stranger"), Localization.GetMessage("B3Chat.Stranger.9"));

				// Set after AddItem completes; from then on the artefact entry's condition fails,
				// so it cannot be drawn again.
				Save.Current.Variables.Data["sea_stranger_artefact_received"] = true;
			} else if (i == 1) {
				yield return chat.SpeakRight("face_shipboy", Localization.GetMessage("B3Chat.Stranger.10"));
				yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Stranger.11"));
				yield return chat.Close();
				yield return map.script.JoinCommon("Shipboy", 1, Localization.GetMessage("B3Chat.Stranger.12"));
			} else if (i == 2) {
				var player = Player.Current;
				var gold = player.Gold;
				// Takes at most 300 gold. For example, 120 gold gives stolen = 120 and leaves 0;
				// with 0 gold nothing is taken and no popup is shown.
				var stolen = Mathf.Min(300, gold);

				yield return chat.SpeakRight("face_bandit", Localization.GetMessage("B3Chat.Stranger.13"));
				yield return chat.SpeakLeft("face_shipboy", Localization.GetMessage("B3Chat.Stranger.14"));
				yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Stranger.15"));
				yield return chat.Close();
				player.SetGold(gold - stolen);
				if (stolen > 0) {
					var alert = AlertPopup.Create(20, string.Format(Localization.GetMessage("B3Chat.Stranger.16"), stolen, PPText.Decline(stolen, Localization.GetMessage("B3Chat.Stranger.17"), Localization.GetMessage("B3Chat.Stranger.18"), Localization.GetMessage("B3Chat.Stranger.19"))));
					// AlertPopup is a Unity object, so it tests false once destroyed; the loop
					// waits one frame at a time until the popup is closed.
					while (alert) {
						yield return null;
					}
				}
			} else if (i == 3) {
				yield return chat.SpeakRight("face_peasant_2", Localization.GetMessage("B3Chat.Stranger.20"));
				yield return chat.SpeakRight("face_peasant_2", Localization.GetMessage("B3Chat.Stranger.21"));
				yield return chat.Close();
				// Gold is added before the reward popup, so the balance is already updated while
				// it shows.
				Player.Current.AddGold(50);
				yield return map.ShowReward(Localization.GetMessage("B3Chat.Stranger.22"), map.script.attributeRewardsBundle, "chest");
			}
		}

		static IEnumerator OnChest(SeaWorldMap map)
		{
			var chat = map.OpenChat();
			yield return chat.SpeakLeft("face_shipboy", Localization.GetMessage("B3Chat.Chest.1"));
			yield return chat.Question(Localization.GetMessage("B3Chat.Chest.2"), Localization.GetMessage("B3Chat.Chest.3"), Localization.GetMessage("B3Chat.Chest.4"));
			if (chat.lastAnswer != 0) {
				yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Chest.5"));
				yield return chat.Close();
				yield break;
			}

			yield return chat.SpeakEmpty(Localization.GetMessage("B3Chat.Chest.6"));

			var i = FindEvent(map, ChestEvents, -1);

			// Index 0 adds 70 gold and saves before showing the reward.
			if (i == 0) {
				yield return chat.Close();
				Player.Current.AddGold(70);
				// Stores the save right after changing gold.
				Save.Current.Store();
				yield return map.ShowReward(Localization.GetMessage("B3Chat.Chest.7"), map.script.attributeRewardsBundle, "chest");
			} else if (i == 1) {
				yield return chat.Close();
				var alert = AlertPopup.Create(20, Localization.GetMessage("B3Chat.Chest.8"));
				while (alert) {
					yield return null;
				}
			} else if (i == 2) {
				yield return chat.SpeakLeft("face_pirate", Localization.GetMessage("B3Chat.Chest.9"));
				yield return chat.Close();
				// The curse flag is set and stored before the curse image is shown.
				Player.Current.HasCurse = true;
				Save.Current.Store();
				yield return map.ShowReward(Localization.GetMessage("B3Chat.Chest.10"), map.imagesBundle, "curse");
			}
		}

		static IEnumerator OnBottle(SeaWorldMap map)
		{
			var chat = map.OpenChat();
			yield return chat.SpeakEmpty(Localization.GetMessage("B3Chat.Bottle.1"));
			yield return chat.Close();

			// The message key ends in a random index from 0 to BottleMessagesCount - 1.
			var alert = AlertPopup.Create(20, Localization.GetMessage("PirateRandom.Bottle." + Random.Range(0, BottleMessagesCount)));
			while (alert) {
				yield return null;
			}
		}

		static IEnumerator OnShip(SeaWorldMap map)
		{
			var chat = map.OpenChat();
			yield return chat.SpeakLeft("face_shipboy", Localization.GetMessage("B3Chat.Ship.1"));
			yield return chat.Question(Localization.GetMessage("B3Chat.Ship.2"), Localization.GetMessage("B3Chat.Ship.3"), Localization.GetMessage("B3Chat.Ship.4"));

			// The answer is kept, but the ship is drawn either way. Declining avoids only traders
			// and ghosts; kingdom and bandits still attack with different opening lines.
			bool skip = chat.lastAnswer != 0;

			var i = FindEvent(map, ShipEvents, -1);

			if (skip) {
				if (i == 0 || i == 3) {
					yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Ship.5"));
					yield return chat.Close();
					yield break;
				}
			}

			if (i == 0) {  // Traders
				var traderType = FindEvent(map, ShipTradersEvents, -1);

				// Incremented after the trader draw, so the old man condition sees the count from
				// before this meeting.
				Save.Current.Variables.Data["sea_traders_met"] = Save.Current.Variables.Data.Int("sea_traders_met") + 1;

				if (traderType == 0 || traderType == 1) {
					yield return chat.SpeakLeft("face_pirate", Localization.GetMessage("B3Chat.Ship.6"));
					yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Ship.7"));
					if (traderType == 0) {
						yield return chat.SpeakRight("face_goblin_shop", Localization.GetMessage("B3Chat.Ship.8"));
						yield return chat.Close();

						Player.Current.AddGold(150);

						yield return map.ShowReward(Localization.GetMessage("B3Chat.Ship.9"), map.script.attributeRewardsBundle, "chest");
					} else {
						yield return chat.SpeakRight("face_assasin", Localization.GetMessage("B3Chat.Ship.10"));
						yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Ship.11"));
						yield return chat.Close();

						// Starts the battle and lets this coroutine end; the aftermath arrives
						// through ProcessNotification under the name TradersBattleEvent.
						StartRandomBattle(map, TradersBattleEvent, 5);
					}
				} else if (traderType == 2) {
					Save.Current.Variables.Data["sea_oldman_met"] = true;
					yield return chat.SpeakLeft("face_pirate", Localization.GetMessage("B3Chat.Ship.12"));
					yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Ship.13"));
					yield return chat.SpeakRight("face_librarian", Localization.GetMessage("B3Chat.Ship.14"));
					yield return chat.SpeakRight("face_librarian", Localization.GetMessage("B3Chat.Ship.15"));
					yield return chat.Question(Localization.GetMessage("B3Chat.Ship.16"), Localization.GetMessage("B3Chat.Ship.17"), Localization.GetMessage("B3Chat.Ship.18"), Localization.GetMessage("B3Chat.Ship.19"));
					if (chat.lastAnswer == 0) {
						// SpendGold reports whether 400 gold could be paid; only a true result
						// gives the achievement and the old man's item.
						if (Player.Current.SpendGold(400)) {
							AchievementManager.ReportAchievement("oldman_treasure");
							yield return chat.SpeakRight("face_librarian", Localization.GetMessage("B3Chat.Ship.20"));
							yield return chat.Close();
							yield return map.script.AddItem(Progress.Current.GetGeneratedItem("sea_oldman"), Localization.GetMessage("B3Chat.Ship.21"));
						} else {
							yield return chat.SpeakRight("face_librarian", Localization.GetMessage("B3Chat.Ship.22"));
							yield return chat.Close();
						}
					} else if (chat.lastAnswer == 1) {
						yield return chat.SpeakRight("face_librarian", Localization.GetMessage("B3Chat.Ship.23"));
						yield return chat.Close();
					} else if (chat.lastAnswer == 2) {
						yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Ship.24"));
						yield return chat.SpeakRight("face_librarian", Localization.GetMessage("B3Chat.Ship.25"));
						yield return chat.SpeakEmpty(Localization.GetMessage("B3Chat.Ship.26"));
						yield return chat.SpeakLeft("face_pirate", Localization.GetMessage("B3Chat.Ship.27"));
						yield return chat.Close();
					}
				}
			} else if (i == 1) { // Kingdom
				// Declining changes only the opening line; the kingdom battle follows in both
				// cases.
				if (skip) {
					yield return chat.SpeakLeft("face_pirate", Localization.GetMessage("B3Chat.Ship.28"));
				} else {
					yield return chat.SpeakLeft("face_pirate", Localization.GetMessage("B3Chat.Ship.29"));
					yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Ship.30"));
				}
				yield return chat.SpeakRight("face_knight", Localization.GetMessage("B3Chat.Ship.31"));
				yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Ship.32"));
				yield return chat.Close();

				StartRandomBattle(map, KingdomBattleEvent, 5);
			} else if (i == 2) { // Bandits
				if (skip) {
					yield return chat.SpeakLeft("face_pirate", Localization.GetMessage("B3Chat.Ship.33"));
				} else {
					yield return chat.SpeakLeft("face_pirate", Localization.GetMessage("B3Chat.Ship.34"));
					yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Ship.35"));
				}
				yield return chat.SpeakRight("face_mercenary", Localization.GetMessage("B3Chat.Ship.36"));
				yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Ship.37"));
				yield return chat.Close();

				StartRandomBattle(map, BanditsBattleEvent, 4);
			} else if (i == 3) {  // Ghosts
				yield return chat.SpeakLeft("face_shipboy", Localization.GetMessage("B3Chat.Ship.38"));
				// Only the first answer starts the ghost battle; any other answer closes the chat
				// with no battle.
				yield return chat.Question(Localization.GetMessage("B3Chat.Ship.39"), Localization.GetMessage("B3Chat.Ship.40"), Localization.GetMessage("B3Chat.Ship.41"));
				if (chat.lastAnswer == 0) {
					yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Ship.42"));
					yield return chat.Close();
					StartRandomBattle(map, GhostsBattleEvent, 3);
				} else {
					yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Ship.43"));
					yield return chat.Close();
				}
			}
		}

		/// <summary>
		/// Sets BattleScene's static mission node, event and cleared checkpoint before loading. It
		/// configures the dungeon battle from the config of the g_utility event named eventName, so
		/// that event must exist on the map. Then it loads the b3_sea_random scene.
		/// </summary>
		static void StartRandomBattle(SeaWorldMap map, string eventName, int dungeonIndex)
		{
			BattleScene.missionNode = "g_utility";
			BattleScene.missionEvent = eventName;
			BattleScene.checkpoint = null;

			DungeonBattleEvent.ConfigureDungeonBattle(dungeonIndex, map.FindEvent("g_utility", eventName).config);

			map.LoadBattle("b3_sea_random");
		}

		/// <summary>
		/// Used for traders, bandits and kingdom battles alike; only the lines differ between a win
		/// and a loss.
		/// </summary>
		static IEnumerator OnCommonBattle(SeaWorldMap map, bool win)
		{
			var chat = map.OpenChat();
			if (!win) {
				yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.CommonBattle.1"));
				yield return chat.SpeakLeft("face_pirate", Localization.GetMessage("B3Chat.CommonBattle.2"));
			} else {
				yield return chat.SpeakLeft("face_pirate", Localization.GetMessage("B3Chat.CommonBattle.3"));
				yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.CommonBattle.4"));
			}
			yield return chat.Close();
		}

		static IEnumerator OnGhostsBattle(SeaWorldMap map, bool win)
		{
			var chat = map.OpenChat();
			if (!win) {
				yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.GhostsBattle.1"));
				yield return chat.SpeakLeft("face_pirate", Localization.GetMessage("B3Chat.GhostsBattle.2"));
				yield return chat.Close();
			} else {
				yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.GhostsBattle.3"));
				// The ghost table is drawn only after a win; a loss ends with the two lines above.
				var i = FindEvent(map, ShipGhostsEvents, -1);
				if (i == 0) {
					yield return chat.Close();
					var alert = AlertPopup.Create(20, Localization.GetMessage("B3Chat.GhostsBattle.4"));
					while (alert) {
						yield return null;
					}
				} else if (i == 1) {
					yield return chat.SpeakRight("face_possessed", Localization.GetMessage("B3Chat.GhostsBattle.5"));
					yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.GhostsBattle.6"));
					yield return chat.Close();
					// Set before JoinCommon, so the forced possessed entry cannot be chosen again.
					Save.Current.Variables.Data["sea_possessed_joined"] = true;
					yield return map.script.JoinCommon("Possessed", 1, Localization.GetMessage("B3Chat.GhostsBattle.7"));
				} else if (i == 2) {
					yield return chat.SpeakLeft("face_pirate", Localization.GetMessage("B3Chat.GhostsBattle.8"));
					yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.GhostsBattle.9"));
					yield return chat.Close();
					Player.Current.HasCurse = true;
					Save.Current.Store();
					yield return map.ShowReward(Localization.GetMessage("B3Chat.GhostsBattle.10"), map.imagesBundle, "curse");
				}
 				else if(i==3)
				{
					yield return chat.SpeakLeft("face_pirate", Localization.GetMessage("B3Chat.GhostsBattle.11"));
					yield return chat.Close();
					yield return map.script.AddItem(Progress.Current.GetGeneratedItem("sea_ghosts"), Localization.GetMessage("B3Chat.GhostsBattle.12"));

					// Blocks the artefact entry of ShipGhostsEvents in later draws.
					Save.Current.Variables.Data["sea_ghosts_artefact_received"] = true;

				}
			}
		}

		/// <summary>
		/// Returns an index into events. Each entry gets probability 0 if its index equals
		/// previousResult or its condition fails, otherwise its weight. An eligible int.MaxValue
		/// entry is returned at once.
		/// </summary>
		static int FindEvent(SeaWorldMap map, Event[] events, int previousResult) {
			var probs = new int[events.Length];
			for (int i = 0; i < events.Length; ++i) {
				if (i == previousResult || (events[i].condition != null && !events[i].condition(map))) {
					probs[i] = 0;
				} else {
					if (events[i].weight == int.MaxValue) {
						return i;
					}
					probs[i] = events[i].weight;
				}
			}
			// Each pass evaluates every condition again, so eligibility reflects the current save
			// state.
			var sum = 0;
			for (int i = 0; i < probs.Length; ++i) {
				sum += probs[i];
			}
			// r is drawn from 0 to sum - 1, then walked through the buckets. For ChestEvents (50,
			// 30, 30; sum 110), r = 65 is at least 50, so 15 is left, which is below 30, giving
			// index 1.
			var r = UnityEngine.Random.Range(0, sum);
			for (int i = 0; i < events.Length; ++i) {
				if (r < probs[i]) {
					return i;
				}
				r -= probs[i];
			}

			// Reached only when no bucket holds r, as when every entry is excluded and sum is 0;
			// it logs an error and picks any index uniformly.
			Debug.LogError("bad probs!!!");
			return UnityEngine.Random.Range(0, events.Length);
		}
	}
}
