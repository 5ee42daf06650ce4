/*
 * Swaps each child SpriteRenderer's sprite for the same-named one in Resources "Characters/" plus
 * spriteSheetName; sprites with no match keep their current sprite.
 */
using UnityEngine;

public class ReSkinAnimation : MonoBehaviour {
    public string spriteSheetName;

    /// <summary>
    /// LateUpdate runs after the Animator writes this frame's sprites, so the swap overrides them
    /// each frame.
    /// </summary>
    private void LateUpdate() {
        Sprite[] sprites = Resources.LoadAll<Sprite>("Characters/" + this.spriteSheetName);

        SpriteRenderer[] spriteRenderers = this.GetComponentsInChildren<SpriteRenderer>();

        foreach (SpriteRenderer spriteRenderer in spriteRenderers) {
            string spriteName = spriteRenderer.sprite.name;

            Sprite newSprite = System.Array.Find(sprites, item => item.name == spriteName);

            if (newSprite)
                spriteRenderer.sprite = newSprite;
        }
    }
}
