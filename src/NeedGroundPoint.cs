using UnityEngine;

/// <summary>
/// A point of an object that GoToGround sets down on the ground.
/// </summary>
public class NeedGroundPoint : MonoBehaviour
{
}
