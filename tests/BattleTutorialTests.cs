/*
 * Plays the four battle tutorials on BattleHost scenes and checks each hint shown: its text,
 * position and flags, and which taps the tutorial lets through. Every hint prototype carries a
 * Shown marker, so Shown.current gives the latest hint. Seen waits for a new one to be ready and
 * records it, Read also taps it away, and At builds the matching expected record from a
 * localization key. The last test feeds BattleTutorial states to ProcessPhase by hand with the
 * scene disabled.
 */
using System.Collections.Generic;
using Braveland.Book3;
using Braveland.GameData;
using PPTech;
using UnityEngine;
using Xunit;
using A = BattleScenePlayerAction;
using P = BattleTutorialPhase;

namespace Braveland.Tests
{
	public class BattleTutorialTests : GameTest
	{
		// On the hint prototypes: the newest hint made.
		class Shown : SingletonBehaviour<Shown>
		{
		}

		class Steps : BattleTutorialLogic
		{
			public IEnumerable<BattleTutorialState> states;

			public override IEnumerator<BattleTutorialState> Logic() => states.GetEnumerator();
		}

		private readonly BattleHost host;
		private readonly BattleScene scene;
		private Shown last;
		private readonly List<string> seen = new List<string>();

		public BattleTutorialTests()
		{
			host = new BattleHost();
			scene = host.scene;
			scene.tutorialMessageWaitPrototype = Hint<BattleTutorialMessageCorner>();
			scene.tutorialMessageArrowPrototype = Hint<BattleTutorialMessageArrow>();
			// All pointed-at things sit at z −10, which is why At appends ",-10". These buttons
			// and the popup give the hint x values 200, 300 and 0 seen in the expected lists.
			scene.specialButton.transform.position = new Vector3(200, 0, -10);
			scene.rageButton.transform.position = new Vector3(300, 0, -10);
			scene.spellsPopupPrototype.transform.position = new Vector3(0, 0, -10);
		}

		private BattleTutorialMessage Hint<T>() where T : BattleTutorialMessageCorner
		{
			var hint = BattleHost.Add<T>(host.prefabs, "Hint");
			hint.gameObject.AddComponent<Shown>();
			hint.gameObject.AddComponent<PPOpacityController>();
			hint.textMesh = hint.gameObject.AddComponent<PPTextMesh>();
			hint.button = hint.gameObject.AddComponent<PPButtonBase>();
			return hint;
		}

		/// <summary>
		/// Sets the scene's tutorial and returns the same new component with its concrete type.
		/// </summary>
		private T Tutorial<T>() where T : BattleTutorialLogic => (T)(scene.tutorial = scene.gameObject.AddComponent<T>());

		// Notes the next hint once up (y is 0); taps it away if asked.
		private void Seen(bool tap = false)
		{
			// The hint must be a different one from the last recorded and ready as a Popup, so a
			// hint still closing is not recorded twice.
			Host.RunUntil(() => Shown.current && Shown.current != last && Shown.current.GetComponent<Popup>().isReady);
			var hint = (last = Shown.current).GetComponent<BattleTutorialMessageCorner>();
			var p = hint.transform.position;
			// Flags follow in the order arrow, right, down, centred; an arrow hint at x 50 reads
			// "text@50,-10 arrow".
			seen.Add(hint.textMesh.text + "@" + p.x + "," + p.z + (hint is BattleTutorialMessageArrow ? " arrow" : "") +
				(hint.right ? " right" : "") + (hint.down ? " down" : "") + (hint.centred ? " centred" : ""));
			if (tap)
			{
				hint.button.UserTap();
				// Waits until the tapped hint has been destroyed.
				Host.RunUntil(() => !hint);
			}
		}

		private void Read(int count = 1)
		{
			for (var i = 0; i < count; i++)
			{
				Seen(true);
			}
		}

		/// <summary>
		/// For example, At("1.4", -50, " arrow") is the "Tutorial3.Mission1.4" message followed by
		/// "@-50,-10 arrow". The flags must be given in Seen's order.
		/// </summary>
		private static string At(string key, float x, string flags = "") => Localization.GetMessage("Tutorial3.Mission" + key) + "@" + x + ",-10" + flags;

		// A tap once the scene waits for one.
		private void Tap(FieldTile tile)
		{
			// The frame before lets the scene reach its wait for a tap, and the frame after lets
			// it act on the tap.
			Host.RunFrame();
			scene.TapTile(tile);
			Host.RunFrame();
		}

		// BattleTutorial1 with its pirates on the left and its ghost on the right.
		private BattleTutorial1 Tutorial1(out CreatureStack pirate, out CreatureStack ghost)
		{
			pirate = host.Stack("Pirate", 5, host.Tile(-100));
			ghost = host.Stack("Ghost", 1, host.Tile(100));
			var t = Tutorial<BattleTutorial1>();
			t.pirate = pirate.creature;
			t.pirateTarget = host.Tile(-50);
			t.ghostTarget = host.Tile(50);
			t.ghost = ghost;
			return t;
		}

