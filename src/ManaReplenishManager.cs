/*
 * A spinning pickup that, after a half-second grace period, restores half the player's maximum mp
 * on contact and then removes itself.
 */
using UnityEngine;

public class ManaReplenishManager : MonoBehaviour
{
    public float heading;
    public GameManager gameManager;
    public float immuneTime = 0.5f;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    private void Update()
    {
        // Spins at 60 degrees per second.
        heading += 60 * Time.deltaTime;
        immuneTime -= Time.deltaTime;

        transform.rotation = Quaternion.Euler(0, heading, 0);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Solid collisions reuse the trigger path, so both collider setups work.
        OnTriggerEnter(collision.collider);
    }

    private void OnTriggerEnter(Collider other)
    {
        if (immuneTime > 0)
        {
            return;
        }

        if (other.gameObject.layer == 8)
        {
            var player = other.gameObject.GetComponent<PlayerManager>();

            // Integer division: mp 5 restores 2, and the clamp below caps currentMp at mp.
            player.currentMp = player.currentMp + player.mp / 2;

            if (player.currentMp > player.mp)
            {
                player.currentMp = player.mp;
            }

            var fx = Instantiate(gameManager.mpUpParticles, transform.position, Quaternion.identity);
            Destroy(fx.gameObject, 2);
            Destroy(gameObject);
        }
    }
}
