/*
 * Moves a whirlpool and pulls nearby enemies toward it. Each physics step it scans the enemies of
 * Player and pulls living ones within PullRadius toward itself. It steers toward the nearest
 * enemy, pushed away from Player within 15 units, and eases its velocity toward that direction at
 * MoveSpeed.
 */
using UnityEngine;

public class Boss3WhirlpoolProj : MonoBehaviour
{
    public PlayerController Player;
    public AttackerComponent Attacker => Player ? Player.Attacker : null;

    private Vector3 velocity;
    public float MoveSpeed = 4;
    public float PullRadius = 10f;
    public float PullStrength => 1.5f;
    public float BlockMultiplier = .2f;

    void FixedUpdate()
    {
        float bestDistSq = float.PositiveInfinity;
        Transform target = null;
        Vector2 seekVelocity = Vector2.zero;

        foreach (var enemy in PlayerManager.GetEnemiesOf(Player))
        {
            float tgSq = (enemy.transform.position - transform.position).sqrMagnitude;

            if (target == null || tgSq < bestDistSq)
            {
                bestDistSq = tgSq;
                target = enemy.transform;
            }

            if (enemy.Alive && enemy.Move && tgSq < PullRadius * PullRadius)
            {
                Vector2 pullVec = ((Vector2)(transform.position - enemy.transform.position)).normalized;
                // A blocking enemy that can spend the endurance is pulled at BlockMultiplier
                // strength: 1.5 × 0.2 = 0.3.
                enemy.Move.AddForce(pullVec * PullStrength * ((enemy.Blocking && enemy.TrySpendEndurance(Time.deltaTime * 2)) ? BlockMultiplier : 1));
            }
        }

        if (target)
        {
            seekVelocity = Vector2.ClampMagnitude((Vector2)target.position - (Vector2)transform.position, 5);

            float playerDist = Vector3.Distance(transform.position, Player.transform.position);

            if (playerDist < 15)
            {
                // At distance 6, t is 0.4, so the result is mostly the vector away from Player; at
                // 15 or more it is pure seek.
                seekVelocity = Vector3.Lerp(transform.position - Player.transform.position, seekVelocity, (playerDist) / 15);
            }

            seekVelocity = seekVelocity.normalized * MoveSpeed;
        }

        velocity = Vector3.Lerp(velocity, seekVelocity, Time.fixedDeltaTime * 8);

        transform.position += velocity * Time.fixedDeltaTime;
    }
}
