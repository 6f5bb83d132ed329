// Stand-in for the Unity engine's textures (not the real engine): sizes and a plain pixel array; images are never decoded.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7,
		R16 = 9,
		DXT1 = 10,
		DXT5 = 12,
		RGBA4444 = 13,
		BGRA32 = 14,
		RHalf = 15,
		RGHalf = 16,
		RGBAHalf = 17,
		RFloat = 18,
		RGFloat = 19,
		RGBAFloat = 20,
		PVRTC_RGB2 = 30,
		PVRTC_RGBA2 = 31,
		PVRTC_RGB4 = 32,
		PVRTC_RGBA4 = 33,
		ETC_RGB4 = 34,
		ATC_RGB4 = 35,
		ATC_RGBA8 = 36,
		ETC2_RGB = 45,
		ETC2_RGBA8 = 47
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}

	public enum RenderTextureFormat
	{
		ARGB32 = 0,
		Depth = 1,
		ARGBHalf = 2,
		Default = 7
	}

	public class Texture : Object
	{
		internal int m_Width;

		internal int m_Height;

		private TextureWrapMode m_WrapMode = TextureWrapMode.Repeat;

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

		public TextureWrapMode wrapMode
		{
			get { return m_WrapMode; }
			set { m_WrapMode = value; }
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

		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap)
		{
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

		public TextureFormat format
		{
			get { return m_Format; }
		}

		private static Color[] Fill(int n, Color c)
		{
			Color[] a = new Color[n];
			for (int i = 0; i < n; i++)
			{
				a[i] = c;
			}
			return a;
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

		public Color GetPixel(int x, int y)
		{
			if (m_Width == 0 || m_Height == 0)
			{
				return new Color(0f, 0f, 0f, 0f);
			}
			x = Mathf.Clamp(x, 0, m_Width - 1);
			y = Mathf.Clamp(y, 0, m_Height - 1);
			return Pixels[y * m_Width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_Width || y >= m_Height)
			{
				return;
			}
			Pixels[y * m_Width + x] = color;
		}

		public Color[] GetPixels()
		{
			return (Color[])Pixels.Clone();
		}

		public Color[] GetPixels(int miplevel)
		{
			return GetPixels();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] result = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					result[j * blockWidth + i] = GetPixel(x + i, y + j);
				}
			}
			return result;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors == null)
			{
				throw new ArgumentNullException("colors");
			}
			Color[] p = Pixels;
			Array.Copy(colors, p, Math.Min(colors.Length, p.Length));
		}

		public void SetPixels(Color[] colors, int miplevel)
		{
			SetPixels(colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
			{
				for (int i = 0; i < blockWidth; i++)
				{
					SetPixel(x + i, y + j, colors[j * blockWidth + i]);
				}
			}
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
		}

		public bool Resize(int width, int height)
		{
			m_Width = width;
			m_Height = height;
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			m_Format = format;
			m_MipChain = hasMipMap;
			return Resize(width, height);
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

		/// <summary>Takes the size from the image header (no decoding): the pixels stay blank.</summary>
		public bool LoadImage(byte[] data)
		{
			int w;
			int h;
			if (TryReadImageSize(data, out w, out h))
			{
				m_Width = w;
				m_Height = h;
				m_Pixels = null;
				return true;
			}
			return false;
		}

		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			return LoadImage(data);
		}
	}

	/// <summary>A render target; nothing renders into it.</summary>
	public class RenderTexture : Texture
	{
		private int m_Depth;

		private RenderTextureFormat m_Format;

		public RenderTexture(int width, int height, int depth)
		{
			m_Width = width;
			m_Height = height;
			m_Depth = depth;
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth)
		{
			m_Format = format;
		}

		public int depth
		{
			get { return m_Depth; }
			set { m_Depth = value; }
		}

		public RenderTextureFormat format
		{
			get { return m_Format; }
			set { m_Format = value; }
		}

		public static RenderTexture active { get; set; }

		public bool Create()
		{
			return true;
		}

		public void Release()
		{
		}
	}

	/// <summary>CRC-32 (IEEE), used for PNG chunks and stable hashes.</summary>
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
