/*
 * Draws random elements without repeats by keeping one list split in two: indices below numFree
 * are still available and the rest have been drawn. GetRandomElement swaps its pick just past the
 * shrinking boundary, ReturnElement swaps a drawn match back and widens it, and Reset frees
 * everything.
 */
using UnityEngine;
using System.Collections.Generic;

public class PVResourceSet<T>
{
	private List<T> elements;
	private int numFree;
	
	public PVResourceSet()
	{
		elements = new List<T>();
		numFree = 0;
	}
	
	public PVResourceSet(T[] inArray)
	{
		numFree = inArray.Length;
		elements = new List<T>(inArray);
	}
	
	public void Reset()
	{
		numFree = elements.Count;
	}
	
	public T GetRandomElement()
	{
		// With nothing free, this returns default(T).
		T rval = default(T);
		if(numFree > 0)
		{
			int rnd = Random.Range(0, numFree);
			
			numFree--;
			rval = elements[rnd];
			elements[rnd] = elements[numFree];
			elements[numFree] = rval;
		}
		return rval;
	}
	
	public void ReturnElement(T obj)
	{
		int len = elements.Count - 1;
		for(; len >= numFree; len--)
		{
			if(obj.Equals(elements[len]))
			{
				break;
			}
		}
		
		if(len >= numFree)
		{
			if(len > numFree)
			{
				T tmp = elements[len];
				elements[len] = elements[numFree];
				elements[numFree] = tmp;
			}
			numFree++;
		}
		else
		{
			Debug.Log("PVResrouceSet element not found: " + obj);
		}
	}
}
