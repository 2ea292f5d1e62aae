/*
 * Wraps one TranslationEvent in a component so an eased move, rotation or scale plays on the
 * object it sits on. Start, or Begin from code, builds the event from the public fields, and
 * Update advances it every frame.
 */
using UnityEngine;

/* The event will play on the object it was added to */
public class AutoTranslate : MonoBehaviour
{
    [HideInInspector] public TranslationEvent ev;

    /* Create an AutoTranslate event on the chosen object */
    public static AutoTranslate Begin(Transform trans, TranslationType type, Easings.Functions ease,
        Vector3 amount, float duration)
    {
        AutoTranslate movement = SYLELIX.Util.GetOrAddComponent<AutoTranslate>(trans.gameObject);
        movement.type = type;
        movement.ease = ease;
        movement.amount = amount;
        movement.duration = duration;
        // Begin always plays once in local space; repeat and worldSpace keep these values unless
        // the fields are changed and the event is rebuilt.
        movement.repeat = TranslationRepeatType.None;
        movement.worldSpace = false;
        movement.Init();
        return movement;
    }

    public TranslationType type;
    public Easings.Functions ease;
    public Vector3 amount;
    public float duration;
    public TranslationRepeatType repeat;
    public bool worldSpace;

    // Use this for initialization
    void Start()
    {
        Init();
    }

    /// <summary>
    /// Each call replaces ev with a fresh event, which takes the object's current value as its new
    /// start.
    /// </summary>
    void Init()
    {
        ev = new TranslationEvent().Play(new TranslationData()
        {
            transform = transform,
            type = this.type,
            ease = ease,
            amount = amount,
            duration = duration,
            repeat = repeat,
            worldSpace = worldSpace
        });
    }

    // Update is called once per frame
    void Update()
    {
        if (ev != null)
        {
            ev.Update();
        }
    }
}
