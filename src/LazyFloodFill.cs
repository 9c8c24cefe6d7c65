/*
 * Builds a square tile world from a seed, saves it as comma-separated text in a Worlds folder, and
 * draws it into several Tilemaps. Awake reads size, name, seed and the load flag from PlayerPrefs.
 * Start either generates a grid of biome numbers and writes it to disk, or reuses an existing
 * file. In both cases it reads the file back and paints it. Generation scatters a few random seed
 * cells, grows them into neighbouring zero cells over Iter sweeps, and fills single-cell gaps.
 * Painting maps each number to a biome tilemap and scatters props, after which nav meshes are
 * baked and SpawnManager components spawn objects.
 */
using System;
using System.Dynamic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.SceneManagement;
using Mirror;
using System.Security.Cryptography;

public class LazyFloodFill : NetworkBehaviour
{
    /// <summary>
    /// MapLoad writes ground to the biome maps and colliding props to Nature. Shadows and some
    /// plants go to NatureNotCollider, and the upper parts of trees and stones go to
    /// NatureNotColliderUp.
    /// </summary>
    [SerializeField] private Tilemap SwampMap, PlainMap, DesertMap, DarkPlainsMap, SnowMap, WaterMap,Nature,NatureNotCollider,NatureNotColliderUp;
    /// <summary>
    /// bordes is indexed directly by grid values, so every stored value must be below its length.
    /// The others are read at fixed indexes in MapLoad: nature and snowTreeAndRocks need at least 8
    /// entries, driedTreeAndRocks 7 and plainTreeAndRocks 5.
    /// </summary>
    [SerializeField] public TileBase[] bordes,nature,snowTreeAndRocks,plainTreeAndRocks,driedTreeAndRocks;
    /// <summary>
    /// Side length of the square grid; it also bounds the parse in StringToArray, so a saved file
    /// must hold at least n rows of n values.
    /// </summary>
    [SyncVar] public int n;
    [SyncVar] private string worldName;
    [SyncVar] public int seed;
    /// <summary>
    /// Denominator for decoration odds: a check against Random.Range(0, natureProb) hits 1 time in
    /// natureProb, and trees use natureProb*3.
    /// </summary>
    [SerializeField] public int natureProb=50;
    /// <summary>
    /// Controls both the diagonal reach in LazyBoolFill and the spread odds in FloodFill.
    /// </summary>
    [SerializeField] private int indiceDeProb = 1;
    /// <summary>
    /// Number of spreading sweeps; Awake overwrites the Inspector value with one eighth of n.
    /// </summary>
    [SerializeField] private int Iter = 10;
    [SyncVar] public bool LoadMap;
    private string mapString;
    [SyncVar] private string filePath;
    private string extension = ".world";
    public NavMeshBaker[] meshBakers;

    void Awake()
    {
        Debug.Log("Lazy is now Awake!");
        // Missing prefs fall back to size 100 and seed 0; int.Parse throws on non-numeric text
        // saved from the menu.
        n = int.Parse(PlayerPrefs.GetString("MapSize", "100"));
        worldName = PlayerPrefs.GetString("MapName", "newWorld");
        seed = int.Parse(PlayerPrefs.GetString("MapSeed", "0000"));
        LoadMap = bool.Parse(PlayerPrefs.GetString("Loading","false")); 
        // Sizes below 400 are raised to 400, so the default of 100 becomes 400.
        if (n < 400)
        {
            n = 400;
        }
        // One eighth of the side, rounded: n = 400 gives 50 sweeps.
        Iter = Mathf.RoundToInt(n * 0.125f);
    }
    
