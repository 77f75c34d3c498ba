/*
 * Each frame Update turns the InputComponent's Move and Aim vectors into DesiredMove and
 * AimVector, finds button press and release edges against the _held set, then ticks the
 * AttackerComponent; FixedUpdate ticks its physics side. Sibling components are looked up lazily
 * and cached, and most steps tolerate their absence. Light and heavy attacks are stored as
 * parallel lists so that one index selects a moveset. The controller is registered with
 * PlayerManager only while enabled.
 */
using System.Collections.Generic;
using InputSystem.Components;
using InputSystem.Keybinds;
using UnityEngine;

/// <summary>
/// A character, human or AI: reads its InputComponent every frame, moves through its
/// MovementComponent, starts and releases attacks, dashes and attunes, and ticks its current
/// attack. Its movesets are light/heavy attack pairs selected with SetAttackMode.
/// </summary>
public class PlayerController : MonoBehaviour
{
    public Team Team;
    public float MoveSpeed = 5;
    public bool AllowLightAttack = true;
    public bool AllowHeavyAttack = true;

    public float DashSpeed = 20;
    public float DashTime = 0.2f;
    /// <summary>
    /// By default this outlasts DashTime, so invincibility ends 0.1 s after the burst stops.
    /// </summary>
    public float DashInvincibility = 0.3f;
    /// <summary>
    /// Endurance spent per dash; a dash that cannot be paid for does not start.
    /// </summary>
    public float DashCost = 2;

    public int PlayerIndex { get; set; }

    private readonly List<BaseAttack> _lightAttacks = new List<BaseAttack>();
    private readonly List<BaseAttack> _heavyAttacks = new List<BaseAttack>();

    public List<BaseAttack> LightAttacks => _lightAttacks;
    public int CurrentAttackMode { get; private set; }

    public Vector2 AimVector { get; private set; } = Vector2.right;

    /// <summary>
    /// Buttons this controller last saw held, used by Pressed to find press and release edges.
    /// </summary>
    private readonly HashSet<Keybind> _held = new HashSet<Keybind>();

    private InputComponent _input;
    private PlayerAnimationController _anim;
    private MovementComponent _move;
    private HealthComponent _health;
    private AttackerComponent _attacker;
    private EnduranceComponent _endurance;
    private PlayerAttackAssignment _assignment;

    /// <summary>
    /// Each lazy getter re-runs GetComponent whenever the cached reference is missing or destroyed,
    /// so a component added later is picked up.
    /// </summary>
    public InputComponent Input
    {
        get
        {
            if (!_input)
                _input = GetComponent<InputComponent>();
            return _input;
        }
    }

    public PlayerAnimationController Anim
    {
        get
        {
            if (!_anim)
                _anim = GetComponentInChildren<PlayerAnimationController>(true);
            return _anim;
        }
    }

    public MovementComponent Move
    {
        get
        {
            if (!_move)
                _move = GetComponent<MovementComponent>();
            return _move;
        }
    }

    public HealthComponent Health
    {
        get
        {
            if (!_health)
                _health = GetComponent<HealthComponent>();
            return _health;
        }
    }

    public AttackerComponent Attacker
    {
        get
        {
            if (!_attacker)
                _attacker = GetComponent<AttackerComponent>();
            return _attacker;
        }
    }

    public EnduranceComponent EnduranceComponent
    {
        get
        {
            if (!_endurance)
                _endurance = GetComponent<EnduranceComponent>();
            return _endurance;
        }
    }

    public PlayerAttackAssignment PlayerAssignment
    {
        get
        {
            if (!_assignment)
                _assignment = GetComponent<PlayerAttackAssignment>();
            return _assignment;
        }
    }

    /// <summary>
    /// Controlled by a human: on the players' team with a device input.
    /// </summary>
    public bool IsPlayer => Team == Team.Player && Input && !(Input is BossInputController);

    /// <summary>
    /// A character without a HealthComponent counts as alive.
    /// </summary>
    public bool Alive => !Health || Health.IsAlive;

    /// <summary>
    /// Earth attunement: stamina shields the character.
    /// </summary>
    public bool Blocking => PlayerAssignment && PlayerAssignment.Blocking;

    public float Endurance
    {
        get => EnduranceComponent ? EnduranceComponent.CurrentEndurance : 0;
        // Unlike the getter, the setter has no fallback and needs an EnduranceComponent.
        set => EnduranceComponent.CurrentEndurance = value;
    }

    public bool TrySpendEndurance(float amount)
    {
        // A zero or negative cost, or no EnduranceComponent, succeeds without spending anything.
        return amount <= 0 || !EnduranceComponent || EnduranceComponent.TrySpend(amount);
    }

    public void AddAttackPairOnlyLight<T>() where T : BaseAttack
    {
        AddAttackPair(ScriptableObject.CreateInstance<T>(), null);
    }

    public void AddAttackPair<TLight, THeavy>() where TLight : BaseAttack where THeavy : BaseAttack
    {
        AddAttackPair(ScriptableObject.CreateInstance<TLight>(), ScriptableObject.CreateInstance<THeavy>());
    }

    /// <summary>
    /// Both lists always grow together, even with a null heavy attack, so index i in each belongs
    /// to moveset i.
    /// </summary>
    private void AddAttackPair(BaseAttack light, BaseAttack heavy)
    {
        if (light)
            light.Bind(Attacker);
        if (heavy)
            heavy.Bind(Attacker);
        _lightAttacks.Add(light);
        _heavyAttacks.Add(heavy);
    }

