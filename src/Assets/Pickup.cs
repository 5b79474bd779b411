/*
 * A new pickup casts a 2-unit ray back through its position on the hurt layer. It logs a warning
 * if it overlaps anything.
 */
using UnityEngine;
using System.Collections;

public class Pickup : MonoBehaviour {
	
	void Awake () {
		StartCoroutine(FindFreeSpace());
	}
	
	IEnumerator FindFreeSpace () {
		if (Physics.Raycast(transform.position+transform.forward, transform.forward * -1, 2, LayerNames.HURT_LAYER_MASK))
				Debug.LogWarning("Appeared on some other stuff", this);
		yield return null;
	}
}
