/*
 * Runs a gust. After WindupTime it starts a looping wind sound and particles and may spawn
 * minions. For LoopTime it then pushes every living enemy with a Move component away from the boss
 * on each physics step. When the loop ends, the sound fades, the particles stop, and the attack
 * completes after CooldownTime. The fading flag keeps OnAttackCompleted from starting a second
 * fade after the loop has already faded the sound.
 */
using Attacks;
using UnityEngine;
using UnityEngine.Rendering;
using AI.Boss2;

namespace Attacks.Boss2
{
    public class Boss2Gust : Boss2BaseAttack
    {
        private float _WindupTime = 1;
        public float WindupTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_WindupTime, "Boss2.Attacks.Gust.WindupTime"); } }

        private float _LoopTime = 4;
        public float LoopTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_LoopTime, "Boss2.Attacks.Gust.LoopTime"); } }

        private float _CooldownTime = 1;
        public float CooldownTime { get { return Configuration.GlobalConfig.GetConfiguredOverride(_CooldownTime, "Boss2.Attacks.Gust.CooldownTime"); } }

        private float _PushStrength = 2.5f;
        public float PushStrength { get { return Configuration.GlobalConfig.GetConfiguredOverride(_PushStrength, "Boss2.Attacks.Gust.PushStrength"); } }

        private float _BlockMultiplier = 0.2f;
        public float BlockMultiplier { get { return Configuration.GlobalConfig.GetConfiguredOverride(_BlockMultiplier, "Boss2.Attacks.Gust.BlockMultiplier"); } }

        public float AudioFadeTime { get { return 1.25f; } }
        private AudioSource _src;
        private float nextSpawn;
        
        public override void SetupAttack()
        {
            fading = false;
            _src = null;
            Windup();
        }

        public override void OnAttackCompleted()
        {
            // Handles completion that happens before the loop callback has faded the sound.
            if (_src && _src.isPlaying && !fading)
            {
                _src.FadeOut(AudioFadeTime);
                fading = true;
            }
            WindingUp = CoolingDown = false;
        }

        private bool fading;

        public override void FixedUpdate()
        {
            if (Firing)
            {
                ScreenShake.AddScreenShake(4f, 0.8f, 5, "Boss2.Attacks.Gust.BlowShake");
                var enemies = PlayerManager.GetEnemiesOf(Player.Team);
                foreach (PlayerController player in enemies)
                {
                    if (!player.Alive || !player.Move)
                        continue;
                    
                    // The push is radial from the boss and has the same magnitude at any distance.
                    Vector2 direction = (player.transform.position - transform.position).normalized;

                    // Blocking enemies take only BlockMultiplier of the push, and only while they
                    // can pay endurance of twice the step's delta time; for example, 2.5 * 0.2 =
                    // 0.5. TrySpendEndurance is called only for blocking players.
                    player.Move.AddForce(direction * PushStrength * (player.Blocking && player.TrySpendEndurance(Time.deltaTime * 2) ? BlockMultiplier : 1));
                }
            }
        }

        private void Windup()
        {
            WindingUp = true;

            RunDelayed(() =>{
                WindingUp = false;
                Loop();
                // The source is assigned after Loop returns, which is before the LoopTime callback
                // that fades it.
                _src = SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss2/Boss2_Gust_Loop", transform, MixerGroups.Master.Diagetic.Enemies.Mixer, .6f);
            }, WindupTime);
        }

        private void Loop()
        {
            Firing = true;
            if (Assignment.GustParticles)
                Assignment.GustParticles.Play();
            
            if (Boss2State && Boss2State.ShouldSpawnMinions)
            {
                foreach (Transform t in Assignment.WorldMinionSpawns)
                {
                    // Each spawn point rolls separately, with a 20% default chance, and the static
                    // spawn permission is checked before every roll.
                    if (Boss2AttackAssignment.CanSpawnMinions && Random.Range(0f, 100f) < Configuration.GlobalConfig.GetConfiguredOverride(20f, "Boss2.Attacks.Gust.MinionSpawnChance"))
                    {
                        GameObject minionObject = Instantiate(Assignment.MinionPrefabs.Random());
                        minionObject.transform.position = t.transform.position;
                    }
                }
            }
            RunDelayed(() =>
            {
                _src.FadeOut(AudioFadeTime);
                fading = true;
                Firing = false;
                Cooldown();
            }, LoopTime);

        }

        private void Cooldown()
        {
            CoolingDown = true;

            if (Assignment.GustParticles)
                Assignment.GustParticles.Stop();

            RunDelayed(() =>
            {
                CompleteAttack();            
            }, CooldownTime);
        }
    }
}
