/*
 * One-shot launcher: on Start it rotates force by the owner's facing, applies it to myRigidbody,
 * then removes only this component.
 */
using UnityEngine;

public class Payload : MonoBehaviour
{
    public Vector3 force;
    public Rigidbody myRigidbody;
    public PlayerManager player;
    public Identimon enemy;

    private void Awake()
    {
        player = GetComponent<PlayerManager>();
        enemy = GetComponent<Identimon>();
    }

    private void Start()
    {
        Quaternion myRotation;
        if (player != null)
        {
            myRotation = Quaternion.Euler(0, player.heading, 0);
        }
        else if (enemy != null)
        {
            // An Identimon aims at the player, a player uses its heading, and anything else uses
            // its own rotation.
            myRotation = Quaternion.LookRotation(enemy.gameManager.player.transform.position - enemy.transform.position, Vector3.up);
        }
        else
        {
            myRotation = transform.rotation;
        }

        var impulse = myRotation * force;
        myRigidbody.AddForce(impulse, ForceMode.Acceleration);

        Destroy(this);
    }
}
