// Stand-in for the Unity engine (not Unity's code): value types, math, logging, the application's
// paths and version, shipped resources, and plain stand-ins for sprites, animation and audio.
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {

    public struct Vector2 {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3 {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
        public static Vector3 operator *(Vector3 v, float d) { return new Vector3(v.x * d, v.y * d, v.z * d); }
    }

    public struct Color {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black { get { return new Color(0f, 0f, 0f); } }
        public static Color white { get { return new Color(1f, 1f, 1f); } }
        public static Color red { get { return new Color(1f, 0f, 0f); } }
        public static bool operator ==(Color l, Color r) { return l.r == r.r && l.g == r.g && l.b == r.b && l.a == r.a; }
        public static bool operator !=(Color l, Color r) { return !(l == r); }
        public override bool Equals(object other) { return other is Color c && this == c; }
        public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
        public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
    }

    public static class Mathf {
        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
        public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static float Round(float f) { return (float)Math.Round(f); }
        public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
        public static float Abs(float f) { return Math.Abs(f); }
    }

    public static class Random {
        static System.Random random = new System.Random();
        /// <summary>An int from min (inclusive) to max (exclusive).</summary>
        public static int Range(int min, int max) { return max > min ? random.Next(min, max) : min; }
        /// <summary>A float from min to max, both inclusive.</summary>
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
    }

    public static class Debug {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
    }

    public enum RuntimePlatform { OSXEditor, WindowsEditor, Android, IPhonePlayer }

    public static class Application {
        static string dataPath;

        /// <summary>A player build, not the editor.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>The game's version, set in the build (Game.csproj).</summary>
        public static string version {
            get { return typeof(Application).Assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>().InformationalVersion; }
        }

        /// <summary>The player's data folder. The host or a test may point it at a folder of its own.</summary>
        public static string persistentDataPath {
            get {
                if (dataPath == null) dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "game-client");
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute {
        public SpaceAttribute(float height) { }
    }

    public class TextAsset : Object {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>Blank placeholder: no art is shipped.</summary>
    public class Sprite : Object { }

    public static class Resources {
        /// <summary>Reads a TextAsset shipped in the game's Resources folder (.json or .txt); null when there is none.</summary>
        public static T Load<T>(string path) where T : Object {
            string root = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string file = new[] { ".json", ".txt" }.Select(ext => root + ext).FirstOrDefault(File.Exists);
            return typeof(T) == typeof(TextAsset) && file != null ? (T)(Object)new TextAsset(File.ReadAllText(file)) : null;
        }

        /// <summary>Every live object of the type, inactive ones included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object {
            return Engine.objects.SelectMany(o => o.components).OfType<T>().OrderBy(c => c.id).ToArray();
        }
    }

    /// <summary>Plain stand-in: there is no renderer to animate.</summary>
    public class Animator : Behaviour {
        public void Play(string stateName) { }
    }

    public class AudioClip : Object { }

    /// <summary>Plain stand-in: there is no sound device.</summary>
    public class AudioSource : Behaviour {
        public void PlayOneShot(AudioClip clip) { }
    }
}
