/*
 * Skill-tree popup. OnConfigure creates one slot for each container child whose name equals a
 * skill Id, gathers the ropes between slots, and calls Refresh. When the courage branch has just
 * been enabled, it queues a one-time unlock animation for group-1 slots. OnAppear plays that
 * animation or goes straight to StartLogic. StartLogic wires the buttons and then either runs a
 * first-time tutorial or enables slot taps and the tooltip watcher. A slot tap opens a
 * SkillTooltip whose button, when purchase is allowed, learns the skill, spends points, saves, and
 * refreshes the slots and ropes.
 */
using Braveland.Book3.GameData;
using Braveland.GameData;
using LitJson;
using PPTech;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Braveland.Book3.GameData.Tables;
using Player = Braveland.Book3.GameData.Player;

namespace Braveland.Book3.UI
{
    public class SkillsPopup : Popup
    {
        /// <summary>
        /// Id added to completedTutorials when the tutorial ends, so the tutorial runs at most once
        /// per save.
        /// </summary>
        public const string TutorialId = "skills";
        /// <summary>
        /// Save variable that marks the courage-branch unlock animation as already played.
        /// </summary>
        public const string EnableCourageBranchAnimated = "enableCourageBranchAnimated";

        public Transform slotsContainer;
        public Transform ropesContainer;
        public SkillsPopupSlot slotPrototype;
        public SkillTooltip tooltipPrototype;
        public GameObject learnEffectPrototype;
        public Animator unlockAnimationPrototype;

        public PPButtonBase okButton;
        public PPButtonBase armyButton;
        public PPButtonBase heroButton;
        public PPTextMesh starsText;
        
        public PPOpacityController[] tutorialArrows;
        public Material burnMaterial;
        
        private SkillsPopupRope[] _ropes;
        private List<SkillsPopupSlot> _slots;
        /// <summary>
        /// Set once a header tab opens another popup; after that every tap handler here returns
        /// early.
        /// </summary>
        private bool _locked;
        /// <summary>
        /// The single open tooltip; opening a new one closes the previous one first.
        /// </summary>
        private Tooltip _tooltip;
        /// <summary>
        /// Non-null only from OnConfigure until AnimateUnlock finishes, and its presence is what
        /// makes OnAppear play the unlock animation.
        /// </summary>
        private List<SkillsPopupSlot> _animateSlots;
        /// <summary>
        /// True from StartTutorial until the first slot tap ends the tutorial.
        /// </summary>
        private bool _tutorialMode;
        private BattleTutorialMessage _tutorialMsg;

        protected override void OnConfigure()
        {
            var saveVars = Save.Current.Variables;
            var skills = Tables.Skills;
            _slots = new List<SkillsPopupSlot>(slotsContainer.childCount);
            // Only children whose name equals a skill Id get a slot, and index records that
            // skill's position in Tables.Skills for every later lookup. Slots sit 1 unit lower on
            // z than their container. Because children are walked backwards, _slots is in reverse
            // hierarchy order.
            for (var i = slotsContainer.childCount - 1; i >= 0; i--)
            {
                var slot = slotsContainer.GetChild(i);
                var id = slot.name;
                for (var j = 0; j < skills.Length; j++)
                {
                    var skill = skills[j];
                    if (skill.Id != id)
                    {
                        continue;
                    }

                    var pos = slot.position;
                    pos.z = pos.z - 1f;
                    SkillsPopupSlot slotGraphics = Instantiate(slotPrototype, pos, Quaternion.identity);
                    slotGraphics.transform.parent = slot;
                    slotGraphics.id = id;
                    slotGraphics.index = j;
                    slotGraphics.opacityController.opacityController = opacityController;
                    slotGraphics.Configure();
                    slotGraphics.gameObject.SetActive(true);
                    _slots.Add(slotGraphics);
                    break;
                }
            }

            // Each rope links the slots found under its from and to objects; Refresh enables or
            // burns it from their state.
            _ropes = ropesContainer.GetComponentsInChildren<SkillsPopupRope>();

            Refresh(false);

            if (saveVars.Data.Bool("enableCourageBranch") && !saveVars.Data.Bool(EnableCourageBranchAnimated))
            {
                // The flag is set before anything plays, so later openings skip the animation.
                saveVars.Data[EnableCourageBranchAnimated] = true;
                _animateSlots = new List<SkillsPopupSlot>(6);
                for (var i = 0; i < _slots.Count; i++)
                {
                    // Only group-1 slots left unlocked by Refresh are animated. They start under
                    // the "zaglushka" icon with the cost hidden, and the animation reveals them.
                    if (Tables.Skills[_slots[i].index].Group != 1)
                    {
                        continue;
                    }

                    var sl = _slots[i];
                    if (sl.isLocked)
                    {
                        continue;
                    }

                    sl.icon.Play("zaglushka");
                    sl.icon.opacity = 1.0f;
                    sl.cost.opacity = 0.0f;
                    _animateSlots.Add(sl);
                }
            }
        }

