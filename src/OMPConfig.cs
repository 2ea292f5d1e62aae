using UnityEngine;

using NorvaFen.Tools;
using SYLELIX;

public class OMPConfig : ScriptableObject
{
    public float restartDelay = 1f;

    public float musicFadeInDuration = 1.0f;
    public float musicFadeOutDuration = 1.0f;
    public float musicDelay = 1f;

    public float circleSize = 1;

    public bool useNewMovement = true; // enables animated movement instead of adjusting endpoints
    public bool showDragHighlight = true;
    public Color dragHighlighColor = Color.white;

    public float dragDeadzone = 0.4f; // deadzone before cursor movement faces towards nearby cell and interpolates toward circle center
    public float dragLerp = 8f; // speed of lerping circle towards cell
    public float dragOvershoot = 0.2f; // extent of overshoot towards direction of the dragged circle

    public float blockAnimCutoff = 1f; // percentage of remaining time of movement animation where swap actually happens

    public float blockSwapPreviewSpeed = 2f;
    public float blockSwapSpeed = 2f; // speed multiplier of final block swap animation - speed is equal to distance / swapSpeed
    public float blockFallSpeed = 4f;

    public Easings.Functions blockSwapPreviewMoveMethod = Easings.Functions.ElasticEaseOut;
    public Easings.Functions blockSwapMoveMethod = Easings.Functions.ElasticEaseOut;
    public Easings.Functions blockFallMoveMethod = Easings.Functions.BounceEaseOut;


    public float blockSpawnDelay = 0.15f; // initial delay before block spawn
    public float blockSpawnInterval = 0.05f; // delay between subsequent block spawns
    public float blockSpawnTime = 0.1f; // time for each spawn animation

    public int starCount = 3;

    public int extraMoves
    {
        get
        {
            return starCount - 1;
        }
    }

    public int failCountForFreeHint = 3;

    public Color[] UXColors;
    public Color[] circleColors;
    public Sprite circleSprite;
    public bool showDragIndicator;

    public bool UnlockAllLevels = false;
    public bool UnlockNextLevelOnDefeat = false;

    public Easings.Functions blockSpawnMethod;

    public Color starColorOn;
    public Color starColorOff;

    public LevelPackSettings[] levelPackSettings;
    public HintPurchaseSettings[] hintPurchaseSettings;

    public bool UnlimitedHints = false;

    public bool IsLeaderboardEnabled;

    public Purchasable adRemoval;

    public Color GetUXColor(int index)
    {
        return Util.HasIndex(UXColors, index) ? UXColors[index] : Color.white;
    }

    public Color GetCircleColor(int index)
    {
        return Util.HasIndex(circleColors, index) ? circleColors[index] : Color.white;
    }
}

[System.Serializable]
public class LevelPackSettings
{
    public Color BackgroundColor = Color.white;
    public Color ParticleColor = Color.white;
}

[System.Serializable]
public class HintPurchaseSettings : Purchasable
{
    public int Hints;
}
