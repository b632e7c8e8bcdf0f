/*
 * Keeps one item from template at this spawner: it spawns one on Start, then every 10 seconds, if
 * that item is gone, rolls a 20% chance to spawn another.
 */
using UnityEngine;

public class ItemSpawner : MonoBehaviour
{
    public GameObject template;
    public GameObject spawned;
    public GameManager gameManager;
    public float checkTimer = 10;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    private void Start()
    {
        SpawnItem();
    }

    private void Update()
    {
        checkTimer -= Time.deltaTime;

        if (checkTimer < 0)
        {
            // Unity's null check also treats a destroyed object as null, so a picked-up item
            // counts as gone.
            if (spawned == null)
            {
                if (Random.value < 0.2f)
                {
                    SpawnItem();
                }
            }

            checkTimer = 10;
        }
    }

    public void SpawnItem()
    {
        spawned = Instantiate(template, transform.position, Quaternion.identity);
    }
}
