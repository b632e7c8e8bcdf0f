using UnityEngine;

/// <summary>
/// Carries the stats of a launched skill. The behaviour beside it (Missile, AreaOfEffect, Dash or
/// Heal) reads them; GameManager.LaunchSkillAt sets level and userRigidbody before their Start.
/// </summary>
public class Skill : MonoBehaviour
{
    public int level;
    public int power;
    /// <summary>
    /// -1 is the neutral type that CalculateDamage skips.
    /// </summary>
    public int type = -1;
    /// <summary>
    /// Seconds the user waits before the next launch.
    /// </summary>
    public float cooldown;
    public Rigidbody userRigidbody;
}
