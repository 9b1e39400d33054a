/*
 * Stores a gun's X and Z chunk coordinates and a NetworkGun reference that only this class can
 * set.
 */
using UnityEngine;


namespace Landfall.Network
{
    public class ServerNetworkGun : MonoBehaviour
    {
   
    
        public int ChunkPositionX;
        public int ChunkPositionZ;

    

        public NetworkGun NetGun { get; private set; } 

    
    }
}
