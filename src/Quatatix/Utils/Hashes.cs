namespace Quatatix.Utils
{
    /// <summary>
    /// Helpers to generate unique hash code
    /// </summary>
    public static class Hashes
    {
        public static int Combine(int a, int b)
        {
            int hash = 17;
            hash = hash * 31 + a;
            hash = hash * 31 + b;
            return hash;
        }
    }
}