    void Start()
    {

        Debug.Log("Starting lazy");
        // Seeding first makes GenerateMap produce the same grid for the same seed and size.
        UnityEngine.Random.InitState(seed);
        // A load request is dropped when the folder or the named .world file is absent, so a new
        // world is generated under that name instead.
        if (!chequearExistencia(Path.Combine(Application.dataPath, "Worlds")))   //chequea la carpeta, y si existe tambien chequea q el mundo exista
        {
            if (LoadMap)
            {
                LoadMap = false;
            }
            
        }
        if (!LoadMap)               //Si no esta cargando uno ya guardado
        {
            // StreamWriter truncates, so generating replaces any existing file with the same world
            // name.
            filePath = CrearCarpeta();
            WriteToFile(filePath, GenerateMap());
            Debug.Log("Archivo creado en: " + filePath);
            
        }
        // Loading needs only the path, because the grid is read from disk below in both cases.
        if (LoadMap)
        {
            filePath = CrearCarpeta();
            
        }
        
        Debug.Log("variables: n = " + n + 
            Environment.NewLine+" worldName = " + worldName + 
            Environment.NewLine+" seed = " + seed + 
            Environment.NewLine+" LoadMap = " + LoadMap +
            Environment.NewLine+" loadMapEnRegistro = " + bool.Parse(PlayerPrefs.GetString("Loading","false")) + 
            Environment.NewLine+" MapMatrix = "+ PlayerPrefs.GetString("MapMatrix")+
            " filepath = "+filePath);
        // The file is read back even right after generating, so new and loaded worlds take the
        // same parsing path. A read failure yields an empty string.
        mapString = ReadFromFile(filePath);
        // Seeded again so decoration draws the same whether the grid was generated or loaded.
        UnityEngine.Random.InitState(seed);
        MapLoad(mapString);
        GameObject spawnManagerObject = GameObject.Find("SpawnManager");
        // Clears the load flag, so the next launch generates a world unless the menu sets the flag
        // again.
        PlayerPrefs.SetString("Loading","false");
        PlayerPrefs.Save();
        // Baking runs after MapLoad has placed every tile, and spawning runs only after baking.
        foreach (NavMeshBaker meshBaker in meshBakers)
        {
            meshBaker.BakeNavMeshSurface();
        }
        foreach (SpawnManager spawnManager in spawnManagerObject.GetComponents<SpawnManager>())
        {
            spawnManager.SpawnObjects();
        }

    }

