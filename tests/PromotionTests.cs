/*
 * Tests for promotion codes: a valid code runs its action until its use count is spent, the count
 * holds across runs, and refused codes leave no state. LoadScene builds a scene with the
 * Promotions and PromotionsImpl components and runs one frame.
 */
using System;
using System.IO;
using System.Reflection;
using SYLELIX;
using UnityEngine;
using Xunit;

public class PromotionTests
{
    static void LoadScene()
    {
        Host.RegisterScene("Promotions", () =>
        {
            var go = new GameObject("Promotions");
            go.AddComponent<Promotions>();
            go.AddComponent<PromotionsImpl>();
        });
        Host.LoadScene(0);
        Host.Frame();
    }

    [Fact]
    public void ValidCodeRunsItsActionUntilItsCountIsUsedAcrossRuns()
    {
        var dir = NewRun.Dir();
        int used = 0;
        for (int run = 0; run < 2; run++)
        {
            NewRun.Start(dir);
            LoadScene();
            Promotions.Add("SUMMER", () => used++, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(1), 2);
            if (run == 0)
            {
                Assert.Equal(PromoValidationState.Valid, Promotions.Validate("summer"));
                // Codes are matched ignoring case and surrounding spaces.
                Assert.Equal(PromoValidationState.Valid, Promotions.Validate(" SUMMER "));
            }
            // After two uses the count of 2 is spent, so the code is reported as redeemed and the
            // action does not run again.
            Assert.Equal(PromoValidationState.Redeemed, Promotions.Validate("Summer"));
            Assert.Equal(2, used);
        }
    }

    [Theory]
    [InlineData("beta", PromoValidationState.Expired)]
    [InlineData("GAMMA", PromoValidationState.Invalid)]
    public void CodeOutsideItsWindowOrUnknownIsRefused(string code, PromoValidationState expected)
    {
        NewRun.Start(NewRun.Dir());
        LoadScene();
        Assert.Equal(expected, Promotions.Validate(code));
        // A refused code must not add any saved state.
        Assert.Empty(Promotions.Instance.states);
    }
}
