/*
 * Battle script for the opening mission. Configuration clears the mission node, event and
 * checkpoint, disables the exit button, hides the win popup and zeroes the battle rewards. The
 * show phase plays a dialog, spawns the configured CPU stacks hidden and hands the first one to
 * the tutorial as its ghost. It then waits for textures and sounds, plays the spawn animation,
 * reveals the stacks and plays a second dialog. Winning and losing play the same closing dialog,
 * and returning goes to a fixed comics scene.
 */
using System.Collections;
using Braveland.GameData;
using PPTech;
using UnityEngine;

namespace Braveland.Book3
{
    /// <summary>
    /// One CPU stack to place at show time: the creature, its count and the tile it stands on.
    /// </summary>
    [System.Serializable]
    public class Mission_H0_1_Spawn
    {
        public Creature creature;
        public int count;
        public FieldTile tile;
    }
    
    public class Mission_H0_1 : BattleSceneScript
    {
        public Mission_H0_1_Spawn[] spawn;
        public AnimationChain spawnAnimation;
        public Mission_H0_1_Lightnings spawnLightnings;
        public BattleTutorial1 tutorial;

        /// <summary>
        /// Returns null rather than a routine, so these settings take effect when the method is
        /// called.
        /// </summary>
        protected override IEnumerator OnConfigure()
        {
            BattleScene.missionNode = null;
            BattleScene.missionEvent = null;
            BattleScene.checkpoint = null;
            SingletonBehaviour<BattleScene>.current.exitButton.IsEnabled = false;
            SingletonBehaviour<BattleScene>.current.hideWinPopup = true;
            return null;
        }

        protected override IEnumerator OnConfigureBattleResult()
        {
            BattleResult.xp = 0;
            BattleResult.goldMinus = 0;
            BattleResult.goldPlus = 0;
            BattleResult.isConfigured = true;
            return null;
        }

        protected override System.Collections.IEnumerator OnShow()
        {
            var scene = SingletonBehaviour<BattleScene>.current;

            var chat = scene.OpenChat();
            yield return chat.SpeakLeft("face_shipboy", Localization.GetMessage("B3Chat.Mission_H0_1.Show.1"));
            yield return chat.SpeakRight("face_ghost", Localization.GetMessage("B3Chat.Mission_H0_1.Show.2"));
            yield return chat.Close();

            for (int i = 0; i < spawn.Length; i++)
            {
                var stack = scene.InstantiateCreature(spawn[i].creature, scene.cpuPlayer, spawn[i].tile, spawn[i].count);
                // Stacks start fully transparent and are revealed only after the spawn animation
                // ends; each tile is also added as a lightning target.
                stack.creature.sprite.opacity = 0;
                this.spawnLightnings.targets.Add(spawn[i].tile);
            }
            // The ghost is read from the first spawn tile's creature, so spawn[0] decides which
            // stack BattleTutorial1 scripts.
            if (spawn.Length > 0 && tutorial)
            {
                tutorial.ghost = spawn[0].tile.creature;
            }

            // One frame is yielded before polling the texture and sound managers.
            yield return null;

            while (GlobalSingleton<PPTextureManager>.current.isLoading || GlobalSingleton<PPSoundManager>.current.isLoading)
            {
                yield return null;
            }

            // Polled once per frame until the spawn animation chain has finished.
            var animationSequence = AnimationSequence.Acquire();
            animationSequence.Play(this.spawnAnimation);
            while (!animationSequence.CheckFinished())
            {
                yield return null;
            }

            for (int i = 0; i < spawn.Length; i++)
            {
                spawn[i].tile.creature.creature.sprite.opacity = 1;
            }

            chat = scene.OpenChat();
            yield return chat.SpeakLeft("face_captain_01", Localization.GetMessage("B3Chat.Mission_H0_1.Show.3"));
            yield return chat.SpeakLeft("face_captain_01", Localization.GetMessage("B3Chat.Mission_H0_1.Show.4"));
            yield return chat.SpeakLeft("face_hero_captain", Localization.GetMessage("B3Chat.Mission_H0_1.Show.5"));
            yield return chat.SpeakLeft("face_captain_01", Localization.GetMessage("B3Chat.Mission_H0_1.Show.6"));
            yield return chat.Close();
        }

        protected override System.Collections.IEnumerator OnWin()
        {
            var scene = SingletonBehaviour<BattleScene>.current;

            var chat = scene.OpenChat();
            yield return chat.SpeakLeft("face_captain_01", Localization.GetMessage("B3Chat.Mission_H0_1.Win.1"));
            yield return chat.SpeakRight("face_ghost", Localization.GetMessage("B3Chat.Mission_H0_1.Win.2"));
            yield return chat.SpeakLeft("face_shipboy", Localization.GetMessage("B3Chat.Mission_H0_1.Win.3"));
            yield return chat.SpeakLeft("face_captain_01", Localization.GetMessage("B3Chat.Mission_H0_1.Win.4"));
            yield return chat.SpeakLeft("face_shipboy", Localization.GetMessage("B3Chat.Mission_H0_1.Win.5"));
            yield return chat.Close();
        }

        protected override System.Collections.IEnumerator OnLose()
        {
            // Plays the same dialog for a loss as for a win.
            return OnWin();
        }

        protected override IEnumerator OnReturnToWorldMap()
        {
            SingletonBehaviour<BattleScene>.current.sceneToReturn = "b3_comics_start_explode";
            return null;
        }

        private void OnDrawGizmos()
        {
            // Editor gizmo: marks each spawn tile that is set with a black sphere of radius 5.
            if (spawn != null)
            {
                Gizmos.color = Color.black;
                for (int i = 0; i < spawn.Length; i++)
                {
                    if (spawn[i].tile)
                    {
                        Gizmos.DrawSphere(spawn[i].tile.transform.position, 5f);
                    }
                }
            }
        }
    }
}
