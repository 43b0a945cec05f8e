// Stand-in for Unity: textures (PNG through StbImageSharp / StbImageWriteSharp), materials, shaders, text and audio assets, SystemInfo
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace UnityEngine
{
public enum FilterMode { None }

public enum TextureFormat { ARGB32 }

public enum TextureWrapMode { None }

public class Texture : Object {
	FilterMode m_filterMode; TextureWrapMode m_wrapMode; int m_anisoLevel = 1;
	internal int m_width, m_height;
	public FilterMode filterMode { get { return m_filterMode; } set { m_filterMode = value; } }
	public TextureWrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }
	public int anisoLevel { get { return m_anisoLevel; } set { m_anisoLevel = value; } }
	public int height { get { return m_height; } set { m_height = value; } }
	public int width { get { return m_width; } set { m_width = value; } }
}

public class Texture2D : Texture {
	Color[] pixels;
	TextureFormat m_format;
	bool mipmap;
	public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
	public Texture2D(int width, int height, TextureFormat format, bool mipmap) { resize(width, height); m_format = format; this.mipmap = mipmap; }
	void resize(int w, int h) { m_width = w; m_height = h; pixels = new Color[w * h]; }
	static int wrap(int i, int n) { return ((i % n) + n) % n; }
	static Color rgba(float r, float g, float b, float a) { Color c; c.r = r; c.g = g; c.b = b; c.a = a; return c; }
	public TextureFormat format { get { return m_format; } set { m_format = value; } }
	public int mipmapCount { get { int n = 1; if (mipmap) for (int s = Math.Max(m_width, m_height); s > 1; s >>= 1) n++; return n; } set { mipmap = value > 1; } }
	public Color GetPixelBilinear(float u, float v) {
		if (pixels.Length == 0) return default(Color);
		float x = u * m_width - 0.5f, y = v * m_height - 0.5f;
		int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
		float fx = x - x0, fy = y - y0;
		Color a = pixel(x0, y0), b = pixel(x0 + 1, y0), c = pixel(x0, y0 + 1), d = pixel(x0 + 1, y0 + 1);
		Func<float, float, float, float, float> mix = (p, q, r, s) => (p * (1 - fx) + q * fx) * (1 - fy) + (r * (1 - fx) + s * fx) * fy;
		return rgba(mix(a.r, b.r, c.r, d.r), mix(a.g, b.g, c.g, d.g), mix(a.b, b.b, c.b, d.b), mix(a.a, b.a, c.a, d.a));
	}
	Color pixel(int x, int y) { return pixels[wrap(y, m_height) * m_width + wrap(x, m_width)]; }
	/// <summary>
	/// For mip levels above 0, this stub samples the nearest pixel from the full-size image,
	/// whereas Unity returns the pixels stored for that mip level.
	/// </summary>
	public Color[] GetPixels(int miplevel) {
		if (miplevel == 0) return (Color[])pixels.Clone();
		int w = Math.Max(1, m_width >> miplevel), h = Math.Max(1, m_height >> miplevel);
		var r = new Color[w * h];
		for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) r[y * w + x] = pixel(x * m_width / w, y * m_height / h);
		return r;
	}
	public void SetPixel(int x, int y, Color color) { if (pixels.Length > 0) pixels[wrap(y, m_height) * m_width + wrap(x, m_width)] = color; }
	/// <summary>
	/// This stub ignores any miplevel other than 0, whereas Unity writes the given mip level.
	/// </summary>
	public void SetPixels(Color[] colors, int miplevel) { if (miplevel == 0) Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length)); }
	/// <summary>
	/// This stub has an empty body, since pixels live only in the CPU array and changes show at
	/// once, whereas Unity uploads them to the GPU here.
	/// </summary>
	public void Apply() { }
	// rows of Unity's textures run bottom to top, those of image files top to bottom
	public bool LoadImage(byte[] data) {
		StbImageSharp.ImageResult img;
		try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
		catch (Exception) { return false; }
		resize(img.Width, img.Height);
		for (int y = 0; y < m_height; y++) for (int x = 0; x < m_width; x++) {
			int i = ((m_height - 1 - y) * m_width + x) * 4;
			pixels[y * m_width + x] = rgba(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
		}
		return true;
	}
	public byte[] EncodeToPNG() {
		var raw = new byte[m_width * m_height * 4];
		Func<float, byte> b = f => (byte)Math.Round(Math.Clamp(f, 0f, 1f) * 255f);
		for (int y = 0; y < m_height; y++) for (int x = 0; x < m_width; x++) {
			Color c = pixels[y * m_width + x]; int i = ((m_height - 1 - y) * m_width + x) * 4;
			raw[i] = b(c.r); raw[i + 1] = b(c.g); raw[i + 2] = b(c.b); raw[i + 3] = b(c.a);
		}
		var ms = new MemoryStream();
		new StbImageWriteSharp.ImageWriter().WritePng(raw, m_width, m_height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
		return ms.ToArray();
	}
}

public class Shader : Object {
	static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
	/// <summary>
	/// This stub never returns null: any unknown name creates and caches a new Shader, whereas
	/// Unity returns null when no shader has that name.
	/// </summary>
	public static Shader Find(string name) {
		Shader s;
		if (!shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; shaders[name] = s; }
		return s;
	}
}

public class Material : Object {
	Color m_color = rgbaWhite();
	internal Shader shader;
	internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
	static Color rgbaWhite() { Color c; c.r = c.g = c.b = c.a = 1; return c; }
	public Color color { get { return m_color; } set { m_color = value; } }
	public Material(Shader shader) { this.shader = shader; }
	// a shader's source: the shader is the one named in it
	public Material(string contents) {
		Match m = Regex.Match(contents ?? "", "Shader\\s*\"([^\"]*)\"");
		shader = Shader.Find(m.Success ? m.Groups[1].Value : "");
	}
	public Texture GetTexture(string propertyName) { Texture t; return textures.TryGetValue(propertyName, out t) ? t : null; }
}

public class MaterialPropertyBlock {
	internal Dictionary<string, Color> colors = new Dictionary<string, Color>();
	public MaterialPropertyBlock() { }
	public void AddColor(string name, Color value) { colors[name] = value; }
}

public class TextAsset : Object {
	byte[] m_bytes = new byte[0];
	public byte[] bytes { get { return m_bytes; } set { m_bytes = value; } }
	internal string text { get { return Encoding.UTF8.GetString(m_bytes); } }
}

public class AudioClip : Object {
	float[] data = new float[0];
	int m_channels, m_frequency, m_samples;
	public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) {
		var c = new AudioClip();
		c.name = name; c.m_samples = lengthSamples; c.m_channels = channels; c.m_frequency = frequency;
		c.data = new float[lengthSamples * channels];
		return c;
	}
	public bool GetData(float[] data, int offsetSamples) {
		int start = offsetSamples * m_channels;
		if (start < 0 || start > this.data.Length) return false;
		Array.Copy(this.data, start, data, 0, Math.Min(data.Length, this.data.Length - start));
		return true;
	}
	public bool SetData(float[] data, int offsetSamples) {
		int start = offsetSamples * m_channels;
		if (start < 0 || start > this.data.Length) return false;
		Array.Copy(data, 0, this.data, start, Math.Min(data.Length, this.data.Length - start));
		return true;
	}
	public float length { get { return m_frequency > 0 ? (float)m_samples / m_frequency : 0; } }
	public int channels { get { return m_channels; } set { m_channels = value; } }
	public int frequency { get { return m_frequency; } set { m_frequency = value; } }
	public int samples { get { return m_samples; } set { m_samples = value; } }
}