        protected override void OnOpen()
        {
            Save.Current.Player.NotifyHero = false;
        }

        protected override void OnAppear()
        {
            if (_animateSlots != null)
            {
                StartCoroutine(AnimateUnlock());
            }
            else
            {
                StartLogic();
            }
        }

        /// <summary>
        /// Spawns an unlock animator beside the slot and waits a random 0–0.5 s so the slots do not
        /// fall together. It then plays "Fall", clears the icon, and waits for the "Base.End"
        /// state. After destroying the animator it restores the gold frame if the skill is
        /// acquired.
        /// </summary>
        private IEnumerator AnimateSlot(SkillsPopupSlot slot)
        {
            var slotTransform = slot.transform;
            var pos = slotTransform.position;
            var animator = Instantiate(unlockAnimationPrototype, pos, Quaternion.identity);
            animator.transform.parent = slotTransform.parent;
            animator.GetComponent<PPOpacityController>().opacityController = opacityController;
            animator.gameObject.SetActive(true);

            int endState = Animator.StringToHash("Base.End");
            for (var time = UnityEngine.Random.Range(0f, 0.5f); time > 0f; time -= Time.deltaTime)
            {
                yield return null;
            }

            animator.Play("Fall");
            slot.icon.Play(null);

            while (animator.GetCurrentAnimatorStateInfo(0).nameHash != endState)
            {
                yield return null;
            }

            Destroy(animator.gameObject);
            slot.icon.Play(slot.isAcquired ? "frame_gold" : null);
        }

        private IEnumerator AnimateUnlock()
        {
            var routines = new IEnumerator[_animateSlots.Count];
            for (var i=0; i<_animateSlots.Count; i++)
            {
                routines[i] = AnimateSlot(_animateSlots[i]);
            }

            // Steps all slot routines by hand inside one coroutine. Live routines occupy [0, n);
            // each frame every live routine advances once, and a finished one is swapped to index
            // n-1 before n shrinks. With 3 routines, if routine 1 finishes, it swaps with routine
            // 2, n becomes 2, and routine 0 is stepped next. The loop ends once every routine has
            // finished.
            int n = routines.Length;
            while (n > 0)
            {
                int i = n-1;
                while (i >= 0)
                {
                    if (routines[i].MoveNext())
                    {
                        i--;
                        continue;
                    }

                    var t = routines[n-1];
                    routines[n-1] = routines[i];
                    routines[i] = t;
                    n--;
                    i--;
                }

                yield return null;
            }

            Array.Clear(routines, 0, routines.Length);
            routines = null;

            // Only slots whose prerequisite is met fade their cost in; the others keep it hidden.
            for (var i = _animateSlots.Count - 1; i >= 0; i--)
            {
                if (!_animateSlots[i].isAvailable)
                {
                    _animateSlots.RemoveAt(i);
                }
            }

            // The cost fades in linearly over 0.2 s, so at 0.1 s the opacity is 0.5. The loop can
            // stop short of 1, so the next loop sets 1 exactly.
            for (var time = 0f; time < 0.2f; time += Time.deltaTime)
            {
                for (var i = _animateSlots.Count - 1; i >= 0; i--)
                {
                    _animateSlots[i].cost.opacity = time / 0.2f;
                }
                yield return null;
            }

            for (var i = _animateSlots.Count - 1; i >= 0; i--)
            {
                _animateSlots[i].cost.opacity = 1.0f;
            }

            _animateSlots.Clear();
            _animateSlots = null;
            StartLogic();
        }

