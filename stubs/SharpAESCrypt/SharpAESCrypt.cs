// Stand-in for the SharpAESCrypt library: reads and writes the AES Crypt file format (version 2; version 1 is read too).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace SharpAESCrypt
{
	/// <summary>
	/// File layout (version 2): "AES", version 2, reserved 0, extensions (2-byte big-endian length + data,
	/// ended by a zero length), IV1 (16), AES-256-CBC(key1, IV1) of IV2+key2 (48), HMAC-SHA256(key1) of those 48,
	/// AES-256-CBC(key2, IV2) of the data padded to 16, one byte of data length mod 16, HMAC-SHA256(key2) of the
	/// cipher text. key1 = SHA-256 applied 8192 times to (digest | UTF-16LE password), digest starting as IV1 and 16 zeros.
	/// The game server stand-in links this file too and defines SHARPAESCRYPT_INTERNAL, so a program that
	/// references both assemblies sees one public SharpAESCrypt.SharpAESCrypt.
	/// </summary>
#if SHARPAESCRYPT_INTERNAL
	internal class SharpAESCrypt
#else
	public class SharpAESCrypt
#endif
	{
		const int Rounds = 8192;

		static byte[] DeriveKey(string password, byte[] iv)
		{
			byte[] pass = Encoding.Unicode.GetBytes(password ?? string.Empty);
			byte[] digest = new byte[32];
			Array.Copy(iv, digest, 16);
			byte[] buf = new byte[32 + pass.Length];
			Array.Copy(pass, 0, buf, 32, pass.Length);
			for (int i = 0; i < Rounds; i++)
			{
				Array.Copy(digest, buf, 32);
				digest = SHA256.HashData(buf);
			}
			return digest;
		}

		static Aes NewAes(byte[] key)
		{
			Aes aes = Aes.Create();
			aes.Key = key;
			aes.Padding = PaddingMode.None;
			return aes;
		}

		static bool SameBytes(byte[] a, byte[] b, int offset)
		{
			return CryptographicOperations.FixedTimeEquals(a, new ReadOnlySpan<byte>(b, offset, a.Length));
		}

		/// <summary>Reads an AES Crypt stream from input and writes the plain data to output.</summary>
		public static void Decrypt(string password, Stream input, Stream output)
		{
			MemoryStream ms = new MemoryStream();
			input.CopyTo(ms);
			byte[] f = ms.ToArray();
			if (f.Length < 5 || f[0] != 'A' || f[1] != 'E' || f[2] != 'S')
				throw new InvalidDataException("Not an AES Crypt file");
			int version = f[3];
			if (version != 1 && version != 2)
				throw new InvalidDataException("Unsupported AES Crypt version " + version);
			int p = 5;
			if (version == 2)
			{
				while (true)
				{
					if (p + 2 > f.Length) throw new InvalidDataException("Truncated AES Crypt header");
					int len = (f[p] << 8) | f[p + 1];
					p += 2 + len;
					if (len == 0) break;
				}
			}
			// IV1 + 48 encrypted bytes + HMAC + mod byte + final HMAC at least
			if (p + 16 + 48 + 32 + 1 + 32 > f.Length) throw new InvalidDataException("Truncated AES Crypt file");
			byte[] iv1 = new byte[16];
			Array.Copy(f, p, iv1, 0, 16);
			p += 16;
			byte[] key1 = DeriveKey(password, iv1);
			byte[] keyBlock = new byte[48];
			Array.Copy(f, p, keyBlock, 0, 48);
			p += 48;
			if (!SameBytes(HMACSHA256.HashData(key1, keyBlock), f, p))
				throw new CryptographicException("Invalid password or corrupted file");
			p += 32;
			byte[] ivKey;
			using (Aes aes = NewAes(key1)) ivKey = aes.DecryptCbc(keyBlock, iv1, PaddingMode.None);
			byte[] iv2 = new byte[16], key2 = new byte[32];
			Array.Copy(ivKey, 0, iv2, 0, 16);
			Array.Copy(ivKey, 16, key2, 0, 32);

			int cipherLen = f.Length - p - 33;
			if (cipherLen % 16 != 0) throw new InvalidDataException("Corrupted AES Crypt file");
			byte[] cipher = new byte[cipherLen];
			Array.Copy(f, p, cipher, 0, cipherLen);
			int mod = f[p + cipherLen] & 0x0f;
			if (!SameBytes(HMACSHA256.HashData(key2, cipher), f, p + cipherLen + 1))
				throw new CryptographicException("Invalid password or corrupted file");
			if (cipherLen == 0) return;
			byte[] plain;
			using (Aes aes = NewAes(key2)) plain = aes.DecryptCbc(cipher, iv2, PaddingMode.None);
			int plainLen = mod == 0 ? cipherLen : cipherLen - 16 + mod;
			output.Write(plain, 0, plainLen);
		}

		/// <summary>Writes input as an AES Crypt (version 2) stream to output.</summary>
		public static void Encrypt(string password, Stream input, Stream output)
		{
			MemoryStream ms = new MemoryStream();
			input.CopyTo(ms);
			byte[] data = ms.ToArray();

			BinaryWriter w = new BinaryWriter(output);
			w.Write(new byte[] { (byte)'A', (byte)'E', (byte)'S', 2, 0 });
			byte[] ext = Encoding.UTF8.GetBytes("CREATED_BY\0SharpAESCrypt stand-in");
			w.Write((byte)(ext.Length >> 8)); w.Write((byte)ext.Length); w.Write(ext);
			w.Write((byte)0); w.Write((byte)0);

			byte[] iv1 = RandomNumberGenerator.GetBytes(16);
			byte[] iv2 = RandomNumberGenerator.GetBytes(16);
			byte[] key2 = RandomNumberGenerator.GetBytes(32);
			byte[] key1 = DeriveKey(password, iv1);
			byte[] ivKey = new byte[48];
			Array.Copy(iv2, 0, ivKey, 0, 16);
			Array.Copy(key2, 0, ivKey, 16, 32);
			byte[] keyBlock;
			using (Aes aes = NewAes(key1)) keyBlock = aes.EncryptCbc(ivKey, iv1, PaddingMode.None);
			w.Write(iv1); w.Write(keyBlock); w.Write(HMACSHA256.HashData(key1, keyBlock));

			int mod = data.Length % 16;
			byte[] padded = new byte[data.Length + (mod == 0 ? 0 : 16 - mod)];
			Array.Copy(data, padded, data.Length);
			for (int i = data.Length; i < padded.Length; i++) padded[i] = (byte)(16 - mod);
			byte[] cipher;
			using (Aes aes = NewAes(key2)) cipher = aes.EncryptCbc(padded, iv2, PaddingMode.None);
			w.Write(cipher); w.Write((byte)mod); w.Write(HMACSHA256.HashData(key2, cipher));
			w.Flush();
		}
	}
}
