/*
 * Holds a serialized placement holder transform; SetPlacement takes a props entity and only writes
 * an error entry to the global log.
 */
using UnityEngine;

public class FurnitureSurfacePlacementSet : MonoBehaviour
{
    [SerializeField]
    private Transform placementHolder;
    
    public void SetPlacement(PropsEntity entity)
    {
        LogModule<LogModuleConfigs.Global>.e("Not implemented");
    }
}
