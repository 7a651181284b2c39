/*
 * Scripts the first battle tutorial as a sequence of tutorial states for the battle tutorial to
 * step through. It first plays the ghost's turn itself: it moves the ghost to ghostTarget and ends
 * that turn. Then, on each of the pirate's turns, it shows localized hints: reading the messages,
 * moving the pirate to pirateTarget, and acting on ghostTarget, where the ghost now stands. The
 * ghost stack is set at run time by Mission_H0_1.OnShow from the first spawned creature, so that
 * show phase has to run before this logic starts.
 */
using System.Collections.Generic;
using Braveland.GameData;
using PPTech;
using UnityEngine;

namespace Braveland.Book3
{
    public class BattleTutorial1 : BattleTutorialLogic
    {
        public Creature pirate;
        public FieldTile ghostTarget;
        public FieldTile pirateTarget;

        /// <summary>
        /// Not serialized, so it starts unset in every scene, and Logic ends at once unless the
        /// mission assigns it before Logic runs.
        /// </summary>
        [System.NonSerialized]
        public CreatureStack ghost;

        public override IEnumerator<BattleTutorialState> Logic()
        {
            if (!pirate || !ghost)
            {
                yield break;
            }

            CreatureStack pirateStack = pirate.stack;
            if (pirateStack == null)
            {
                yield break;
            }

            // Fast-forwards to the ghost's turn, so the two scripted commands below apply to the
            // ghost and not to the player's stack.
            yield return BattleTutorial.SkipUntil(ghost);

            yield return BattleTutorial.Command(BattleTutorialCommand.Move, ghostTarget);
            yield return BattleTutorial.Command(BattleTutorialCommand.EndTurn);

            yield return BattleTutorial.SkipUntil(pirateStack, BattleTutorialPhase.SelectStart);
            
            BattleTutorialMessageCorner msg = scene.ShowTutorialMessageWaitLocalized(pirateStack.tile,
                "Tutorial3.Mission1.1", GetMessage("Tutorial3.Mission1.1"));
            yield return msg.WaitTutorial();

            msg = scene.ShowTutorialMessageWaitLocalized(pirateStack.tile,
                "Tutorial3.Mission1.2", GetMessage("Tutorial3.Mission1.2"));
            yield return msg.WaitTutorial();

            msg = scene.ShowTutorialMessageWaitLocalized(pirateTarget,
                "Tutorial3.Mission1.3", GetMessage("Tutorial3.Mission1.3"));
            yield return msg.WaitTutorial();

            msg = scene.ShowTutorialMessageArrowLocalized(pirateTarget,
                "Tutorial3.Mission1.4", GetMessage("Tutorial3.Mission1.4"));
            // The arrow hint stays up until the user issues the Move to pirateTarget, and is
            // closed only after that.
            yield return BattleTutorial.WaitForUser(BattleTutorialCommand.Move, pirateTarget, true);
            msg.Close();
            yield return BattleTutorial.SkipUntil(pirateStack, BattleTutorialPhase.SelectStart);

            msg = scene.ShowTutorialMessageWaitLocalized(ghostTarget,
                "Tutorial3.Mission1.5", GetMessage("Tutorial3.Mission1.5"));
            yield return msg.WaitTutorial();

            msg = scene.ShowTutorialMessageArrowLocalized(ghostTarget,
                "Tutorial3.Mission1.6", GetMessage("Tutorial3.Mission1.6"));
            yield return BattleTutorial.WaitForUser(BattleTutorialCommand.Action, ghostTarget, true);
            msg.Close();
            // The attack can kill the ghost, and the last two hints point at ghost.tile, so the
            // tutorial stops here when the ghost is gone.
            if (!ghost || ghost.isDead)
            {
                yield break;
            }

            yield return BattleTutorial.SkipUntil(pirateStack, BattleTutorialPhase.SelectStart);
            
            msg = scene.ShowTutorialMessageWaitLocalized(ghost.tile,
                "Tutorial3.Mission1.7", GetMessage("Tutorial3.Mission1.7"));
            yield return msg.WaitTutorial();

            msg = scene.ShowTutorialMessageWaitLocalized(ghost.tile,
                "Tutorial3.Mission1.8", GetMessage("Tutorial3.Mission1.8"));
            yield return msg.WaitTutorial();
        }
    }
}
