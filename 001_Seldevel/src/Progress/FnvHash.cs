namespace Progress
{
    /// <summary>
    /// 32-bit FNV-1a hash of a string.
    /// </summary>
    internal sealed class FnvHash
    {
        /// <summary>
        /// Computes the hash; returns 0 for null.
        /// </summary>
        internal static uint ComputeHash(string text)
        {
            uint hash = 0U;
            // Null yields 0 while empty text yields 2166136261, so the two stay distinguishable.
            if (text != null)
            {
                hash = 2166136261U;
                for (int i = 0; i < text.Length; i++)
                {
                    // XOR comes before multiply (FNV-1a order). Each UTF-16 char is hashed whole
                    // rather than as bytes, and the product wraps modulo 2^32.
                    hash = ((uint)text[i] ^ hash) * 16777619U;
                }
            }
            return hash;
        }
    }
}
