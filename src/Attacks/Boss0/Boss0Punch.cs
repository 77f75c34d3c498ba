using System;
using System.Collections.Generic;
using UnityEngine;

namespace Attacks.Boss0
{
    /// <summary>
    /// Punch: follows a random enemy while winding up, passing through it, then stops, restores
    /// collision and deals damage for PunchLoopTime.
    /// </summary>
    public class Boss0Punch : Boss0BaseAttack
    {
        public bool Punching;

        public bool _Following;
        public PlayerController Target;

        public float Damage
        {
            get { return Configuration.GlobalConfig.GetConfiguredOverride(_Damage, "Boss0.Attacks.PunchDamage"); }
            set { _Damage = value; }
        }
        [SerializeField]
        private float _Damage = 5f;
        public float WindupTime = 1f;
        public float WindupFloatTime = 0.2f;
        public float PunchLoopTime = 0.6f;
        public float CooldownTime = 0.4f;
        //The amount of units above the target player that the boss should hover
        public float AmountToHoverOverPlayer = 4.5f;
        //The speed at which the boss should move to hover over the target player
        public float TeleportSpeed = 20f;

        public PlayerController PickTarget()
        {
            //Pick a random target
            return PlayerManager.GetRandomEnemy(Player.Team);
        }

        /// <summary>
        /// Records each boss/target collider pair whose collision was switched off, so exactly
        /// those pairs get restored.
        /// </summary>
        [Serializable]
        private struct NoCollidePair{
            public Collider2D one;
            public Collider2D two;
        }
        [SerializeField]
        private List<NoCollidePair> noCollides = new List<NoCollidePair>();
        private int oldLayer;
        public override void SetupAttack()
        {
            // Drop pairs left over from an earlier run before new ones are added.
            noCollides.Clear();
            // Kept before any early end, so completion always puts back the layer the boss had.
            oldLayer = Player.gameObject.layer;
            //If the target is null, pick one to target
            if (!Target)
            {
                Target = PickTarget();
            }

            //If the target is still null, don't perform the attack
            if (!Target)
            {
                CompleteAttack();
                return;
            }

            //Ignore collision between target and boss, so boss can go through them
            // The boss stays on this layer for the whole attack. The old layer is put back in the
            // final cooldown step, or on completion when the attack ends early.
            Player.gameObject.layer = LayerMask.NameToLayer("NoCollideWithWorld");

            // Every boss collider is paired with every target collider: 3 × 2 gives 6 pairs.
            foreach (var bCollider in Player.GetComponentsInChildren<Collider2D>())
            {
                foreach (var plCol in Target.GetComponentsInChildren<Collider2D>())
                {
                    Physics2D.IgnoreCollision(bCollider, plCol, true);
                    noCollides.Add(new NoCollidePair(){one = bCollider, two = plCol});
                }
            }
            Debug.Log($"Punching {Target}", Player);


            //Anim
            Player.Anim.WindingUp = true;

            Punching = false;
            //Tell the boss to follow the target
            _Following = true;

            Attacker.RunDelayed(() =>
            {
                //If this ceases to be the current attlck, ignore the order
                if (!IsCurrentAttack) return;
                // Collision with the target comes back at the end of the windup, before the punch
                // lands.
                foreach (var item in noCollides)
                {
                    //Restore collision with target
                    Physics2D.IgnoreCollision(item.one, item.two, false);
                }
                noCollides.Clear();
                // Following stops here, so the boss stays at its last hover spot for
                // WindupFloatTime before striking.
                _Following = false;

                Attacker.RunDelayed(() =>
                {
                    //If this ceases to be the current attlck, ignore the order
                    if (!IsCurrentAttack) return;
                    //Play sound
                    SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss0/Boss0_Punch", transform, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);


                    //Stop following
                    Punching = true;

                    //Shake
                    ScreenShake.AddScreenShake(3, 0.75f, 2);

                    //Anim
                    Player.Anim.WindingUp = false;

                    Attacker.RunDelayed(() =>
                    {
                        //If this ceases to be the current attlck, ignore the order
                        if (!IsCurrentAttack) return;
                        Punching = false;
                        Player.Anim.CoolingDown = true;

                        //Delay the cooldown
                        Attacker.RunDelayed(() =>
                        {
                            //If this ceases to be the current attlck, ignore the order
                            if (!IsCurrentAttack) return;
                            //Restore collision with world
                            Player.gameObject.layer = oldLayer;
                            Player.Anim.CoolingDown = false;
                            CompleteAttack();

                            // Target is cleared after completing, so the next run picks a fresh
                            // enemy.
                            Target = null;

                        }, CooldownTime);
                    }, PunchLoopTime);
                }, WindupFloatTime);

            }, WindupTime);
        }

        public override void Update()
        {
            Player.Move.DesiredMove = Vector2.zero;
        }
        public override void FixedUpdate()
        {
            // Punching takes priority over following.
            if (Punching)
            {
                //Apply damage to target
                ApplyDamage(TargetCollider, Damage);
            }

            else if (_Following && Target )
            {
                // t = 0.02 × 20 = 0.4, so each step closes 40% of the gap to a point
                // AmountToHoverOverPlayer above the target.
                var lerpedPos = Vector3.Lerp(Player.transform.position, Target.transform.position + Vector3.up * AmountToHoverOverPlayer, Time.deltaTime * TeleportSpeed);
                Player.Move.transform.position = lerpedPos;
            }
        }
        public override void Interrupt()
        {
            CompleteAttack();
        }

        public override void OnAttackCompleted()
        {
            WindingUp = false;
            CoolingDown = false;
            
            // Also runs on interrupt, so collision with the target and the world is restored and
            // the target cleared even if the punch never landed.
            foreach (var item in noCollides)
            {
                //Restore collision with target
                Physics2D.IgnoreCollision(item.one, item.two, false);
            }
            noCollides.Clear();
            Player.gameObject.layer = oldLayer;
            Target = null;
        }
    }
}