        private void StartLogic()
        {
            okButton.Tap = OnCloseTap;
            heroButton.Tap = OnHeaderTabTap;
            armyButton.Tap = OnHeaderTabTap;

            Save save = Save.Current;
            Player player = Player.Current;
            // The tutorial starts only when tutorials are enabled, it is not completed yet, the
            // player has at least one point, and no skill is learned. In that case
            // TutorialCoroutine wires the slot taps later.
            if (save.Progress.disableTutorial == false &&
                !save.Progress.completedTutorials.Contains(TutorialId) &&
                player.AvailableSkillPoints > 0 &&
                player.Skills.Count == 0)
            {
                StartTutorial();
                return;
            }

            for (var i = 0; i < _slots.Count; i++)
            {
                _slots[i].button.Tap = OnSlotTap;
            }

            StartCoroutine("CheckTooltips");
        }

        private void StartTutorial()
        {
            _tutorialMode = true;
            // The header and OK buttons are kept from input until StopTutorial restores them and
            // records completion.
            okButton.ShouldReceiveInput = false;
            heroButton.ShouldReceiveInput = false;
            armyButton.ShouldReceiveInput = false;
            StartCoroutine(TutorialCoroutine());
        }

        private void StopTutorial()
        {
            Save save = Save.Current;
            save.Progress.completedTutorials.Add(TutorialId);
            save.Store();
            _tutorialMode = false;
            okButton.ShouldReceiveInput = true;
            heroButton.ShouldReceiveInput = true;
            armyButton.ShouldReceiveInput = true;
            if (_tutorialMsg)
            {
                _tutorialMsg.Close();
                _tutorialMsg = null;
            }
        }

        /// <summary>
        /// Shows the first message until it is visible and then for 3 s more, then replaces it with
        /// the second message, which stays until the first slot tap. The arrows are reparented
        /// under the second message and share its opacity. The array is then emptied so the arrows
        /// are not handled again. Slot taps open 0.5 s later.
        /// </summary>
        private IEnumerator TutorialCoroutine()
        {
            var pos = transform.position;
            pos.y = pos.y + 100.0f;
            pos.z = pos.z - 4.5f;
            var msg = Instantiate(WorldMap.current.tutorialMessagePrototype, pos, Quaternion.identity);
            msg.SetLocalizedText("Tutorial3.Skills.1", Localization.GetMessage("Tutorial3.Skills.1"));
            while (!msg.isVisible)
            {
                yield return null;
            }

            yield return new WaitForSeconds(3.0f);

            msg.Close();
            _tutorialMsg = Instantiate(WorldMap.current.tutorialMessagePrototype, pos, Quaternion.identity);
            _tutorialMsg.SetLocalizedText("Tutorial3.Skills.2", Localization.GetMessage("Tutorial3.Skills.2"));
            for (var i = 0; i < tutorialArrows.Length; i++)
            {
                tutorialArrows[i].transform.parent = _tutorialMsg.transform;
                tutorialArrows[i].opacityController = _tutorialMsg.opacityController;
                tutorialArrows[i].gameObject.SetActive(true);
            }

            tutorialArrows = new PPOpacityController[0];

            yield return new WaitForSeconds(0.5f);

            for (var i = 0; i < _slots.Count; i++)
            {
                _slots[i].button.Tap = OnSlotTap;
            }

            StartCoroutine("CheckTooltips");
        }

