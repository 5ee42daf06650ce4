/*
 * Declares tooltip, timing and position fields, with no behaviour of its own.
 */
using DG.Tweening;
using UnityEngine;

public class CharacterIconContainer : MonoBehaviour
{
	[SerializeField]
	private float dialogMovingBackTime = 100f;

	private DialogTooltip dialogTooltip;

	private FindLootTooltip findLootTooltip;

	private Coroutine shiftCoroutine;

	private Vector3 startPos;

	private RectTransform dialogPos;
}
