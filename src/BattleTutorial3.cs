/*
 * Teaches the archer's special action. It finds the first living user stack of archerType, and
 * stops if there is none or if that stack's first special action is locked. On the archer's turn
 * it points at the special button and waits until the user selects the special action, then waits
 * until the user uses it on the enemy's tile. After the enemy's turn passes and the archer's next
 * turn starts, a final hint appears at the special button.
 */
using System.Collections.Generic;
using Braveland.GameData;
using PPTech;
using UnityEngine;

namespace Braveland.Book3
{
    public class BattleTutorial3 : BattleTutorialLogic
    {
        public CreatureMetadata archerType;
        
        public Creature enemy;

        public override IEnumerator<BattleTutorialState> Logic()
        {
            CreatureStack archer = null;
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

            // Only the first entry of specialActions is checked, and it is the one the hints refer
            // to.
            var specialAction = archer.creature.specialActions[0];
            if (specialAction.isLocked)
            {
                yield break;
            }

            yield return BattleTutorial.SkipUntil(archer, BattleTutorialPhase.SelectStart);

            yield return BattleTutorial.Wait(1f);

            // These hints sit at the special button's world position rather than on a field tile,
            // so they use the generic call with a prototype and cast the result; down = true
            // selects the corner layout.
            BattleTutorialMessageCorner msg = (BattleTutorialMessageCorner)scene.ShowTutorialMessageLocalized(scene.tutorialMessageWaitPrototype,
                scene.specialButton.transform.position,
                "Tutorial3.Mission3.1", GetMessage("Tutorial3.Mission3.1"), null);
            msg.down = true;
            yield return msg.WaitTutorial();

            msg = (BattleTutorialMessageCorner)scene.ShowTutorialMessageLocalized(scene.tutorialMessageArrowPrototype,
                scene.specialButton.transform.position,
                "Tutorial3.Mission3.2", GetMessage("Tutorial3.Mission3.2"), null);
            msg.down = true;
            // The tile is null because selecting the special action is not tied to a field tile.
            yield return BattleTutorial.WaitForUser(BattleTutorialCommand.SelectSpecial, null, false);
            msg.Close();

            msg = scene.ShowTutorialMessageArrowLocalized(enemy.stack.tile,
                "Tutorial3.Mission3.3", GetMessage("Tutorial3.Mission3.3"));
            msg.right = true;
            yield return BattleTutorial.WaitForUser(BattleTutorialCommand.Action, enemy.stack.tile, true);
            msg.Close();

            // Lets the enemy's turn pass before waiting for the archer's next SelectStart.
            yield return BattleTutorial.SkipUntil(enemy.stack);
            yield return BattleTutorial.WaitUntil(archer, BattleTutorialPhase.SelectStart);

            msg = (BattleTutorialMessageCorner)scene.ShowTutorialMessageLocalized(scene.tutorialMessageWaitPrototype,
                scene.specialButton.transform.position,
                "Tutorial3.Mission3.4", GetMessage("Tutorial3.Mission3.4"), null);
            msg.down = true;
            yield return msg.WaitTutorial();
        }
    }
}
