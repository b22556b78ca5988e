/*
 * Signs and verifies byte data with PEM-encoded keys through Bouncy Castle, falling back to the
 * algorithm name from AppConstants.Q() when none is passed. Sign returns the signature as Base64,
 * while Verify takes the raw signature bytes.
 */
using System;
using System.IO;
using Resources;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Seldevel.Utils {
    public static class RSAPublicKeyUtil {
    
        private static string DEFAULT_SIGN_ALGO = AppConstants.Q();
        
        public static string Sign(byte[] data, string pemString, string signAlgo = null) {
            
            var reader = new StringReader(pemString);
            var pemReader = new PemReader(reader);
            // The PEM must read as a key pair, since any other object makes this cast throw
            // InvalidCastException.
            var keyPair = (Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair) pemReader.ReadObject();

            var signer = SignerUtilities.GetSigner(signAlgo ?? DEFAULT_SIGN_ALGO);
            signer.Init(true, keyPair.Private);
            signer.BlockUpdate(data, 0, data.Length);
            byte[] bytes = signer.GenerateSignature();
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// A signature from Sign must be Base64-decoded before it is passed here.
        /// </summary>
        public static bool Verify(byte[] data, byte[] signature, string pubString, string signAlgo = null)
        {
            var reader = new StringReader(pubString);
            var pemReader = new PemReader(reader);
            // The PEM must read as RsaKeyParameters, so only an RSA public key passes this cast.
            var keyPair = (RsaKeyParameters) pemReader.ReadObject();

            var signer = SignerUtilities.GetSigner(signAlgo ?? DEFAULT_SIGN_ALGO);
            signer.Init(false, keyPair);
            signer.BlockUpdate(data, 0, data.Length);
            return signer.VerifySignature(signature);
        }
    }
}
