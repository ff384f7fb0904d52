/*
 * Declares a component that runs in edit mode and defines no members.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MeshCombiner : MonoBehaviour {
}
