/*
 * Base component that, on Start, runs or registers its Action for the event chosen in the
 * Inspector; subclasses override Action to do the work.
 */
using SYLELIX;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SYLELIX
{
    public class EventHandler : MonoBehaviour
    {
        #region The event
        [SerializeField] public EventType theEvent;
        #endregion

        #region Unity Methods
        protected virtual void Start()
        {
            // Event types not listed here register nothing, and registration happens only once, at
            // Start.
            switch (theEvent)
            {
                case EventType.OnStart: Action(); break;
                case EventType.OnClick: ClickHandler.Add(gameObject, Action); break;
                case EventType.OnDoubleClick: DoubleClickHandler.Add(gameObject, Action, .3f); break;
                case EventType.OnLongPress: LongPressHandler.Add(gameObject, Action); break;
                case EventType.OnHoverEnter: HoverHandler.Add(gameObject, Action); break;
            }
        }
        #endregion

        #region Action
        protected virtual void Action()
        {

        }
        #endregion
    }
}
