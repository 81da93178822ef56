/*
 * Wraps byte data in a small container and unwraps it. Encode writes a 4-byte header, a random
 * 8-byte key, a 4-byte length and the data XORed with the SHA-1 hash of the seed followed by the
 * key. Decode reads the same layout back and applies the same XOR. The seed is static and shared
 * by every instance, so both sides need the same seed set before they encode or decode.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;

namespace ScriptEngine
{
	public class CipherLoader
	{		
		static private string _Seed = DEFAULT_SEED;
		public static string Seed {
			get { return _Seed;	}
			// The setter only takes effect while the seed is still the default. The first
			// assignment appends a fixed suffix to the value, and later assignments are ignored.
			set {
				if (_Seed == DEFAULT_SEED) {
					_Seed = value + ".arENQ8Lt";
				}
			}
		}
		private const string DEFAULT_SEED = "VAPL";
		
		public const string HEADER  = "VS4C";
		private const int KEY_LENGTH  = 8;
		private byte[] HeaderBytes {
			get {return Encoding.UTF8.GetBytes(HEADER);	}
		}
		private SHA1 _Sha1 = new SHA1CryptoServiceProvider();
		private Log _Log = Log.Singleton();
		
		public CipherLoader() {
		}

		public byte[] Decode(Stream stream) {
			BinaryReader reader =null;
			try {
				// Decoding always starts from offset 0, so the stream must be seekable. A header
				// mismatch returns null without logging, and closing the reader in finally also
				// closes the stream passed in.
				stream.Seek(0, SeekOrigin.Begin);
				reader = new BinaryReader(stream);
				
				byte[] header = reader.ReadBytes(HEADER.Length);
				if (HEADER != Encoding.UTF8.GetString(header)) {
					return null;
				}
				byte[] key    = reader.ReadBytes(KEY_LENGTH);
				byte[] hash   = GenerateHash(key);
				// ReadInt32 reads a little-endian length. ReadBytes returns fewer bytes if the
				// stream ends early, and a negative length throws and is logged.
				int len = reader.ReadInt32();
				byte[] bytes  = reader.ReadBytes(len);
				bytes = filterXor(bytes, hash);
				return bytes;
			} catch(Exception e) {
				_Log.Error = "CipherLoader.Load(): err=" + e.Message + " stack" + e.StackTrace;
				return null;
			} finally {
				if (reader != null) {
					reader.Close();
				}				
			}			
		}

		public bool Encode(Stream stream, byte[]bytes) {
			BinaryWriter writer = null;
			try {
				// The length is that of the plain data, so Decode knows how many bytes follow the
				// key.
				byte[] datalenbytes = BitConverter.GetBytes(bytes.Length);
				
				writer = new BinaryWriter(stream);
				writer.Write(HeaderBytes);
				byte[] key = GenerateRandom(KEY_LENGTH);
				writer.Write(key);
				
				byte[] hash   = GenerateHash(key);
				writer.Write(datalenbytes);
				// filterXor changes the array in place, so the caller's bytes are left XORed after
				// Encode returns.
				bytes= filterXor(bytes, hash);
				writer.Write(bytes);
				
				return true;
			} catch(Exception e) {
				_Log.Error = "CipherLoader: " + e.Message;
				return false;
			} finally {
				if (writer != null) {
					writer.Close();
				}
			}
		}

		private byte[] GenerateRandom(int length) {
			byte[] results = new byte[length];
			using (RandomNumberGenerator random = new RNGCryptoServiceProvider()) {
				random.GetBytes(results);
			}
			return results;
		}
		
		private byte[] GenerateHash(byte[] bytes) {
			List<byte> list = new List<byte>();
			list.AddRange(Encoding.UTF8.GetBytes(_Seed));
			list.AddRange(bytes);
			return _Sha1.ComputeHash(list.ToArray());
		}
			
		/// <summary>
		/// XORs with the filter repeated; for a 20-byte SHA-1 hash, byte 25 is XORed with
		/// filter[5]. Applying it twice restores the input, which is why Encode and Decode share
		/// it.
		/// </summary>
		private byte[] filterXor(byte[] bytes, byte[] filter) {
			int len = bytes.Length;
			int flen = filter.Length;
			for (int i=0;i<len;i++) {
				bytes[i] = (byte)(bytes[i] ^ filter[i%flen]);
			}
			return bytes;
		}

	}
	
}
