using UnityEngine;
using Mirror;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;

public class CameraMirrorController : NetworkBehaviour
{
    public GameObject cameraHolder;
    bool puedeExistir;
    public Camera mainCamera;
    public bool usingCamOcc;
    bool yaEjecutado = false;

    public override void OnStartAuthority()
    {
        // Only the owning client sets this, so other players' camera holders stay inactive on this
        // client.
        puedeExistir = true;

    }
    
    void Start()
    {
        mainCamera = cameraHolder.GetComponentInChildren<Camera> ();
    }
    void Update()
    {

        if (SceneManager.GetActiveScene().name == "Game")
        {
            // This is reapplied every frame while in "Game", so the holder follows the owner flag
            // after the scene change.
            cameraHolder.SetActive(puedeExistir);

            // The name tag spawns once, on the first Game frame.
            if(!yaEjecutado)
            { 
                this.gameObject.GetComponent<NameTag>().TagSpawn(); 
                yaEjecutado = true;
                
            }    

            // OCCLUSION DE TERRENO (NO AFECTA A LA ALTURA)

            if(usingCamOcc && puedeExistir)
            { 
            GameObject gridObject = GameObject.Find("Grid");

            if (gridObject != null)
            {
                // Includes inactive tilemaps so ones hidden on an earlier frame can be shown
                // again.
                Tilemap[] tilemaps = gridObject.GetComponentsInChildren<Tilemap>(true);
                
                // Calcular los frustums planos de la cámara
                Plane[] frustumPlanes = GeometryUtility.CalculateFrustumPlanes(mainCamera);

                // Genera puntos sobre el plano del near clip para un test de visibilidad más amplio
                Vector3[] cameraPoints = GetCameraPoints(mainCamera, 20, 20); // rejilla de 20x20 puntos

                // The last three tilemaps in hierarchy order are never toggled; with three or
                // fewer, none are.
                for (int i = 0; i < tilemaps.Length-3; i++)
                {
                    Tilemap tilemap = tilemaps[i];
                    Bounds tilemapBounds = tilemap.localBounds;
                    tilemapBounds.center = tilemap.transform.TransformPoint(tilemapBounds.center);

                    // Test de visibilidad usando varios puntos
                    if (IsAnyTileVisible(tilemap, tilemapBounds, frustumPlanes, cameraPoints))
                    {
                        tilemap.gameObject.SetActive(true);
                    }
                    else
                    {
                        tilemap.gameObject.SetActive(false);
                    }
                }
            }
            }

        }
    }

    // Genera puntos sobre el near clip de la cámara
    Vector3[] GetCameraPoints(Camera camera, int rows, int columns)
    {
        Vector3[] points = new Vector3[rows * columns];

        for (int row = 0; row < rows; row++)
        {
            for (int col = 0; col < columns; col++)
            {
                // Normalizar las coordenadas entre 0 y 1
                float xNorm = (float)col / (columns - 1);
                float yNorm = (float)row / (rows - 1);

                // Calcular posición en el near clip
                Vector3 viewportPoint = new Vector3(xNorm, yNorm, camera.nearClipPlane);
                // Row-major order: row 2, column 5 of a 20-column grid lands at index 45.
                points[row * columns + col] = camera.ViewportToWorldPoint(viewportPoint);
            }
        }

        return points;
    }

    // Test de visibilidad para los puntos del near clip
    bool IsAnyTileVisible(Tilemap tilemap, Bounds tilemapBounds, Plane[] frustumPlanes, Vector3[] points)
    {
        foreach (Vector3 point in points)
        {
            // Convertir la posición a coordenadas del tilemap
            Vector3Int cellPos = tilemap.WorldToCell(point);
            if (tilemap.HasTile(cellPos))
            {
                return true; // Retorna true si algún punto visible tiene un tile
            }
        }

        return false; // Ningún punto visible tiene un tile
    }

}
