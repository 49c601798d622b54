using UnityEngine;
using UnityEngine.Networking;
public class TrapController : NetworkBehaviour
{
    public GameObject wavesInstantiate;

    void OnCollisionEnter(Collision collision)
    {
        if(collision.transform.tag == "Player")
        {
            // Only the contact point is sent; the server instantiates the waves and spawns them
            // for every client.
            CmdSpawnWaves(collision.contacts[0].point);
        }
    }

    [Command]
    void CmdSpawnWaves(Vector3 position)
    {
        GameObject wavesClone = Instantiate(wavesInstantiate, position, Quaternion.identity) as GameObject;
        NetworkServer.Spawn(wavesClone);
    }
}
