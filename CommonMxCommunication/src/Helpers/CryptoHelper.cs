/*
 * Encrypts and decrypts byte blocks with DES under a key derived from a password, wrapping the
 * plaintext in a frame that is checked on the way back. Encrypt zero-pads the data to whole 8-byte
 * blocks and appends its length and CRC; Decrypt undoes DES, reads that trailer and rejects data
 * whose CRC does not match. Both sides must use the same password, IV and padding mode for the
 * frame to survive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace CommonMxCommunication.Helpers
{
    public static class CryptoHelper
    {
        private readonly static byte[] DefaultHash = {0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08};

        public static byte[] Encrypt(byte[] plainData, string userPassword, PaddingMode padding = PaddingMode.None)
        {
            uint crc = CrcGenerator.Compute(0xEDB88320u, uint.MaxValue, plainData);

            var encodingData = plainData.ToList();

            int preLength = encodingData.Count;
            // Zero bytes pad to a whole 8-byte block, so the frame stays a multiple of the DES
            // block size and PaddingMode.None works: 5 bytes become 8, plus the 8-byte trailer,
            // giving 16.
            while (encodingData.Count % 8 != 0)
            {
                encodingData.Add(0);
            }

            // The trailer is the original length, then the CRC, four bytes each in BitConverter's
            // machine byte order; Decrypt reads them back from the last 8 bytes, and empty input
            // still yields an 8-byte frame.
            encodingData.AddRange(BitConverter.GetBytes(preLength));
            encodingData.AddRange(BitConverter.GetBytes(crc));

            var hashData = string.IsNullOrEmpty(userPassword) ? DefaultHash : GetKeyHash(userPassword);
            return EncryptToBytes(encodingData.ToArray(), hashData, Encoding.ASCII.GetBytes("IV_VALUE"), padding);
        }

        public static byte[] Decrypt(byte[] cipherData, string userPassword, PaddingMode padding = PaddingMode.None)
        {           
            var hashData = string.IsNullOrEmpty(userPassword) ? DefaultHash : GetKeyHash(userPassword);
            var decryptedData = DecryptFromBytes(cipherData, hashData, Encoding.ASCII.GetBytes("IV_VALUE"), padding);

            // The original length cuts off the zero padding before the CRC is checked; a wrong
            // password or corrupted data gives a CRC mismatch and a CryptographicException.
            int beginningLength = BitConverter.ToInt32(decryptedData.Skip(decryptedData.Length - 8).Take(4).ToArray(), 0);
            var crcBytes = decryptedData.Skip(decryptedData.Length - 4);
            uint crc = BitConverter.ToUInt32(crcBytes.ToArray(), 0);

            var dataToCheck = decryptedData.Take(beginningLength).ToArray();

            if (CrcGenerator.Compute(0xEDB88320u, uint.MaxValue, dataToCheck) != crc)
            {
                throw new CryptographicException();
            }

            return dataToCheck;
        }

        static byte[] EncryptToBytes(byte[] plainData, byte[] key, byte[] iv, PaddingMode padding = PaddingMode.None)
        {
            // Null and empty inputs are both reported as ArgumentNullException.
            if (plainData == null || plainData.Length == 0)
            {
                throw new ArgumentNullException("plainData");
            }
            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException("key");
            }
            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentNullException("iv");
            }

            byte[] encrypted;

            using (DES des = DES.Create())
            {               
                des.Key = key;
                des.IV = iv;
                des.Padding = padding;

                ICryptoTransform encryptor = des.CreateEncryptor(des.Key, des.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(plainData, 0, plainData.Length);
                        // FlushFinalBlock writes the last block, and any padding the mode adds,
                        // before the stream's bytes are taken.
                        csEncrypt.FlushFinalBlock();
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            return encrypted;
        }

        static byte[] DecryptFromBytes(byte[] cipherData, byte[] key, byte[] iv, PaddingMode padding = PaddingMode.None)
        {
            if (cipherData == null || cipherData.Length == 0)
            {
                throw new ArgumentNullException("cipherData");
            }
            if (key == null || key.Length == 0)
            {
                throw new ArgumentNullException("key");
            }
            if (iv == null || iv.Length == 0)
            {
                throw new ArgumentNullException("iv");
            }

            using (DES des = DES.Create())
            {              
                des.Key = key;
                des.IV = iv;
                des.Padding = padding;

                ICryptoTransform decryptor = des.CreateDecryptor(des.Key, des.IV);

                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, decryptor, CryptoStreamMode.Write))
                    {
                        csEncrypt.Write(cipherData, 0, cipherData.Length);
                        csEncrypt.FlushFinalBlock();
                        return msEncrypt.ToArray();                        
                    }
                }
            }
        }

        /// <summary>
        /// Builds an 8-byte DES key from the password's code page 1251 bytes. Bytes at even
        /// positions feed nPart1 and bytes at odd positions feed nPart2. Each step adds the byte,
        /// then subtracts the value rotated left by 13 bits, wrapping in uint. For "A" (0x41),
        /// nPart1 = 0x41 - 0x82000 = 0xFFF7E041 and nPart2 stays 0.
        /// </summary>
        private static byte[] GetKeyHash(string userPassword)
        {
            uint nPart1 = 0,
                 nPart2 = 0,
                 nChar;

            var enc = Encoding.GetEncoding(1251);
            var barr = enc.GetBytes(userPassword);
            var len = barr.Length; 

            for (int ch = 0; ch < len; ch++)
            {
                nChar = barr[ch];
                nPart1 = nPart1 + nChar;

                nPart1 = nPart1 - ((nPart1 << 13) | (nPart1 >> 19)); 
                ch++;

                if (ch >= len)
                    break;

                nChar = (byte)barr[ch];
                nPart2 = nPart2 + nChar;
                nPart2 = nPart2 - ((nPart2 << 13) | (nPart2 >> 19));
            }

            // The key bytes are nPart1 then nPart2, each in BitConverter order.
            return new List<byte>(BitConverter.GetBytes(nPart1)).Concat(BitConverter.GetBytes(nPart2)).ToArray();
        }
    }
}
