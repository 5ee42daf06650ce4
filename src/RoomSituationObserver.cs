/*
 * Ties a dungeon object's materials and its prop's task locator to its room's light and
 * temperature. Start finds the room from a direct assignment, a RoomEntity model or a wall's room,
 * and destroys itself if none is found. It then collects materials that have a _FrostFactor
 * property and subscribes to room events. The street room instead gets fixed street snow settings,
 * which are reapplied every frame when runtime changes are enabled. Light changes add or remove a
 * light count on the locator, or queue it until IProps creates a locator and calls UpdateLighting.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DungeonArchitect;

public class RoomSituationObserver : MonoBehaviour
{
    bool streetWall;
    List<Material> materials;
    Coroutine smoothAmbient;

    IProps prop;

    int cachedLights;

    public RoomEntity Room{ get; set; }

    void Start()
    {
        if (Room == null)
        {
            // try get by dungeon architect
            var providerData = GetComponent<DungeonSceneProviderData>();
            if (providerData != null)
            {
                Room = providerData.model as RoomEntity;
                if (Room == null && providerData.model is WallTransform)
                {
                    Room = (providerData.model as WallTransform).Room;
                }
            }
        }

        if (Room == null)
        {
            Destroy(this);
            return;
        }

        // The search includes inactive children, so a prop that is hidden at start is still found.
        prop = GetComponentInChildren<IProps>(true);
        bool isRailWay = false;
        if (prop != null)
        {
            var propEntity = prop.Holder as PropsEntity;
            var doorEntity = propEntity as DoorEntity;
            // A door missing either of its two rooms counts as a rail way, and LightSwitched then
            // adds extra light for it.
            isRailWay = doorEntity != null && (doorEntity.Shape.roomA == null || doorEntity.Shape.roomB == null);
        }

        Room.OnLightOnOff += LightSwitched;
        Room.OnTemperatureChanged += TemperatureChanged;
        materials = GetComponentsInChildren<MeshRenderer>(true).SelectMany(mesh => mesh.materials.FindAll(mat => mat.HasProperty("_FrostFactor"))).ToList();
        materials.AddRange(GetComponents<MeshRenderer>().SelectMany(mesh => mesh.materials.FindAll(mat => mat.HasProperty("_FrostFactor"))).ToList());
        // The first light state is applied at once, without a fade.
        LightSwitched(Room.IsLightOn, false, isRailWay);
        TemperatureChanged(B.gameSettings.visual.Frozen.TransparanseByTemperature(Room.Temperature));
        if (Room == Room.Building.StreetRoom)
        {
            InitializeStreetMaterials();
            if (B.gameSettings.visual.streetProps.changeInRuntime)
            {
                StartCoroutine(StreetMaterialsCoroutine());
            }
        }
    }

    IEnumerator StreetMaterialsCoroutine()
    {
        while (true)
        {
            InitializeStreetMaterials();
            yield return null;
        }
    }

    void InitializeStreetMaterials()
    {
        var visual = B.gameSettings.visual.streetProps;
        foreach (var mat in materials)
        {
            mat.SetFloat("_Ambient", B.gameSettings.visual.Light.DarkAmbient);
            mat.SetFloat("_FrostFactor", 1f);
            mat.SetFloat("_SnowingMin", visual.SnowingMin);
            mat.SetFloat("_SnowingMax", visual.SnowingMax);
            mat.SetFloat("_BaseFrostFactor", visual.BaseFrostFactor);
            mat.SetFloat("_FrostNormalScale", visual.FrostNormalScale);
            mat.SetVector("_SnowingDirection", visual.SnowingDirection);
            mat.SetColor("_Color", visual.Color);
            mat.SetColor("_FrostColor", visual.FrostColor);
            mat.SetTexture("_FrostAlbedo", visual.FrostAlbedo);
            mat.SetTexture("_FrostNormalMap", visual.FrostNormalMap);
        }
    }

    void OnDestroy()
    {
        if (Room == null)
            return;

        Room.OnLightOnOff -= LightSwitched;
        Room.OnTemperatureChanged -= TemperatureChanged;
    }

    void TemperatureChanged(float normalized)
    {
        // Street materials keep the frost factor of 1 set by InitializeStreetMaterials, so
        // temperature changes are skipped for the street room.
        if (streetWall || (Room == Room.Building.StreetRoom))
            return;

        for (int i = 0; i < materials.Count; i++)
        {
            materials[i].SetFloat("_FrostFactor", normalized);
        }
    }

    void LightSwitched(bool isOn)
    {
        // A light event fades the ambient only while this component is active and enabled.
        // Otherwise it sets the ambient directly.
        LightSwitched(isOn, isActiveAndEnabled);
    }

    public void UpdateLighting()
    {
        if (cachedLights == 0)
            return;

        var locator = prop == null ? null : prop.Locator;
        if (locator == null)
            return;

        locator.AddLights(cachedLights);
        cachedLights = 0;
    }

    void LightSwitched(bool isOn, bool smooth, bool isRailWay = false)
    {
        if (Room == Room.Building.StreetRoom)
            return;

        var locator = prop == null ? null : prop.Locator;
        var lights = !isOn ? -1 : 1;

        if (isRailWay)
        {
            // Raises the count to at least 1. Off gives -1, which becomes 0 and then 1, and on
            // gives 1, which becomes 2.
            do lights++; while (lights <= 0);
        }

        if (locator != null)
        {
            locator.AddLights(lights);
        }
        else
        {
            // Light changes are accumulated and passed through ClampToZero until a locator exists.
            // UpdateLighting then hands them over.
            cachedLights += lights;
            cachedLights = cachedLights.ClampToZero();
        }

        if (streetWall)
            return;

        if (smoothAmbient != null)
        {
            // Any fade still running is stopped, so two fades never write the ambient at once.
            StopCoroutine(smoothAmbient);
        }

        if (smooth)
        {
            smoothAmbient = StartCoroutine(SmoothAbmientRoutine(isOn));
        }
        else
        {
            SetAmbient(!isOn ? B.gameSettings.visual.Light.DarkAmbient : B.gameSettings.visual.Light.LightAmbient);
        }
    }

    void SetAmbient(float ambient)
    {
        for (int i = 0; i < materials.Count; i++)
        {
            materials[i].SetFloat("_Ambient", ambient);
        }
    }

    IEnumerator SmoothAbmientRoutine(bool isOn)
    {
        var start = !isOn ? B.gameSettings.visual.Light.LightAmbient : B.gameSettings.visual.Light.DarkAmbient;
        var target = isOn ? B.gameSettings.visual.Light.LightAmbient : B.gameSettings.visual.Light.DarkAmbient;
        var currentTime = 0f;
        var time = B.gameSettings.visual.Light.SmoothAmbientTime;
        do
        {
            currentTime += Time.deltaTime;
            // A zero duration gives a ratio of 1, so the target is set on the first frame. Lerp
            // clamps the ratio, so the last frame lands exactly on the target. For example, a 0.5
            // s duration at 0.2 s frames gives ratios 0.4, 0.8, then 1.2 clamped to 1.
            var ratio = time > 0f ? currentTime / time : 1f;
            SetAmbient(Mathf.Lerp(start, target, ratio));
            yield return null;
        } while (currentTime < time);
        smoothAmbient = null;
    }
}
