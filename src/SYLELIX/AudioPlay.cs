/*
 * Passes key to Audio.Play each time the inherited EventHandler runs Action.
 */
namespace SYLELIX
{
    public class AudioPlay : EventHandler
    {
        #region Inspector
        public string key;
        #endregion

        #region Action
        protected override void Action()
        {
            if (this != null) Audio.Play(key);
        }
        #endregion
    }
}
