using UnityEngine;

/// <summary>
/// Component whose Start and Update do nothing.
/// </summary>
public class Grenade : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
