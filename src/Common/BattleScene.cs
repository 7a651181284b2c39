using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Braveland.Book3;
using Braveland.GameData;
using PPTech;
using UnityEngine;
using UnityEngine.SceneManagement;

public enum BattleScenePlayerAction
{
	None,
	Move,
	Action,
	SelectSpecial,
	EndTurn
}

public class BattleScene : SingletonBehaviour<BattleScene>
{
	public static string missionNode;
	public static string missionEvent;
	public static string checkpoint;
	// The scene the battle was loaded from (set by whoever loads it); loaded again afterwards
	// unless sceneToReturn is set.
	public static string previousScene;

	public BattleSceneScript script;
	public BattleTutorialLogic tutorial;
	public bool hideWinPopup;
	public string sceneToReturn;
	public PPButtonBase exitButton;
	public PPButtonBase specialButton;
	public PPButtonBase rageButton;
	public PirateSpellsPopup spellsPopupPrototype;
	public BattleTutorialMessage tutorialMessageWaitPrototype;
	public BattleTutorialMessage tutorialMessageArrowPrototype;

	public BattlePlayer userPlayer { get; private set; }
	public BattlePlayer cpuPlayer { get; private set; }
	public BattlePlayer currentPlayer { get; private set; }
	public CreatureStack currentStack { get; private set; }
	public BattleScenePlayerAction playerAction { get; set; }
	// The tile of playerAction (Move, Action).
	public FieldTile actionTile { get; set; }
	public bool skipPhase { get; set; }
	// Chosen in the spells popup: the user's next Action casts it.
	public Spell selectedSpell { get; private set; }
	// Armed by SelectSpecial; the turn's Action spends it.
	public SpecialAction specialAction { get; private set; }

	private bool _waitingForUser;
	private bool _ended;
	private readonly List<BattleTutorialMessage> _messages = new List<BattleTutorialMessage>();
	// The user's stacks placed from the saved army, by their slot.
	private readonly Dictionary<ArmySlot, CreatureStack> _armyStacks = new Dictionary<ArmySlot, CreatureStack>();

	public BattleTutorialMessageCorner ShowTutorialMessageWaitLocalized(FieldTile tile, string key, string text)
	{
		return (BattleTutorialMessageCorner)ShowTutorialMessageLocalized(tutorialMessageWaitPrototype, InFront(tile), key, text, tile.transform);
	}

	public BattleTutorialMessageCorner ShowTutorialMessageCenterLocalized(FieldTile tile, string key, string text)
	{
		var message = ShowTutorialMessageWaitLocalized(tile, key, text);
		message.centred = true;
		return message;
	}

	public BattleTutorialMessageArrow ShowTutorialMessageArrowLocalized(FieldTile tile, string key, string text, bool down = false)
	{
		var message = (BattleTutorialMessageArrow)ShowTutorialMessageLocalized(tutorialMessageArrowPrototype, InFront(tile), key, text, tile.transform);
		message.down = down;
		return message;
	}

	public BattleTutorialMessage ShowTutorialMessageLocalized(BattleTutorialMessage prototype, Vector3 position, string key, string text, Transform parent)
	{
		var message = Instantiate(prototype, position, Quaternion.identity);
		message.transform.parent = parent;
		message.SetLocalizedText(key, text);
		_messages.Add(message);
		return message;
	}

	// A tile's hints are drawn in front of it and of its stack.
	private static Vector3 InFront(FieldTile tile)
	{
		var position = tile.transform.position;
		position.z -= 10f;
		return position;
	}

	public Chat OpenChat()
	{
		var chat = Chat.Open();
		chat.transform.parent = transform;
		return chat;
	}

	/// <summary>
	/// A copy of the creature as a stack of count on the tile, joining the player's army.
	/// </summary>
	public CreatureStack InstantiateCreature(Creature prototype, BattlePlayer player, FieldTile tile, int count)
	{
		return AddStack(Instantiate(prototype), player, tile, count);
	}

	private CreatureStack AddStack(Creature creature, BattlePlayer player, FieldTile tile, int count)
	{
		var stack = new GameObject(creature.name).AddComponent<CreatureStack>();
		stack.transform.parent = transform;
		creature.transform.parent = stack.transform;
		creature.transform.localPosition = Vector3.zero;
		stack.transform.position = tile.transform.position;
		stack.creature = creature;
		stack.count = count;
		stack.tile = tile;
		Join(stack, player);
		return stack;
	}

	public Popup ShowInfo(string title, string description, PPTextureBundleBase bundle, string sprite)
	{
		var popup = AlertPopup.Create(0, description);
		popup.SetTitle(title);
		popup.SetImage(bundle, sprite);
		popup.transform.parent = transform;
		return popup;
	}

