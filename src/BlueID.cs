using UnityEngine;

/// <summary>
/// Marker component; buttons set to ignore blue skip objects carrying it.
/// </summary>
public class BlueID : MonoBehaviour
{
}