    public void SetAttackMode(int index)
    {
        CurrentAttackMode = index;
        Attacker.CurrentMoveset = index;
        Attacker.LightAttack = _lightAttacks.GetIfInRange(index);
        Attacker.HeavyAttack = _heavyAttacks.GetIfInRange(index);
    }

    private void OnEnable()
    {
        PlayerManager.Register(this);
    }

    private void OnDisable()
    {
        PlayerManager.Unregister(this);
    }

    private void Update()
    {
        Vector2 move = Vector2.zero;
        var input = Input;
        bool controlled = input && Alive;
        // A dead or inputless character gets zero movement, so its DesiredMove is cleared rather
        // than left at its last value.
        if (controlled)
            move = Vector2.ClampMagnitude(input.GetVector(Keybinds.Move.Bind), 1);
        // Set before the buttons, so an attack they start reads this frame's movement.
        if (Move)
        {
            // MoveSpeed 5 attuned to Water gives 7.5, and attuned to Earth gives 3.
            float speed = MoveSpeed * (PlayerAssignment ? PlayerAssignment.SpeedMultiplier : 1);
            Move.DesiredMove = Move.PreventWalk ? Vector2.zero : move * speed;
        }
        if (controlled)
        {
            var aim = input.GetVector(Keybinds.Aim.Bind);
            // The aim stick counts only past a magnitude of about 0.32 (0.1 squared). Otherwise
            // the walking direction is used, and with neither the last AimVector is kept.
            if (aim.sqrMagnitude > 0.1f)
                AimVector = aim.normalized;
            else if (move.sqrMagnitude > 0.1f)
                AimVector = move.normalized;
            HandleButtons(input, move);
        }
        // This runs even for dead or inputless characters, so an attack in progress keeps ticking.
        if (Attacker)
            Attacker.UpdateWeapons();
    }

    private void FixedUpdate()
    {
        if (Attacker)
            Attacker.FixedUpdateWeapons();
    }

    /// <summary>
    /// Must be called once per bind per frame: a second call would find the bind already in _held
    /// and report no press.
    /// </summary>
    private bool Pressed(InputComponent input, Keybind bind, out bool released)
    {
        bool down = input.GetButtonPressed(bind);
        bool was = _held.Contains(bind);
        // A button still held from while the input was frozen is no new press once it thaws.
        if (down || input.ReadButton(bind))
            _held.Add(bind);
        else
            _held.Remove(bind);
        released = was && !_held.Contains(bind);
        return down && !was;
    }

    private void HandleButtons(InputComponent input, Vector2 move)
    {
        if (Pressed(input, Keybinds.LightAttack.Bind, out var lightReleased) && AllowLightAttack && Attacker)
            Attacker.BeginAttack(Attacker.LightAttack);
        if (lightReleased && Attacker)
            Attacker.LightAttackReleased();
        if (Pressed(input, Keybinds.HeavyAttack.Bind, out var heavyReleased) && AllowHeavyAttack && Attacker)
            Attacker.BeginAttack(Attacker.HeavyAttack);
        if (heavyReleased && Attacker)
            Attacker.HeavyAttackReleased();
        if (Pressed(input, Keybinds.Dash.Bind, out _))
            Dash(move);
        if (PlayerAssignment)
        {
            if (Pressed(input, Keybinds.AttuneFire.Bind, out _))
                PlayerAssignment.SetMagicType(DamageType.Fire, true);
            if (Pressed(input, Keybinds.AttuneWater.Bind, out _))
                PlayerAssignment.SetMagicType(DamageType.Water, true);
            if (Pressed(input, Keybinds.AttuneEarth.Bind, out _))
                PlayerAssignment.SetMagicType(DamageType.Holy, true);
        }
        // Cycles movesets: with two, mode 1 goes to (1 + 1) % 2 = 0. The switch is refused while
        // an attack is active.
        if (Pressed(input, Keybinds.SwitchWeapon.Bind, out _) && _lightAttacks.Count > 0 && Attacker && !Attacker.HasActiveAttack)
            SetAttackMode((CurrentAttackMode + 1) % _lightAttacks.Count);
        if (Pressed(input, Keybinds.Confirm.Bind, out _))
            UsableComponent.TryUse(this);
        if (Pressed(input, Keybinds.Pause.Bind, out _))
        {
            // Toggles between stopped and normal time. Update still runs at timeScale 0, so the
            // same button resumes.
            Time.timeScale = Time.timeScale == 0 ? 1 : 0;
            Debug.Log(Time.timeScale == 0 ? "Paused" : "Resumed");
        }
    }

    /// <summary>
    /// A short burst in the stick's direction (or the facing one) that makes the character briefly
    /// invincible.
    /// </summary>
    private void Dash(Vector2 move)
    {
        if (!Move || Move.IsDashing)
            return;
        // Without stick input the dash goes the way the sprite faces, which is the sign of the x
        // scale that PlayerAnimationController sets.
        var facing = Anim && Anim.Anim ? Mathf.Sign(Anim.Anim.transform.localScale.x) : 1;
        var dir = move.sqrMagnitude > 0.01f ? move.normalized : Vector2.right * facing;
        // Endurance is paid only after the checks above, so a refused dash costs nothing.
        if (!TrySpendEndurance(DashCost))
            return;
        // With the defaults this is 20 units per second for 0.2 s, about 4 units.
        Move.Dash(dir * DashSpeed, DashTime);
        if (Health)
            Health.MakeInvincible(DashInvincibility);
    }
}
