/*
 * Controls the player. FixedUpdate steers and thrusts from the input axes. Update runs the
 * capture-mode timer and the skill key, each costing 1 mp. AwardXp, Capture, EndCaptureMode,
 * CrunchDamage and IncreaseSpeed change its state from outside. Identimon and Missile read its
 * level, power, toughness, type and theoreticalMaxSpeed when resolving hits.
 */
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    public float turnSpeed = 60;
    public float forwardSpeed = 20;
    public float reverseSpeed = 10;
    public float maxSpeed = 5;
    public float heading;

    private static readonly Color levelUpColor = new Color(1, 0.75f, 0);
    private static readonly Color blockedColor = new Color(0, 0.5f, 1);

    public int level = 1;
    public int xp = 5;
    public int power;
    public int toughness;
    public int hp = 20;
    public int currentHp = 20;
    public int mp = 5;
    public int currentMp = 5;
    public int currentXp;
    public float currentSpeed;
    public float theoreticalMaxSpeed;
    public float captureModeTimer;
    public bool isInCaptureMode;
    public float skillCooldown;
    public int goldBars;

    /// <summary>
    /// -1 means no skill yet; Capture sets it, which enables the F key.
    /// </summary>
    public int skillId = -1;
    /// <summary>
    /// Set by Capture; passed as the player's type in damage calculations.
    /// </summary>
    public int type = -1;

    public Material normalMaterial;
    public Material captureMaterial;

    public Renderer myRenderer;
    public Renderer capturedRenderer;
    public Rigidbody myRigidbody;
    private GameManager gameManager;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
    }

    private void Start()
    {
        myRigidbody = GetComponent<Rigidbody>();

        // Identimon divides impact speed by this; IncreaseSpeed keeps it in step with
        // forwardSpeed.
        theoreticalMaxSpeed = forwardSpeed / 60.0f;
    }

    private void FixedUpdate()
    {
        var xAxis = Input.GetAxis("Horizontal");
        var zAxis = Input.GetAxis("Vertical");

        // heading is in degrees, integrated from the horizontal axis at turnSpeed degrees per
        // second.
        heading = heading + xAxis * turnSpeed * Time.fixedDeltaTime;

        // Forward input is scaled by forwardSpeed and reverse by reverseSpeed; full forward at a
        // 0.02 s step gives 20 × 0.02 = 0.4.
        var thrust = (zAxis > 0 ? zAxis * forwardSpeed : zAxis * reverseSpeed) * Time.fixedDeltaTime;

        currentSpeed = myRigidbody.velocity.magnitude;

        myRigidbody.AddForce(Quaternion.Euler(0, heading, 0) * new Vector3(0, 0, thrust), ForceMode.Acceleration);

        // Falling below y = -10 teleports the player to a fixed point.
        if (transform.position.y < -10)
        {
            transform.position = new Vector3(200, 20, 200);
        }
    }

    private void Update()
    {
        skillCooldown -= Time.deltaTime;

        if (captureModeTimer > 0)
        {
            captureModeTimer -= Time.deltaTime;

            if (captureModeTimer <= 0)
            {
                myRenderer.material = normalMaterial;
                isInCaptureMode = false;
            }
        }

        // The timer check stops capture mode from restarting while it is active; each use costs 1
        // mp and lasts 4 seconds.
        if (Input.GetKeyDown(KeyCode.C) && captureModeTimer <= 0 && currentMp > 0)
        {
            isInCaptureMode = true;
            myRenderer.material = captureMaterial;
            captureModeTimer = 4.0f;
            currentMp -= 1; 
        }

        if (Input.GetKeyDown(KeyCode.F) && skillCooldown <= 0 && currentMp > 0 && skillId >= 0)
        {
            UseSkill();
            currentMp -= 1;
        }
    }

    private void UseSkill()
    {
        skillCooldown = gameManager.LaunchSkillAt(skillId, transform.position, Quaternion.Euler(0, heading, 0), 15, level, myRigidbody);
    }

    public void AwardXp(int amount)
    {
        currentXp += amount;

        // Loops so a large award can grant several levels. Starting at level 1 with an award of
        // 17, the player reaches level 2 with 12 left (next threshold 10), then level 3 with 2
        // left (next threshold 15).
        while (currentXp >= xp)
        {
            level += 1;
            // Each level adds 10 to both max and current hp; power and toughness are not changed
            // here.
            hp += 10;
            currentHp += 10;
            
            gameManager.CreateFloater(transform.position + new Vector3(0, 0.5f, 0), "Level Up!", levelUpColor);

            var fx = Instantiate(gameManager.levelUpParticles, transform.position, Quaternion.identity);
            Destroy(fx.gameObject, 2);

            currentXp -= xp;
            xp = GetXpForNextLevel(level);
        }
    }

    public int GetXpForNextLevel(int level)
    {
        return level * 5;
    }

    public void Capture(int skillId, Material capturedMaterial, int type)
    {
        this.skillId = skillId;
        capturedRenderer.material = capturedMaterial;
        this.type = type;
    }

    public void EndCaptureMode()
    {
        // Zeroing the timer stops Update from restoring the material a second time.
        captureModeTimer = 0;
        isInCaptureMode = false;
        myRenderer.material = normalMaterial;
    }

    public void CrunchDamage(int damageTaken, float typeScale)
    {
        // Zero or negative damage shows "Blocked", with an extra argument of 24, and leaves hp
        // unchanged.
        if (damageTaken > 0)
        {
            if (!Mathf.Approximately(typeScale, 1))
            {
                gameManager.CreateFloater(transform.position + new Vector3(0, 0.5f, 0), string.Format("{0} (x{1:f1})", damageTaken, typeScale), Color.red);
            }
            else
            {
                gameManager.CreateFloater(transform.position + new Vector3(0, 0.5f, 0), damageTaken.ToString(), Color.red);
            }
            currentHp -= damageTaken;

            // On death it spawns five kill bursts, calls GameOver and deactivates the player.
            if (currentHp <= 0)
            {
                currentHp = 0;
                for (int i = 0; i < 5; i += 1)
                {
                    var deathParticles = Instantiate(gameManager.killParticles, transform.position, Quaternion.identity);
                    Destroy(deathParticles.gameObject, 3);
                }
                gameManager.GameOver();
                gameObject.SetActive(false);
            }
        }
        else
        {
            gameManager.CreateFloater(transform.position + new Vector3(0, 0.5f, 0), "Blocked", blockedColor, 24);
        }
    }

    public void IncreaseSpeed()
    {
        // Compounds by 5% per call: 20 becomes 21, then 22.05, and theoreticalMaxSpeed follows at
        // 0.35, then 0.3675.
        forwardSpeed *= 1.05f;
        reverseSpeed *= 1.05f;
        theoreticalMaxSpeed = forwardSpeed / 60.0f;
    }
}
