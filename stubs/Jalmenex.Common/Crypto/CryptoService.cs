// Stand-in for the maker's crypto service: a password hash as SHA-256 of the UTF-8 text.
using System.Security.Cryptography;
using System.Text;

namespace Jalmenex.Common.Tools.Crypto
{
    public class CryptoService
    {
        public byte[] GenerateHash(string text) => SHA256.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
    }
}
