namespace Quatatix.Utils
{
    /// <summary>
    /// An object that saves itself into and loads itself from a save-data collection
    /// </summary>
    /// <typeparam name="TCollection">Type of collection</typeparam>
    public interface ISaveable<TCollection>
    {
        /// <summary>
        /// Save
        /// </summary>
        /// <param name="collection">Collection to write to</param>
        void Save(TCollection collection);

        /// <summary>
        /// Load
        /// </summary>
        /// <param name="collection">Collection to read from</param>
        void Load(TCollection collection);
    }
}