public enum DeviceType { None }

public enum NPOTSupport { None }

/// <summary>
/// In this stub these are settable fixed defaults or values read from the .NET runtime, whereas
/// Unity's SystemInfo properties are read-only and queried from the device.
/// </summary>
public static class SystemInfo {
	public static DeviceType deviceType { get; set; } = DeviceType.None;
	public static NPOTSupport npotSupport { get; set; } = NPOTSupport.None;
	public static bool supports3DTextures { get; set; } = true;
	public static bool supportsComputeShaders { get; set; } = true;
	public static bool supportsImageEffects { get; set; } = true;
	public static bool supportsInstancing { get; set; } = true;
	public static bool supportsRenderTextures { get; set; } = true;
	public static bool supportsRenderToCubemap { get; set; } = true;
	public static bool supportsShadows { get; set; } = true;
	public static int graphicsDeviceID { get; set; }
	public static int graphicsDeviceVendorID { get; set; }
	public static int graphicsMemorySize { get; set; } = 1024;
	public static int graphicsPixelFillrate { get; set; } = 1000;
	public static int graphicsShaderLevel { get; set; } = 50;
	public static int maxTextureSize { get; set; } = 16384;
	public static int processorCount { get; set; } = Environment.ProcessorCount;
	public static int supportedRenderTargetCount { get; set; } = 8;
	public static int supportsSparseTextures { get; set; }
	public static int supportsStencil { get; set; } = 1;
	public static int systemMemorySize { get; set; } = (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
	public static string deviceModel { get; set; } = "Stand-in";
	public static string deviceName { get; set; } = Environment.MachineName;
	public static string graphicsDeviceName { get; set; } = "Stand-in";
	public static string graphicsDeviceVendor { get; set; } = "Stand-in";
	public static string graphicsDeviceVersion { get; set; } = "Stand-in 1.0";
	public static string operatingSystem { get; set; } = System.Runtime.InteropServices.RuntimeInformation.OSDescription;
	public static string processorType { get; set; } = System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
}
}
