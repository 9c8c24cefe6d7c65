/*
 * Spawns networked prefabs on occupied cells of the listed tilemaps. LazyFloodFill calls
 * SpawnObjects after painting the map and baking nav meshes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirror;
using UnityEngine.Tilemaps;

public class SpawnManager : NetworkBehaviour
{
    [SerializeField] private List<Tilemap> tilemaps = new List<Tilemap>();
    [SerializeField] private List<GameObject> prefabsToSpawn = new List<GameObject>();
    /// <summary>
    /// Synced to clients, but only read by SpawnObjects, which scales it down by 100 before use.
    /// </summary>
    [SerializeField] [Range(0, 1)] [SyncVar] private float spawnProbability = 0.5f;

    public void SpawnObjects()
    {
        // Each occupied cell gets a hundredth of the stored probability; with the default 0.5, a
        // 0.005 chance.
        float probability=spawnProbability*0.01f;
        if (prefabsToSpawn != null && tilemaps != null)
        {
            
            foreach (Tilemap tilemap in tilemaps)
            {
                BoundsInt bounds = tilemap.cellBounds;
                // Walks every cell inside the tilemap's bounds, with the upper edges exclusive.
                for (int x = bounds.x; x < bounds.x + bounds.size.x; x++)
                {
                    for (int y = bounds.y; y < bounds.y + bounds.size.y; y++)
                    {
                        Vector3Int cellPosition = new Vector3Int(x, y, 0);
                        Vector3 worldPosition = tilemap.GetCellCenterWorld(cellPosition);

                        // cellBounds can include empty cells, and && skips the random draw for
                        // them. Random here is Unity's global generator, the same one
                        // LazyFloodFill seeds.
                        if (tilemap.GetTile(cellPosition) != null && Random.value < probability)
                        {
                            // Each hit picks a prefab uniformly, Instantiate places it at the cell
                            // centre, and NetworkServer.Spawn registers it with the network.
                            GameObject prefab = prefabsToSpawn[Random.Range(0, prefabsToSpawn.Count)];
                            GameObject spawnedObject = Instantiate(prefab, worldPosition, Quaternion.identity);
                            NetworkServer.Spawn(spawnedObject);
                        }
                    }
                }
            }
        }
    }
}
