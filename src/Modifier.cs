/*
 * Serializable holder for an array of GameObjects, so it shows in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class Modifier {
	public GameObject[] modifiers;
}
