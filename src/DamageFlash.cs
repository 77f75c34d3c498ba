/*
 * Briefly recolours a sprite to FlashColor whenever its HealthComponent reports damage, then puts
 * the earlier colour back. Flash sets the colour and a deadline, and LateUpdate restores the
 * colour once Time.time reaches that deadline. The damage subscription follows enable state:
 * OnEnable finds the health and renderer in the hierarchy if unset and subscribes, OnDisable
 * unsubscribes, and the Health setter moves the subscription.
 */
using UnityEngine;

/// <summary>
/// Flashes the sprite when its health takes damage; ShieldedTarget is the health bar's colour
/// while the health is shielded.
/// </summary>
public class DamageFlash : MonoBehaviour
{
    public Color ShieldedTarget = new Color(0.4f, 0.8f, 1f, 1f);
    public Color FlashColor = Color.red;
    public float FlashTime = 0.1f;
    public SpriteRenderer Renderer;

    private HealthComponent _health;
    private Color _restore;
    private float _flashEnd = float.NegativeInfinity;

    public HealthComponent Health
    {
        get => _health;
        set
        {
            // Only subscribes the new health while enabled; if disabled, OnEnable subscribes
            // later.
            if (_health)
                _health.OnDamageTaken -= Flash;
            _health = value;
            if (_health && isActiveAndEnabled)
                _health.OnDamageTaken += Flash;
        }
    }

    private void OnEnable()
    {
        if (!_health)
            _health = GetComponentInParent<HealthComponent>();
        if (!Renderer)
            Renderer = GetComponentInChildren<SpriteRenderer>();
        if (_health)
            _health.OnDamageTaken += Flash;
    }

    private void OnDisable()
    {
        if (_health)
            _health.OnDamageTaken -= Flash;
    }

    private void Flash(DamageInfo info)
    {
        if (!Renderer || info.Amount <= 0)
            return;
        // The colour is captured only when no flash is running, so a second hit mid-flash does not
        // save FlashColor as the colour to restore.
        if (Time.time >= _flashEnd)
            _restore = Renderer.color;
        Renderer.color = FlashColor;
        _flashEnd = Time.time + FlashTime;
    }

    private void LateUpdate()
    {
        // NegativeInfinity marks "no flash pending", so the restore runs once per flash.
        if (Renderer && _flashEnd > float.NegativeInfinity && Time.time >= _flashEnd)
        {
            Renderer.color = _restore;
            _flashEnd = float.NegativeInfinity;
        }
    }
}
