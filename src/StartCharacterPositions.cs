/*
 * Maps a one-based index onto the configured spawn transforms, wrapping around. Index 1 picks
 * positions[0], and with three positions index 4 wraps back to positions[0].
 */
using UnityEngine;

public class StartCharacterPositions : MonoBehaviour
{
    [SerializeField]
    Transform[] positions;

    public Vector3 GetStartPosition(int index)
    {
        Vector3 startPosition = positions[(index -1) % positions.Length].localPosition;
        return startPosition;
    }
}
