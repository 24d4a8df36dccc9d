// Stand-in for the game server's side of the backend encryption: Rijndael with a 256-bit block (the 32-byte IV of ApplicationGlobals.BackendInfo), CBC, PKCS7, base64.
using System;
using System.Text;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace JetsBackend
{
    public class BackendCipher
    {
        readonly byte[] key;
        readonly byte[] iv;

        public BackendCipher(string key, string iv)
        {
            this.key = Encoding.UTF8.GetBytes(key);
            this.iv = Encoding.UTF8.GetBytes(iv);
        }

        public string Encrypt(string text)
        {
            return Convert.ToBase64String(Process(true, Encoding.UTF8.GetBytes(text)));
        }

        public string Decrypt(string base64)
        {
            return Encoding.UTF8.GetString(Process(false, Convert.FromBase64String(base64)));
        }

        byte[] Process(bool encrypt, byte[] input)
        {
            PaddedBufferedBlockCipher cipher = new PaddedBufferedBlockCipher(new CbcBlockCipher(new RijndaelEngine(256)), new Pkcs7Padding());
            cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
            return cipher.DoFinal(input);
        }
    }
}
