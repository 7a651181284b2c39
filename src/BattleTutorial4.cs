/*
 * Teaches casting a spell with courage. Logic ends unless the saved player owns a spell whose
 * class name equals spell.className and the scene's user player is a BattlePlayer. It waits for a
 * left-side turn and explains the rage button. If courage is short of the spell's cost, it also
 * explains the cost. It then shows two hints about the target and waits until courage reaches the
 * cost. The three nested states drive the rest: the user opens the spells popup, selects this
 * spell, and finally acts on the target's tile, or on a living stack of the same player if the
 * target has died.
 */
using System.Collections.Generic;
using Braveland.GameData;
using PPTech;
using UnityEngine;

namespace Braveland.Book3
{
    public class BattleTutorial4 : BattleTutorialLogic
    {
        public Spell spell;
        public Creature target;

        public override IEnumerator<BattleTutorialState> Logic()
        {
            bool found = false;
            // Matches by className against the saved spell list; null entries and entries without
            // a Spell are skipped.
            foreach (PlayerSpell p in Save.Current.Player.Spells)
            {
                if (p == null || p.Spell == null)
                {
                    continue;
                }

                if(p.Spell.className == spell.className)
                {
                    found = true;
                    break;
                }
            }
            if(!found)
            {
                yield break;
            }

            BattlePlayer player = scene.userPlayer as BattlePlayer;
            if (!player)
            {
                yield break;
            }

            // The default courage is 0, so this waits only for a left-side stack to reach
            // SelectStart.
            yield return new WaitForUserState();

            yield return BattleTutorial.Wait(.5f);

            // position starts as the rage button's world position and is later overwritten with
            // the spell's slot in the popup.
            Vector3 position = scene.rageButton.transform.position;
            
            BattleTutorialMessageCorner msg = (BattleTutorialMessageCorner)scene.ShowTutorialMessageLocalized(scene.tutorialMessageWaitPrototype, position,
                "Tutorial3.Mission4.1", GetMessage("Tutorial3.Mission4.1"), null);
            msg.down = true;
            msg.right = true;
            yield return msg.WaitTutorial();

            // Courage is read once here; when it already covers the cost, this extra hint is
            // skipped.
            if (player.courage < spell.GetCost())
            {
                msg = (BattleTutorialMessageCorner)scene.ShowTutorialMessageLocalized(scene.tutorialMessageWaitPrototype, position,
                    "Tutorial3.Mission4.2", GetMessage("Tutorial3.Mission4.2"), null);
                msg.down = true;
                msg.right = true;
                yield return msg.WaitTutorial();
            }
            
            // The hint layout depends on the target's world x. With |x| < 200 the hints are
            // centred; otherwise corner hints are used, placed on the right when x > 0. For
            // example, x = 150 gives centred hints, x = -250 gives corner hints with right false,
            // and x = 260 gives corner hints with right true.
            float x = target.stack.transform.position.x;
            if (Mathf.Abs(x) < 200f)
            {
                msg = scene.ShowTutorialMessageCenterLocalized(target.stack.tile,
                    "Tutorial3.Mission4.3", GetMessage("Tutorial3.Mission4.3"));
                yield return msg.WaitTutorial();

                msg = scene.ShowTutorialMessageCenterLocalized(target.stack.tile,
                    "Tutorial3.Mission4.4", GetMessage("Tutorial3.Mission4.4"));
                yield return msg.WaitTutorial();
            }
            else
            {
                msg = scene.ShowTutorialMessageWaitLocalized(target.stack.tile,
                    "Tutorial3.Mission4.3", GetMessage("Tutorial3.Mission4.3"));
                msg.right = x > 0f;
                yield return msg.WaitTutorial();

                msg = scene.ShowTutorialMessageWaitLocalized(target.stack.tile,
                    "Tutorial3.Mission4.4", GetMessage("Tutorial3.Mission4.4"));
                msg.right = x > 0f;
                yield return msg.WaitTutorial();
            }

            // Now waits for a left-side turn whose current player holds at least the spell's cost.
            yield return new WaitForUserState {courage = spell.GetCost()};
            yield return BattleTutorial.Wait(.5f);
            
            msg = (BattleTutorialMessageCorner)scene.ShowTutorialMessageLocalized(scene.tutorialMessageArrowPrototype,
                position,
                "Tutorial3.Mission4.5", GetMessage("Tutorial3.Mission4.5"), null);
            msg.down = true;
            msg.right = true;
            // The arrow stays at the rage button until the special popup opens.
            yield return new WaitForOpenSpellsState();
            msg.Close();

            yield return BattleTutorial.Wait(.5f);
            
            // Overwrites position with the spell's slot inside the open spells popup, so the next
            // two hints point at it.
            player.currentSpellsPopup.GetSpellPosition(spell, out position);

            msg = (BattleTutorialMessageCorner) scene.ShowTutorialMessageLocalized(scene.tutorialMessageWaitPrototype,
                position,
                "Tutorial3.Mission4.6", GetMessage("Tutorial3.Mission4.6"), null);
            yield return msg.WaitTutorial();
            msg = (BattleTutorialMessageArrow)scene.ShowTutorialMessageLocalized(scene.tutorialMessageArrowPrototype,
                position,
                "Tutorial3.Mission4.7", GetMessage("Tutorial3.Mission4.7"), null);
            // Keeps the arrow up until the popup closes with this spell selected;
            // WaitForSpellSelectState sends any other choice back.
            yield return new WaitForSpellSelectState {spell = spell};
            msg.Close();

            CreatureStack stack = target.stack;

            // If the target has died, the first living stack in the same player's totalArmy takes
            // its place. If all are dead, stack stays dead and the final step is skipped.
            if (stack.isDead)
            {
                foreach (CreatureStack creature in stack.player.totalArmy)
                {
                    if (!creature.isDead)
                    {
                        stack = creature;
                        break;
                    }
                }
            }

            if (!stack.isDead)
            {
                msg = scene.ShowTutorialMessageArrowLocalized(stack.tile,
                    "Tutorial3.Mission4.8", GetMessage("Tutorial3.Mission4.8"), true);
                // right follows the side of the screen the chosen stack is on, as it does for the
                // earlier corner hints.
                msg.right = stack.transform.position.x > 0f;
                yield return BattleTutorial.WaitUntil(scene.currentStack, BattleTutorialPhase.SelectStart);
                yield return BattleTutorial.WaitForUser(BattleTutorialCommand.Action, stack.tile, true);
                msg.Close();
            }
        }

