using UnityEngine;
using System.Collections.Generic;

// Hands out 0..count-1 in a random order without repeats; when all are used it starts a new
// round, never beginning with the number it just gave.
public class Sequence
{
	private int count;
	private List<int> remaining = new List<int>();
	private int last = -1;
	
	public Sequence(int count)
	{
		this.count = count;
	}
	
	public int GetNext()
	{
		if (remaining.Count == 0)
		{
			for (int i = 0; i < count; i++)
				remaining.Add(i);
		}
		
		int idx = Random.Range(0, remaining.Count);
		if (remaining[idx] == last && remaining.Count > 1)
			idx = (idx + 1) % remaining.Count;
		
		last = remaining[idx];
		remaining.RemoveAt(idx);
		return last;
	}
}