		[Fact]
		public void Tutorial1_PlaysTheGhostsTurnThenLeadsThePirate()
		{
			var t = Tutorial1(out var pirate, out var ghost);
			var from = pirate.tile;

			Read(3);
			Seen();
			var arrow = last;
			// Tapping the arrow hint itself does not close it.
			arrow.GetComponent<PPButtonBase>().UserTap();
			Assert.True(arrow.GetComponent<Popup>().isReady);
			// A tile other than the pirate's target is refused, and the pirate stays where it was.
			Tap(host.Tile(-150));
			Assert.Same(from, pirate.tile);
			Tap(t.pirateTarget);
			Assert.Same(t.pirateTarget, pirate.tile);
			Read();
			// The arrow hint is gone once the next hint is read.
			Assert.False(arrow);
			Seen();
			Tap(ghost.tile);
			Read(2);
			// The ghost's second turn was ended for it.
			Assert.Equal(20, pirate.hitPoints);
			Assert.True(Host.RunUntil(() => scene.tutorial == null, 2));
			Assert.Equal(new[] { At("1.1", -100), At("1.2", -100), At("1.3", -50), At("1.4", -50, " arrow"), At("1.5", 50), At("1.6", 50, " arrow"), At("1.7", 50), At("1.8", 50) }, seen);
		}

		// A killed ghost gets no more hints: with another enemy the tutorial ends, alone the battle
		// ends it, closing its arrow.
		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void Tutorial1_EndsOnceTheGhostIsKilled(bool otherEnemy)
		{
			var t = Tutorial1(out var pirate, out var ghost);
			if (otherEnemy)
			{
				host.Stack("Ghost", 1, host.Tile(150));
			}

			Read(3);
			Seen();
			Tap(t.pirateTarget);
			Read();
			Seen();
			var arrow = last;
			ghost.hitPoints = 1;
			Tap(ghost.tile);
			Assert.True(ghost.isDead);
			Assert.True(Host.RunUntil(() => !arrow && scene.tutorial == null));
			// Read(3), Seen, Read and Seen make six hints; the kill adds none.
			Assert.Equal(6, seen.Count);
		}

		[Fact]
		public void Tutorial2_MovesTheNearEnemyThenLetsTheArcherShootOnlyIt()
		{
			host.Stack("Pirate", 3, host.Tile(-150));
			var archer = host.Stack("Archer", 2, host.Tile(-100));
			var close = host.Stack("Ghost", 1, host.Tile(150));
			var far = host.Stack("Possessed", 1, host.Tile(300));
			var t = Tutorial<BattleTutorial2>();
			t.archerType = archer.creature.metadata;
			t.unitClose = close.creature;
			t.unitFar = far.creature;
			t.unitTarget = host.Tile(50);

			Read(4);
			Seen();
			Tap(far.tile);
			// The far enemy keeps its 40 hit points: the shot at it is not let through.
			Assert.Equal(40, far.hitPoints);
			Tap(close.tile);
			Assert.Null(scene.tutorial);
			Assert.Equal(new[] { At("2.1", -100), At("2.2", 300, " right"), At("2.3", 50, " centred"), At("2.4", 50, " centred"), At("2.5", 50, " arrow right") }, seen);
		}

		// The archer from the save carries its data's special: its attack times 3 kills the enemy
		// (3 archers roll 6..15 alone), and the closing hint comes at the archer's next turn.
		[Fact]
		public void Tutorial3_PointsAtTheSpecialButtonThenAtTheEnemy()
		{
			Save.Current.Player.AddCreatures(CreatureMetadata.Find("Archer"), 3);
			var from = host.Tile(-100);
			var enemy = host.Stack("Pirate", 1, host.Tile(100));
			host.Stack("Shipboy", 1, host.Tile(150));
			var t = Tutorial<BattleTutorial3>();
			t.archerType = CreatureMetadata.Find("Archer");
			t.enemy = enemy.creature;

			Host.RunUntil(() => Shown.current);
			var archer = scene.userPlayer.aliveArmy[0];
			// The first hint comes after about one second of scene time.
			Assert.InRange(Time.time, 1f, 1.1f);
			Read();
			Seen();
			// Not exclusive: the archer may move first.
			var empty = host.Tile(-50);
			Tap(empty);
			// The archer's move is let through before the special.
			Assert.Same(empty, archer.tile);
			scene.specialButton.UserTap();
			Seen();
			Assert.NotNull(scene.specialAction);
			Tap(from);
			// While the special is armed, the tap on the archer's old tile is refused.
			Assert.Same(empty, archer.tile);
			// Sixteen hit points are beyond the plain 6..15 of three archers but within 18..45
			// when tripled.
			enemy.hitPoints = 16;
			Tap(enemy.tile);
			Assert.True(enemy.isDead);
			// Using the special clears it.
			Assert.Null(scene.specialAction);
			Read();
			Assert.True(Host.RunUntil(() => scene.tutorial == null, 2));
			Assert.Equal(new[] { At("3.1", 200, " down"), At("3.2", 200, " arrow down"), At("3.3", 100, " arrow right"), At("3.4", 200, " down") }, seen);
		}

