/*
 * Turns the layer names into single-bit masks, shifting 1 by the layer index, for raycasts.
 */
using UnityEngine;

public class LayerNames : MonoBehaviour {
	
	public const string HURT_LAYER = "HurtPlayer";
	public const string PICKUP_LAYER = "Pickup";
	
	public static LayerMask HURT_LAYER_MASK {
		get { return 1 << LayerMask.NameToLayer(HURT_LAYER); }
	}
	
	public static LayerMask PICKUP_LAYER_MASK {
		get { return 1 << LayerMask.NameToLayer(PICKUP_LAYER); }
	}

}
