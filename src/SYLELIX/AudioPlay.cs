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
            Audio.Play(key);
        }
        #endregion
    }
}
