using UnityEngine;
/// <summary>
/// Has no fields and no methods.
/// </summary>
public class ZorroStreaming : MonoBehaviour
{
}
