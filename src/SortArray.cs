using UnityEngine;

// Sorting helper held by the Database.
public class SortArray : MonoBehaviour
{
}
