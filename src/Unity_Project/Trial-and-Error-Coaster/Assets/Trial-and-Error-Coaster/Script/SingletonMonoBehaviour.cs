/*
 * Instance searches the scene again on every access and gives null when there is none.
 */
using UnityEngine;

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {
	// シーン中のインスタンス(なければnull)
	public static T Instance {
		get { return FindObjectOfType<T>(); }
	}
}
