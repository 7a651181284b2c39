/*
 * Works out one skill node's state from the player's learned skills and save variables, and shows
 * it through the icon and the cost opacity. Refresh derives acquired, then finally locked, then
 * locked, then available, and each flag depends on the ones before it. The owner must set id and
 * index before Configure or Refresh. Animated refreshes run at most one transition coroutine at a
 * time, held in _coroutine.
 */
using Braveland.Book3.GameData;
using Braveland.GameData;
using LitJson;
using System;
using System.Collections;
using UnityEngine;
using static Braveland.Book3.GameData.Tables;
using Player = Braveland.Book3.GameData.Player;

namespace Braveland.Book3.UI
{
    public sealed class SkillsPopupSlot : MonoBehaviour
    {
        public PPSprite icon;
        public PPSpriteButton button;
        public PPOpacityController opacityController;
        public PPOpacityController cost;
        public PPTextMesh costText;

        [NonSerialized] public string id;
        [NonSerialized] public int index;

        public bool isAcquired { get; private set; }
        public bool isLocked { get; private set; }
        public bool isFinallyLocked { get; private set; }
        public bool isAvailable { get; private set; }

        /// <summary>
        /// Holds the running transition so a later Refresh can stop it and reset the icon's scale
        /// and opacity.
        /// </summary>
        private IEnumerator _coroutine;

        public void Configure()
        {
            SkillInfo[] skills = Tables.Skills;
            costText.text = skills[index].Cost.ToString();
        }

        public void Refresh(bool animated)
        {
            bool wasAcquired = isAcquired;
            bool wasLocked = isLocked;
            bool wasAvailable = isAvailable;
            // Acquired overrides everything, so a learned skill is never locked. An unlearned
            // skill is locked when a same-group, same-tier sibling is learned, or when its save
            // variable is unset.
            isAcquired = Player.Current.Skills.Contains(id);
            isFinallyLocked = !isAcquired && CalcFinallyLocked();
            isLocked = !isAcquired && (isFinallyLocked || CalcLocked());
            isAvailable = !isLocked && CalcAvailable();
            // Interrupting a transition resets only the icon. The cost keeps its current opacity,
            // and the branch below either animates from there or sets it outright.
            if (_coroutine != null)
            {
                StopCoroutine(_coroutine);
                _coroutine = null;
                icon.scale = Vector2.one;
                icon.opacity = 1.0f;
            }

            // Animations play only on a change of state: a newly acquired skill fades its cost to
            // 0, a newly locked one plays LockCoroutine, and a newly available one fades its cost
            // to 1.
            if (isAcquired)
            {
                icon.Play("frame_gold");
                if (animated && !wasAcquired)
                {
                    StartCoroutine(_coroutine = CostCoroutine(0.0f));
                }
                else
                {
                    cost.opacity = 0.0f;
                }
            }
            else if (isLocked)
            {
                if (animated && !wasLocked)
                {
                    StartCoroutine(_coroutine = LockCoroutine());
                }
                else
                {
                    icon.Play("zaglushka");
                    cost.opacity = 0.0f;
                }
            }
            else if (isAvailable)
            {
                icon.Play(null);
                if (animated && !wasAvailable)
                {
                    StartCoroutine(_coroutine = CostCoroutine(1.0f));
                }
                else
                {
                    cost.opacity = 1.0f;
                }
            }
            else
            {
                // Neither acquired, locked nor available, so the icon is blank and the cost
                // hidden.
                icon.Play(null);
                cost.opacity = 0.0f;
            }
        }

        /// <summary>
        /// Lerps the cost opacity from its current value to target over 0.5 s, so fading from 1 to
        /// 0 gives 0.5 at 0.25 s. Afterwards the exact target is set.
        /// </summary>
        private IEnumerator CostCoroutine(float target)
        {
            float start = cost.opacity;
            for (var time = 0.0f; time < 0.5f; time += Time.deltaTime)
            {
                float t = time / 0.5f;
                cost.opacity = Mathf.Lerp(start, target, t);
                yield return null;
            }

            cost.opacity = target;
            _coroutine = null;
        }

        /// <summary>
        /// Over 0.5 s the lock icon shrinks from twice its size to normal and fades in, while the
        /// cost fades out.
        /// </summary>
        private IEnumerator LockCoroutine()
        {
            var startScale = new Vector2(2.0f, 2.0f);
            float startCost = cost.opacity;
            icon.Play("zaglushka");
            for (var time = 0.0f; time < 0.5f; time += Time.deltaTime)
            {
                float t = time / 0.5f;
                icon.scale = Vector2.Lerp(startScale, Vector2.one, t);
                icon.opacity = t;
                cost.opacity = Mathf.Lerp(startCost, 0f, t);
                yield return null;
            }

            icon.scale = Vector2.one;
            icon.opacity = 1f;
            cost.opacity = 0f;
            _coroutine = null;
        }

        /// <summary>
        /// Skills sharing a group and tier exclude each other, and learning one finally locks the
        /// rest. With A and B in group 2 tier 1, learning A finally locks B. The slot's own index
        /// is skipped.
        /// </summary>
        private bool CalcFinallyLocked()
        {
            SkillInfo[] skills = Tables.Skills;
            Player player = Player.Current;
            int group = skills[index].Group;
            int tier = skills[index].Tier;
            for (var i = 0; i < skills.Length; i++)
            {
                if (i == index)
                {
                    continue;
                }

                if (skills[i].Group != group || skills[i].Tier != tier)
                {
                    continue;
                }

                if (!player.Skills.Contains(skills[i].Id))
                {
                    continue;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// A skill with no Variable is never locked here; one with a Variable stays locked until
        /// that save variable is true.
        /// </summary>
        private bool CalcLocked()
        {
            SkillInfo[] skills = Tables.Skills;
            Variables variables = Save.Current.Variables;
            if (!string.IsNullOrEmpty(skills[index].Variable))
            {
                if (!variables.Data.Bool(skills[index].Variable))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tier 0 (and any lower tier) is always available. Tier t needs at least one learned skill
        /// of the same group at tier t-1, so tier 2 needs any learned tier-1 skill in its group.
        /// </summary>
        private bool CalcAvailable()
        {
            SkillInfo[] skills = Tables.Skills;
            int prevTier = skills[index].Tier - 1;
            if (prevTier < 0)
            {
                return true;
            }

            Player player = Player.Current;
            int group = skills[index].Group;
            for (var i = 0; i < skills.Length; i++)
            {
                if (skills[i].Group != group || skills[i].Tier != prevTier)
                {
                    continue;
                }

                if (!player.Skills.Contains(skills[i].Id))
                {
                    continue;
                }

                return true;
            }

            return false;
        }
    }
}
