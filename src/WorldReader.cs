/*
 * Fills a UI list with one WorldsPlacer instance per .world file in the Worlds folder under the
 * application data path, and labels each instance with its file name.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;


public class WorldReader : MonoBehaviour
{        
    public GameObject WorldsPlacer;
    private string carpetaPath;
    public Transform parentTransform;

    void Start()
    {
        // Ruta de la carpeta que deseas leer
        carpetaPath = Path.Combine(Application.dataPath, "Worlds");
        InstantiateObjects();
    }

    void InstantiateObjects()
    {
        string[] archivos = Directory.GetFiles(carpetaPath);
        foreach (string archivoPath in archivos)
        {

            // The extension check ignores case, so Forest.WORLD is listed too.
            if (Path.GetExtension(archivoPath).Equals(".world", StringComparison.OrdinalIgnoreCase))
            {
                string nombreArchivo = Path.GetFileNameWithoutExtension(archivoPath);


                // Instancia el objeto en la escena en una posición específica
                GameObject nuevoObjeto = Instantiate(WorldsPlacer, Vector3.zero, Quaternion.identity);
                nuevoObjeto.transform.SetParent(parentTransform);
                // Naming the object after the file lets WorldReaderButton rebuild the path by
                // appending .world to its name.
                nuevoObjeto.name = nombreArchivo;

                TextMeshProUGUI child = nuevoObjeto.GetComponentInChildren<TextMeshProUGUI>();
                child.text = nombreArchivo;

            }
        }
    }
}
