/*
 * Builds a procedurally generated creature from four random bytes and runs its behaviour. Start
 * rolls the bytes and can steer them toward a requested type. It then derives type, cry, colour, a
 * mirrored block texture, a name, a skill and hostility from them. The texture pass also sets the
 * base stats, so it must run before the level-scaled stats are computed. Each frame, Update
 * handles aggro, a warning jump and skill use against gameManager.player, while OnCollisionEnter
 * trades damage with the player or captures the creature in capture mode. CrunchDamage is the
 * shared damage entry point, also called by Missile, and handles death, rewards and loot.
 */
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class Identimon : MonoBehaviour
{
    public GameManager gameManager;
    public MeshRenderer myRenderer;
    public Text nameText;
    public Slider hpSlider;
    public Text typeText;
    public Rigidbody myRigidbody;
    public AudioClip blockSound;
    public Material baseMaterial;

    /// <summary>
    /// 255 turns biasing off; any value from 0 to 15 forces that type in Start.
    /// </summary>
    public byte typeBias = 255;

    /// <summary>
    /// Four random bytes that seed every derived trait; assigned in Start, so it is null before
    /// then.
    /// </summary>
    public byte[] hash;
    public Texture2D texture;
    public Material material;

    public int type;
    public int cryNum;
    public int basePower;
    public int baseToughness;
    public int baseHealth;

    public int level = 1;
    public int power;
    public int toughness;
    public int hp;
    public int currentHp;
    public string identimonName;

    public float hitCooldown;

    /// <summary>
    /// The four hash bytes read as one uint; it is the id reported to gameManager on defeat or
    /// capture.
    /// </summary>
    public uint hashAsNum;

    public Color myColor;

    public bool isDead;

    public bool isAggroed;
    public bool isHostile;
    /// <summary>
    /// Counts down while aggroed: below 1 it triggers the warning jump, below 0 it fires the skill.
    /// </summary>
    public float skillCooldown;
    public int skillId;
    /// <summary>
    /// Limits the warning jump to once per cooldown; UseSkill clears it.
    /// </summary>
    public bool moveTelegraphed;
    /// <summary>
    /// Sampled every physics step and read by OnCollisionEnter as the creature's own speed going
    /// into a hit.
    /// </summary>
    public Vector3 lastVelocity;

    private void Awake()
    {
        gameManager = FindObjectOfType<GameManager>();
        myRigidbody = GetComponent<Rigidbody>();
    }

    private void Start()
    {
        hash = new byte[4];
        hash[0] = (byte)Random.Range(0, 256);
        hash[1] = (byte)Random.Range(0, 256);
        hash[2] = (byte)Random.Range(0, 256);
        hash[3] = (byte)Random.Range(0, 256);

        // Only a value that fits in the low four bits passes, so the default 255 skips this.
        // XORing the type difference into hash[3] makes the XOR of all four bytes end in typeBias:
        // with current type 9 and bias 4, diff is 13, and 9 ^ 13 = 4. The high nibble, and so
        // cryNum, is left unchanged.
        if ((typeBias & 0x0F) == typeBias)
        {
            var currentType = GetType(hash);
            var diff = currentType ^ typeBias;
            hash[3] ^= (byte)diff;
        }

        hashAsNum = System.BitConverter.ToUInt32(hash, 0);

        type = GetType(hash);
        cryNum = GetCryNum(hash);

        // type is a masked nibble, 0 to 15, which matches the 16 entries of each per-type table
        // below.
        myColor = _availableColors[type];

        // Must come after type is set, because it paints in the type colour. Must come before the
        // stat lines below, because it fills basePower, baseToughness and baseHealth.
        GenerateTexture();

        identimonName = GetName(hash);

        // Later checks overwrite earlier ones, so the last matching rule wins: a type 0 at level 8
        // first gets 2, then 1. If no rule matches, skillId keeps whatever value it already had.
        if (level > 5)
        {
            skillId = 2;
        }

        if (type == 0)
        {
            skillId = 1;
        }

        if (type == 12 && level >= 5)
        {
            skillId = 3;
        }

        if (type == 6 && level >= 5)
        {
            skillId = 4;
        }

        if (type == 4 || type == 14)
        {
            skillId = 5;
        }

        if (type == 13)
        {
            skillId = 6;
        }

        if (type == 7)
        {
            skillId = 7;
        }

        // Integer division truncates: basePower 32 at level 3 gives 384 / 100 = 3, plus 5 = 8. At
        // level 1, any base below 25 yields just 5.
        power = (4 * basePower * level) / 100 + 5;
        toughness = (4 * baseToughness * level) / 100 + 5;
        hp = (4 * baseHealth * level) / 100 + 5;
        currentHp = hp;

        nameText.text = identimonName;
        typeText.text = _typeNames[type];
        typeText.color = myColor;

        // Renames the GameObject to the generated name.
        name = identimonName;

        // The type bias never touches hash[2], so hostility stays random even for a forced type.
        // Types 5, 6 and 12 are hostile for three of the four low-bit patterns, types 3, 11 and 13
        // for one of them, and the remaining types for half.
        switch (type)
        {
            case 0:
                isHostile = true;
                break;
            case 2:
                isHostile = false;
                break;
            case 5:
            case 6:
            case 12:
                isHostile = (hash[2] & 0x03) != 0;
                break;
            case 3:
            case 11:
            case 13:
                isHostile = (hash[2] & 0x03) == 1;
                break;
            default:
                isHostile = (hash[2] & 0x01) == 1;
                break;
        }

        // Fills the bar, since currentHp was just set equal to hp.
        UpdateHp();
    }

    private void Update()
    {
        var player = gameManager.player;

        // Keeps counting below zero; OnCollisionEnter only checks whether it is above zero.
        hitCooldown = hitCooldown - Time.deltaTime;

        // Recolours the name every frame against the player's current level.
        nameText.color = GetLevelConColor(player.level);

        if (isAggroed)
        {
            var pDir = player.transform.position - transform.position;

            skillCooldown -= Time.deltaTime;

            // In the last second of each cooldown, one jump signals that the skill is coming.
            if (skillCooldown < 1)
            {
                if (!moveTelegraphed)
                {
                    Jump();
                    moveTelegraphed = true;
                }
            }

            if (skillCooldown < 0)
            {
                UseSkill();
            }

            // Within 5 units (squared distance 25), it pushes along the player's heading, not
            // toward the player. Between 5 and 20 units nothing happens. Beyond 20 units (squared
            // 400), aggro is dropped.
            if (pDir.sqrMagnitude < 25)
            {
                var thrust = 250 * Time.deltaTime;
                var dir = Quaternion.Euler(0, player.heading, 0) * new Vector3(0, 0, thrust);

                myRigidbody.AddForce(dir, ForceMode.Acceleration);
            }
            else
            {
                if (pDir.sqrMagnitude > 400)
                {
                    isAggroed = false;
                }
            }
        }
        else if (isHostile)
        {
            var pDir = player.transform.position - transform.position;
            if (pDir.sqrMagnitude < 25)
            {
                isAggroed = true;
                // The first skill fires 3 to 6 seconds after aggro begins.
                skillCooldown = 2 + Random.Range(1f, 4f);
                Cry();
            }
        }
    }

    private void FixedUpdate()
    {
        lastVelocity = myRigidbody.velocity;
    }

    private void UseSkill()
    {
        moveTelegraphed = false;

        // The value LaunchSkillAt returns becomes the next countdown.
        skillCooldown = gameManager.LaunchSkillAt(skillId, transform.position, gameManager.player.transform.position, 14, level, myRigidbody);
    }

    private void Jump()
    {
        // VelocityChange adds 3 units per second upward regardless of mass.
        myRigidbody.AddForce(Vector3.up * 3, ForceMode.VelocityChange);
    }

    private Color GetLevelConColor(int playerLevel)
    {
        // Level 7 against a level 5 player is +2, yellow; level 8 is red; level 4 is green.
        var levelDifference = level - playerLevel;

        if (levelDifference <= -1)
        {
            return Color.green;
        }

        if (levelDifference <= 2)
        {
            return Color.yellow;
        }

        return Color.red;
    }

    private static string GetName(byte[] hash)
    {
        // Concatenating the four bytes with themselves fills the eight bytes ToUInt64 needs, so
        // both 32-bit halves carry the same bits before the XOR.
        var extendedHash = hash.Concat(hash).ToArray();
        var prng = System.BitConverter.ToUInt64(extendedHash, 0) ^ 0xDEADBEEFDEADBEEF;

        // Very low number of combinations IDs have shorter names
        var hashAsInt = System.BitConverter.ToUInt32(hash, 0) ^ 0xDEADBEEF;
        var numSyllables = 3;
        // Each syllable has 39 × 6 × 22 = 5148 forms. Two-syllable names need the 32-bit value
        // below 5148², about 26.5 million, which is roughly 0.6% of all values.
        if (hashAsInt < possibleSyllables * possibleSyllables)
        {
            numSyllables = 2;
        }

        var sb = new StringBuilder();
        // prng is read as a mixed-radix number: each step takes a remainder as an index, then
        // divides it away. For example, prng 1000 gives 1000 % 39 = 25 ("gr"), 25 % 6 = 1 ("e"), 4
        // % 22 = 4 ("g"), spelling "greg".
        for (int i = 0; i < numSyllables; i += 1)
        {
            var initialIdx = prng % (ulong)_initial.Length;
            sb.Append(_initial[initialIdx]);
            prng /= (ulong)_initial.Length;

            var vowelIdx = prng % (ulong)_vowel.Length;
            sb.Append(_vowel[vowelIdx]);
            prng /= (ulong)_vowel.Length;

            var finalIdx = prng % (ulong)_final.Length;
            sb.Append(_final[finalIdx]);
            prng /= (ulong)_final.Length;
        }

        return sb.ToString();
    }

    private static int GetType(byte[] hash)
    {
        // XOR-folds all the bytes together; the low nibble of the result is the type, 0 to 15.
        byte crc4 = 0;

        foreach (var b in hash)
        {
            crc4 = (byte)(crc4 ^ b);
        }

        return crc4 & 0x0F;
    }

    private static int GetCryNum(byte[] hash)
    {
        byte crc4 = 0;

        foreach (var b in hash)
        {
            crc4 = (byte)(crc4 ^ b);
        }

        // Same fold as GetType but takes the high nibble, so cry and type come from separate
        // halves of one byte.
        return (crc4 >> 4) & 0x0F;
    }

    private void GenerateTexture()
    {
        // Fills a 7×7 grid from 28 hash bits, column by column for columns 0 to 3. Columns 0 to 2
        // are mirrored onto 6 to 4, so the shape is left-right symmetric around column 3.
        var grid = new bool[7, 7];
        var extendedHash = hash.Concat(hash).ToArray();
        var hashLength = hash.Length;

        var bitIdx = 0;
        for (var x = 0; x < 4; x += 1)
        {
            for (var y = 0; y < 7; y += 1)
            {
                // bitIdx runs from 0 to 27, so only bytes 0 to 3 are read; bit 10, for instance,
                // is bit 2 of hash[1]. A clear bit makes a block.
                var hashByteIdx = (bitIdx / 8) % hashLength;
                var hashBit = extendedHash[hashByteIdx] >> (bitIdx % 8);
                var shouldCreateBlock = (hashBit & 0x01) == 0;

                if (shouldCreateBlock)
                {
                    grid[x, y] = true;

                    if (x < 3)
                    {
                        grid[6 - x, y] = true;
                    }
                }

                bitIdx += 1;
            }
        }

        var typeColor = _availableColors[type];

        texture = new Texture2D(256, 256);

        // 256 × 256 pixels; any pixel not painted keeps the default Color32 with all channels
        // zero.
        var pixels = new Color32[65536];

        var numBlocks = 0;
        var numExposedSides = 0;
        var numExposedCorners = 0;
        for (var tx = 0; tx < 7; tx += 1)
        {
            for (var ty = 0; ty < 7; ty += 1)
            {
                if (grid[tx, ty])
                {
                    numBlocks += 1;

                    for (var x = 0; x < 36; x += 1)
                    {
                        for (var y = 0; y < 36; y += 1)
                        {
                            // Each cell is 36 pixels square with a 2-pixel margin, stored row by
                            // row. Cell (6, 6) ends at pixel 6·36 + 35 + 2 = 253, inside the 256
                            // width.
                            pixels[tx * 36 + x + 2 + (ty * 36 + y + 2) * 256] = typeColor;
                        }
                    }

                    // Counts the four edge neighbours, with the bounds checks keeping the lookups
                    // inside the grid.
                    var numAdjacentBlocks = 0;

                    if (tx > 0 && grid[tx - 1, ty])
                    {
                        numAdjacentBlocks += 1;
                    }

                    if (tx < 6 && grid[tx + 1, ty])
                    {
                        numAdjacentBlocks += 1;
                    }

                    if (ty > 0 && grid[tx, ty - 1])
                    {
                        numAdjacentBlocks += 1;
                    }

                    if (ty < 6 && grid[tx, ty + 1])
                    {
                        numAdjacentBlocks += 1;
                    }

                    // Blocks with few neighbours add to exposed sides, which feed power.
                    // Well-surrounded blocks add to exposed corners, which feed toughness.
                    switch (numAdjacentBlocks)
                    {
                        case 0:
                            numExposedSides += 4;
                            break;
                        case 1:
                            numExposedSides += 2;
                            break;
                        case 2:
                            numExposedSides += 1;
                            numExposedCorners += 1;
                            break;
                        case 3:
                            numExposedCorners += 2;
                            break;
                        case 4:
                            numExposedCorners += 4;
                            break;
                    }
                }
            }
        }

        texture.SetPixels32(pixels);

        texture.Apply();

        // A fresh copy of baseMaterial per creature, so setting this texture leaves other
        // instances unchanged; the same material is passed on when captured.
        material = new Material(baseMaterial);
        material.SetTexture("_MainTex", texture);
        myRenderer.material = material;

        // Each base stat starts at 20; a full grid of 49 blocks gives baseHealth 49·3/2 + 20 = 93.
        basePower = (numExposedSides * 3) / 2 + 20;
        baseToughness = (numExposedCorners * 3) / 2 + 20;
        baseHealth = (numBlocks * 3) / 2 + 20;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // One-second lockout after handling a player hit; it is set at the end of this method even
        // when the hit is blocked.
        if (hitCooldown > 0)
        {
            return;
        }

        // Objects on layer 8 are read as a PlayerManager.
        if (collision.transform.gameObject.layer == 8)
        {
            var player = collision.gameObject.GetComponent<PlayerManager>();

            // Knockback and add energy
            var knockback = (-collision.relativeVelocity) * 2;
            // Knocks the player back at twice the reversed relative velocity, with a fixed upward
            // component of 3.
            knockback.y = 3;
            player.myRigidbody.AddForce(knockback, ForceMode.VelocityChange);
            Jump();

            var collisionMagnitude = collision.relativeVelocity.magnitude;
            // The energy passed for this creature's own hit, so a slow impact hurts the player
            // more. At 40% of theoreticalMaxSpeed it is (0.8 - 0.4) × 1.25 = 0.5; at 80% or above
            // it is 0.
            var playerEnergy = collision.relativeVelocity.magnitude / player.theoreticalMaxSpeed;
            if (playerEnergy < 0.8f)
            {
                playerEnergy = (0.8f - playerEnergy) * 1.25f;
            }
            else
            {
                playerEnergy = 0;
            }

            // If the creature itself was moving faster than 3 units per second, its energy scales
            // with its own speed instead, and that speed is removed from the player's impact. For
            // example, speed 6 and relative speed 10 give energy 1.98, and the player's hit uses
            // (10 - 6) × 0.5 = 2.
            if (lastVelocity.sqrMagnitude > 9)
            {
                var myOldSpeed = lastVelocity.magnitude;

                playerEnergy = myOldSpeed * 0.33f;
                collisionMagnitude = collisionMagnitude - myOldSpeed;
            }

            float playerTypeScalar;
            var playerDamage = GameManager.CalculateDamage(player.level, player.power, player.type, toughness, type, collisionMagnitude * 0.5f, out playerTypeScalar);

            float myTypeScalar;
            var myDamage = GameManager.CalculateDamage(level, power, type, player.toughness, player.type, playerEnergy, out myTypeScalar);

            // When neither side deals damage, only the block sound plays.
            if (playerDamage > 0 || myDamage > 0)
            {
                if (!player.isInCaptureMode)
                {
                    CrunchDamage(playerDamage, playerTypeScalar);
                    player.CrunchDamage(myDamage, myTypeScalar);

                    SpawnHitParticles(collision.contacts[0].point);
                }
                else
                {
                    // In capture mode the creature takes no damage. A hit that would finish it
                    // captures it instead; otherwise only the player is hurt.
                    if (playerDamage >= currentHp)
                    {
                        CaptureIdentimon();
                        player.EndCaptureMode();
                    }
                    else
                    {
                        player.CrunchDamage(myDamage, myTypeScalar);
                        SpawnHitParticles(collision.contacts[0].point);
                    }
                }
            }
            else
            {
                AudioSource.PlayClipAtPoint(blockSound, collision.contacts[0].point);
            }

            hitCooldown = 1f;
        }
    }

    private void SpawnHitParticles(Vector3 location)
    {
        var hit = Instantiate(gameManager.hitParticles, location, Quaternion.identity);
        Destroy(hit, 2);
    }

    public void CrunchDamage(int damageTaken, float typeScale)
    {
        // Shows the multiplier to one decimal when it differs from 1, for example "12 (x1.5)".
        if (!Mathf.Approximately(typeScale, 1))
        {
            gameManager.CreateFloater(transform.position + new Vector3(0, 0.5f, 0), string.Format("{0} (x{1:f1})", damageTaken, typeScale), Color.white);
        }
        else
        {
            gameManager.CreateFloater(transform.position + new Vector3(0, 0.5f, 0), damageTaken.ToString(), Color.white);
        }
        // currentHp is clamped at 0 so the bar and the death check below see exactly 0.
        currentHp -= damageTaken;

        if (currentHp < 0)
        {
            currentHp = 0;
        }

        // Being hit aggros the Identimon
        if (!isAggroed)
        {
            isAggroed = true;
            skillCooldown = 2 + Random.Range(1f, 4f);
        }

        // Refreshes the bar before the possible Destroy below.
        UpdateHp();

        if (currentHp == 0)
        {
            isDead = true;
            gameManager.AwardKillXp(level);
            // Recorded under hashAsNum, the same id used on capture.
            gameManager.UpdateDefeated(hashAsNum);

            var fx = Instantiate(gameManager.killParticles, transform.position, Quaternion.identity);
            Destroy(fx.gameObject, 2);

            // Tints the kill burst with the type colour, then stops and replays it.
            var main = fx.main;
            main.startColor = new ParticleSystem.MinMaxGradient(myColor);

            fx.Stop();
            fx.Play();

            Cry();

            // Distinct loot per identimon type
            var lootSelector = Random.value;
            // Random.value lies between 0 and 1: a 10% chance of primary type loot, 30% of
            // alternate loot, and 60% of none.
            if (lootSelector <= 0.1f)
            {
                gameManager.DropLoot(_typeLootDrops[type], transform.position);
            }
            else if (lootSelector <= 0.4f)
            {
                gameManager.DropLoot(_altTypeLootDrops[type], transform.position);
            }

            Destroy(gameObject);
        }
    }

    private void CaptureIdentimon()
    {
        isDead = true;
        gameManager.AwardKillXp(level);
        // Passes id, skill, material, type and name to gameManager.
        gameManager.UpdateCaptured(hashAsNum, skillId, material, type, identimonName);

        var fx = Instantiate(gameManager.captureParticles, transform.position, Quaternion.identity);
        Destroy(fx.gameObject, 2);

        Cry();

        Destroy(gameObject);
    }

    private void Cry()
    {
        AudioSource.PlayClipAtPoint(gameManager.identimonCries[cryNum], transform.position);
    }

    public void UpdateHp()
    {
        // hp is at least 5 after Start when baseHealth and level are non-negative, so the ratio
        // stays between 0 and 1.
        hpSlider.value = (float)currentHp / (float)hp;
    }

    /// <summary>
    /// Indexed by type; every per-type table here has 16 entries to cover types 0 to 15.
    /// </summary>
    private static Color32[] _availableColors = new Color32[]
    {
        new Color32(0xFF, 0x00, 0x00, 0xFF), // Red
        new Color32(0x00, 0xFF, 0x00, 0xFF), // Green
        new Color32(0x00, 0x00, 0xFF, 0xFF), // Blue
        new Color32(0xFF, 0xFF, 0x00, 0xFF), // Yellow
        new Color32(0x00, 0xFF, 0xFF, 0xFF), // Cyan
        new Color32(0xFF, 0x00, 0xFF, 0xFF), // Magenta
        new Color32(0xFF, 0x7F, 0x00, 0xFF), // Orange
        new Color32(0x00, 0xFF, 0x7F, 0xFF), // Spring Green
        new Color32(0x7F, 0x00, 0xFF, 0xFF), // Violet
        new Color32(0x7F, 0xFF, 0x00, 0xFF), // Chartreuse
        new Color32(0x00, 0x7F, 0xFF, 0xFF), // Azure
        new Color32(0xFF, 0x00, 0x7F, 0xFF), // Rose
        new Color32(0x3F, 0x3F, 0x3F, 0xFF), // Dark Grey
        new Color32(0xFF, 0xFF, 0xFF, 0xFF), // White
        new Color32(0x7F, 0x7F, 0x7F, 0xFF), // Mid Grey
        new Color32(0xBF, 0xBF, 0xBF, 0xFF), // Light Grey
    };

    private static string[] _typeNames = new string[]
    {
        "War",
        "Money",
        "Peace",
        "Thought",
        "Sky",
        "Demon",
        "Lava",
        "Ocean",
        "Royal",
        "Plant",
        "Mineral",
        "Flower",
        "Death",
        "Life",
        "Time",
        "Space",
    };

    private static int[] _typeLootDrops = new int[]
    {
        2, // War
        5, // Money
        3, // Peace
        4, // Thought
        3, // Sky
        4, // Demon
        2, // Lava
        5, // Ocean
        5, // Royal
        3, // Plant
        2, // Mineral
        4, // Flower
        2, // Death
        3, // Life
        4, // Time
        5, // Space
    };

    private static int[] _altTypeLootDrops = new int[]
   {
        0, // War
        1, // Money
        0, // Peace
        1, // Thought
        0, // Sky
        0, // Demon
        0, // Lava
        1, // Ocean
        1, // Royal
        0, // Plant
        0, // Mineral
        1, // Flower
        1, // Death
        0, // Life
        1, // Time
        1, // Space
   };

    private static string[] _initial = new string[] { "", "b", "d", "f", "g", "h", "j", "k", "l", "m", "n", "p", "r", "s", "t", "v", "w", "y", "z", "ch", "sh", "th", "br", "dr", "fr", "gr", "kr", "pr", "tr", "wr", "bl", "fl", "kl", "pl", "sl", "sm", "sn", "sch", "schr" };
    private static string[] _vowel = new string[] { "a", "e", "i", "o", "u", "y" };
    private static string[] _final = new string[] { "", "b", "d", "f", "g", "h", "dge", "k", "l", "m", "n", "p", "r", "s", "t", "v", "w", "z", "ch", "sh", "th", "tch" };

    /// <summary>
    /// Static initialisers run in textual order, so this line must stay below the three arrays it
    /// measures; the result is 39 × 6 × 22 = 5148.
    /// </summary>
    private static int possibleSyllables = _initial.Length * _vowel.Length * _final.Length;
}
