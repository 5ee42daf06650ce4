/*
 * Shows an arrow at the clamped mouse position while the input controller reports the mouse near a
 * screen edge, hiding the system cursor meanwhile, and turns the arrow toward that edge.
 */
using Balance;
using UnityEngine;
using UnityEngine.UI;

public class ArrowEdge : MonoBehaviour
{
    private void Awake()
    {
	    InputController.OnMouseNearEdge += MouseNearEdge;
	    this.gameObject.SetActive(false);
	}

    private void OnDestroy()
	{
		InputController.OnMouseNearEdge -= MouseNearEdge;
	}

    private void MouseNearEdge(Vector3 edge)
	{
		// A zero vector means the mouse is near no edge, which hides the arrow and shows the
		// cursor again.
		bool flag = edge != Vector3.zero;
		this.gameObject.SetActive(flag);
		Cursor.visible = !flag;
		if (!this.gameObject.activeInHierarchy)
		{
			return;
		}
		this.gameObject.transform.position = InputController.MouseScreenClampPos;
		edge.x = -edge.x;
		Vector3 eulerAngles = Quaternion.LookRotation(edge).eulerAngles;
		this.gameObject.transform.eulerAngles = new Vector3(0f, 0f, eulerAngles.y);
	}
}
