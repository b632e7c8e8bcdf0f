/*
 * Drives the example game through the Play helper and checks the results. Every test starts a
 * fresh Encounter scene with Play.Start, directly or through Die. It then feeds scripted commands
 * to Play.Type: hold an input axis, press a key, run for some simulated seconds, or print the HUD
 * line. Each test asserts on fields of the game's components and on the text that Type returns,
 * which carries the host's reports of floaters, sounds, shown or hidden panels and loaded scenes.
 * Play.Spawn adds a creature from a space-separated string, and Play.Player and Play.Manager reach
 * the player and the manager of the running scene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test a job of the design, played in the example's Encounter scene.</summary>
public class Jobs
{
    /// <summary>
    /// Drives forward for 2 s, turns for 1 s and coasts 3 s, then reverses for 10 s off the
    /// ground's edge.
    /// </summary>
    [Fact]
    public void DriveTurnsPushesAndFallsBackOntoTheMapWhileTheCameraFollows()
    {
        Play.Start();
        var player = Play.Player;
        Play.Type("hold Vertical 1", "run 2");
        Assert.True(player.transform.position.z > 5f && player.currentSpeed > 5f);

        Play.Type("hold Vertical 0", "hold Horizontal 1", "run 1", "hold Horizontal 0", "run 3");
        // The precision of 1 rounds both values to one decimal, so the heading must settle at 90
        // degrees after the turn.
        Assert.Equal(90f, player.heading, 1);
        // Turning (0, 1, -3) by 90 degrees about y gives (-3, 1, 0), so the camera must sit within
        // 0.5 of the point 3 units behind and 1 above the player, now facing +x.
        var behind = player.transform.position + Quaternion.Euler(0, 90, 0) * new Vector3(0, 1, -3);
        Assert.True((Camera.main.transform.position - behind).magnitude < 0.5f);

        // Backing off the ground's edge at x = -20 ends at the fixed point's z.
        Play.Type("hold Vertical -1", "run 10");
        // A precision of 0 accepts any z that rounds to 200, that is from 199.5 to 200.5.
        Assert.Equal(200f, player.transform.position.z, 0);
        // A y above -10 shows the player was put back on the map rather than falling on.
        Assert.True(player.transform.position.y > -10f);
    }

    [Fact]
    public void CaptureModeCostsOneManaLastsFourSecondsAndNeedsMana()
    {
        Play.Start();
        var player = Play.Player;
        Play.Type("press C");
        Assert.True(player.isInCaptureMode);
        // One press takes MP from 5 to 4; the HUD test shows the same 4 of 5 as 0.80.
        Assert.Equal(4, player.currentMp);
        Assert.Equal("Capture", player.myRenderer.material.name);

        // 4.1 s passes the four-second duration with a 0.1 s margin, after which the normal
        // material is back.
        Play.Type("run 4.1");
        Assert.False(player.isInCaptureMode);
        Assert.Equal("Player", player.myRenderer.material.name);

        // With no mana left the key does nothing.
        player.currentMp = 0;
        Play.Type("press C");
        Assert.False(player.isInCaptureMode);
    }

    [Fact]
    public void RamDamagesBothWaysKnocksBackAndBlocksWhenNeitherHurts()
    {
        Play.Start();
        var player = Play.Player;
        player.type = 0;
        // War rams Money for double damage; at full speed the creature hurts nothing.
        var creature = Play.Spawn("0 4 5 1");
        var printed = Play.Type("hold Vertical 1", "run 1");
        // The creature's loss is measured, and the floater must print that same number followed by
        // the x2.0 multiplier.
        var damage = creature.hp - creature.currentHp;
        Assert.True(damage > 0);
        Assert.Contains("floater \"" + damage + " (x2.0)\"", printed);
        Assert.Contains("floater \"Blocked\"", printed);
        // A negative z velocity after driving toward +z shows the ram knocked the player back.
        Assert.True(player.myRigidbody.velocity.z < 0f);

        Play.Start();
        Play.Spawn("0 3 1 2");
        // The second scene uses another creature and a crawl at 0.05 throttle, and the ram must
        // report the block sound.
        printed = Play.Type("hold Vertical 0.05", "run 6");
        Assert.Contains("sound block", printed);
    }

    [Fact]
    public void DefeatGivesXpLevelsIdentidexTintedParticlesAndACry()
    {
        Play.Start();
        var player = Play.Player;
        var creature = Play.Spawn("0 4 17 2");
        // One HP left makes the first ram a defeat.
        creature.currentHp = 1;
        var printed = Play.Type("hold Vertical 1", "run 1");
        Assert.Contains("floater \"17 XP\"", printed);
        Assert.Contains("floater \"Level Up!\"", printed);
        Assert.Contains("sound cry" + creature.cryNum, printed);
        // 17 XP at level 1 passes levels 2 and 3 and leaves 2 of the 15 that level 4 needs.
        Assert.Equal((3, 2, 15, 40), (player.level, player.currentXp, player.xp, player.hp));
        Assert.Equal(1, Play.Manager.collectedCount);
        // The defeat particles are tinted with the creature's colour, compared after the cast to
        // Color.
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), fx => fx.main.startColor.color.Equals((Color)creature.myColor));
        Assert.Contains("identidex 1", Play.Type("hud"));
    }

    [Fact]
    public void LethalRamInCaptureModeCapturesTheCreature()
    {
        Play.Start();
        var player = Play.Player;
        var creature = Play.Spawn("0 4 1 2");
        creature.currentHp = 1;
        // Capture mode is switched on before the ram, so the lethal hit captures instead of only
        // defeating.
        var printed = Play.Type("press C", "hold Vertical 1", "run 1");
        Assert.Contains("floater \"Captured " + creature.identimonName + "\"", printed);
        Assert.Contains("floater \"1 XP\"", printed);
        Assert.Equal((creature.skillId, 2), (player.skillId, player.type));
        // Assert.Same requires the very same material instance, not just an equal name.
        Assert.Same(creature.material, player.capturedRenderer.material);
        Assert.False(player.isInCaptureMode);
        Assert.Equal(1, Play.Manager.collectedCount);
    }

    [Fact]
    public void SkillKeyLaunchesTheCapturedMissileAndShowsTheCooldown()
    {
        Play.Start();
        var player = Play.Player;
        // As if a Peace creature had been captured: its skill is the Spark missile.
        player.skillId = 0;
        var creature = Play.Spawn("0 4 1 2");
        // One press launches a single missile, spends one of 5 MP and starts a cooldown that the
        // HUD shows as 3.
        Play.Type("press F");
        Assert.Single(Object.FindObjectsOfType<Missile>());
        Assert.Equal(4, player.currentMp);
        Assert.Contains("Skill ready in 3", Play.Type("hud"));

        // Within half a second the missile reaches the creature, hurts it and is gone.
        Play.Type("run 0.5");
        Assert.True(creature.currentHp < creature.hp);
        Assert.Empty(Object.FindObjectsOfType<Missile>());
    }

    [Fact]
    public void SpawnedCreatureStandsOnTheGroundWithItsBiasedTypeNameAndFullHp()
    {
        Play.Start();
        var creature = Play.Spawn("3 7 2 5");
        // Two decimals of precision accept y from 0.495 to 0.505, the height at which the creature
        // rests on the ground.
        Assert.Equal(0.5f, creature.transform.position.y, 2);
        Assert.Equal((5, "Demon"), (creature.type, creature.typeText.text));
        Assert.NotEmpty(creature.identimonName);
        Assert.Equal((creature.identimonName, creature.identimonName), (creature.nameText.text, creature.name));
        // A new creature's HP bar is full.
        Assert.Equal(1f, creature.hpSlider.value);
        // The renderer's material must hold the creature's own texture instance under _MainTex.
        Assert.Same(creature.texture, creature.myRenderer.material.GetTexture("_MainTex"));
    }

    [Fact]
    public void HostileCreatureAggroesCriesJumpsFiresPushesAndGivesUp()
    {
        Play.Start();
        var player = Play.Player;
        var creature = Play.Spawn("0 4 1 0");
        // This creature is hostile at once and shows a yellow name; a second spawn from another
        // string must show red.
        Assert.True(creature.isAggroed);
        Assert.Equal(Color.yellow, creature.nameText.color);
        Assert.Equal(Color.red, Play.Spawn("40 40 4").nameText.color);

        // Sampling y every 0.1 s for 6 s catches the top of a jump; above 0.6 is higher than the
        // 0.5 standing height.
        var highest = 0f;
        for (int i = 0; i < 60; i++)
        {
            Play.Type("run 0.1");
            highest = Mathf.Max(highest, creature.transform.position.y);
        }
        Assert.True(highest > 0.6f);
        Assert.True(player.currentHp < player.hp);
        Assert.True(creature.transform.position.z > 5f);

        // Reversing for 6 s takes the player far enough away that the creature gives up.
        Play.Type("hold Vertical -1", "run 6");
        Assert.False(creature.isAggroed);
    }

    [Fact]
    public void PickupsRestoreStrengthenSpeedUpAndPay()
    {
        Play.Start();
        var player = Play.Player;
        player.currentHp = 5;
        player.currentMp = 1;
        // Loot kinds 0, 1, 2, 3 and 5 are dropped at z = 3 + 3i, that is at 3, 6, 9, 12 and 15 on
        // the player's path along x = 0.
        var order = new[] { 0, 1, 2, 3, 5 };
        for (int i = 0; i < order.Length; i++)
        {
            Play.Manager.DropLoot(order[i], new Vector3(0, 0.5f, 3 + 3 * i));
        }
        // After 0.6 s of waiting, 3 s at full throttle drives over all five drops.
        Play.Type("run 0.6", "hold Vertical 1", "run 3");
        // HP rises from 5 to 11, MP from 1 to 3, and one gold bar is collected.
        Assert.Equal((11, 3, 15, 1), (player.currentHp, player.currentMp, player.toughness, player.goldBars));
        Assert.Equal((630f, 315f), (player.forwardSpeed, player.reverseSpeed));
        Assert.Equal(10.5f, player.theoreticalMaxSpeed, 3);
        // The armour pickup adds a child named Armour as the player's second child.
        Assert.Equal("Armour", player.transform.GetChild(1).name);
    }

    /// <summary>Drives from the start to the research station at (-6, 6), a frame at a time until the bars are given.</summary>
    static string DriveToTheStation()
    {
        var printed = Play.Type("hold Horizontal -1", "run 0.5", "hold Horizontal 0", "hold Vertical 1");
        // At most 200 frames of 0.02 s, that is 4 s, and the loop stops as soon as the bars are
        // spent.
        for (int i = 0; i < 200 && Play.Player.goldBars > 0; i++)
        {
            printed += Play.Type("run 0.02");
        }
        return printed + Play.Type("hold Vertical 0");
    }

    [Fact]
    public void ResearchStationTurnsGoldBarsIntoIdentimonEachWholeSecond()
    {
        Play.Start();
        Play.Player.goldBars = 2;
        // Two bars at the station give a rate of 2.50 identimon per second.
        Assert.Contains("floater \"2 Gold Bars: +2.50 IPS\"", DriveToTheStation());
        Assert.Contains("identidex 0  Research +2.50 IPS", Play.Type("hud"));
        // At 0.96 s the count is still 0; at 1 s it is 2 (2.5 rounded down), and at 2 s it is 5.
        // The trailing space keeps a count such as 25 from matching 2.
        Play.Type("run 0.96");
        Assert.Contains("identidex 0 ", Play.Type("hud"));
        Play.Type("run 0.04");
        Assert.Contains("identidex 2 ", Play.Type("hud"));
        Play.Type("run 1");
        Assert.Contains("identidex 5 ", Play.Type("hud"));
    }

    [Fact]
    public void FullIdentidexShowsTheWinPanelAndStopsTheClock()
    {
        Play.Start();
        Play.Player.goldBars = 53;
        DriveToTheStation();
        // 53 bars fill the identidex within 1.1 s and show the win panel.
        Assert.Contains("panel Win shown", Play.Type("run 1.1"));
        var hud = Play.Type("hud");
        Assert.Contains("identidex 4,294,967,296", hud);
        // Two more seconds leave the HUD, time included, unchanged, so the clock has stopped.
        Assert.Equal(hud, Play.Type("run 2", "hud"));
        Assert.Contains("panel Win hidden", Play.Type("press Space"));
    }

    /// <summary>A strong hostile creature's bolt ends a player left with 1 HP.</summary>
    static string Die()
    {
        Play.Start();
        Play.Player.currentHp = 1;
        Play.Spawn("0 4 12 0");
        return Play.Type("run 7");
    }

    [Fact]
    public void PlayerAtZeroHpEndsTheGameWhoseKeysReloadOrGoToTheMenu()
    {
        var printed = Die();
        Assert.Contains("panel Game over shown", printed);
        // The destroyed player compares equal to null through the engine object's == operator.
        Assert.Null(Play.Player);
        Assert.True(Object.FindObjectsOfType<ParticleSystem>().Count(fx => fx.name == "KillParticles") >= 5);
        // The transition image has faded to fully opaque, alpha 1 to two decimals.
        Assert.Equal(1f, Object.FindObjectOfType<SceneTransition>().image.color.a, 2);
        // Space reloads Encounter, which brings a new player.
        Assert.Contains("scene Encounter", Play.Type("press Space"));
        Assert.NotNull(Play.Player);

        Die();
        // After a second death, Escape goes to the menu instead.
        Assert.Contains("scene Menu", Play.Type("press Escape"));
    }

    [Fact]
    public void EscapePausesSpaceResumesAndEscapeAgainGoesToTheMenu()
    {
        Play.Start();
        Play.Type("hold Vertical 1", "run 1");
        Assert.Contains("panel Pause shown", Play.Type("press Escape"));
        // The HUD and position are recorded while paused; two seconds later neither may have
        // changed.
        var player = Play.Player.transform.position;
        var hud = Play.Type("hud");
        Assert.Equal(hud, Play.Type("run 2", "hud"));
        Assert.Equal(player, Play.Player.transform.position);

        Assert.Contains("panel Pause hidden", Play.Type("press Space"));
        // Once resumed, one second must change the HUD, at least its time.
        Assert.NotEqual(hud, Play.Type("run 1", "hud"));

        // The first Escape pauses and the second loads the menu, which must leave timeScale back
        // at 1; Space then starts Encounter again.
        Assert.Contains("scene Menu", Play.Type("press Escape", "press Escape"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Contains("scene Encounter", Play.Type("press Space"));
    }

    [Fact]
    public void HudShowsLevelBarsIdentidexAndTime()
    {
        Play.Start();
        // All bars start full, shown to two decimals with two spaces between fields, and the time
        // reads hh:mm:ss.
        Assert.Equal("level 1  HP 1.00  MP 1.00  XP 0.00  identidex 0  time 00:00:00\n", Play.Type("hud"));
        Play.Player.currentHp = 10;
        Play.Player.currentXp = 1;
        // 10 of 20 HP reads 0.50, 4 of 5 MP after the capture key reads 0.80, and 1 XP reads 0.20,
        // which implies 5 XP needed at level 1.
        Assert.Equal("level 1  HP 0.50  MP 0.80  XP 0.20  identidex 0  time 00:00:03\n", Play.Type("press C", "run 3", "hud"));
    }

    [Fact]
    public void ItemSpawnerReplacesATakenItemNowAndThen()
    {
        Play.Start(3);
        var spawner = Object.FindObjectsOfType<ItemSpawner>().First(s => s.name == "GoldBarSpawner");
        var first = spawner.spawned;
        // The first gold bar lies at (-6, 0.25, -6), on the route this test drives.
        Assert.Equal(new Vector3(-6, 0.25f, -6), first.transform.position);
        Play.Type("hold Horizontal -1", "run 1.5", "hold Horizontal 0", "hold Vertical 0.5", "run 2.5", "hold Vertical 0");
        Assert.Equal(1, Play.Player.goldBars);
        // The == operator is used because a destroyed but still referenced item equals null only
        // through the engine object's operator, which Assert.Null does not call.
        Assert.True(spawner.spawned == null);
        Play.Type("run 60");
        Assert.NotNull(spawner.spawned);
        // After 60 s a new item has replaced the taken one.
        Assert.NotSame(first, spawner.spawned);
    }

    [Fact]
    public void PopperResetterBillboardAndFloatersMoveTheirObjects()
    {
        Play.Start();
        var sign = Object.FindObjectOfType<Popper>().poppedObject;
        // Driving up to the sign and waiting makes it pop open past 0.95 scale.
        Play.Type("hold Horizontal 1", "run 0.5", "hold Horizontal 0", "hold Vertical 0.3", "run 3.5", "hold Vertical 0", "run 1");
        Assert.True(sign.localScale.x > 0.5f);
        Assert.True(sign.localScale.x > 0.95f);
        // Driving off again shrinks it below 0.1.
        Play.Type("hold Vertical 1", "run 1.5", "hold Vertical 0", "run 2");
        Assert.True(sign.localScale.x < 0.1f);

        var ball = Object.FindObjectOfType<Resetter>().transform;
        Assert.True(ball.position.y < 1f);
        // The resetter's ball, resting below y = 1, is lifted above 1.5 within 11.6 s.
        Play.Type("run 11.6");
        Assert.True(ball.position.y > 1.5f);

        var board = Object.FindObjectOfType<Billboard>().transform;
        var view = Camera.main.transform.rotation;
        // The billboard faces the way the camera looks, within 1e-3.
        Assert.True((board.rotation * Vector3.forward - view * Vector3.forward).magnitude < 1e-3f);

        Play.Manager.CreateFloater(Vector3.zero, "up", Color.white);
        var floater = Object.FindObjectsOfType<Floater>().Single(f => f.myString == "up");
        Play.Type("run 1");
        // A floater made at the origin rises to y = 1 after one second (one decimal), and is
        // destroyed within 3.1 s.
        Assert.Equal(1f, floater.transform.position.y, 1);
        Play.Type("run 2.1");
        Assert.True(floater == null);
    }

    [Fact]
    public void CreatureHealMovesItsHpBar()
    {
        Play.Start();
        // Life creatures heal themselves once aggroed by a ram.
        var creature = Play.Spawn("0 4 5 13");
        Play.Type("hold Vertical 1", "run 1", "hold Vertical 0");
        var rammed = creature.currentHp;
        Assert.True(rammed < creature.hp);
        Play.Type("run 7");
        Assert.True(creature.currentHp > rammed);
        // The cast keeps the division in floats; as integers, 3 of 5 HP would give 0 instead of
        // 0.6.
        Assert.Equal((float)creature.currentHp / creature.hp, creature.hpSlider.value);
    }
}