        /// <summary>
        /// Waits for a SelectStart phase of a stack on the left side whose current player, as a
        /// BattlePlayer, has at least courage; a courage of 0 accepts any such player. ProcessPhase
        /// returns false on every path, and done carries the result.
        /// </summary>
        private class WaitForUserState : BattleTutorialState
        {
            public int courage;

            public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
            {
                // All three conditions must hold; a null currentStack leaves done false without
                // reading the player.
                done = scene.currentStack != null && scene.currentStack.player.side == PlayerSide.Left &&
                       phase == BattleTutorialPhase.SelectStart;

                if (done)
                {
                    // Uses currentPlayer rather than userPlayer, so the courage is taken from the
                    // player whose turn it is.
                    BattlePlayer player = scene.currentPlayer as BattlePlayer;
                    done &= player && player.courage >= courage;
                }
                
                return false;
            }
        }

        /// <summary>
        /// Reports done once the special popup starts. Until then it clears the scene's
        /// playerAction at each SelectEnd phase. It returns false on every path.
        /// </summary>
        private class WaitForOpenSpellsState : BattleTutorialState
        {
            public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
            {
                if (phase == BattleTutorialPhase.SelectEnd)
                {
                    scene.playerAction = BattleScenePlayerAction.None;
                }

                if (phase == BattleTutorialPhase.SpecialPopupStart)
                {
                    done = true;
                    return false;
                }

                done = false;
                return false;
            }
        }

        private class WaitForSpellSelectState : BattleTutorialState
        {
            public Spell spell;

            /// <summary>
            /// On SpecialPopupEnd it accepts only a selected spell whose className begins with
            /// spell.className; for a spell named "Bolt", both "Bolt" and "Bolt2" pass. Having
            /// nothing selected, or another spell, sets skipPhase and keeps waiting. Other phases
            /// leave done false.
            /// </summary>
            public override bool ProcessPhase(BattleScene scene, BattleTutorialPhase phase, out bool done)
            {
                var player = scene.userPlayer as BattlePlayer;
                if (player && phase == BattleTutorialPhase.SpecialPopupEnd)
                {
                    if (player.currentSpellsPopup.selectedSpell == null ||
                        !player.currentSpellsPopup.selectedSpell.className.StartsWith(spell.className))
                    {
                        scene.skipPhase = true;
                        done = false;
                        return false;
                    }
                    done = true;
                    return false;
                }

                done = false;
                return false;
            }
        }
    }
}
