// Stand-in for the outside BlowFishCS library (no registry serves it), which decrypts the firmware
// files. Only what mcuProgrammer calls is here; the work is handed on to BouncyCastle's Blowfish
// engine in CBC mode.
// File convention: the file text is hexadecimal; its first 8 bytes are the IV, the rest is the
// Blowfish-CBC ciphertext of the UTF-8 plain text with PKCS#7 padding. The key is the ASCII bytes
// of the key string.
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Utilities.Encoders;

namespace BlowFishCS
{
    public class BlowFish
    {
        private readonly byte[] key;

        public BlowFish(string hexKey)
        {
            key = Encoding.ASCII.GetBytes(hexKey);
        }

        public string Decrypt_CBC(string ct)
        {
            byte[] data = Hex.Decode(ct.Trim());
            var cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new BlowfishEngine()), new Pkcs7Padding());
            cipher.Init(false, new ParametersWithIV(new KeyParameter(key), data, 0, 8));
            byte[] plain = cipher.DoFinal(data, 8, data.Length - 8);
            return Encoding.UTF8.GetString(plain);
        }
    }
}
