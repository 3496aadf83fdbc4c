using UnityEngine;

// Hands out the items in a random order without repeats (see Sequence).
public class ElementSequence<T>
{
	private T[] items;
	private Sequence sequence;
	
	public ElementSequence(T[] items)
	{
		this.items = items;
		sequence = new Sequence(items.Length);
	}
	
	public T GetNext()
	{
		return items[sequence.GetNext()];
	}
}
