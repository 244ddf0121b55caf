/*
 * Derives a 20-byte PBKDF2 hash from a random 16-byte salt, and checks a password by hashing it
 * again with the salt and iteration count read from the stored string.
 */
using System;
using System.Security.Cryptography;

namespace mvcOlx.Models
{
    // Salted PBKDF2 password hashes, kept as "iterations:salt:hash" in person.Pass.
    public static class PasswordHash
    {
        /// <summary>
        /// Applies only to new hashes, because validation reads the count stored in each hash, so
        /// old hashes stay valid if this changes.
        /// </summary>
        const int Iterations = 10000;

        public static string CreateHash(string password)
        {
            byte[] salt = new byte[16];
            using (var rng = new RNGCryptoServiceProvider())
                rng.GetBytes(salt);
            return Iterations + ":" + Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Pbkdf2(password, salt, Iterations));
        }

        public static bool ValidatePassword(string password, string correctHash)
        {
            // The stored string must split into three colon-separated parts, or indexing and
            // parsing throw.
            string[] parts = correctHash.Split(':');
            byte[] hash = Convert.FromBase64String(parts[2]);
            byte[] test = Pbkdf2(password ?? "", Convert.FromBase64String(parts[1]), int.Parse(parts[0]));
            // A length mismatch and every byte difference are ORed in without an early exit, so
            // any difference gives false.
            int diff = hash.Length ^ test.Length;
            for (int i = 0; i < hash.Length && i < test.Length; i++)
                diff |= hash[i] ^ test[i];
            return diff == 0;
        }

        static byte[] Pbkdf2(string password, byte[] salt, int iterations)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations))
                return pbkdf2.GetBytes(20);
        }
    }
}
