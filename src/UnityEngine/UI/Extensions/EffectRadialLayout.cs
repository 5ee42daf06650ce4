/*
 * A layout group that places each child on a circle of radius fDistance around the parent's
 * center, stepping DeltaAngle degrees per child from StartAngle, with 0 degrees on the +x axis and
 * positive angles counterclockwise. Positions are computed in OnEnable and in both layout input
 * callbacks; the SetLayout methods do nothing.
 */
using UnityEngine.UI;
using UnityEngine;
 
namespace UnityEngine.UI.Extensions
{
	[AddComponentMenu("Layout/Extensions/Radial Effect Layout")]
	public class EffectRadialLayout : LayoutGroup
	{
		public bool StartCenter = false;
		public float fDistance;
		[Range(-360f, 360f)]
		public float DeltaAngle;
		[Range(-360f, 360f)]
		public float StartAngle = 0f;
 
		protected override void OnEnable()
		{
			base.OnEnable();
			CalculateRadial();

		}
 
		public override void SetLayoutHorizontal()
		{
		}
 
		public override void SetLayoutVertical()
		{
		}
 
		public override void CalculateLayoutInputVertical()
		{
			CalculateRadial();
 
		}
 
		public override void CalculateLayoutInputHorizontal()
		{
			CalculateRadial();
 
		}
 
		void CalculateRadial()
		{
			// Releases the children driven on the last pass before the current children are driven
			// again.
			m_Tracker.Clear();
 
			if (transform.childCount == 0)
				return;
 
			float fStartAngle = StartAngle;
 
			if (StartCenter)
			{
				// Shifts the start back by half the total spread so the fan is centered on
				// StartAngle: 5 children with DeltaAngle 20 run from StartAngle minus 40 to
				// StartAngle plus 40.
				fStartAngle = fStartAngle - DeltaAngle * (transform.childCount - 1) / 2;
			}
 
 
			for (int i = 0; i < transform.childCount; i++)
			{
				RectTransform child = (RectTransform)transform.GetChild(i);
 
				if (child != null)
				{
					//Adding the elements to the tracker stops the user from modifiying their positions via the editor.
					m_Tracker.Add(this, child,
								  DrivenTransformProperties.Anchors |
								  DrivenTransformProperties.AnchoredPosition |
								  DrivenTransformProperties.Pivot);
 
					// A unit vector at the current angle: 90 degrees with fDistance 100 places the
					// child at (0, 100).
					Vector3 vPos = new Vector3(Mathf.Cos(fStartAngle * Mathf.Deg2Rad), Mathf.Sin(fStartAngle * Mathf.Deg2Rad), 0);
					child.localPosition = vPos * fDistance;
					// Center pivot and anchors make the local position a distance from the
					// parent's center.
					child.pivot = child.anchorMax = child.anchorMin = new Vector2(0.5f, 0.5f);
					fStartAngle = fStartAngle + DeltaAngle;
 
				}
 
			}
		}
	}
}
