/*
 * An empty component with no fields or behaviour, usable only as a marker.
 */
using UnityEngine;


namespace Landfall.Network
{
    public class ServerNetworkVehicle : MonoBehaviour
    {
   

    
    }
}
