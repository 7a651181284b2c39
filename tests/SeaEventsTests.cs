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

namespace Braveland.Tests
{
	public class SeaEventsTests : GameTest
	{
		protected SeaWorldMap map;
		protected readonly List<string> seen = new List<string>();
		bool done;

		protected static JObject Vars => Save.Current.Variables.Data;

		protected static Player Hero => Player.Current;

		protected static string M(string key) => Localization.GetMessage(key);

		public SeaEventsTests()
		{
			BattleScene.missionNode = BattleScene.missionEvent = null;
			AchievementManager.reported.Clear();
			SceneManager.Register("b3_sea", BuildMap);
			SceneManager.Register("b3_sea_random", () => { });
			SceneManager.LoadScene("b3_sea");
		}

		// The host's sea map: the map with its script and the g_utility battle events.
		void BuildMap()
		{
			map = new GameObject("Map").AddComponent<SeaWorldMap>();
			map.script = map.gameObject.AddComponent<WorldMapScript>();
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
		protected IEnumerator Fire(int core, ref int seed)
		{
			while (true)
			{
				Random.InitState(seed++);
				Vars.Remove("v");
				var job = SeaRandomEvents.FireEvent(map, "v");
				if (Vars.Int("v") == core)
				{
					return job;
				}
			}
		}

		// Runs the job as a user would: reads each chat line and popup, taps on, answering the
		// questions in order (then 0); returns what was shown.
		protected List<string> Play(IEnumerator job, params int[] answers)
		{
			seen.Clear();
			done = false;
			map.StartCoroutine(Wrap(job));
			Tap(answers);
			return seen;
		}

		protected void Tap(params int[] answers)
		{
			var next = 0;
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
			yield return job;
			done = true;
		}
	}
}
