/*
 * Start and Update are empty, so attaching this does nothing.
 */
using UnityEngine;

public class Grenade : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
