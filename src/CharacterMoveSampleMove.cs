/*
 * Moves a NavMeshAgent on the same object to wherever a left click lands. On mouse release, Update
 * raycasts from the main camera through the cursor and sets the hit point as the agent's
 * destination. SetCharacterTarget instead projects a position onto the horizontal plane y = 0,
 * sets it as destination and places a copy of the marker there.
 */
using UnityEngine;

public class CharacterMoveSampleMove : MonoBehaviour
{
    private UnityEngine.NavMeshAgent agent;
    public GameObject marker;

    void Awake()
    {
        agent = GetComponent<UnityEngine.NavMeshAgent>();
    }

    void SetCharacterTarget(Vector3 mousePos)
    {
        LogModule<LogModuleConfigs.Global>.e("SetCharacterTarget Mouse Position " + mousePos);
        // The distance is minus the point's height, so adding it along up drops the point to y =
        // 0: (3, 2, 5) becomes (3, 0, 5).
        var distance = -Vector3.Dot(Vector3.up, mousePos);

        var projectedPosition = mousePos + Vector3.up * distance;

        LogModule<LogModuleConfigs.Global>.e("SetCharacterTarget Project Position " + projectedPosition);
        agent.destination = projectedPosition;

        var instMarker = Instantiate(marker);
        instMarker.transform.position = projectedPosition;
    }

    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            Ray ray = UnityEngine.Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;

            // Clicks that hit no collider leave the destination unchanged.
            if (Physics.Raycast(ray, out hit))
            {
                LogModule<LogModuleConfigs.Global>.e("Hit position " + hit.point, hit.collider.gameObject);
                agent.destination = hit.point;
            }
        }
    }
}
