/*
 * Xunit facts that drive the game through Play, which seeds Unity's random state, starts the host
 * and types console commands at it. They check the float and angle helpers, the damage formula,
 * how a spawned creature's type, cry, stats, skill and hostility come from its hash bytes, then
 * capture, loot drops, pickup delay and three player skills. Most tests start the game afresh and
 * place creatures with the spawn command, taking the last creature found.
 */
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class Rules
{
    [Fact]
    public void FloatExtensionsGiveTheResultsTheirCommentsState()
    {
        Assert.Equal(0.75f, 3.75f.Fraction());
        Assert.Equal(-0.75f, (-3.75f).Fraction());
        // Floats this large hold no fractional bits, so the fraction is 0.
        Assert.Equal(0f, 1e19f.Fraction());
        Assert.True(1f.Approximately(1.000005f));
        Assert.False(1000f.Approximately(1000.001f));
        // 5 minus 4 is 1, below the minimum 2, so the result stops at 2.
        Assert.Equal(2f, 5f.SubtractToMinimum(4f, 2f));
        // 5 plus 4 is 9, above the maximum 6, so the result stops at 6.
        Assert.Equal(6f, 5f.AddToMaximum(4f, 6f));
        Assert.Equal(-1f, 0f.AddWithinRange(-3f, -1f, 1f));
        Assert.Equal(90f, new Vector2(0, 1).ToAngle(), 3);
    }

    [Fact]
    public void AngleHelpersWrapAsTheirCommentsState()
    {
        // 170 minus -170 is 340, which wraps by 360 to -20.
        Assert.Equal(-20f, 170f.GetAngleDifference(-170f), 3);
        // 270 wraps by 360 to -90.
        Assert.Equal(-90f, 270f.NormalizeAngle(), 3);
        Assert.Equal(5f, FloatExtensions.Pulse(2f, 0f, 10f, 0f), 3);
        Assert.Equal(10f, FloatExtensions.Pulse(1f, 0f, 10f, 0.25f), 3);
        // -400 plus 360 is -40, inside the range, so it is kept, while 800 ends at the upper bound
        // 90.
        Assert.Equal(-40f, FloatExtensions.ClampAngle(-400f, -90f, 90f));
        Assert.Equal(90f, FloatExtensions.ClampAngle(800f, -90f, 90f));
    }

    [Fact]
    public void CalculateDamageFollowsItsExampleAndTheTypeTable()
    {
        float typeScale;
        // Level 10, power 40, toughness 20: 2 before the type; War (0) on Money (1) doubles it.
        Assert.Equal(4, GameManager.CalculateDamage(10, 40, 0, 20, 1, 1f, out typeScale));
        Assert.Equal(2f, typeScale);
        // Level 12 still gives 4, so two more levels do not change this small hit.
        Assert.Equal(4, GameManager.CalculateDamage(12, 40, 0, 20, 1, 1f, out typeScale));
        // War on Flower (11) is a 0 entry.
        Assert.Equal(0, GameManager.CalculateDamage(10, 40, 0, 20, 11, 1f, out typeScale));
        Assert.Equal(0f, typeScale);
        // Type -1 on either side skips the table.
        Assert.Equal(2, GameManager.CalculateDamage(10, 40, -1, 20, 11, 1f, out typeScale));
        Assert.Equal(1f, typeScale);
        Assert.Equal(2, GameManager.CalculateDamage(10, 40, 0, 20, -1, 1f, out typeScale));
        Assert.Equal(1f, typeScale);
    }

    [Fact]
    public void CreatureHashGivesTypeCryNameStatsSkillAndHostility()
    {
        Play.Start();
        // Each bias from 0 to 15 must give exactly that type, with x stepping by 3 so each
        // creature stands at its own spot.
        for (byte bias = 0; bias < 16; bias++)
        {
            Assert.Equal(bias, Play.Spawn($"{3 * bias - 20} 40 1 {bias}").type);
        }
        var free = Play.Spawn("30 60 1");
        // Without a bias, type is the low four bits of the XOR of all hash bytes and the cry
        // number the high four: an XOR of 0x5A gives type 10, cry 5.
        var xor = free.hash.Aggregate(0, (all, b) => all ^ b);
        Assert.Equal((xor & 15, xor >> 4), (free.type, free.cryNum));
        // BitConverter reads the first four hash bytes in the machine's byte order.
        Assert.Equal(System.BitConverter.ToUInt32(free.hash, 0), free.hashAsNum);

        // Each 36-pixel cell of the 7 by 7 grid that is filled counts as a block.
        var pixels = free.texture.GetPixels32();
        // Cell 9 samples x 56, y 92 of the 256-wide texture: 20 pixels into the cell at row 1,
        // column 2; a pixel counts when its alpha is above 0.
        var blocks = Enumerable.Range(0, 49).Count(cell => pixels[cell / 7 * 36 + 20 + (cell % 7 * 36 + 20) * 256].a > 0);
        // With 30 blocks, integer division gives base health 30*3/2+20 = 65 and hp 4*65/100+5 = 7.
        Assert.Equal(blocks * 3 / 2 + 20, free.baseHealth);
        Assert.Equal(4 * free.baseHealth / 100 + 5, free.hp);

        // The same hash gives the same name and stats.
        Random.InitState(5);
        var first = Play.Spawn("-20 70 3 9");
        Random.InitState(5);
        var second = Play.Spawn("20 70 3 9");
        Assert.Equal((first.identimonName, first.power, first.toughness, first.hp), (second.identimonName, second.power, second.toughness, second.hp));

        // (type, level, skill): the later rules win, and other types keep the prefab's skill 0.
        foreach (var (type, level, skill) in new[] { (7, 6, 7), (0, 1, 1), (12, 5, 3), (12, 4, 0), (6, 5, 4), (4, 1, 5), (14, 1, 5), (13, 1, 6), (2, 6, 2), (2, 1, 0) })
        {
            // Type 12 gets skill 3 at level 5 but keeps 0 at level 4.
            Assert.Equal(skill, Play.Spawn($"{3 * type - 20} 90 {level} {type}").skillId);
        }

        foreach (var type in new[] { 0, 2, 5, 3, 9 })
        {
            var creature = Play.Spawn($"{3 * type - 20} 110 1 {type}");
            // War is always hostile, type 5 unless both low bits are 0, type 3 only on 01, type 9
            // when the low bit is set, and type 2 never.
            var bits = creature.hash[2] & 3;
            var hostile = type == 0 || type == 5 && bits != 0 || type == 3 && bits == 1 || type == 9 && (bits & 1) == 1;
            Assert.Equal(hostile, creature.isHostile);
        }
    }

    [Fact]
    public void CaptureModeRamThatIsNotLethalCapturesNothingAndSparesTheCreature()
    {
        Play.Start();
        var creature = Play.Spawn("0 4 10 2");
        var printed = Play.Type("press C", "hold Vertical 1", "run 1");
        Assert.DoesNotContain("Captured", printed);
        // A ram that does not finish the creature leaves its hp whole and the player with no
        // skill, -1.
        Assert.Equal(creature.hp, creature.currentHp);
        Assert.Equal(-1, Play.Player.skillId);
    }

    [Fact]
    public void DefeatedCreaturesDropOnlyTheLootOfTheirType()
    {
        Play.Start(2);
        // Peace drops a speed-up (1 in 10) or health (3 in 10), on top of the spawners' gold bar and health.
        for (int i = 0; i < 20; i++)
        {
            var creature = Play.Spawn($"{2 * i - 20} 50 1 2");
            // Dealing exactly the current hp defeats the creature.
            creature.CrunchDamage(creature.currentHp, 1f);
        }
        Play.Type("run 0.02");
        // Twenty Peace kills give drops that seed 2 keeps within these ranges; the single gold bar
        // comes from the spawners.
        Assert.InRange(Object.FindObjectsOfType<SpeedUpManager>().Length, 1, 5);
        Assert.InRange(Object.FindObjectsOfType<HealthReplenishManager>().Length, 3, 10);
        Assert.Equal((0, 0, 1), (Object.FindObjectsOfType<ManaReplenishManager>().Length, Object.FindObjectsOfType<ArmorManager>().Length, Object.FindObjectsOfType<GoldBarManager>().Length));
    }

    [Fact]
    public void PickupsIgnoreThePlayerForHalfASecond()
    {
        Play.Start();
        var player = Play.Player;
        player.currentMp = 1;
        Play.Manager.DropLoot(1, new Vector3(0, 0.5f, 0.6f));
        // At 0.4 s, inside the half-second delay, mp is still 1.
        Play.Type("run 0.4");
        Assert.Equal(1, player.currentMp);
        // Walking forward after the delay collects the drop, raising mp from 1 to 3.
        Play.Type("hold Vertical 1", "run 1");
        Assert.Equal(3, player.currentMp);
    }

    [Fact]
    public void AreaDashAndHealSkillsWork()
    {
        Play.Start();
        var player = Play.Player;
        var creature = Play.Spawn("2 2 1 2");
        player.skillId = 3;
        Play.Type("press F", "run 0.1");
        Assert.True(creature.currentHp < creature.hp);

        player.skillId = 5;
        Play.Type("run 5", "press F", "run 0.02");
        // Skill 5 dashes: just after use the forward velocity exceeds 15.
        Assert.True(player.myRigidbody.velocity.z > 15f);

        player.skillId = 6;
        player.currentHp = 10;
        Play.Type("run 4", "press F", "run 0.02");
        // Skill 6 heals from 10 hp to 16.
        Assert.Equal(16, player.currentHp);
    }
}