		[Fact]
		public void Tutorial4_LeadsThroughTheSpellsPopupToTheCast()
		{
			var cannon = Spell.Find("CannonShot");
			// More than the first turn's courage (3 + 1).
			cannon.cost = 5;
			Save.Current.Player.Spells[0] = new PlayerSpell(cannon);
			Save.Current.Player.Spells[1] = new PlayerSpell(Spell.Find("Rum"));
			var from = host.Tile(-100);
			var pirate = host.Stack("Pirate", 5, from);
			var ghost = host.Stack("Ghost", 9, host.Tile(100));
			var t = Tutorial<BattleTutorial4>();
			t.spell = cannon;
			t.target = ghost.creature;

			Read(4);
			// Too little courage: the turn is the user's.
			Tap(ghost.tile);
			var health = ghost.hitPoints;
			// The pirate's own attack has gone through, so the ghost is below 25.
			Assert.NotEqual(25, health);
			Seen();
			Tap(ghost.tile);
			// While the hint is up, a second tap on the ghost is refused.
			Assert.Equal(health, ghost.hitPoints);
			scene.rageButton.UserTap();
			Read();
			Seen();
			var popup = scene.userPlayer.currentSpellsPopup;
			// Cannon shot, rum.
			var slots = popup.GetComponentsInChildren<PirateSpellsPopupSpell>();
			slots[1].button.UserTap();
			Host.RunFrame();
			// Rum is not the tutorial's spell, so tapping it leaves the popup open and ready.
			Assert.True(popup.isReady);
			slots[0].button.UserTap();
			Seen();
			Tap(host.Tile(-50));
			// With the cannon shot chosen, a move to an empty tile is refused.
			Assert.Same(from, pirate.tile);
			Tap(ghost.tile);
			// The cast takes one ghost's 25.
			Assert.Equal((0, 8, health), (scene.userPlayer.courage, ghost.count, ghost.hitPoints));
			Assert.Null(scene.tutorial);
			Assert.Equal(new[] { At("4.1", 300, " right down"), At("4.2", 300, " right down"), At("4.3", 100, " centred"), At("4.4", 100, " centred"),
				At("4.5", 300, " arrow right down"), At("4.6", 0), At("4.7", 0, " arrow"), At("4.8", 100, " arrow right down") }, seen);
		}

		[Theory, InlineData(0), InlineData(1), InlineData(2), InlineData(3)]
		public void ATutorialWithoutItsPiecesDoesNothing(int number)
		{
			var pirate = host.Stack("Pirate", 5, host.Tile(-100)).creature;
			host.Stack("Ghost", 1, host.Tile(100));
			pirate.specialActions = new[] { new SpecialAction { isLocked = true } };
			// No ghost handed over; no archer; the special locked; a spell the save lacks.
			new System.Action[]
			{
				() => Tutorial<BattleTutorial1>().pirate = pirate,
				() => Tutorial<BattleTutorial2>().archerType = CreatureMetadata.Find("Archer"),
				() => Tutorial<BattleTutorial3>().archerType = pirate.metadata,
				() => Tutorial<BattleTutorial4>().spell = Spell.Find("Rum")
			}[number]();
			Host.RunFrame();
			Assert.Null(scene.tutorial);
			Assert.False(Shown.current);
		}

		[Fact]
		public void StatesSetVetoAndWaitOnThePhasesAsked()
		{
			// The phases are raised by hand here.
			scene.enabled = false;
			var tile = host.Tile(50);
			var steps = Tutorial<Steps>();
			steps.states = new[]
			{
				BattleTutorial.Command(BattleTutorialCommand.Move, tile),
				BattleTutorial.Command(BattleTutorialCommand.EndTurn),
				BattleTutorial.WaitForUser(BattleTutorialCommand.Action, tile, true),
				BattleTutorial.Wait(1f)
			};
			// Sets the action, then gives back both ProcessPhase's result and the action left
			// afterwards, so a veto or an override shows up in the pair.
			System.Func<P, A, (bool, A)> raise = (phase, action) =>
			{
				scene.playerAction = action;
				return (steps.ProcessPhase(scene, phase), scene.playerAction);
			};
			// The second command waits for the next SelectStart.
			Assert.Equal((false, A.Move), raise(P.SelectStart, A.None));
			Assert.Equal((false, A.EndTurn), raise(P.SelectStart, A.None));
			// The action is refused while the scene's action tile is not the one asked for.
			Assert.Equal((false, A.None), raise(P.SelectEnd, A.Action));
			scene.actionTile = tile;
			// Once the action tile matches, the action is let through.
			Assert.Equal((false, A.Action), raise(P.SelectEnd, A.Action));
			// Done at the next phase, once the scene has carried the choice out.
			Assert.Equal((true, A.None), raise(P.SelectStart, A.None));
			Host.RunUntil(() => Time.time >= 1f);
			// After a second the wait is over; no states remain, and the tutorial removes itself
			// from the scene.
			Assert.False(steps.ProcessPhase(scene, P.SelectStart));
			Assert.Null(scene.tutorial);
		}
	}
}
