/*
 * Builds one map marker per configured zone and, each time the map is shown, marks each one as
 * passed, current, unopened or final from the world's zone list. Awake creates the markers under
 * zoneContent, labels them with LC.T("zone") and a one-based number, and skips any whose
 * serialized data did not restore, so the list can hold fewer markers than the configured count.
 * OnEnable then sets their states, using a short fixed layout in the tutorial.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlobalMapUI : MonoBehaviour {

    public  GameObject         zoneContent;
    public  ZonePointUI        zonePoint;
    private List<ZonePointUI>  zones = new List<ZonePointUI>();

    void Awake() {
        for (int i = 0; i < B.gameSettings.zonesCount; i++) {
            var zone = Object.Instantiate(zonePoint);

            FullInspector.ISerializedObject so = zone as FullInspector.ISerializedObject;
            // A clone that failed to restore is logged and left out of the list.
            if (so != null && !so.IsRestored) {
                LogModule<LogModuleConfigs.Global>.e("Failed to restore ZonePoint skip it");
                continue;
            }

            zone.transform.SetParent(zoneContent);
            zone.transform.localPosition = Vector3.zero;
            zone.text.text = LC.T("zone") + " " + (i + 1);
            zones.Add(zone);
        }
    }

    void OnEnable() {
        bool stopUnlocking = false;
        var zoneEntities = R.game.world.ZoneEntities;
        // In the tutorial the first marker is current and the second final, the rest are hidden,
        // and world zones are not read.
        if (MainMenuScene.TutorialSelected) {
            if (zones.Count > 0) {
                zones[0].SetState(ZoneMapState.Current);
                stopUnlocking = true;
                // The final mark needs a second point; with only one it is left unset.
                if (zones.Count > 1) {
                    zones[1].SetFinal(true);
                }
                for (int i = 2; i < zones.Count; i++) {
                    zones[i].gameObject.SetActive(false);
                }
            }
            return;
        }
        for (int i = 0; i < zones.Count; i++) {
            var zonePointUI = zones[i];
            // Markers hidden by the tutorial layout are shown again here.
            zonePointUI.gameObject.SetActive(true);
            // If the current zone is final, the marker at index zonesCount - 1 becomes the current
            // final one and every other marker is passed.
            if (R.game.world.isCurrentZoneFinal) {
                if (i == B.gameSettings.zonesCount - 1) {
                    zonePointUI.SetFinal(true);
                    zonePointUI.SetState(ZoneMapState.Current);
                } else {
                    zonePointUI.SetState(ZoneMapState.Passed);
                }
            } else if (i >= zoneEntities.Count || i == zones.Count - 1) {
                zonePointUI.SetState(ZoneMapState.Unopened);
                zonePointUI.SetFinal(true);
            } else if (R.game.world.CurrentZone == zoneEntities[i]) {
                zonePointUI.SetState(ZoneMapState.Current);
                stopUnlocking = true;
            } else if (stopUnlocking) {
                zonePointUI.SetState(ZoneMapState.Unopened);
            } else {
                zonePointUI.SetState(ZoneMapState.Passed);
            }
        }
    }
}
