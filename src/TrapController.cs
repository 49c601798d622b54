using UnityEngine;
using UnityEngine.Networking;
public class TrapController : NetworkBehaviour
{
    public GameObject wavesInstantiate;

    void OnCollisionEnter(Collision collision)
    {
        if(isServer && collision.transform.tag == "Player")
        {
            // Only the server's contact counts; it instantiates the waves and spawns them for
            // every client.
            CmdSpawnWaves(collision.contacts[0].point);
        }
    }

    [Command]
    void CmdSpawnWaves(Vector3 position)
    {
        GameObject wavesClone = Instantiate(wavesInstantiate, position, Quaternion.identity);
        NetworkServer.Spawn(wavesClone);
    }
}
