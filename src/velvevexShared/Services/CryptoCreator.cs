/*
 * Generates a fresh key pair of the chosen type and returns the private key as PEM together with a
 * public key encoded by hand in OpenSSH's wire format. CreateUserKey picks the algorithm and size
 * from the key type string, builds the public key blob from length-prefixed fields through
 * WriteString and WriteMpint, and ToOpenSSH base64-encodes that blob with the type name in front.
 */
using System.Security.Cryptography;
using System.Text;
using SSHManWeb.Shared.Models;
using velvevexShared.Models;

namespace velvevexShared.Services
{
    /// <summary>
    /// Makes the user's key pairs: RSA or ECDSA, as AppConstants.KeyTypes names them.
    /// </summary>
    public static class CryptoCreator
    {
        public static UserKeyModel CreateUserKey(string keyType)
        {
            switch (keyType)
            {
                case AppConstants.RSA4K:
                case AppConstants.RSA3K:
                case AppConstants.RSA2K:
                    // RSA4K gives 4096 bits, RSA3K 3072, and RSA2K falls through both tests to
                    // 2048.
                    using (RSA rsa = RSA.Create(keyType == AppConstants.RSA4K ? 4096 : keyType == AppConstants.RSA3K ? 3072 : 2048))
                    {
                        // Passing false exports only the public Exponent and Modulus, which are
                        // all the ssh-rsa blob needs.
                        RSAParameters p = rsa.ExportParameters(false);
                        // The blob holds the type name, then e, then n; an exponent of bytes 01 00
                        // 01 is written as 00 00 00 03 01 00 01.
                        return new UserKeyModel
                        {
                            PrivateKey = rsa.ExportRSAPrivateKeyPem(),
                            PublicKey = ToOpenSSH(AppConstants.SSHRSA, WriteString(Encoding.ASCII.GetBytes(AppConstants.SSHRSA)), WriteMpint(p.Exponent), WriteMpint(p.Modulus))
                        };
                    }
                case AppConstants.SSHECDSA256:
                case AppConstants.SSHECDSA384:
                case AppConstants.SSHECDSA521:
                    // The curve name is the text after the last hyphen, so a type ending in
                    // -nistp384 gives nistp384, which also goes into the blob as the curve
                    // identifier.
                    string curve = keyType.Substring(keyType.LastIndexOf('-') + 1);
                    // Any suffix other than nistp256 or nistp384 falls through to P-521.
                    ECCurve named = curve == "nistp256" ? ECCurve.NamedCurves.nistP256 : curve == "nistp384" ? ECCurve.NamedCurves.nistP384 : ECCurve.NamedCurves.nistP521;
                    using (ECDsa ecdsa = ECDsa.Create(named))
                    {
                        // The point is written uncompressed, byte 04 then X then Y at the curve's
                        // fixed size, so P-256 gives 1 + 32 + 32 = 65 bytes.
                        ECPoint q = ecdsa.ExportParameters(false).Q;
                        return new UserKeyModel
                        {
                            PrivateKey = ecdsa.ExportECPrivateKeyPem(),
                            PublicKey = ToOpenSSH(keyType, WriteString(Encoding.ASCII.GetBytes(keyType)), WriteString(Encoding.ASCII.GetBytes(curve)), WriteString(new byte[] { 4 }.Concat(q.X).Concat(q.Y).ToArray()))
                        };
                    }
                default:
                    throw new ArgumentException($"Unknown key type {keyType}");
            }
        }

        private static string ToOpenSSH(string keyType, params byte[][] parts)
        {
            // The parts are joined with no separators because each one already carries its own
            // length prefix.
            return $"{keyType} {Convert.ToBase64String(parts.SelectMany(b => b).ToArray())}";
        }

        /// <summary>
        /// An SSH string: its length as a big-endian uint32, then its bytes.
        /// </summary>
        private static byte[] WriteString(byte[] value)
        {
            byte[] length = BitConverter.GetBytes(value.Length);
            // GetBytes follows the host's byte order, so on little-endian machines the bytes are
            // reversed; a length of 3 then becomes 00 00 00 03.
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(length);
            }
            return length.Concat(value).ToArray();
        }

        /// <summary>
        /// An SSH mpint: a positive big-endian number gets a leading zero when its top bit is set.
        /// </summary>
        private static byte[] WriteMpint(byte[] value)
        {
            // Leading zero bytes are dropped first so the number is minimal; a value starting 0xC3
            // then gains one 00 byte, while one starting 0x7F does not.
            byte[] trimmed = value.SkipWhile(b => b == 0).ToArray();
            return WriteString(trimmed.Length > 0 && trimmed[0] >= 0x80 ? new byte[] { 0 }.Concat(trimmed).ToArray() : trimmed);
        }
    }
}