        protected override void OnClose()
        {
            okButton.Tap = null;
            armyButton.Tap = null;
            heroButton.Tap = null;
            for (var i = 0; i < _slots.Count; i++)
            {
                _slots[i].button.Tap = null;
            }

            // Stopped by name, matching how CheckTooltips was started.
            StopCoroutine("CheckTooltips");

            if (_tooltip)
            {
                _tooltip.Close();
                _tooltip = null;
            }
        }

        private void OnSlotTap(PPButtonBase button)
        {
            if (_locked)
            {
                return;
            }

            // The first slot tap ends the tutorial even if that slot turns out to be locked.
            if (_tutorialMode)
            {
                StopTutorial();
            }

            if (_tooltip)
            {
                _tooltip.Close();
                _tooltip = null;
            }

            Player player = Player.Current;
            SkillInfo[] skills = Tables.Skills;
            var slot = (SkillsPopupSlot)button.ComponentReference;
            // Locked slots get no tooltip at all. Every other slot gets one: acquired, unavailable
            // or unaffordable skills show a message, and only a buyable skill gets a wired learn
            // button.
            if (slot.isLocked)
            {
                return;
            }

            // With 2 points and a cost of 3, canBuy is false and the tooltip shows
            // NotEnoughPoints.
            bool canBuy = player.AvailableSkillPoints >= skills[slot.index].Cost;
            var pos = slot.transform.position;
            pos.z = pos.z - 3f;
            SkillTooltip tooltip = Instantiate(tooltipPrototype, pos, Quaternion.identity);
            tooltip.titleKey = "PirateSkills." + slot.id + ".Title";
            tooltip.textKey = "PirateSkills." + slot.id + ".Description";
            if (slot.isAcquired)
            {
                tooltip.message = Localization.GetMessage("PirateSkills.AlreadyLearned");
            }
            else if (!slot.isAvailable)
            {
                tooltip.message = Localization.GetMessage("PirateSkills.PreviousRequired");
            }
            else if (!canBuy)
            {
                tooltip.message = Localization.GetMessage("PirateSkills.NotEnoughPoints");
            }
            else
            {
                // OnLearnTap reads back the tooltip object and the slot through these references.
                tooltip.button.ObjectReference = tooltip.gameObject;
                tooltip.button.ComponentReference = slot;
                tooltip.button.Tap = OnLearnTap;
            }
            tooltip.cost = Tables.Skills[slot.index].Cost;
            tooltip.gameObject.SetActive(true);
            _tooltip = tooltip;
        }

        private void OnLearnTap(PPButtonBase button)
        {
            // Closes the tooltip if it is the current one, then checks every purchase condition
            // again, because state can change after the tooltip opens.
            var tooltip = button.ObjectReference.GetComponent<Tooltip>();
            if (_tooltip == tooltip)
            {
                _tooltip.Close();
                _tooltip = null;
            }

            if (_locked)
            {
                return;
            }

            var slot = (SkillsPopupSlot) button.ComponentReference;
            Player player = Player.Current;
            SkillInfo[] skills = Tables.Skills;
            if (player.Skills.Contains(skills[slot.index].Id))
            {
                return;
            }

            if (!slot.isAvailable)
            {
                return;
            }

            if (player.AvailableSkillPoints < skills[slot.index].Cost)
            {
                return;
            }

            // A false result from Add means the skill was already present, so nothing is spent.
            // Otherwise OnAchieve runs, points are deducted and saved, and Refresh(true) animates
            // the slot and rope changes.
            if (player.Skills.Add(skills[slot.index].Id))
            {
                skills[slot.index].OnAchieve?.Invoke(player);
                player.AvailableSkillPoints -= skills[slot.index].Cost;
                Save.Current.Store();
                var pos = slot.transform.position;
                pos.z = pos.z - 3.0f;
                Instantiate(learnEffectPrototype, pos, Quaternion.identity);
                Refresh(true);
            }
        }

