// Stand-in for UnityEngine.AI: the baked walkable area is a set of cells, and an agent walks straight
// toward its destination at its speed each frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position;
        public bool hit;
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;
        // Baked walkable cells by their whole x and y, with their centres.
        internal static readonly Dictionary<(int, int), Vector3> cells = new Dictionary<(int, int), Vector3>();

        // The nearest walkable cell centre within maxDistance, measured in x and y only.
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit();
            int reach = (int)MathF.Ceiling(maxDistance) + 1, cx = (int)MathF.Floor(sourcePosition.x), cy = (int)MathF.Floor(sourcePosition.y);
            float best = maxDistance;
            for (int x = cx - reach; x <= cx + reach; x++)
                for (int y = cy - reach; y <= cy + reach; y++)
                {
                    if (!cells.TryGetValue((x, y), out Vector3 centre)) continue;
                    float distance = Vector2.Distance(centre, sourcePosition);
                    if (distance > best) continue;
                    best = distance;
                    hit = new NavMeshHit { position = centre, hit = true };
                }
            return hit.hit;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public bool updateRotation = true, updateUpAxis = true;
        public Vector3 destination { get; private set; }
        public bool hasPath { get; private set; }

        public bool SetDestination(Vector3 target)
        {
            destination = new Vector3(target.x, target.y, transform.position.z);
            hasPath = true;
            return true;
        }

        void Update()
        {
            if (!hasPath) return;
            Vector3 toGo = destination - transform.position;
            float step = speed * Time.deltaTime;
            if (toGo.magnitude <= step) { transform.position = destination; hasPath = false; }
            else transform.position += toGo.normalized * step;
        }
    }
}
