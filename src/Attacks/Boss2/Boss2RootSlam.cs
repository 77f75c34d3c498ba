/*
 * Runs a root slam. After WindupTime the outer roots are activated and the inner roots follow
 * InnerDelay later. Update waits until no object in Roots is active before starting the cooldown
 * that completes the attack. OnAttackCompleted deactivates every root.
 */
using Attacks;
using UnityEngine;
using UnityEngine.Rendering;

namespace Attacks.Boss2
{
    public class Boss2RootSlam : Boss2BaseAttack
    {
        private float _WindupTime = 0.5f;
        public float WindupTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_WindupTime, "Boss2.Attacks.RootSlam.WindupTime"); } }

        private float _InnerDelay = 2;
        public float InnerDelay { get { return Configuration.GlobalConfig.GetConfiguredOverride(_InnerDelay, "Boss2.Attacks.RootSlam.InnerDelay"); } }

        private float _CooldownTime = 1;
        public float CooldownTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_CooldownTime, "Boss2.Attacks.RootSlam.CooldownTime"); } }

        public override void SetupAttack()
        {
            Windup();
        }

        public override void Update()
        {
            foreach (var item in Assignment.Roots)
            {
                // Any active root means the slam is still in progress.
                if (item.gameObject.activeInHierarchy) return;
            }

            // The flags keep this from firing during the windup, before any roots appear, or again
            // once the cooldown has begun.
            if (!WindingUp && !CoolingDown)
            {
                Cooldown();
            }
        }

        public override void OnAttackCompleted()
        {
            foreach (var item in Assignment.Roots)
            {
                item.gameObject.SetActive(false);
            }
            WindingUp = CoolingDown = false;
        }

        private void Windup()
        {
            WindingUp = true;

            RunDelayed(() => {
                WindingUp = false;
                Loop();
            }, WindupTime);
        }

        private void Loop()
        {
            foreach (var item in Assignment.OuterRoots)
            {
                item.gameObject.SetActive(true);
            }
            RunDelayed(() =>
            {
                foreach (var item in Assignment.InnerRoots)
                {
                    item.gameObject.SetActive(true);
                }
            }, InnerDelay);

        }

        private void Cooldown()
        {
            CoolingDown = true;
            RunDelayed(() =>
            {
                CompleteAttack();            
            }, CooldownTime);
        }
    }
}
