using System;
using System.Collections.Generic;
using UnityEngine;

namespace Attacks.Boss0
{
    /// <summary>
    /// Drill attack: after the windup it records where each living enemy stands, then after
    /// TentacleLoopTime spawns one tentacle at each recorded spot. The tentacles last until the
    /// attack completes.
    /// </summary>
    public class Boss0Drill : Boss0BaseAttack
    {
        public bool _Following;
        //List of players to target with the attack
        public List<PlayerController> Targets;
        public List<GameObject> SpawnedTentacles;

        //Damage dealt by the attack
        [SerializeField]
        private float _Damage = 4f;
        /// <summary>
        /// The configured override for "Boss0.Attacks.DrillDamage" takes precedence over the
        /// serialized value, so setting this only changes the fallback.
        /// </summary>
        public float Damage { 
            get { return Configuration.GlobalConfig.GetConfiguredOverride(_Damage, "Boss0.Attacks.DrillDamage"); } 
            set { _Damage = value; }
        }
        //Time before the attack first starts
        public float WindupTime = 1f;
        //Time between the boss burrowing and the tentacles rising
        public float TentacleLoopTime = 0.6f;
        //Time after the attack has been made before it can be used again
        public float CooldownTime = 0.4f;
        //The amount of units above the target player that the boss should hover
        public float AmountToHoverOverPlayer = 4.5f;
        //The speed at which the boss should move to hover over the target player
        public float TeleportSpeed = 20f;

        //Tentacle prefab ran by boss
        public GameObject TentaclePrefab => (Attacker.AttackAssignment as DemoBossAttackAssignment) == null ? null : (Attacker.AttackAssignment as DemoBossAttackAssignment).TentaclePrefab;

        public override void SetupAttack()
        {
            //If targets is null, make it
            if (Targets == null)
            {
                // The lists are reused between runs and cleared here, so no targets or tentacle
                // references carry over from an earlier run.
                Targets = new List<PlayerController>();
            }
            else
            {
                Targets.Clear();
            }

            //If spawned tenctacles is null, make it
            if (SpawnedTentacles == null)
            {
                SpawnedTentacles = new List<GameObject>();
            }
            else
            {
                SpawnedTentacles.Clear();
            }

            //Add all players that the boss can attack to the list
            Targets.AddAllFromEnumerable(PlayerManager.GetEnemiesOf(Player.Team));

            //If there are no targets, complete the attack
            if (Targets.Count == 0)
            {
                // With no enemies the attack ends at once, and no sound, animation or delayed step
                // is scheduled.
                CompleteAttack();
                return;
            }

            SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss0/Boss0_Drill_Windup", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);

            //Anim
            Player.Anim.WindingUp = true;

            //Tell the boss to follow the targets
            _Following = true;

            //Delay the attack for a certain amount of time
            Attacker.RunDelayed(() =>
            {
                //If this ceases to be the current attlck, ignore the order
                if (!IsCurrentAttack) return;

                //Positions of targets that are alive
                List<Vector3> positions = new List<Vector3>();
                //For every target that is alive, add its position to the list
                foreach (var target in Targets)
                {
                    //If target isnt null and is alive, add its position into the list
                    if (target && target.Health.IsAlive)
                    {
                        // Positions are taken at burrow time, not at spawn time, so a player who
                        // moves during TentacleLoopTime avoids the tentacle. Dead or destroyed
                        // targets get no tentacle.
                        positions.Add(target.transform.position);
                    }
                }

                //Play sound
                SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss0/Boss0_Drill_Burrow", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);

                //Screen shake
                ScreenShake.AddScreenShake(2, 0.5f, 6);

                //Anim
                Player.Anim.WindingUp = false;

                //Delay
                Attacker.RunDelayed(() =>
                {
                    //If this ceases to be the current attlck, ignore the order
                    if (!IsCurrentAttack) return;

                    //For each player location, spawn a tentacle and set the tentacle to be ran by the player
                    foreach (var pos in positions)
                    {
                        //Spawn the tentacle and get a reference to its projectile
                        GameObject newTen = GameObject.Instantiate(TentaclePrefab, pos, Quaternion.identity);
                        Projectile proj = newTen.GetComponent<Projectile>();
                        // Only the owner and damage are replaced. Speed and type come from the
                        // prefab's own Projectile.
                        proj.Setup(Player.Attacker, proj.Speed, Damage, proj.Type, false, null);

                        //Add the tentacle to the list
                        SpawnedTentacles.Add(newTen);

                        //Play sound
                        SoundManager.PlaySpatialSound(newTen.transform.position, "Sounds/Bosses/Boss0/Boss0_Drill_Tentacle_Rise", null, MixerGroups.Master.Diagetic.Enemies.Mixer, 0.6f);
                        ScreenShake.AddScreenShake(2, 0.25f, 4);
                    }
                    // Each delayed step checks IsCurrentAttack, so once the attack is interrupted
                    // or replaced no later step runs.
                    Player.Anim.CoolingDown = true;

                    //Delay the cooldown
                    Attacker.RunDelayed(() =>
                    {
                        //If this ceases to be the current attlck, ignore the order
                        if (!IsCurrentAttack) return;
                        CompleteAttack();
                    }, CooldownTime);
                }, TentacleLoopTime);
            }, WindupTime);
        }
        public override void OnAttackCompleted()
        {
            CoolingDown = false;
            WindingUp = false;

            Targets.Clear();

            Player.Anim.CoolingDown = false;

            //Destroy all tentacles
            foreach (var g in SpawnedTentacles)
            {
                // Tentacles are destroyed on every completion, including an interrupt, so they
                // never outlive the attack.
                Destroy(g);
            }
            SpawnedTentacles.Clear();
        }

        public override void Update()
        {
            // The boss holds still for the whole attack.
            Player.Move.DesiredMove = Vector2.zero;
        }
        public override void FixedUpdate()
        {
        }
        public override void Interrupt()
        {
            //Remove charging and cooldown
            WindingUp = false;
            CoolingDown = false;
            // Clear the flags first, then CompleteAttack, which runs OnAttackCompleted and
            // destroys any tentacles.
            CompleteAttack();
        }
    }
}
