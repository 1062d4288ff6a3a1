// Stand-in for Unity's input, time, screen, camera, 2D physics, PlayerPrefs and Application
// (UnityEngine). The host sets the mouse, the button and the key presses before each frame.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static bool lastMouseButton;
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>Set by the host, in pixels from the bottom left.</summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>Set by the host: whether the left button is held.</summary>
        public static bool mouseButton { get; set; }

        /// <summary>Called by the host: the key goes down in the next frame.</summary>
        public static void PressKey(KeyCode key) => keysDown.Add(key);

        public static bool GetMouseButtonDown(int button) => button == 0 && mouseButton && !lastMouseButton;
        public static bool GetMouseButtonUp(int button) => button == 0 && !mouseButton && lastMouseButton;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        public static bool quitRequested { get; internal set; }
        public static void Quit() => quitRequested = true;
    }

    /// <summary>An orthographic camera looking along z; its rotation is not used.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        float PixelsPerUnit => Screen.height / 2f / orthographicSize;

        public Vector3 ScreenToWorldPoint(Vector3 position) => new Vector3(
            transform.position.x + (position.x - Screen.width / 2f) / PixelsPerUnit,
            transform.position.y + (position.y - Screen.height / 2f) / PixelsPerUnit,
            transform.position.z + position.z);

        public Vector3 WorldToScreenPoint(Vector3 position) => new Vector3(
            Screen.width / 2f + (position.x - transform.position.x) * PixelsPerUnit,
            Screen.height / 2f + (position.y - transform.position.y) * PixelsPerUnit,
            position.z - transform.position.z);
    }

    public abstract class Collider2D : Behaviour
    {
        internal abstract bool Contains(Vector2 point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override bool Contains(Vector2 point)
        {
            var local = Quaternion.Inverse(transform.rotation) * ((Vector3)point - transform.position);
            return System.Math.Abs(local.x) <= size.x / 2 && System.Math.Abs(local.y) <= size.y / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider.transform;
    }

    public static class Physics2D
    {
        internal static IEnumerable<Collider2D> CollidersAt(Vector2 point) =>
            Engine.Running().OfType<Collider2D>().Where(c => c.Contains(point));

        /// <summary>Only a zero direction is kept: every collider that holds the point.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction) =>
            CollidersAt(origin).Select(c => new RaycastHit2D { collider = c }).ToArray();
    }

    /// <summary>Kept in PlayerPrefs.txt in the working folder, so values last from one run to the next.</summary>
    public static class PlayerPrefs
    {
        const string Path = "PlayerPrefs.txt";
        static Dictionary<string, float> values;

        static Dictionary<string, float> Values => values ??= File.Exists(Path)
            ? File.ReadAllLines(Path).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => float.Parse(p[1], CultureInfo.InvariantCulture))
            : new Dictionary<string, float>();

        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetFloat(string key, float value)
        {
            Values[key] = value;
            File.WriteAllLines(Path, Values.Select(p => p.Key + "\t" + p.Value.ToString("R", CultureInfo.InvariantCulture)));
        }

        public static void DeleteAll()
        {
            values = new Dictionary<string, float>();
            File.Delete(Path);
        }
    }
}
