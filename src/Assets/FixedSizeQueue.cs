/*
 * Queue that drops its oldest items past Limit, returning the last one dropped.
 */
using UnityEngine;

public class FixedSizeQueue<T> {
	
	System.Collections.Queue q = new System.Collections.Queue();
	public int Limit { get; set; }
	
	/// <summary>
	/// The new item is added first and the oldest items are removed until Count is no more than
	/// Limit. If several are removed, only the last one comes back in destroy. Otherwise destroy
	/// stays null.
	/// </summary>
	public void Enqueue(T obj, out object destroy) {
		destroy = null;
		q.Enqueue(obj);
		while (q.Count > Limit) {
			destroy = q.Dequeue();
		}
	}
}
