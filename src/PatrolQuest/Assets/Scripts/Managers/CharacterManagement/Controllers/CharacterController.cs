/*
 * Plays the Animator's "run" bool for a set real-time duration after each move call and clears it
 * in Update once the deadline passes.
 */
using UnityEngine;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Managers.CharacterManagement.Controllers
{
    public class CharacterController : AbstractCharacterController
    {
        private bool _run;
        private float _targetTime;

        public override void MoveToMinigame(float movementDuration, float maxSpeedFactor)
        {
            // Each call pushes the deadline to now plus movementDuration, so repeated calls extend
            // running; real time ignores timeScale.
            _targetTime = Time.realtimeSinceStartup + movementDuration;
            if (!_run)
                SetRun(true);
        }

        public override void Move(float movementDuration, float maxSpeedFactor)
        {
            _targetTime = Time.realtimeSinceStartup + movementDuration;
            if (!_run)
                SetRun(true);
        }

        public override void Stop()
        {
        }

        private void Update()
        {
            // Turns running off once the deadline passes; the bool is only written on changes.
            if (_run && Time.realtimeSinceStartup >= _targetTime)
                SetRun(false);
        }

        private void SetRun(bool run)
        {
            _run = run;
            // Needs an Animator on the same object; it is looked up on every change.
            GetComponent<Animator>().SetBool("run", _run);
        }
    }
}
