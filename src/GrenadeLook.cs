/*
 * Each frame eases the rotation a little toward facing world left.
 */
using UnityEngine;

public class GrenadeLook : MonoBehaviour
{
    void Update()
    {
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(Vector3.left), Time.deltaTime * 1f);
    }
}
