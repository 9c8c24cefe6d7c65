// Stand-in for NavMeshPlus: baking makes every tile of the tilemaps under the surface's object walkable.
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Tilemaps;

namespace NavMeshPlus.Components
{
    public class NavMeshSurface : Behaviour
    {
        public void BuildNavMesh()
        {
            NavMesh.cells.Clear();
            foreach (Tilemap tilemap in GetComponentsInChildren<Tilemap>(true))
                foreach (Vector3Int cell in tilemap.cells)
                {
                    Vector3 centre = tilemap.GetCellCenterWorld(cell);
                    NavMesh.cells[((int)System.MathF.Floor(centre.x), (int)System.MathF.Floor(centre.y))] = centre;
                }
        }
    }
}
