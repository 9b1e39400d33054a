using UnityEngine;


namespace Landfall.Network
{
    /// <summary>
    /// Component with no members of its own.
    /// </summary>
    public class ServerNetworkVehicle : MonoBehaviour
    {
   

    
    }
}
