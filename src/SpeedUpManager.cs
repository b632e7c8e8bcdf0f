/*
 * A pickup that turns 60 degrees a second about the vertical axis. Once its half-second immunity
 * has run out, contact with an object on layer 8 makes that object's PlayerManager faster. It then
 * shows speed-up particles for two seconds and destroys itself. Collisions are passed to the
 * trigger handler.
 */
using UnityEngine;

/// <summary>
/// Spinning speed-up pickup; on contact it makes the player faster and then removes itself.
/// </summary>
public class SpeedUpManager : MonoBehaviour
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
        heading += 60 * Time.deltaTime;
        // The timer keeps falling below zero every frame; only its sign matters.
        immuneTime -= Time.deltaTime;

        transform.rotation = Quaternion.Euler(0, heading, 0);
    }

    private void OnCollisionEnter(Collision collision)
    {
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
            other.gameObject.GetComponent<PlayerManager>().IncreaseSpeed();

            var fx = Instantiate(gameManager.speedUpParticles, transform.position, Quaternion.identity);
            Destroy(fx.gameObject, 2);
            Destroy(gameObject);
        }
    }
}
