// Stand-in for Unity: value types and static services (vectors, colours, Time, Random, Mathf, Debug,
// Input, Cursor, Application, JsonUtility), only as far as the game's scripts and the host use them.
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 one { get { return new Vector2(1, 1); } }
        public static Vector2 right { get { return new Vector2(1, 0); } }
        public static Vector2 left { get { return new Vector2(-1, 0); } }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 back { get { return new Vector3(0, 0, -1); } }
    }

    /// <summary>A stored rotation: w + xi + yj + zk.</summary>
    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

        internal static Quaternion AngleAxis(float degrees, Vector3 axis)
        {
            double half = degrees * Math.PI / 360;
            double len = Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            float s = (float)(Math.Sin(half) / len);
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Quaternion p = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Vector3(p.x, p.y, p.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black { get { return new Color(0, 0, 0); } }
        public static Color white { get { return new Color(1, 1, 1); } }

        public static Color HSVToRGB(float h, float s, float v)
        {
            float c = v * s;
            float hp = (h % 1f) * 6f;
            float x = c * (1 - Math.Abs(hp % 2 - 1));
            float m = v - c;
            (float r, float g, float b) = hp < 1 ? (c, x, 0f) : hp < 2 ? (x, c, 0f) : hp < 3 ? (0f, c, x)
                : hp < 4 ? (0f, x, c) : hp < 5 ? (x, 0f, c) : (c, 0f, x);
            return new Color(r + m, g + m, b + m);
        }
    }

    public struct Rect
    {
        public float width, height;

        public Rect(float width, float height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public static class Mathf
    {
        public static float Tan(float f) { return (float)Math.Tan(f); }

        public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }

        public static float Max(float a, float b) { return a > b ? a : b; }

        public static int Max(int a, int b) { return a > b ? a : b; }

        public static float Lerp(float a, float b, float t)
        {
            if (t >= 1f)
                return b;
            return a + (b - a) * Clamp(t, 0f, 1f);
        }
    }

    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        /// <summary>The maximum is exclusive; an empty range gives min.</summary>
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }

        /// <summary>
        /// Unity includes max in the float range. NextDouble stays below 1, so max is never
        /// returned here.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
    }

    public static class Time
    {
        static double scaled, unscaled;

        public static float time { get { return (float)scaled; } }
        public static float unscaledTime { get { return (float)unscaled; } }
        public static float deltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            unscaled += dt;
            deltaTime = dt * timeScale;
            scaled += deltaTime;
        }

        internal static void Reset()
        {
            scaled = unscaled = 0;
            deltaTime = 0;
            timeScale = 1f;
        }
    }

    /// <summary>A console that collapses a message equal to the one printed just before.</summary>
    public static class Debug
    {
        static string lastLog, lastError;

        public static void Log(object message)
        {
            Print(Console.Out, ref lastLog, message);
        }

        public static void LogError(object message)
        {
            Print(Console.Error, ref lastError, message);
        }

        static void Print(System.IO.TextWriter writer, ref string last, object message)
        {
            string s = message?.ToString() ?? "Null";
            // Unity's Debug.Log prints every call; collapsing repeats is only a console view
            // option there.
            if (s == last)
                return;
            last = s;
            writer.WriteLine(s);
        }

        internal static void Clear() { lastLog = lastError = null; }
    }

    public static class Input
    {
        /// <summary>
        /// Always zero here, unlike Unity, which reports the pointer position.
        /// </summary>
        public static Vector3 mousePosition { get; }

        /// <summary>True in the frame of a host click.</summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && Engine.mouseDown; }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        /// <summary>The texture set last.</summary>
        public static Texture2D current { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode) { current = texture; }
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host stops on it.</summary>
        public static bool isQuitting { get; internal set; }

        public static void Quit() { isQuitting = true; }
    }

    /// <summary>Unity's JSON: public and [SerializeField] fields, no properties; hands on to System.Text.Json.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions compact = Options(false), pretty = Options(true);

        static JsonSerializerOptions Options(bool indented)
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(AsUnity);
            return new JsonSerializerOptions
            {
                IncludeFields = true,
                WriteIndented = indented,
                IndentSize = 4,
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
                TypeInfoResolver = resolver
            };
        }

        static void AsUnity(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
                return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
                if (!(info.Properties[i].AttributeProvider is FieldInfo))
                    info.Properties.RemoveAt(i);
            // A class with no parameterless constructor is made without one.
            Type type = info.Type;
            if (type.GetConstructor(Type.EmptyTypes) == null)
                info.CreateObject = () => RuntimeHelpers.GetUninitializedObject(type);
        }

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), compact); }

        public static string ToJson(object obj, bool prettyPrint) { return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact); }

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, compact); }
    }
}
