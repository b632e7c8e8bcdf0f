/*
 * A projectile that flies straight along its own forward axis at speed and expires after ttl
 * seconds. On overlap it applies its skill's damage to a PlayerManager on layer 8 or an Identimon
 * on layer 10, then spawns hitEffect and removes itself.
 */
using UnityEngine;

public class Missile : MonoBehaviour
{
    public float speed = 5;
    public float ttl = 5;
    public Skill skill;
    public GameObject hitEffect;
    public GameManager gameManager;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    private void Update()
    {
        ttl -= Time.deltaTime;
        if (ttl <= 0)
        {
            Destroy(gameObject);
            return;
        }

        // Moved through its transform rather than by physics, so the distance per frame scales
        // with deltaTime.
        var travel = transform.rotation * Vector3.forward * speed * Time.deltaTime;
        transform.position += travel;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            var player = other.GetComponent<PlayerManager>();

            float typeScalar;
            // Uses a fixed energy of 1; the skill supplies level, power and type.
            var damage = GameManager.CalculateDamage(skill.level, skill.power, skill.type, player.toughness, player.type, 1, out typeScalar);
            player.CrunchDamage(damage, typeScalar);

            var fx = Instantiate(hitEffect, transform.position, transform.rotation);
            Destroy(fx.gameObject, 2);
            Destroy(gameObject);
        }

        if (other.gameObject.layer == 10)
        {
            var im = other.GetComponent<Identimon>();

            float typeScalar;
            var damage = GameManager.CalculateDamage(skill.level, skill.power, skill.type, im.toughness, im.type, 1, out typeScalar);
            im.CrunchDamage(damage, typeScalar);

            var fx = Instantiate(hitEffect, transform.position, transform.rotation);
            Destroy(fx.gameObject, 2);
            Destroy(gameObject);
        }
    }
}
