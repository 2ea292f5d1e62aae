/*
 * Tests that SceneController fades and loads scenes when driven by a SceneLoader in the simulated
 * host. Load registers two scenes. "Menu" holds the controller and a loader set to start on load,
 * go to "Game" after a 0.5 s delay, and fade with the given duration in red. Building "Game"
 * stores its Board object in s_Board. The tests step frames and read GUI.color.a, the controller's
 * private "tex" texture and s_Board to tell how far the fade and the load have got.
 */
using SYLELIX;
using UnityEngine;
using Xunit;

public class SceneTests
{
    static GameObject s_Board;

    /// <summary>Scene 0 holds a SceneController and a SceneLoader that loads scene 1 ("Game", with a Board) on start.</summary>
    static SceneController Load(float fadeDuration)
    {
        NewRun.Start(NewRun.Dir());
        SceneController controller = null;
        Host.RegisterScene("Menu", () =>
        {
            controller = Lib.Add<SceneController>("SceneController");
            var loader = Lib.Add<SceneLoader>("Loader", null, ("LoadOnStart", true));
            loader.SceneName = "Game";
            loader.delay = 0.5f;
            loader.fadeDuration = fadeDuration;
            loader.fadeColor = Color.red;
        });
        Host.RegisterScene("Game", () => s_Board = new GameObject("Board"));
        // Cleared before the first scene loads, so a non-null s_Board afterwards means "Game" was
        // built during this test.
        s_Board = null;
        Host.LoadScene(0);
        return controller;
    }

    [Fact]
    public void SceneLoaderFadesToItsColourThenActivatesTheSceneAndFadesBack()
    {
        var controller = Load(0.25f);
        // After 55 frames the fade has not started. Fifteen frames later it is part way in, "Game"
        // is not built yet, and the fade texture is painted with the loader's red.
        Host.Frames(55);
        Assert.Equal(0f, GUI.color.a);
        Host.Frames(15);
        Assert.InRange(GUI.color.a, 0.1f, 0.7f);
        Assert.Null(s_Board);
        Assert.Equal(Color.red, Lib.Get<Texture2D>(controller, "tex").GetPixel(0, 0));
        Host.Frames(15);
        Assert.NotNull(s_Board);
        Assert.Equal("Game", controller.sceneName);
        // Once "Game" is active, alpha is again part way, because the controller is fading back
        // out.
        Assert.InRange(GUI.color.a, 0.3f, 0.7f);
        Host.Frames(40);
        Assert.Equal(0f, GUI.color.a);
    }

    [Fact]
    public void WithoutAFadeTheSceneActivatesOnceTheDelayPasses()
    {
        Load(0f);
        Host.Frames(25);
        Assert.Null(s_Board);
        Host.Frames(10);
        Assert.NotNull(s_Board);
        Assert.Equal(0f, GUI.color.a);
    }

    [Fact]
    public void SetLockedHoldsTheLoadAndTheFade()
    {
        Load(0.25f);
        Host.Frames(70);
        // While locked, both the fade and the load stop: alpha is unchanged and no board appears
        // over 60 frames. Unlocking lets the load finish within 15 frames.
        SceneController.SetLocked(true);
        var alpha = GUI.color.a;
        Host.Frames(60);
        Assert.Null(s_Board);
        Assert.Equal(alpha, GUI.color.a);
        SceneController.SetLocked(false);
        Host.Frames(15);
        Assert.NotNull(s_Board);
    }

    [Fact]
    public void EachFadeShowsItsColourAndFadeInOutUsesFadeColor()
    {
        var controller = Load(0.25f);
        Host.Frames(120);
        // FadeIn with an explicit colour repaints the texture by the next frame. SetColor changes
        // fadeColor, which FadeInOut then uses for both the field and the texture.
        SceneController.FadeIn(0.1f, Color.blue);
        Host.Frame();
        Assert.Equal(Color.blue, Lib.Get<Texture2D>(controller, "tex").GetPixel(0, 0));
        SceneController.SetColor(Color.green);
        SceneController.FadeInOut(0.1f, 0.1f);
        Host.Frames(10);
        Assert.Equal((Color.green, Color.green), (Lib.Get<Color>(controller, "fadeColor"), Lib.Get<Texture2D>(controller, "tex").GetPixel(0, 0)));
    }

    [Fact]
    public void TheSceneActivatesBehindAFullCover()
    {
        Load(0.3f);
        // The loop stops on the first frame that has a board, and alpha must be exactly 1 then, so
        // the scene is switched only behind a full cover.
        for (int frame = 0; frame < 120 && s_Board == null; frame++) { Host.Frame(); }
        Assert.Equal(1f, GUI.color.a);
    }
}
