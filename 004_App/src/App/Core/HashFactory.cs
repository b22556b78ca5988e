/*
 * Supplies a new SHA-256 hash algorithm object from each call to Create.
 */
using System.Security.Cryptography;

namespace App.Core {
    public static class HashFactory {
        public static HashAlgorithm Create() {
            return new SHA256CryptoServiceProvider();
        }
    }
}
