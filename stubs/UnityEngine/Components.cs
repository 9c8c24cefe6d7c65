// Stand-in for Unity's built-in components and helpers (2D physics, Animator, SpriteRenderer, Camera,
// Gizmos, Canvas): plain versions of the members this game calls, for a fixed 1920x1080 screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // A point collider: it overlaps a circle when its position lies inside.
    public class Collider2D : Behaviour { }

    public static class Physics2D
    {
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) => Overlap(point, radius, layerMask).FirstOrDefault();
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask) => Overlap(point, radius, layerMask).ToArray();
        static IEnumerable<Collider2D> Overlap(Vector2 point, float radius, int layerMask) =>
            Engine.colliders.Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.isActiveAndEnabled
                && Vector2.Distance(c.transform.position, point) <= radius);
    }

    // Moves its object by velocity each step, after FixedUpdate.
    public class Rigidbody2D : Behaviour
    {
        public Vector2 velocity;
        internal void Step() => transform.position += (Vector3)(velocity * Time.deltaTime);
    }

    // No states: it keeps the parameters and a record of each trigger with its time.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly List<(string name, float time)> triggers = new List<(string, float)>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => triggers.Add((name, Time.time));
    }

    public class SpriteRenderer : Behaviour
    {
        public bool flipX;
    }

    // Orthographic, looking down +z at a 1920x1080 screen.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public int pixelWidth => 1920;
        public int pixelHeight => 1080;
        float UnitsPerPixel => 2f * orthographicSize / pixelHeight;
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - pixelWidth / 2f) * UnitsPerPixel, p.y + (position.y - pixelHeight / 2f) * UnitsPerPixel, p.z + position.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 position) => ScreenToWorldPoint(new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z));
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3((position.x - p.x) / UnitsPerPixel + pixelWidth / 2f, (position.y - p.y) / UnitsPerPixel + pixelHeight / 2f, position.z - p.z);
        }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near and far planes, normals pointing inwards.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            Vector3 min = camera.ViewportToWorldPoint(new Vector3(0, 0, camera.nearClipPlane));
            Vector3 max = camera.ViewportToWorldPoint(new Vector3(1, 1, 1000f));
            return new[]
            {
                new Plane(new Vector3(1, 0, 0), min), new Plane(new Vector3(-1, 0, 0), max),
                new Plane(new Vector3(0, 1, 0), min), new Plane(new Vector3(0, -1, 0), max),
                new Plane(Vector3.forward, min), new Plane(-Vector3.forward, max),
            };
        }
    }

    // Prints what it draws.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) => Console.WriteLine($"Gizmos.DrawWireSphere center {center} radius {radius} {color}");
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() { }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam.WorldToScreenPoint(worldPoint);
    }
}
