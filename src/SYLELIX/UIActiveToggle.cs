/*
 * Flips the active state of Target each time the base EventHandler fires Action, defaulting Target
 * to this GameObject.
 */
using SYLELIX;
using UnityEngine;

namespace SYLELIX
{
    public class UIActiveToggle : EventHandler
    {
        public GameObject Target;

        protected override void Start()
        {
            // Target is filled before base.Start runs, so Action never sees it null unless it is
            // cleared later.
            if(Target == null)
            {
                Target = gameObject;
            }
            base.Start();
        }

        protected override void Action()
        {
            Target.SetActive(!Target.activeSelf);
        }
    }
}
