/*
 * Every 20 seconds, moves resetObject back to resetTo and zeroes myRigidbody's velocity.
 */
using UnityEngine;

public class Resetter : MonoBehaviour
{
    public Transform resetObject;
    public Rigidbody myRigidbody;
    public Vector3 resetTo = new Vector3(-2, 2, -6.4f);
    public float timer = 20;

    private void Start()
    {

    }

    private void Update()
    {
        timer -= Time.deltaTime;
        if (timer < 0)
        {
            resetObject.position = resetTo;
            myRigidbody.velocity = Vector3.zero;
            // Adding 20 instead of assigning it keeps any overshoot, so the period does not drift.
            timer += 20;
        }
    }
}
