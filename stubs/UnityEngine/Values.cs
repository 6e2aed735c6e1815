// Stand-in for the Unity engine's small value types and services: Vector2, Vector3, Color, Rect,
// GUIStyle, Mathf, Random, Time, Screen (a fixed phone-sized screen), SystemInfo (read from this
// machine where it can be), Input (touches the host or a test sets), Debug and Application (both
// print to the console).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x - b.x, a.y - b.y);
		}

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 operator *(Vector3 v, float f)
		{
			return new Vector3(v.x * f, v.y * f, v.z * f);
		}

		public static Vector3 operator /(Vector3 v, float f)
		{
			return new Vector3(v.x / f, v.y / f, v.z / f);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a = 1.0f)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color red
		{
			get { return new Color(1, 0, 0); }
		}
	}

	public struct Rect
	{
		/// <summary>
		/// Unity's Rect keeps its position and size, but this constructor ignores all four
		/// arguments, so every Rect is empty.
		/// </summary>
		public Rect(float x, float y, float width, float height)
		{
		}
	}

	public enum TextAnchor
	{
		UpperLeft
	}

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public TextAnchor alignment;
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Abs(float f)
		{
			return Math.Abs(f);
		}

		public static float Sin(float f)
		{
			return (float)Math.Sin(f);
		}

		public static int Clamp(int value, int min, int max)
		{
			return Math.Min(Math.Max(value, min), max);
		}

		// Moves current toward target as a critically damped spring that takes about smoothTime
		// seconds, over this frame's Time.deltaTime.
		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			// Unlike Unity's SmoothDamp, there is no maxSpeed argument and no step that stops the
			// result from passing the target.
			smoothTime = Math.Max(0.0001f, smoothTime);
			float omega = 2.0f / smoothTime;
			float x = omega * Time.deltaTime;
			float decay = 1.0f / (1.0f + x + 0.48f * x * x + 0.235f * x * x * x);
			float change = current - target;
			float temp = (currentVelocity + omega * change) * Time.deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * decay;
			return target + (change + temp) * decay;
		}
	}

	public static class Random
	{
		private static System.Random generator = new System.Random();

		public static void InitState(int seed)
		{
			generator = new System.Random(seed);
		}

		// The upper bound is excluded.
		public static int Range(int min, int max)
		{
			return max <= min ? min : generator.Next(min, max);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;
		/// <summary>
		/// Unity reports the device's dpi; here it is always 420.
		/// </summary>
		public static float dpi
		{
			get { return 420; }
		}

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height, refreshRate = 60 }; }
		}

		/// <summary>
		/// The fullscreen flag is ignored here, while Unity applies it.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public enum NPOTSupport
	{
		None
	}

	// Read from this machine where it can be; there is no graphics device here.
	public static class SystemInfo
	{
		public static string deviceModel
		{
			get { return RuntimeInformation.OSArchitecture + " " + RuntimeInformation.OSDescription; }
		}

		public static string deviceName
		{
			get { return Environment.MachineName; }
		}

		public static string deviceUniqueIdentifier
		{
			get
			{
				if (File.Exists("/etc/machine-id"))
					return File.ReadAllText("/etc/machine-id").Trim();
				return Environment.MachineName;
			}
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static int processorCount
		{
			get { return Environment.ProcessorCount; }
		}

		public static string processorType
		{
			get
			{
				if (File.Exists("/proc/cpuinfo"))
					foreach (string line in File.ReadLines("/proc/cpuinfo"))
						if (line.StartsWith("model name"))
							return line.Substring(line.IndexOf(':') + 1).Trim();
				return RuntimeInformation.ProcessArchitecture.ToString();
			}
		}

		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static string graphicsDeviceVendor { get { return string.Empty; } }
		public static string graphicsDeviceVersion { get { return "NULL"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static int graphicsShaderLevel { get { return 0; } }
		public static int maxTextureSize { get { return 0; } }
		public static NPOTSupport npotSupport { get { return NPOTSupport.None; } }
		public static int supportedRenderTargetCount { get { return 0; } }
		public static bool supports3DTextures { get { return false; } }
		public static bool supportsAccelerometer { get { return false; } }
		public static bool supportsComputeShaders { get { return false; } }
		public static bool supportsGyroscope { get { return false; } }
		public static bool supportsImageEffects { get { return false; } }
		public static bool supportsInstancing { get { return false; } }
		public static bool supportsLocationService { get { return false; } }
		public static bool supportsRenderTextures { get { return false; } }
		public static bool supportsRenderToCubemap { get { return false; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsSparseTextures { get { return false; } }
		public static int supportsStencil { get { return 0; } }
		public static bool supportsVibration { get { return false; } }
	}

	public enum TouchPhase
	{
		Began,
		Ended
	}

	public struct Touch
	{
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
	}

	// There is no touch screen here: the touches are what the host or a test sets.
	public static class Input
	{
		public static Touch[] touches { get; set; } = new Touch[0];
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	public static class Application
	{
		public static void OpenURL(string url)
		{
			Console.WriteLine("Application.OpenURL: " + url);
		}
	}
}