	/// <summary>
	/// The field's touch on a tile while the user chooses: a move to an empty tile, an action on an
	/// enemy's stack.
	/// </summary>
	public void TapTile(FieldTile tile)
	{
		if (!userInput || (tile.creature && tile.creature.player == currentPlayer))
		{
			return;
		}
		actionTile = tile;
		playerAction = tile.creature ? BattleScenePlayerAction.Action : BattleScenePlayerAction.Move;
	}

	private bool userInput
	{
		get { return _waitingForUser && !userPlayer.currentSpellsPopup; }
	}

	private IEnumerator Start()
	{
		exitButton.Tap = OnExitTap;
		specialButton.Tap = OnSpecialTap;
		rageButton.Tap = OnRageTap;
		yield return Run(script ? script.Configure() : null);

		var go = new GameObject("UserPlayer");
		go.transform.parent = transform;
		userPlayer = Save.Current.Player.CreateBattlePlayer(go);
		userPlayer.side = PlayerSide.Left;
		go = new GameObject("CpuPlayer");
		go.transform.parent = transform;
		cpuPlayer = go.AddComponent<BattlePlayer>();
		cpuPlayer.side = PlayerSide.Right;
		// Stacks placed in the scene join the side of their tile (left of x = 0 is the user's).
		foreach (var stack in GetComponentsInChildren<CreatureStack>())
		{
			Join(stack, stack.tile.transform.position.x < 0f ? userPlayer : cpuPlayer);
		}
		foreach (var slot in Save.Current.Player.AvailableArmy)
		{
			_armyStacks[slot] = Place(slot.Creature, slot.Count, userPlayer);
		}
		if (DungeonSession.dungeon != null)
		{
			var set = DungeonSession.dungeon.EnemySets[DungeonSession.setIndex];
			for (var i = 0; i < set.Creatures.Length; i++)
			{
				Place(CreatureMetadata.Find(set.Creatures[i]), set.Counts[i], cpuPlayer);
			}
			DungeonSession.dungeon = null;
		}
		yield return Run(script ? script.Show() : null);

		while (userPlayer.aliveArmy.Count > 0 && cpuPlayer.aliveArmy.Count > 0)
		{
			// A round: every living stack in order of initiative (ties keep army order, user first).
			var order = userPlayer.aliveArmy.Concat(cpuPlayer.aliveArmy).OrderByDescending(stack => stack.creature.metadata.initiative).ToList();
			foreach (var stack in order)
			{
				if (!stack.isDead && userPlayer.aliveArmy.Count > 0 && cpuPlayer.aliveArmy.Count > 0)
				{
					yield return Turn(stack);
				}
			}
		}
		yield return End(userPlayer.aliveArmy.Count > 0);
	}

	private void Join(CreatureStack stack, BattlePlayer player)
	{
		stack.player = player;
		stack.hitPoints = stack.creature.metadata.hitPoints;
		stack.creature.stack = stack;
		stack.tile.creature = stack;
		player.totalArmy.Add(stack);
	}

	/// <summary>
	/// A stack of the creature on the first free tile of the player's side, if one is left (else
	/// null).
	/// </summary>
	private CreatureStack Place(CreatureMetadata metadata, int count, BattlePlayer player)
	{
		var tile = System.Array.Find(GetComponentsInChildren<FieldTile>(), t => !t.creature && (t.transform.position.x < 0f) == (player.side == PlayerSide.Left));
		if (tile)
		{
			var creature = new GameObject(metadata.name).AddComponent<Creature>();
			creature.metadata = metadata;
			creature.sprite = creature.gameObject.AddComponent<PPSprite>();
			creature.specialActions = metadata.specialActions;
			return AddStack(creature, player, tile, count);
		}
		return null;
	}

	/// <summary>
	/// Steps until the stack acts or ends its turn; a step whose action the tutorial clears at
	/// SelectEnd, or in which a spell is chosen, starts over.
	/// </summary>
	private IEnumerator Turn(CreatureStack stack)
	{
		currentStack = stack;
		currentPlayer = stack.player;
		selectedSpell = null;
		specialAction = null;
		if (currentPlayer == userPlayer)
		{
			userPlayer.courage = Mathf.Min(userPlayer.courage + 1, userPlayer.maxCourage);
		}
		while (true)
		{
			playerAction = BattleScenePlayerAction.None;
			actionTile = null;
			yield return Raise(BattleTutorialPhase.SelectStart);
			if (playerAction == BattleScenePlayerAction.None && currentPlayer == cpuPlayer)
			{
				playerAction = BattleScenePlayerAction.Action;
				actionTile = userPlayer.aliveArmy[0].tile;
			}
			_waitingForUser = true;
			while (_waitingForUser && playerAction == BattleScenePlayerAction.None)
			{
				yield return null;
			}
			_waitingForUser = false;
			if (playerAction == BattleScenePlayerAction.None)
			{
				// A spell was chosen (OnSpellSelect).
				continue;
			}
			yield return Raise(BattleTutorialPhase.SelectEnd);
			switch (playerAction)
			{
				case BattleScenePlayerAction.Move:
					stack.tile.creature = null;
					stack.tile = actionTile;
					actionTile.creature = stack;
					stack.transform.position = actionTile.transform.position;
					break;
				case BattleScenePlayerAction.SelectSpecial:
					var actions = stack.creature.specialActions;
					specialAction = actions.Length > 0 && !actions[0].isLocked ? actions[0] : null;
					break;
				case BattleScenePlayerAction.Action:
					Act(stack, actionTile.creature);
					yield break;
				case BattleScenePlayerAction.EndTurn:
					yield break;
			}
		}
	}

