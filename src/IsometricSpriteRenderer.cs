using UnityEngine;

[ExecuteInEditMode]
public class IsometricSpriteRenderer : MonoBehaviour {
    // Update is called once per frame
    void Update () {
        // Higher y gives a lower order, so sprites lower on screen draw in front. y = 1.25 gives
        // -12.5, which truncates to -12.
        this.GetComponent<Renderer>().sortingOrder = (int)(transform.position.y * -10);
	}
}
