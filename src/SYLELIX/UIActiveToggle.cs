using SYLELIX;
using UnityEngine;

namespace SYLELIX
{
    public class UIActiveToggle : EventHandler
    {
        public GameObject Target;

        protected override void Start()
        {
            base.Start();
            if(Target == null)
            {
                Target = gameObject;
            }
        }

        protected override void Action()
        {
            Target.SetActive(!Target.activeSelf);
        }
    }
}
