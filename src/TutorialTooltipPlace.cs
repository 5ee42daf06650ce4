/*
 * Inspector marker holding a pivot pair, an arrow object and a place name; its Start and Update
 * are empty.
 */
using UnityEngine;

public class TutorialTooltipPlace : MonoBehaviour
{
	public DescriptionToolTip.PivotHorizontalType HorizontalPivotType;
	public DescriptionToolTip.PivotVerticalType VerticalPivotType;
	public GameObject arrowPositionObject;
	public string placeName;

	void Start()
	{
	}

	void Update()
	{
	}
}