    /// <summary>
    /// Returns true only when the folder exists, holds at least one file, and contains worldName
    /// with the .world extension.
    /// </summary>
    private bool chequearExistencia(string carpetaPath)
    {
        if (Directory.Exists(carpetaPath))
        {
            string[] files = Directory.GetFiles(carpetaPath);
            Debug.Log("World count = "+files.Length);
            if (files.Length > 0)
            {
                if (File.Exists(Path.Combine(carpetaPath, worldName+extension)))
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    private string CrearCarpeta()
    {
        // Worlds sits under Application.dataPath; the returned path is the world name with .world
        // appended, whether or not that file exists yet.
        string carpetaPath = Path.Combine(Application.dataPath, "Worlds");
        if (!Directory.Exists(carpetaPath))
        {
            Directory.CreateDirectory(carpetaPath);
            Debug.Log("Carpeta creada exitosamente.");
        }
        
            string fileName = $"{worldName+extension}";
            string fullPath = Path.Combine(carpetaPath, fileName);
            Debug.Log("Ruta completa del archivo: " + fullPath);
            return fullPath;
    }

    private void WriteToFile(string filePath, string data)
    {
        // Failures are logged and swallowed, so Start carries on and then reads whatever is on
        // disk.
        try
        {
            using (StreamWriter writer = new StreamWriter(filePath))
            {
                writer.Write(data);              
            }      
        }
        catch (Exception e)
        {
            Debug.LogError("Error al escribir en el archivo: " + e.Message);
        }
    }

    /// <summary>
    /// Returns the whole file text, or an empty string after logging when opening or reading fails.
    /// </summary>
    private string ReadFromFile(string filePath)
    {
        string data = "";
        try
        {
            using (StreamReader reader = new StreamReader(filePath))
            {
                data = reader.ReadToEnd();
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error al leer desde el archivo: " + e.Message);
        }
        return data;
    }
    
    /// <summary>
    /// Produces the serialized grid in three passes over an n by n array of biome numbers, in which
    /// 0 means unassigned.
    /// </summary>
    private string GenerateMap()
    {
        int[,] LazyLoad = new int[n,n];
        // Pass one: a cell gets a random index below bordes.Length only when LazyBoolFill hits,
        // and that index can itself be 0. All other cells stay 0.
        for (int i = 0; i < n; i++)
        {
            for (int j = 0; j < n; j++)
            {
                if (LazyBoolFill(i,j)) LazyLoad[i,j] = UnityEngine.Random.Range(0,bordes.Length);
                else LazyLoad[i,j] = 0;
            }
        }

        // Pass two runs Iter sweeps of FloodFill over interior cells only, so the outer rows and
        // columns keep their pass-one values. Updates are made in place, so a value copied in one
        // sweep can be copied again further along i and j within the same sweep.
        for (int k = 0; k < Iter; k++)
        {
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {                                        
                    if ((i-1>=0 && i+1<n)&&(j-1>=0 && j+1<n))
                    LazyLoad[i,j] = FloodFill(LazyLoad[i,j],LazyLoad[i-1,j],LazyLoad[i+1,j],LazyLoad[i,j+1],LazyLoad[i,j-1]);
                }
            }
        }

        // Pass three: an interior cell whose four neighbours all share one value different from
        // its own takes that value. For example, a 0 surrounded by four 3s becomes 3.
        for (int i = 0; i < n; i++)
        {
            for (int j = 0; j < n; j++)
            {
                int actu = 0;
                if ((i - 1 >= 0 && i + 1 < n) && (j - 1 >= 0 && j + 1 < n))
                    {
                        // actu is taken from the j+1 neighbour and must then match the other three
                        // neighbours.
                        actu = LazyLoad[i, j + 1];
                        // Comprobar si actu está rodeado de valores iguales y es diferente al actual
                        if (LazyLoad[i - 1, j] == actu && LazyLoad[i + 1, j] == actu &&
                            LazyLoad[i, j + 1] == actu && LazyLoad[i, j - 1] == actu &&
                            actu != LazyLoad[i, j])
                        {
                            LazyLoad[i, j] = actu;
                        }
                    }                
            }
        }
        return ArrayToString(LazyLoad);
    }

    /// <summary>
    /// Parses the saved grid and, cell by cell, paints a biome over a 3x3 block and rolls
    /// decorations. Values 0 and 1 are water, 2 plain, 3 desert, 4 snow, 5 dark plains and 6 swamp.
    /// Values above 6 are still looked up in bordes but are not painted.
    /// </summary>
    void MapLoad(string mapString)
    {
        int[,] LazyLoad = StringToArray(mapString);
        for (int i = 0; i < n; i++)
        {
            for (int j = 0; j < n; j++)
            {
                TileBase tile = bordes[LazyLoad[i, j]];
                if (LazyLoad[i, j] == 0||LazyLoad[i, j] == 1)
                {
                    SeteadoBordes(WaterMap,tile,i,j);
                }
                if (LazyLoad[i, j] == 2)
                {
                    SeteadoBordes(PlainMap,tile,i,j);
                    TileBase treeLog=plainTreeAndRocks[0];
                    TileBase treeShadow=plainTreeAndRocks[1];
                    TileBase treeBush=plainTreeAndRocks[2];
                    
                    // TreeSet only hits when its index is below natureProb*3, so indexes 3 and 4
                    // here are two separate 1-in-(natureProb*3) rolls, not different odds.
                    TreeSet(3, i, j, treeLog, treeShadow, treeBush);

                        TileBase stoneBush= plainTreeAndRocks[3];
                        TreeSet(4, i, j, treeLog, treeShadow, stoneBush);

                        TileBase bushPlain1=nature[0];
                        TileBase bushPlain2=nature[1];
                        TileBase flowersPlain=nature[5];
                        // Each roll draws separately, so several can hit on one cell, and a later
                        // SetTile on the same layer and cell replaces the earlier tile.
                        if (UnityEngine.Random.Range(0,natureProb) == 0)
                        {
                            Nature.SetTile(new Vector3Int(i,j,0), bushPlain1);
                        }
                        if (1 == UnityEngine.Random.Range(0,natureProb))
                        {
                            NatureNotCollider.SetTile(new Vector3Int(i,j,0), bushPlain2);
                        
                        }
                        if (2 == UnityEngine.Random.Range(0,natureProb))
                        {
                            Nature.SetTile(new Vector3Int(i,j,0), flowersPlain);
                        }
                }
                if (LazyLoad[i, j] == 3)
                {
                    SeteadoBordes(DesertMap,tile,i,j);
                    TileBase rock= nature[3];
                    TileBase ruins = nature[4];
                    TileBase driedTree = driedTreeAndRocks[3];
                    TileBase treepart11=driedTreeAndRocks[4];
                    TileBase treeBush1=driedTreeAndRocks[5];
                    TileBase treeBush2=driedTreeAndRocks[6];
                    if (UnityEngine.Random.Range(0,natureProb) == 0)
                        {
                            Nature.SetTile(new Vector3Int(i,j,0), rock);
                        }
                        if (1 == UnityEngine.Random.Range(0,natureProb))
                        {
                            Nature.SetTile(new Vector3Int(i,j,0), ruins);
                        }
                        // Two-tile props put a base on Nature and a top one cell higher in j on
                        // NatureNotColliderUp, at a third of the single-prop odds.
                        if (2 == UnityEngine.Random.Range(0,natureProb*3))
                        {
                            Nature.SetTile(new Vector3Int(i,j,0), driedTree);
                            NatureNotColliderUp.SetTile(new Vector3Int(i,j+1,0),treepart11);
                        }
                        if (3 == UnityEngine.Random.Range(0,natureProb*3))
                        {
                            Nature.SetTile(new Vector3Int(i,j,0), treeBush1);
                            NatureNotColliderUp.SetTile(new Vector3Int(i,j+1,0),treeBush2);
                        }
                }
                if (LazyLoad[i, j] == 4)
                {
                    SeteadoBordes(SnowMap,tile,i,j);
                    TileBase snow1Nature = nature[2];
                    TileBase snow2Nature = nature[6];
                    TileBase snowTreeLog=snowTreeAndRocks[0];
                    TileBase snowTreeBush1=snowTreeAndRocks[1];
                    TileBase snowTreeBush2=snowTreeAndRocks[2];
                    TileBase treePart3=snowTreeAndRocks[3];
                    TileBase stoneBush= snowTreeAndRocks[4];
                    TileBase stone1=snowTreeAndRocks[5];
                    TileBase stone2=snowTreeAndRocks[6];
                    TileBase stonePart1=snowTreeAndRocks[7];

                        if (UnityEngine.Random.Range(0,natureProb) == 0)
                        {
                            Nature.SetTile(new Vector3Int(i,j,0), snow1Nature);
                        }
                        if (1 == UnityEngine.Random.Range(0,natureProb))
                        {
                            Nature.SetTile(new Vector3Int(i,j,0), snow2Nature);
                        }
                        TreeSet(2, i, j, snowTreeLog, snowTreeBush1, snowTreeBush2);

                        TreeSet(3, i, j, treePart3, stoneBush, stone1);

                        // A two-wide stone at half the single-prop odds, which needs natureProb*2
                        // above 4 to ever hit. It is placed only when Nature is empty at i-2, i-1
                        // and j-1 and NatureNotColliderUp is free two cells up.
                        if (4 == UnityEngine.Random.Range(0,natureProb*2) && Nature.GetTile(new Vector3Int(i - 2, j, 0)) == null && Nature.GetTile(new Vector3Int(i - 1, j, 0)) == null && NatureNotColliderUp.GetTile(new Vector3Int(i,j+2,0)) == null && Nature.GetTile(new Vector3Int(i,j-1,0)) == null)
                        {
                            Nature.SetTile(new Vector3Int(i,j,0), stone2);
                            Nature.SetTile(new Vector3Int(i+1,j,0), stone2);

                            NatureNotColliderUp.SetTile(new Vector3Int(i,j+1,0),stonePart1);
                            NatureNotColliderUp.SetTile(new Vector3Int(i+1,j+1,0),stonePart1);
                        }
                        
                        

                   
                    
                }
                if (LazyLoad[i, j] == 5)
                {
                    SeteadoBordes(DarkPlainsMap,tile,i,j);
                    TileBase treeLog1=plainTreeAndRocks[0];
                    TileBase treeShadow1=plainTreeAndRocks[1];
                    TileBase treeBush1=plainTreeAndRocks[2];
                    TileBase rockBush=plainTreeAndRocks[4];
                    TileBase grass1= nature[0];
                    TileBase grass2= nature[1];
                    TileBase flowers= nature[5];
                    TreeSet(3, i, j, treeLog1, treeShadow1, treeBush1);


                        TreeSet(5, i, j, treeLog1, treeShadow1, rockBush);
                        if (UnityEngine.Random.Range(0,natureProb) == 0)
                        {
                            Nature.SetTile(new Vector3Int(i,j,0), grass1);
                        }
                        if (1 == UnityEngine.Random.Range(0,natureProb))
                        {
                            NatureNotCollider.SetTile(new Vector3Int(i,j,0), grass2);
                        
                        }
                        if (2 == UnityEngine.Random.Range(0,natureProb))
                        {
                            Nature.SetTile(new Vector3Int(i,j,0), flowers);
                        }
                }
                if (LazyLoad[i, j] == 6)
                {
                    SeteadoBordes(SwampMap,tile,i,j);
                    TileBase swampNature1 = nature[0];
                    TileBase swampNature2 = nature[7];
                    TileBase swampTree1=driedTreeAndRocks[0];
                    TileBase driedTreeBush1= driedTreeAndRocks[1];
                    TileBase driedTreeBush2=driedTreeAndRocks[2];

                        TreeSet(2, i, j, swampTree1, driedTreeBush1, driedTreeBush2);

                        if (UnityEngine.Random.Range(0,natureProb) == 0)
                        {
                            Nature.SetTile(new Vector3Int(i,j,0), swampNature1);
                        }
                        if (1 == UnityEngine.Random.Range(0,natureProb))
                        {
                            Nature.SetTile(new Vector3Int(i,j,0), swampNature2);
                        }
                        
                    
                }
                
            }
        }   
    }   

    /// <summary>
    /// Plants a tree with chance 1 in natureProb*3 when index is below that bound. The trunk goes
    /// on Nature at the cell, a shadow on NatureNotCollider at i+1, and a canopy two wide and three
    /// tall on NatureNotColliderUp above. The random draw comes first, so it is used up even when
    /// the space checks fail, which keeps the number of draws per cell fixed.
    /// </summary>
    private void TreeSet(int index, int i, int j, TileBase treeLog, TileBase treeShadow, TileBase treeBush)
    {
        if (index == UnityEngine.Random.Range(0,natureProb*3) && Nature.GetTile(new Vector3Int(i - 2, j, 0)) == null && Nature.GetTile(new Vector3Int(i - 1, j, 0)) == null && NatureNotColliderUp.GetTile(new Vector3Int(i,j+3,0)) == null)
        {
            Nature.SetTile(new Vector3Int(i,j,0), treeLog);
            NatureNotCollider.SetTile(new Vector3Int(i+1,j,0), treeShadow);
            NatureNotColliderUp.SetTile(new Vector3Int(i,j+1,0),treeBush);
            NatureNotColliderUp.SetTile(new Vector3Int(i+1,j+1,0),treeBush);
            NatureNotColliderUp.SetTile(new Vector3Int(i,j+2,0),treeBush);
            NatureNotColliderUp.SetTile(new Vector3Int(i+1,j+2,0),treeBush);
            NatureNotColliderUp.SetTile(new Vector3Int(i,j+3,0),treeBush);
            NatureNotColliderUp.SetTile(new Vector3Int(i+1,j+3,0),treeBush);
                            
        }
    }

    /// <summary>
    /// Paints the tile on the cell and all eight neighbours. Cells are visited in increasing i and
    /// j, so overlapping edges on one map are overwritten by the later cell. Neighbouring biomes on
    /// different maps overlap by one cell.
    /// </summary>
    private void SeteadoBordes(Tilemap tilemap,TileBase tile, int i, int j)
    {
        tilemap.SetTile(new Vector3Int(i,j,0), tile);
        tilemap.SetTile(new Vector3Int(i+1,j,0), tile);
        tilemap.SetTile(new Vector3Int(i+1,j+1,0), tile);
        tilemap.SetTile(new Vector3Int(i  ,j+1,0), tile);
        tilemap.SetTile(new Vector3Int(i-1,j,0), tile);
        tilemap.SetTile(new Vector3Int(i-1,j-1,0), tile);
        tilemap.SetTile(new Vector3Int(i,j-1,0), tile);
        tilemap.SetTile(new Vector3Int(i-1,j+1,0), tile);
        tilemap.SetTile(new Vector3Int(i+1,j-1,0), tile);
    }

    /// <summary>
    /// Rows go on separate lines with comma-separated values and no trailing separator; for
    /// example, a 2x2 grid becomes "0,2", a newline, then "3,0".
    /// </summary>
    private string ArrayToString(int[,] array)
    {
        StringBuilder builder = new StringBuilder();

        for (int i = 0; i < n; i++)
        {
            for (int j = 0; j < n; j++)
            {
                // Convertir cada entero a string y agregarlo al StringBuilder
                builder.Append(array[i, j].ToString());
                // Agregar una coma después de cada número, excepto el último
                if (j < n - 1)
                    builder.Append(",");
            }
            // Agregar un salto de línea después de cada fila, excepto la última
            if (i < n - 1)
                builder.AppendLine();
        }

        return builder.ToString();
    }

    /// <summary>
    /// Splits on '\n' only, so with Windows line endings each row keeps a trailing '\r', which
    /// int.Parse accepts as trailing white space.
    /// </summary>
    private int[,] StringToArray(string mapString)
    {
        // Dividir el string en filas usando el salto de línea como separador
        string[] rows = mapString.Split('\n');

        // Crear un array bidimensional para almacenar los enteros
        int[,] array = new int[n, n];

        // Iterar sobre cada fila del string
        for (int i = 0; i < n; i++)
        {
            // Dividir la fila en elementos usando la coma como separador y agregarlos al array
            string[] values = rows[i].Split(',');
            // Only the first n rows and n values per row are read; extra data is ignored, and
            // fewer rows or values throws.
            for (int j = 0; j < n; j++)
            {
                // Convertir cada elemento de la fila a un entero y agregarlo al array
                array[i, j] = int.Parse(values[j]);
            }
        }

        return array;
    }

    /// <summary>
    /// Draws a fresh random point on every call and hits when (x, y) equals it or lies on its
    /// diagonals at a distance below indiceDeProb. With indiceDeProb 1 only the exact point counts,
    /// so each cell has a 1 in n² chance and a whole grid averages about one hit.
    /// </summary>
    private bool LazyBoolFill(int x, int y)
    {
        int posx = UnityEngine.Random.Range(0, n);
        int posy = UnityEngine.Random.Range(0, n);
        for (int i = 0; i < indiceDeProb; i++)
        {
            if (x==posx && y==posy || x==posx-i && y==posy-i || x==posx+i && y==posy+i || x==posx+i && y==posy-i || x==posx-i && y==posy+i)
                {
                    return true;
                }
        }
        return false;
    }

    /// <summary>
    /// Only a zero cell can change: if rand holds, it takes the first nonzero neighbour in the
    /// order i-1, j-1, j+1, i+1, and otherwise keeps its value. rand is true when Range(0,
    /// indiceDeProb) exceeds indiceDeProb/2. With 4, only a draw of 3 passes, a 1 in 4 chance; with
    /// 1, the draw is always 0 and nothing spreads.
    /// </summary>
    private int FloodFill(int actual, int izq, int der, int arr, int abj)
    {
        bool rand=UnityEngine.Random.Range(0,indiceDeProb)>indiceDeProb/2;
        if (actual == 0)
        {
            if (izq!=0 & rand) return izq;
            if (abj!=0 & rand) return abj;
            if (arr!=0 & rand) return arr;
            if (der!=0 & rand) return der;
        }
        return actual;
    }
}
