using UnityEngine;
using UnityEngine.Rendering;
/// <summary>
/// Has no fields and no methods.
/// </summary>
public class ZorroStreaming : MonoBehaviour
{
}
