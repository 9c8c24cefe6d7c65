/*
 * ThisPos stores the transform's position in the SyncVar pos and returns it.
 */
using UnityEngine;
using Mirror;

public class GetPos : NetworkBehaviour
{
    [SyncVar]
    public Vector3 pos;
    public Vector3 ThisPos()
    {
        pos = transform.position;
        return pos;
    }
}