        private void OnHeaderTabTap(PPButtonBase button)
        {
            if (_locked)
            {
                return;
            }

            _locked = true;
            // The button's ComponentReference is a popup prefab, spawned at this popup's position.
            // This popup moves 5 units further along z, and _locked stays set until WaitForPopup
            // closes it once the new popup is visible.
            Popup popup = (Popup)Instantiate(button.ComponentReference, transform.position, Quaternion.identity);
            transform.Translate(0.0f, 0.0f, 5.0f);
            popup.gameObject.SetActive(true);
            StartCoroutine(WaitForPopup(popup));
        }

        private void OnCloseTap(PPButtonBase button)
        {
            if (_locked)
            {
                return;
            }

            Close(button);
        }

        /// <summary>
        /// Runs every frame until OnClose stops it. Any touch that begins on this popup's touch
        /// layer closes the open tooltip.
        /// </summary>
        private IEnumerator CheckTooltips()
        {
            while (true)
            {
                if (_tooltip)
                {
                    PPTouchLayer.TouchesCollection touches = touchLayer.Touches;
                    for (var i = 0; i < touches.Count; i++)
                    {
                        if (touches[i].State != PPTouchState.Began)
                        {
                            continue;
                        }

                        _tooltip.Close();
                        _tooltip = null;
                        break;
                    }
                }

                yield return null;
            }
        }

        private IEnumerator WaitForPopup(Popup popup)
        {
            do
            {
                yield return null;
            } while (!popup.isVisible);

            Close();
        }

        private void Refresh(bool animated)
        {
            starsText.text = Player.Current.AvailableSkillPoints.ToString();

            for (var i = 0; i < _slots.Count; i++)
            {
                _slots[i].Refresh(animated);
            }

            for (var i = 0; i < _ropes.Length; i++)
            {
                SkillsPopupRope rope = _ropes[i];
                bool wasEnabled = rope.isEnabled;
                SkillsPopupSlot fromSlot = rope.from.GetComponentInChildren<SkillsPopupSlot>();
                SkillsPopupSlot toSlot = rope.to.GetComponentInChildren<SkillsPopupSlot>();
                // A rope stays enabled only while neither end slot is finally locked. When
                // refreshing with animation, a rope that has just turned off is burned rather than
                // simply hidden.
                rope.isEnabled = !fromSlot.isFinallyLocked && !toSlot.isFinallyLocked;
                if (animated && !rope.isEnabled && rope.isEnabled != wasEnabled)
                {
                    StartCoroutine(BurnRope(rope.sprite));
                }
            }
        }

        /// <summary>
        /// Pushes the burn material and fades the sprite with an ease-out over 1.5 s, overriding
        /// the zero opacity the setter has just applied. It ends at opacity 0 and pops the
        /// material.
        /// </summary>
        private IEnumerator BurnRope(PPSprite sprite)
        {
            sprite.PushMaterial(burnMaterial, true);
            for (var time = 1.5f; time > 0.0f; time -= Time.deltaTime)
            {
                sprite.opacity = Easings.easeOutQuad(1.0f, 0.0f, 1.0f - time/1.5f);
                yield return null;
            }

            sprite.opacity = 0.0f;
            sprite.PopMaterial();
        }
    }

    public sealed class SkillsPopupRope : MonoBehaviour
    {
        /// <summary>
        /// The sprite is looked up on first use and cached; the isEnabled setter shows or hides it
        /// at once.
        /// </summary>
        public PPSprite sprite => _sprite ? _sprite : _sprite = GetComponent<PPSprite>();
        private PPSprite _sprite;

        public GameObject from;
        public GameObject to;

        private bool _isEnabled = true;

        public bool isEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                sprite.opacity = _isEnabled ? 1.0f : 0.0f;
            }
        }
    }
}
