// Stand-in for the Unity engine's textures (not the real engine): sizes and a plain pixel array; images are never decoded.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4
	}

	public class Texture : Object
	{
		internal int m_Width;

		internal int m_Height;

		public virtual int width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public virtual int height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}
	}

	/// <summary>
	/// A texture with a plain pixel array (allocated on first pixel access). Textures made from
	/// image files or downloads are blank placeholders of the image's size.
	/// </summary>
	public class Texture2D : Texture
	{
		private TextureFormat m_Format = TextureFormat.RGBA32;

		private bool m_MipChain = true;

		private Color[] m_Pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = Math.Max(0, width);
			m_Height = Math.Max(0, height);
			m_Format = format;
			m_MipChain = mipmap;
		}

		/// <summary>A blank placeholder for art the stand-in does not have (8x8 unless the size is known).</summary>
		internal static Texture2D Placeholder(string name, int width, int height)
		{
			Texture2D t = new Texture2D(width > 0 ? width : 8, height > 0 ? height : 8, TextureFormat.RGBA32, false);
			t.m_Name = name ?? "";
			return t;
		}

		/// <summary>Reads the size in a PNG, JPEG, GIF or BMP header (no decoding); false when unknown.</summary>
		internal static bool TryReadImageSize(byte[] data, out int width, out int height)
		{
			width = 0;
			height = 0;
			if (data == null || data.Length < 24)
			{
				return false;
			}
			if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47)
			{
				width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				return width > 0 && height > 0;
			}
			if (data[0] == 0xFF && data[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < data.Length)
				{
					if (data[i] != 0xFF)
					{
						i++;
						continue;
					}
					byte marker = data[i + 1];
					if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7) || marker == 0xFF)
					{
						i += marker == 0xFF ? 1 : 2;
						continue;
					}
					int len = (data[i + 2] << 8) | data[i + 3];
					bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
					if (sof)
					{
						height = (data[i + 5] << 8) | data[i + 6];
						width = (data[i + 7] << 8) | data[i + 8];
						return width > 0 && height > 0;
					}
					i += 2 + len;
				}
				return false;
			}
			if (data[0] == 'G' && data[1] == 'I' && data[2] == 'F')
			{
				width = data[6] | (data[7] << 8);
				height = data[8] | (data[9] << 8);
				return width > 0 && height > 0;
			}
			if (data[0] == 'B' && data[1] == 'M' && data.Length >= 26)
			{
				width = BitConverter.ToInt32(data, 18);
				height = Math.Abs(BitConverter.ToInt32(data, 22));
				return width > 0 && height > 0;
			}
			return false;
		}

		private Color[] Pixels
		{
			get
			{
				int n = m_Width * m_Height;
				if (m_Pixels == null || m_Pixels.Length != n)
				{
					Color[] old = m_Pixels;
					m_Pixels = new Color[n];
					if (old != null)
					{
						Array.Copy(old, m_Pixels, Math.Min(old.Length, n));
					}
				}
				return m_Pixels;
			}
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
			{
				return;
			}
			Pixels[y * m_Width + x] = color;
		}

		public void Apply()
		{
		}

		/// <summary>Reads the screen in Unity; there is no screen here, so the area becomes black.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
			ReadPixels(source, destX, destY, false);
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			int w = (int)source.width;
			int h = (int)source.height;
			Color black = new Color(0f, 0f, 0f, 1f);
			for (int j = 0; j < h; j++)
			{
				for (int i = 0; i < w; i++)
				{
					SetPixel(destX + i, destY + j, black);
				}
			}
		}
	}

	/// <summary>CRC-32 (IEEE), used for stable hashes.</summary>
	internal static class Crc32
	{
		private static readonly uint[] s_Table = MakeTable();

		private static uint[] MakeTable()
		{
			uint[] t = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				}
				t[n] = c;
			}
			return t;
		}

		internal static uint Update(uint crc, byte[] data)
		{
			foreach (byte b in data)
			{
				crc = s_Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}

		internal static uint Compute(byte[] data)
		{
			return Update(0xFFFFFFFFu, data) ^ 0xFFFFFFFFu;
		}
	}
}
