using System.IO;
using System.IO.Compression;
using System.Text;

namespace DalroTo.MMC.AutoConnect.Data.Retriever
{
	/// <summary>
	/// Text in compressed form: the deflate data of a zlib stream, as the service writes its
	/// event data (after the two header bytes) and as the tables are exported.
	/// </summary>
	public class Compressed
	{
		public enum DecompressType
		{
			Zlib
		}

		private readonly byte[] compressed_;

		private Compressed(byte[] compressed)
		{
			compressed_ = compressed;
		}

		public static Compressed FromUncompressed(string text) => FromUncompressed(Encoding.UTF8.GetBytes(text));

		public static Compressed FromUncompressed(byte[] data)
		{
			using (var output = new MemoryStream())
			{
				using (var deflate = new DeflateStream(output, CompressionMode.Compress))
				{
					deflate.Write(data, 0, data.Length);
				}
				return new Compressed(output.ToArray());
			}
		}

		public static Compressed FromCompressed(byte[] buffer, DecompressType type) => new Compressed(buffer);

		public byte[] AsBytes() => compressed_;

		/// <summary>The uncompressed text.</summary>
		public override string ToString()
		{
			using (var deflate = new DeflateStream(new MemoryStream(compressed_), CompressionMode.Decompress))
			using (var reader = new StreamReader(deflate, Encoding.UTF8))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
