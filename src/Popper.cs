/*
 * Grows poppedObject toward unit scale while a layer 8 collider is inside this trigger, and
 * shrinks it toward zero once that collider leaves.
 */
using UnityEngine;

public class Popper : MonoBehaviour
{
    public bool isInRange;
    public Transform poppedObject;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            isInRange = true;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            isInRange = false;
        }
    }

    private void Update()
    {
        if (isInRange)
        {
            // Compares squared lengths, where unit scale gives 3. The Lerp factor deltaTime × 5
            // closes a fixed share of the gap each frame, so the change slows near the target.
            if (poppedObject.localScale.sqrMagnitude < Vector3.one.sqrMagnitude)
            {
                poppedObject.localScale = Vector3.Lerp(poppedObject.localScale, Vector3.one, Time.deltaTime * 5);
            }
        }

        if (!isInRange)
        {
            if (poppedObject.localScale.sqrMagnitude > 0)
            {
                poppedObject.localScale = Vector3.Lerp(poppedObject.localScale, Vector3.zero, Time.deltaTime * 5);
            }
        }
    }
}
