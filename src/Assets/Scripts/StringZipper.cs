using System.IO;
using UnityEngine;

public static class StringZipper
{
	public static byte[] Zip(string str) {
		var bytes = System.Text.Encoding.UTF8.GetBytes(str);
        
		using (var msi = new MemoryStream(bytes))
		{
			using (var mso = new MemoryStream()) {
				using (var gs = new Unity.IO.Compression.GZipStream(mso, Unity.IO.Compression.CompressionMode.Compress))
				{
					// The GZipStream must be disposed before ToArray so that its final block and
					// footer are written. Reading mso earlier would give truncated data.
					CopyTo(msi, gs);
				}
				return mso.ToArray();
			}
		}
	}

    public static string Unzip(byte[] bytes) {
		using (var msi = new MemoryStream(bytes))
		{
			using (var mso = new MemoryStream()) {
				using (var gs = new Unity.IO.Compression.GZipStream(msi, Unity.IO.Compression.CompressionMode.Decompress))
				{
					CopyTo(gs, mso);
				}

                byte[] bytesOut = mso.ToArray();
                return System.Text.Encoding.UTF8.GetString(bytesOut);
			}
		}
	}

	/// <summary>
	/// Copies in 4096-byte chunks until Read returns 0 at end of stream.
	/// </summary>
	static void CopyTo(Stream src, Stream dest) {
		byte[] bytes = new byte[4096];

		int cnt;

		while ((cnt = src.Read(bytes, 0, bytes.Length)) != 0) {
			dest.Write(bytes, 0, cnt);
		}
	}
}
