/*
 * Runs the second tutorial. It finds the player's first living stack whose creature class name
 * matches archerType, and stops if there is none. It then moves unitClose to unitTarget on
 * unitClose's own turn and ends that turn. After that it waits for the archer's turn and shows
 * hints on the archer, unitFar and unitClose, before asking the user to act on unitClose.
 */
using System.Collections.Generic;
using Braveland.GameData;
using PPTech;

namespace Braveland.Book3
{
    public class BattleTutorial2 : BattleTutorialLogic
    {
        public CreatureMetadata archerType;
        
        public Creature unitClose;
        public Creature unitFar;
        public FieldTile unitTarget;

        public override IEnumerator<BattleTutorialState> Logic()
        {
            CreatureStack archer = null;
            // Linear scan in army order, so when two stacks match, the first one found is used.
            for (int i = 0; i < scene.userPlayer.aliveArmy.Count; i++)
            {
                CreatureStack s = scene.userPlayer.aliveArmy[i];
                if (s.creature.metadata.className != archerType.className){ continue; }
                archer = s;
                break;
            }

            if (archer == null)
            {
                yield break;
            }

            // unitClose.stack is used without a null check here, and the two scripted commands
            // apply to its turn.
            yield return BattleTutorial.SkipUntil(unitClose.stack);

            yield return BattleTutorial.Command(BattleTutorialCommand.Move, unitTarget);
            yield return BattleTutorial.Command(BattleTutorialCommand.EndTurn);

            yield return BattleTutorial.SkipUntil(archer, BattleTutorialPhase.SelectStart);

            BattleTutorialMessageCorner msg = scene.ShowTutorialMessageWaitLocalized(archer.tile,
                "Tutorial3.Mission2.1", GetMessage("Tutorial3.Mission2.1"));
            yield return msg.WaitTutorial();

            msg = scene.ShowTutorialMessageWaitLocalized(unitFar.stack.tile,
                "Tutorial3.Mission2.2", GetMessage("Tutorial3.Mission2.2"));
            msg.right = true;
            yield return msg.WaitTutorial();

            msg = scene.ShowTutorialMessageCenterLocalized(unitClose.stack.tile,
                "Tutorial3.Mission2.3", GetMessage("Tutorial3.Mission2.3"));
            yield return msg.WaitTutorial();

            msg = scene.ShowTutorialMessageCenterLocalized(unitClose.stack.tile,
                "Tutorial3.Mission2.4", GetMessage("Tutorial3.Mission2.4"));
            yield return msg.WaitTutorial();

            // unitClose's tile is read after the scripted move, so these hints follow the stack to
            // wherever it stands then.
            msg = scene.ShowTutorialMessageArrowLocalized(unitClose.stack.tile,
                "Tutorial3.Mission2.5", GetMessage("Tutorial3.Mission2.5"));
            msg.right = true;
            yield return BattleTutorial.WaitForUser(BattleTutorialCommand.Action, unitClose.stack.tile, true);
            msg.Close();
        }
    }
}
