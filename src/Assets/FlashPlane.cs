/*
 * Briefly flashes the attached renderer's material by raising its alpha to about 0.5 and lowering
 * it back to zero. The steps are 0.05, with waitTime seconds between them.
 */
using UnityEngine;
using System.Collections;

public class FlashPlane : MonoBehaviour {
	
	float waitTime = 0.01f;
	
	public IEnumerator Fade () {
		Material mat = renderer.material;
		while (mat.color.a < 0.5f) {
			mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, mat.color.a + 0.05f);
			yield return new WaitForSeconds(waitTime);
		}
		while (mat.color.a > 0f) {
			mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, mat.color.a - 0.05f);
			yield return new WaitForSeconds(waitTime);
		}
		// The 0.05 float steps can stop just below zero, so alpha is forced to exactly 0.
		mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, 0);
	}
}
