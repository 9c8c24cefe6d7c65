/*
 * Rebuilds the assigned NavMeshPlus surface on demand; with none assigned it logs an error and
 * returns.
 */
using UnityEngine;
using NavMeshPlus.Components;

public class NavMeshBaker : MonoBehaviour
{
    public NavMeshSurface navMeshSurface;

    public void BakeNavMeshSurface()
    {
        if (navMeshSurface == null)
        {
            Debug.LogError("NavMeshSurface no asignado en el inspector.");
            return;
        }

        navMeshSurface.BuildNavMesh();

        Debug.Log("Bake del NavMeshSurface completado.");
    }
}