	/// <summary>
	/// Casts the chosen spell on the target for its cost in courage, else attacks: the stack's
	/// count times a roll in its damage range, times an armed special's factor.
	/// </summary>
	private void Act(CreatureStack stack, CreatureStack target)
	{
		if (selectedSpell)
		{
			currentPlayer.courage -= selectedSpell.GetCost();
			target.Damage(selectedSpell.damage);
			selectedSpell = null;
			return;
		}
		var metadata = stack.creature.metadata;
		var damage = stack.count * Random.Range(metadata.minDamage, metadata.maxDamage + 1);
		if (specialAction != null)
		{
			damage *= specialAction.damageFactor;
			specialAction = null;
		}
		target.Damage(damage);
	}

	// While the tutorial asks to wait on the phase, a frame passes and it is asked again.
	private IEnumerator Raise(BattleTutorialPhase phase)
	{
		while (tutorial != null && tutorial.ProcessPhase(this, phase))
		{
			yield return null;
		}
	}

	// A script step run in place; none takes no frame.
	private IEnumerator Run(IEnumerator step)
	{
		if (step != null)
		{
			yield return step;
		}
	}

	private IEnumerator End(bool win)
	{
		_ended = true;
		_waitingForUser = false;
		// The battle is over, and so is its tutorial with the hints it left open.
		tutorial = null;
		foreach (var message in _messages)
		{
			if (message)
			{
				message.Close();
			}
		}
		BattleResult.xp = 0;
		BattleResult.goldMinus = 0;
		BattleResult.goldPlus = 0;
		BattleResult.isConfigured = false;
		BattleResult.win = win;
		yield return Run(script ? script.ConfigureBattleResult() : null);
		Save.Current.Player.AddGold(BattleResult.goldPlus - BattleResult.goldMinus);
		// The survivors' counts go back to the saved army (a dead stack leaves it) and the save
		// keeps the battle's end.
		foreach (var pair in _armyStacks)
		{
			if (pair.Value)
			{
				pair.Key.Count = pair.Value.count;
			}
		}
		Save.Current.Player.AvailableArmy.RemoveAll(slot => slot.Count <= 0);
		Save.Current.Store();
		yield return Run(script ? script.End(win) : null);
		if (!hideWinPopup)
		{
			var popup = AlertPopup.Create(0, Localization.GetMessage(win ? "Battle.Win" : "Battle.Lose"));
			popup.transform.parent = transform;
			while (popup)
			{
				yield return null;
			}
		}
		yield return Run(script ? script.ReturnToWorldMap() : null);
		SceneManager.LoadScene(string.IsNullOrEmpty(sceneToReturn) ? previousScene : sceneToReturn);
	}

	private void OnExitTap(PPButtonBase button)
	{
		if (!_ended)
		{
			StopAllCoroutines();
			StartCoroutine(End(false));
		}
	}

	private void OnSpecialTap(PPButtonBase button)
	{
		if (userInput)
		{
			playerAction = BattleScenePlayerAction.SelectSpecial;
		}
	}

	/// <summary>
	/// The spells popup with the user's spells and courage; a spell it selects is kept for the
	/// next Action, and the step starts over.
	/// </summary>
	private void OnRageTap(PPButtonBase button)
	{
		if (!userInput)
		{
			return;
		}
		var popup = Instantiate(spellsPopupPrototype);
		popup.spells = userPlayer.availableSpells;
		popup.currentMana = userPlayer.courage;
		popup.maxMana = userPlayer.maxCourage;
		popup.select = OnSpellSelect;
		userPlayer.currentSpellsPopup = popup;
		StartCoroutine(Raise(BattleTutorialPhase.SpecialPopupStart));
	}

	private void OnSpellSelect(PirateSpellsPopup popup)
	{
		selectedSpell = popup.selectedSpell;
		_waitingForUser = false;
	}
}
