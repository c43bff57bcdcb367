/*
 * Minigame object for a boss encounter. Its Inspector data is a list of stages, each listing the
 * minigame types it may use, plus an optional final scene scenario. PlayFinalStage starts that
 * scenario only when one is assigned.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.MinigameManagement
{
    /// <summary>
    /// Boss minigame object made of several stages.
    /// </summary>
    public class BossMinigameObject : AbstractMinigameObject
    {
        /// <summary>
        /// The class is serializable so that each stage can be edited inline in the Inspector list.
        /// </summary>
        [Serializable]
        public sealed class Stage
        {
            [SerializeField]
            private List<MinigameTypes> _availableMinigames;

            public List<MinigameTypes> AvailableMinigames => _availableMinigames;
        }

        public List<Stage> AvailableStages => _availableStages;

        [SerializeField]
        private List<Stage> _availableStages;

        [SerializeField]
        private FinalSceneScenario _finalStage;

        public void PlayFinalStage()
        {
            if (_finalStage != null)
            {
                _finalStage.StartFinalScene();
            }
        }
    }
}
