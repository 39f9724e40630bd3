using UnityEngine;

/// <summary>
/// A place on the map for a mission button; its transform gives the position.
/// </summary>
public class SpawnPoint : MonoBehaviour
{
}
