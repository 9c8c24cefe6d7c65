/*
 * An empty component; its Start and Update do nothing.
 */
using UnityEngine;

public class OcclusionCulling : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
