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
        Assert.Equal(0f, 1e19f.Fraction());
        Assert.True(1f.Approximately(1.000005f));
        Assert.False(1000f.Approximately(1000.001f));
        Assert.Equal(2f, 5f.SubtractToMinimum(4f, 2f));
        Assert.Equal(6f, 5f.AddToMaximum(4f, 6f));
        Assert.Equal(-1f, 0f.AddWithinRange(-3f, -1f, 1f));
        Assert.Equal(90f, new Vector2(0, 1).ToAngle(), 3);
    }

    [Fact]
    public void AngleHelpersWrapAsTheirCommentsState()
    {
        Assert.Equal(-20f, 170f.GetAngleDifference(-170f), 3);
        Assert.Equal(-90f, 270f.NormalizeAngle(), 3);
        Assert.Equal(5f, FloatExtensions.Pulse(2f, 0f, 10f, 0f), 3);
        Assert.Equal(10f, FloatExtensions.Pulse(1f, 0f, 10f, 0.25f), 3);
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
}
