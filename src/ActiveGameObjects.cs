/*
 * Shows or hides every NPC-tagged object depending on its distance from this networked object, and
 * only the instance the local client owns applies the change. The list of tagged objects is
 * rebuilt when a scene named "Game" loads, at Start if that scene is already active, and on any
 * frame when the list is empty. Entries destroyed since the last rebuild stay in the list as null
 * and are skipped.
 */
using UnityEngine;
using System.Collections.Generic;
using Mirror;
using UnityEngine.SceneManagement;

public class ActiveGameObjects : NetworkBehaviour
{
    public string npcTag = "NPC";

    /// <summary>
    /// Compared against Vector3.Distance in world units; with 50, an object 50.1 units away is
    /// hidden and one exactly 50 away is shown.
    /// </summary>
    public int dist = 50;
    private List<GameObject> rhinoBeetleList = new List<GameObject>();

    void OnEnable()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.name == "Game")
        {
            InitializeRhinoBeetleList();
        }
    }

    void Start()
    {
        if (SceneManager.GetActiveScene().name == "Game")
        {
            InitializeRhinoBeetleList();
        }
    }

    void Update()
    {
        // While no tagged object exists, this runs a tag search every frame.
        if (rhinoBeetleList.Count == 0)
        {
            InitializeRhinoBeetleList();
        }

        foreach (GameObject rhinoBeetle in rhinoBeetleList)
        {
            if (rhinoBeetle != null)
            {
                float distance = Vector3.Distance(rhinoBeetle.transform.position, transform.position);
                if (distance > dist)
                {
                    // Instances not owned here still measure distances but never change
                    // activation.
                    if (isOwned)
                    {
                        rhinoBeetle.SetActive(false);
                    }
                }
                else
                {
                    if (isOwned)
                    {
                        rhinoBeetle.SetActive(true);
                    }
                }
            }
        }
    }

    void InitializeRhinoBeetleList()
    {
        // Clearing first keeps repeated rebuilds from adding duplicates; FindGameObjectsWithTag
        // returns only active objects, so a rebuild drops any this script has hidden.
        rhinoBeetleList.Clear();
        GameObject[] foundRhinoBeetles = GameObject.FindGameObjectsWithTag(npcTag);
        rhinoBeetleList.AddRange(foundRhinoBeetles);
    }
}
