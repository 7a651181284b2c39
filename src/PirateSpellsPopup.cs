/*
 * Shows a battle popup that offers the current player's spells in a fixed layout of slot
 * transforms. Each slot is matched to the first spell whose className starts with the slot's name.
 * OnConfigure expects spells, maxMana and currentMana to be set first. It binds each spell to the
 * current player, then gives each slot either a locked graphic or a spell element whose button is
 * enabled when the cost fits the current mana. Tapping a spell stores it in selectedSpell and
 * calls select through DoClose, while the close button calls close. The isReady flag blocks taps
 * while an info popup is open or a close is under way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Braveland.Book3
{
    public class PirateSpellsPopup : Popup
    {
        [SerializeField] private PirateSpellsPopupSpell _spellPrototype;
        [SerializeField] private PPSprite _spellLockedPrototype;
        [SerializeField] private PPButtonBase _closeButton;
        [SerializeField] private Transform _spellContainer;
        [SerializeField] private TextMesh _rageValue;

        public Action<PirateSpellsPopup> close;
        public Action<PirateSpellsPopup> select;

        private List<PirateSpellsPopupSpell> _spellSlots;

        public Spell[] spells { get; set; }
        public int maxMana { get; set; }
        public int currentMana { get; set; }
        public Spell selectedSpell { get; set; }

        /// <summary>
        /// Finds a slot by the same prefix rule OnConfigure uses, and the first child in child
        /// order wins: a child named "Fire" matches className "FireBall". When no child name
        /// matches, pos is zero and the result is false.
        /// </summary>
        public bool GetSpellPosition(Spell spell, out Vector3 pos)
        {
            for (int count = _spellContainer.childCount, j = 0; j < count; j++)
            {
                var t = _spellContainer.GetChild(j);
                if (spell.className.StartsWith(t.name))
                {
                    pos = t.position;
                    return true;
                }
            }
            pos = Vector3.zero;
            return false;
        }

        protected override void OnConfigure()
        {
            _closeButton.Tap = OnButtonCloseTap;
            // Mana is shown as "current/max", so currentMana 3 and maxMana 10 give "3/10".
            _rageValue.text = currentMana + "/" + maxMana;

            // Only slots that receive a spell element are added, so this capacity is only an upper
            // bound.
            _spellSlots = new List<PirateSpellsPopupSpell>(spells.Length);
            for (int i = 0; i < spells.Length; i++)
            {
                // Null entries in spells are allowed here and in the matching below.
                if (spells[i])
                {
                    // Each spell is bound to the battle's current player before UpdateState, so
                    // its state is computed for that player.
                    spells[i].SetPlayer(BattleScene.current.currentPlayer);
                    spells[i].UpdateState();
                }
            }

            // For each slot, the first spell in array order whose className starts with the slot
            // name fills it. A spell can therefore fill more than one slot when several slot names
            // are prefixes of its className.
            for (int i = _spellContainer.childCount - 1; i >= 0; i--)
            {
                var slot = _spellContainer.GetChild(i);
                var id = slot.name;
                Spell spell = null;
                for (int j = 0; j < spells.Length; j++)
                {
                    if (spells[j] != null && spells[j].className.StartsWith(id))
                    {
                        spell = spells[j];
                        break;
                    }
                }
                // A slot with no matching spell gets only a locked graphic that fades with the
                // popup, and nothing is added to _spellSlots.
                if (!spell)
                {
                    var slotGraphics = Instantiate(_spellLockedPrototype, slot.position, Quaternion.identity);
                    slotGraphics.transform.parent = slot;
                    slotGraphics.opacityController = opacityController;
                    continue;
                }

                var slotElement = Instantiate(_spellPrototype, slot.position, Quaternion.identity);
                slotElement.transform.parent = slot;
                slotElement.opacityController.opacityController = opacityController;
                slotElement.opacityController.Start();
                _spellSlots.Add(slotElement);
                slotElement.SetSpell(spell);
                // The button is enabled only when the cost is at most currentMana, so a cost of 4
                // with 3 mana leaves it disabled. OnSpellTap also requires IsAvailable.
                slotElement.button.IsEnabled = spell.GetCost() <= currentMana;
                slotElement.button.Tap = OnSpellTap;
                slotElement.helpButton.Tap = OnSpellHelpTap;
            }
        }

        private void OnButtonCloseTap(PPButtonBase button)
        {
            if (!isReady)
            {
                return;
            }

            DoClose(close);
        }

        private void OnSpellTap(PPButtonBase button)
        {
            if (!isReady)
            {
                return;
            }

            // The button's ComponentReference is cast to the slot element; the spell becomes
            // selectedSpell only if it is non-null and reports IsAvailable.
            var slotElement = (PirateSpellsPopupSpell)button.ComponentReference;
            var spell = slotElement.spell;
            if (spell == null || !spell.IsAvailable())
            {
                return;
            }

            selectedSpell = spell;
            DoClose(select);
        }

        private void OnSpellHelpTap(PPButtonBase button)
        {
            if (!isReady)
            {
                return;
            }

            var slot = (PirateSpellsPopupSpell)button.ComponentReference;
            var spell = slot.spell;
            if (spell == null)
            {
                return;
            }

            // The coroutine is started by method name, with the spell as its single argument.
            StartCoroutine("ShowSpellInfo", spell);
        }

        private IEnumerator ShowSpellInfo(Spell spell)
        {
            if (spell == null)
            {
                yield break;
            }

            // Taps stay blocked while the info popup exists. The loop below polls once per frame
            // until popup evaluates false, and then input resumes.
            isReady = false;

            var pos = transform.position;
            // The info popup is placed at this popup's position, 5 units lower on z.
            pos.z = pos.z - 5;
            var popup = SingletonBehaviour<BattleScene>.current.ShowInfo(spell.title, spell.description, spell.iconSpriteBundle, spell.iconSprite);
            popup.transform.position = pos;
            while (popup)
            {
                yield return null;
            }

            isReady = true;
        }

        /// <summary>
        /// isReady is cleared first so no further tap is handled during the close. When a tutorial
        /// is present, the callback and Close are deferred to CloseTutorial.
        /// </summary>
        private void DoClose(Action<PirateSpellsPopup> callback)
        {
            isReady = false;
            var scene = BattleScene.current;
            if (scene.tutorial != null)
            {
                StartCoroutine(CloseTutorial(scene, callback));
                return;
            }

            if (callback != null)
            {
                callback(this);
                callback = null;
            }

            Close();
        }

        /// <summary>
        /// Clears skipPhase, then steps the SpecialPopupEnd phase once per frame while ProcessPhase
        /// returns true. If skipPhase ends up true, the popup stays open, input is restored and
        /// selectedSpell is cleared, and no callback runs.
        /// </summary>
        private IEnumerator CloseTutorial(BattleScene scene, Action<PirateSpellsPopup> callback)
        {
            scene.skipPhase = false;
            while (scene.tutorial.ProcessPhase(scene, BattleTutorialPhase.SpecialPopupEnd))
            {
                yield return null;
            }
            if (scene.skipPhase)
            {
                isReady = true;
                selectedSpell = null;
                yield break;
            }

            if (callback != null)
            {
                callback(this);
                callback = null;
            }

            Close();
        }

        protected override void OnDestroy()
        {
            // Both callbacks are dropped before the base cleanup, so the destroyed popup keeps no
            // reference to its handlers.
            close = null;
            select = null;

            base.OnDestroy();
        }
    }

    /// <summary>
    /// One filled spell slot. SetSpell must run after instantiation to show the cost and icon. The
    /// popup's tap handlers read spell back by casting the button's ComponentReference to this
    /// type.
    /// </summary>
    public class PirateSpellsPopupSpell : MonoBehaviour
    {
        public PPOpacityController opacityController;
        public TextMesh cost;
        public PPSprite icon;
        public PPButtonBase button;
        public PPButtonBase helpButton;

        public Spell spell;

        public void SetSpell(Spell spell)
        {
            this.spell = spell;
            cost.text = spell.GetCost().ToString();
            icon.ChangeBundle(spell.iconSpriteBundle);
            icon.Play(spell.iconSprite);
        }
    }
}
