/*
 * When a layer 8 collider enters, passes all of that PlayerManager's gold bars to
 * gameManager.Donate and shows the returned IPS in a green floater.
 */
using UnityEngine;

public class ResearchTrigger : MonoBehaviour
{
    public GameManager gameManager;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 8)
        {
            var player = other.GetComponent<PlayerManager>();

            var toRecycle = player.goldBars;
            if (toRecycle > 0)
            {
                // The bar count is cleared before donating; with zero bars nothing happens.
                player.goldBars = 0;
                var ips = gameManager.Donate(toRecycle);
                gameManager.CreateFloater(player.transform.position + new Vector3(0, 0.5f, 0), string.Format("{0} Gold Bars: +{1:f2} IPS", toRecycle, ips), Color.green);
            }
        }
    }
}
