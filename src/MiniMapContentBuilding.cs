/*
 * Tracks whether a 2D trigger overlaps this minimap building and adds prop icons under its image
 * content. isCollided is set on every stay callback and cleared on any exit, so when one of two
 * overlapping colliders leaves, it reads false until the next stay callback.
 */
using UnityEngine;

public class MiniMapContentBuilding : MonoBehaviour {
    #region Serialize Fileds
    [SerializeField]
    private GameObject imageContent;
    [SerializeField]
    private GameObject propIcon;
    #endregion

    #region Normal Fields
    public bool isCollided;
    public GameObject parentForCopy;
    #endregion

    private void Start ( ) {
	
	}

    private void Update() {
	
	}

    public void AddPropIcon ( Sprite sprite,float angle) {
        // Each call clones the propIcon template, activates it and parents it under imageContent
        // while keeping its world position, then resets its scale and rotation.
        GameObject createdPropIcon = Instantiate(propIcon);
        createdPropIcon.SetActive(true);
        createdPropIcon.transform.SetParent(imageContent.transform,true);
        createdPropIcon.transform.localScale = new Vector3(1, 1, 1);
        createdPropIcon.transform.localRotation = Quaternion.identity;
        createdPropIcon.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
    }

    #region EVENTS
    void OnTriggerExit2D(Collider2D collision) {
        isCollided = false;
    }

    void OnTriggerStay2D(Collider2D collision) {
        isCollided = true;
    }

    #endregion
}
