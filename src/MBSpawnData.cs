/*
 * Serializable pair of a hardpoint string and a prefab.
 */
using UnityEngine;

[System.Serializable]
public class MBSpawnData{
	public string hardpoint;
	public GameObject prefab;
}
