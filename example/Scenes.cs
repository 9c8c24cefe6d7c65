/*
 * Builds the three scenes as plain GameObject hierarchies and registers the builders under the
 * names that LoadScene and the network manager's onlineScene use. Components are wired either
 * directly through public fields or through Program.Set, which reaches private fields by name. Set
 * throws when a name does not match any field or property. MainMenu holds the network manager,
 * whose player prefab is built once here. Lobby holds the world settings and the saved-world list.
 * Game builds nine tilemaps under one Grid, which are shared by the world generator, the navmesh
 * baker and two spawners.
 */
using System;
using System.Linq;
using Cinemachine;
using Mirror;
using NavMeshPlus.Components;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.Tilemaps;
using UnityEngine.UI;

/// <summary>
/// The MainMenu, Lobby and Game scenes and their prefabs, built in code as the editor would have saved them.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        SceneManager.AddScene("MainMenu", MainMenu);
        SceneManager.AddScene("Lobby", Lobby);
        SceneManager.AddScene("Game", Game);
    }

    static void MainMenu()
    {
        GameObject manager = new GameObject("NetworkManager");
        // onlineScene makes StartHost load Lobby. The player prefab is built here, together with
        // all of its children.
        Program.Set(manager.AddComponent<CustomNetworkManager>(), "GamePlayerPrefab", PlayerPrefab().GetComponent<PlayerObjectController>(), "onlineScene", "Lobby");
        // Must share the object with CustomNetworkManager, because SteamLobby.Awake fetches the
        // manager with GetComponent.
        manager.AddComponent<SteamLobby>();
        new GameObject("ConsoleManager", typeof(ConsoleManager));
        GameObject[] idle = Enumerable.Range(1, 3).Select(i => new GameObject("Idle" + i, typeof(Animator))).ToArray();
        Program.Set(new GameObject("IdleSpawn").AddComponent<RandomIdleSpawn>(), "Idle", idle);
        GameObject sword = new GameObject("Sword", typeof(Animator));
        sword.AddComponent<SwordAnim>().animator = sword.GetComponent<Animator>();
        new GameObject("Restart", typeof(RestartApplication));
        GameObject sample = new GameObject("DropdownSample");
        Program.Set(sample.AddComponent<DropdownSample>(), "text", Child(sample, "Text", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>(),
            "dropdownWithoutPlaceholder", Child(sample, "Dropdown", typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>(),
            "dropdownWithPlaceholder", Child(sample, "DropdownWithPlaceholder", typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>());
    }

    static void Lobby()
    {
        GameObject lobby = new GameObject("LobbyController");
        // Private input fields are filled by name, so these strings must match the field names of
        // WorldSettingManager exactly.
        Program.Set(lobby.AddComponent<WorldSettingManager>(), "size", Child(lobby, "Size", typeof(TMP_InputField)).GetComponent<TMP_InputField>(),
            "wrldName", Child(lobby, "Name", typeof(TMP_InputField)).GetComponent<TMP_InputField>(),
            "seed", Child(lobby, "Seed", typeof(TMP_InputField)).GetComponent<TMP_InputField>());
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        GameObject placer = Engine.Prefab(new GameObject("WorldsPlacer", typeof(RectTransform), typeof(WorldReaderButton)));
        Child(placer, "Text", typeof(RectTransform), typeof(TextMeshProUGUI));
        WorldReader reader = new GameObject("WorldReader").AddComponent<WorldReader>();
        reader.WorldsPlacer = placer;
        reader.parentTransform = Child(canvas, "WorldsList", typeof(RectTransform)).transform;
        GameObject loadPanel = Child(canvas, "LoadPanel", typeof(RectTransform));
        // The panel starts hidden, and its slider starts hidden along with it.
        loadPanel.SetActive(false);
        Child(loadPanel, "LoadSlider", typeof(RectTransform), typeof(Slider), typeof(Animator));
    }

    static readonly string[] Biomes = { "SwampMap", "PlainMap", "DesertMap", "DarkPlainsMap", "SnowMap", "WaterMap" };

    static void Game()
    {
        GameObject grid = new GameObject("Grid");
        // Nine tilemaps in all: the six biomes first, then the three nature layers. All of them
        // sit under the Grid, so the NavMeshSurface on the Grid bakes every one of them.
        Tilemap[] maps = Biomes.Concat(new[] { "Nature", "NatureNotCollider", "NatureNotColliderUp" })
            .Select(n => Child(grid, n, typeof(Tilemap)).GetComponent<Tilemap>()).ToArray();
        NavMeshBaker baker = grid.AddComponent<NavMeshBaker>();
        baker.navMeshSurface = grid.AddComponent<NavMeshSurface>();

        LazyFloodFill world = new GameObject("LazyFloodFill").AddComponent<LazyFloodFill>();
        // Each tilemap goes into the LazyFloodFill member that has the same name as its
        // GameObject, so renaming an entry in Biomes breaks this lookup.
        foreach (Tilemap map in maps) Program.Set(world, map.name, map);
        world.bordes = Tiles("bordes", 7);
        world.nature = Tiles("nature", 8);
        world.snowTreeAndRocks = Tiles("snowTreeAndRocks", 8);
        world.plainTreeAndRocks = Tiles("plainTreeAndRocks", 5);
        world.driedTreeAndRocks = Tiles("driedTreeAndRocks", 7);
        world.meshBakers = new[] { baker };
        // Passed as an int rather than text, so Set stores it without parsing.
        Program.Set(world, "indiceDeProb", 10);

        GameObject spawner = new GameObject("SpawnManager");
        // The first five maps are Swamp, Plain, Desert, DarkPlains and Snow. WaterMap and the
        // nature layers are not spawn ground.
        var land = maps.Take(5).ToList();
        Program.Set(spawner.AddComponent<SpawnManager>(), "tilemaps", land, "prefabsToSpawn", new[] { Creature("RhinoBeetle", 1f, typeof(BugNavMesh), typeof(BugDeath)) }.ToList());
        GameObject frog = Creature("Frog", 1.5f, typeof(FrogNav));
        // Creature gives the beetle the layer named "RhinoBeetle", so the frog's mask and the
        // beetle prefab must keep the same name.
        Program.Set(frog.GetComponent<FrogNav>(), "rhinoBeetleLayer", (LayerMask)LayerMask.GetMask("RhinoBeetle"));
        // A second SpawnManager for frogs, given its own copy of the land list.
        Program.Set(spawner.AddComponent<SpawnManager>(), "tilemaps", land.ToList(), "prefabsToSpawn", new[] { frog }.ToList());

        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        Slider lifeBar = Child(canvas, "LifeBar", typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
        lifeBar.maxValue = 100;
        lifeBar.value = 100;
        Child(canvas, "DeathPanel", typeof(RectTransform)).SetActive(false);
    }

    /// <summary>
    /// Placeholder tiles named by index; for example, Tiles("bordes", 7) gives bordes0 through
    /// bordes6.
    /// </summary>
    static TileBase[] Tiles(string name, int count) => Enumerable.Range(0, count).Select(i => new TileBase { name = name + i }).ToArray();

    // A prefab NPC (tag NPC, layer of its name) walking on the baked area at the given agent speed.
    static GameObject Creature(string name, float speed, params Type[] scripts)
    {
        GameObject npc = Engine.Prefab(new GameObject(name, typeof(Animator), typeof(SpriteRenderer), typeof(Collider2D), typeof(NavMeshAgent)));
        npc.tag = "NPC";
        npc.layer = LayerMask.NameToLayer(name);
        npc.GetComponent<NavMeshAgent>().speed = speed;
        // The NetworkAnimator is given the creature's own Animator, so triggers sent through it
        // are recorded there.
        npc.AddComponent<NetworkAnimator>().animator = npc.GetComponent<Animator>();
        foreach (Type script in scripts) npc.AddComponent(script);
        return npc;
    }

    static GameObject PlayerPrefab()
    {
        GameObject player = Engine.Prefab(new GameObject("Player", typeof(PlayerObjectController)));
        player.layer = LayerMask.NameToLayer("Player");
        GameObject model = Child(player, "Model", typeof(Animator), typeof(SpriteRenderer));
        GameObject pointer = Child(player, "Pointer", typeof(SpriteRenderer));
        GameObject holder = Child(player, "CameraHolder", typeof(Camera), typeof(CinemachineVirtualCamera));
        // The stub camera looks down +z, so a z of -10 puts it in front of the 2D plane that the
        // player stands on.
        holder.transform.localPosition = new Vector3(0, 0, -10);
        GameObject tag = Engine.Prefab(new GameObject("NameTagText", typeof(RectTransform), typeof(TextMeshProUGUI)));

        player.AddComponent<NetworkAnimator>().animator = model.GetComponent<Animator>();
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<Collider2D>();
        // The same model object fills both fields.
        Program.Set(player.AddComponent<PlayerMovementController>(), "PlayerModel", model, "model", model);
        Program.Set(player.AddComponent<PlayerRotationController>(), "playerCam", holder.GetComponent<Camera>(), "pointer", pointer);
        player.AddComponent<CameraMirrorController>().cameraHolder = holder;
        Program.Set(player.AddComponent<NameTag>(), "targetObject", player.transform, "textPrefab", tag, "cameraHolder", holder);
        // Winter and Arrow are passed as GameObjects, the children created here, and not as their
        // SpriteRenderers.
        Program.Set(player.AddComponent<LifeManager>(), "Winter", Child(player, "Winter", typeof(SpriteRenderer)), "Arrow", Child(player, "Arrow", typeof(SpriteRenderer)),
            "cinemachineVirtualCamera", holder.GetComponent<CinemachineVirtualCamera>());
        player.AddComponent<ActiveGameObjects>();
        player.AddComponent<GetPos>();
        return player;
    }

    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        GameObject child = new GameObject(name, components);
        // With false, the child's local position stays at zero, so the child starts at its
        // parent's position and not at the world origin.
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}
