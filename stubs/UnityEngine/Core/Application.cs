// Stands in for the engine: the application as a desktop player, its window and the machine.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, LinuxPlayer = 13, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20 }

    public static class Application
    {
        static string Product => Assembly.GetEntryAssembly()?.GetName().Name ?? "Player";

        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isMobilePlatform => false;
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer
            : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static string absoluteURL => "";
        public static string identifier => "com.DefaultCompany." + Product;

        /// <summary>The host program's version, as major.minor.build.</summary>
        public static string version => (Assembly.GetEntryAssembly()?.GetName().Version ?? new Version(1, 0, 0)).ToString(3);

        /// <summary>
        /// Unity's Windows player uses the LocalLow folder under the user profile; this stub uses
        /// the roaming application data folder.
        /// </summary>
        public static string persistentDataPath
            => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DefaultCompany", Product);

        /// <summary>Raised by the operating system's link handling, which a desktop player never sees.</summary>
        public static event Action<string> deepLinkActivated;

        /// <summary>
        /// Only logs the address, where Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("[OpenURL] " + url);

        /// <summary>Saves the prefs and asks the host to stop after this frame.</summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            EngineHost.QuitRequested = true;
        }
    }

    public struct Vector2Int
    {
        public int x, y;
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
        public override string ToString() => $"({x}, {y})";
    }

    public enum FullScreenMode { Windowed = 3 }

    public struct DisplayInfo
    {
        public int width, height;
        public RectInt workArea;
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }

    /// <summary>One 1920x1080 desktop with the player in a window.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        /// <summary>
        /// A fixed 96, where Unity reports the monitor's real value.
        /// </summary>
        public static float dpi => 96f;
        public static bool fullScreen { get; private set; }
        public static Rect safeArea => new Rect(0f, 0f, width, height);
        public static Vector2Int mainWindowPosition { get; private set; }

        public static void SetResolution(int w, int h, FullScreenMode fullscreenMode)
        {
            // Takes effect at once, where Unity switches the resolution at the end of the frame.
            width = w;
            height = h;
            fullScreen = fullscreenMode != FullScreenMode.Windowed;
        }

        public static void GetDisplayLayout(List<DisplayInfo> displayLayout)
        {
            displayLayout.Clear();
            displayLayout.Add(new DisplayInfo { width = 1920, height = 1080, workArea = new RectInt(0, 0, 1920, 1080) });
        }

        public static AsyncOperation MoveMainWindowTo(ref DisplayInfo display, Vector2Int position)
        {
            // Only records the position: no window moves, and the operation comes back already
            // done.
            mainWindowPosition = position;
            return new AsyncOperation { isDone = true };
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    /// <summary>A player with no graphics device.</summary>
    public static class SystemInfo
    {
        public static GraphicsDeviceType graphicsDeviceType => GraphicsDeviceType.Null;
        public static string graphicsDeviceName => "Null Device";
    }

    public struct FrameTiming
    {
        public double cpuFrameTime, gpuFrameTime;
    }

    /// <summary>Frame timings need a graphics device, so none are ever captured.</summary>
    public static class FrameTimingManager
    {
        public static void CaptureFrameTimings() { }
        public static uint GetLatestTimings(uint numFrames, FrameTiming[] timings) => 0;
    }

    /// <summary>No frame is rendered, so a screenshot is a blank placeholder: a PNG of the screen's size in one grey.</summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            var idat = new MemoryStream();
            using (var z = new System.IO.Compression.ZLibStream(idat, System.IO.Compression.CompressionLevel.Optimal, true))
            {
                var row = new byte[1 + Screen.width * 3];
                Array.Fill(row, (byte)128, 1, row.Length - 1);
                for (int y = 0; y < Screen.height; y++) z.Write(row);
            }
            var ihdr = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(ihdr, Screen.width);
            BinaryPrimitives.WriteInt32BigEndian(ihdr.AsSpan(4), Screen.height);
            ihdr[8] = 8; ihdr[9] = 2;   // 8 bits per channel, RGB
            using var f = File.Create(filename);
            f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(f, "IHDR", ihdr);
            Chunk(f, "IDAT", idat.ToArray());
            Chunk(f, "IEND", Array.Empty<byte>());
        }

        static void Chunk(Stream f, string type, byte[] data)
        {
            var head = new byte[8];
            BinaryPrimitives.WriteInt32BigEndian(head, data.Length);
            System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            var crc = new System.IO.Hashing.Crc32();
            crc.Append(head.AsSpan(4));
            crc.Append(data);
            f.Write(head);
            f.Write(data);
            BinaryPrimitives.WriteUInt32BigEndian(head, crc.GetCurrentHashAsUInt32());
            f.Write(head, 0, 4);
        }
    }

    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
        public static int keyboardControl { get; set; }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4 }
}
