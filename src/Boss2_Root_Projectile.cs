/*
 * Runs one root-slam strike. OnEnable shakes the screen, plays a sound and rebinds the child
 * health components to Player. Player must therefore be assigned before enabling. Update watches
 * the collider objects switching on and off and acts on each change once: the damage collider
 * appearing triggers the hit shake and sound. The hurt collider appearing and then disappearing
 * triggers the retract sound and optional minion spawns. The object disables itself once the
 * animation finishes, and collisions on DamageCollider damage players.
 */
using UnityEngine;
using System.Collections.Generic;

public class Boss2_Root_Projectile : MonoBehaviour {
    [SerializeField]
    private PlayerController _player;
    public PlayerController Player {
        get {
            return _player;
        }
        set {
            _player = value;
        }
    }
    [SerializeField]
    private float _damage;
    public float Damage {
        get {
            // The stored _damage and a key go to the configuration lookup on every read. The
            // setter only changes the value passed in.
            return Configuration.GlobalConfig.GetConfiguredOverride(_damage, "Boss2.Attacks.RootSlam.Damage");
        }
        set {
            _damage = value;
        }
    }

    public PolygonCollider2D DamageCollider;
    public PolygonCollider2D HurtCollider;
    public List<Transform> MinionSpawns;
    public DamageType DamageType;
    [SerializeField]
    private Animator _anim;
    public Animator Anim {
        get {
            return _anim ? _anim : _anim = GetComponent<Animator>();
        }
    }

    /// <summary>
    /// These one-shot flags are cleared in OnEnable, so each stage fires once per activation.
    /// </summary>
    bool _damageStartFrame;
    bool _hurtStartFrame;
    bool _hurtEndFrame;

    bool _SpawnMinions;
    List<GameObject> MinionList;

    void OnEnable() {
        ScreenShake.AddScreenShake(4, 0.8f, 1, "Boss2.Attacks.RootSlam.StartShake");
        _damageStartFrame = false;
        _hurtStartFrame = false;
        _hurtEndFrame = false;
        SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss2/Boss2_RootSlamRetract_1", null, MixerGroups.Master.Diagetic.Enemies.Mixer);
        Setup(Player);
    }

    void Update() {
        if (Anim) {
            // A normalized time of 1 or more means the current state on layer 0 has played through
            // once.
            if (Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) {
                gameObject.SetActive(false);
            }
        }
        if (!_damageStartFrame && DamageCollider.gameObject.activeInHierarchy) {
            _damageStartFrame = true;
            DamageStart();
        }
        if (!_hurtStartFrame && HurtCollider.gameObject.activeInHierarchy) {
            _hurtStartFrame = true;
        }
        // The retract stage requires the hurt collider to have been active first. A collider that
        // never appears never triggers the retract.
        if (!_hurtEndFrame && _hurtStartFrame && !HurtCollider.gameObject.activeInHierarchy) {
            _hurtEndFrame = true;
            RetractStart();
        }
    }
    void DamageStart() {
        ScreenShake.AddScreenShake(4, 1.5f, 1, "Boss2.Attacks.RootSlam.HitShake");
        SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss2/Boss2_RootSlamHit_1", null, MixerGroups.Master.Diagetic.Enemies.Mixer);
    }
    void RetractStart() {
        SoundManager.PlaySpatialSound(transform.position, "Sounds/Bosses/Boss2/Boss2_RootSlamRetract_1", null, MixerGroups.Master.Diagetic.Enemies.Mixer);
        //  spawn minions
        if (_SpawnMinions && MinionList != null) {
            foreach (var item in MinionSpawns) {
                // Each spawn point rolls on its own against a default 20% chance. With 3 points, 0
                // to 3 minions can appear.
                if (Boss2AttackAssignment.CanSpawnMinions && Random.Range(0f, 100f) < Configuration.GlobalConfig.GetConfiguredOverride(20f, "Boss2.Attacks.RootSlam.MinionSpawnChance")) {
                    var spn = Instantiate(MinionList.Random());
                    spn.transform.position = item.transform.position;
                }
            }
        }
    }
    public void SetupMinions(bool spawn, List<GameObject> minions) {
        _SpawnMinions = spawn;
        MinionList = minions;
    }

    public void Setup(PlayerController _ply) {
        // Passing true includes inactive children, so parts that switch on later in the animation
        // are bound as well.
        foreach (var item in GetComponentsInChildren<HealthReference>(true)) {
            item.Health = _ply.Health;
        }
        foreach (var item in GetComponentsInChildren<DamageFlash>(true)) {
            item.Health = _ply.Health;
        }
        Player = _ply;
    }

    void OnDisable() {
        
    }

    void OnCollisionEnter2D(Collision2D collision) {
        // In Collision2D, otherCollider is this object's own collider, so only contacts on
        // DamageCollider count.
        if (collision.otherCollider == DamageCollider && collision.rigidbody) {
            var ctrl = collision.rigidbody.GetComponent<PlayerController>();
            if (ctrl) {
                // Damage originates at the mean of the contact points. For example, contacts at
                // (0,0) and (2,0) give (1,0).
                Vector2 v = collision.contacts[0].point;
                for (int i = 1; i < collision.contactCount; i++) {
                    v += collision.contacts[i].point;
                }
                v /= collision.contactCount;
                ctrl.Health.TakeDamage(new DamageInfo() {
                    BaseAmount = Damage,
                    Inflictor = Player.Attacker,
                    origin = v,
                    Type = DamageType
                });
            }
        }
    }
}
