/*
 * Holds a path string and a count, both set by the constructor.
 */
using UnityEngine;

public struct ObjectPoolPrealloc {
	public string	path;
	public int		count;

	public ObjectPoolPrealloc(string inPath, int inCount) {
		path	= inPath;
		count	= inCount;
	}
}
