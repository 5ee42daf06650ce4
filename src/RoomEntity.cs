using System;
using System.Collections.Generic;
using System.Linq;
using Balance;
using UnityEngine;

/// <summary>
/// A room in play: its props, availability, light and temperature. The temperature is the
/// environment's plus the warmest of the room's own heat and the heat passed on from other rooms of
/// the building, minus the coldest of its own and the passed-on cold.
/// </summary>
public class RoomEntity
{
    [SerializeField]
    bool isAvailable = true;

    [FullInspector.NotSerialized]
    bool isLightOn;

    [FullInspector.NotSerialized]
    float temperature;

    /// <summary>
    /// A room read from a save: its runtime lists, which the save leaves out, start empty.
    /// </summary>
    RoomEntity()
    {
        this.HeatEmitters = new List<IHeatEmitter>();
        this.roofTiles = new List<RoofTile>();
    }

    public RoomEntity(RoomShape shape) : this()
    {
        this.Shape = shape;
        shape.entity = this;
        this.Props = new List<PropsEntity>();
        this.DecorProps = new List<PropsEntity>();
        this.Effects = new EffectContainer
        {
            enter = new EffectApplier(new EffectIntroducer[0]),
            exit = new EffectApplier(new EffectIntroducer[0]),
            container = new EffectIntroducerContainer()
        };
    }

    public event Action<bool> OnLightOnOff;
    /// <summary>
    /// Gets the room's frost factor, 0 for warm and 1 for frozen.
    /// </summary>
    public event Action<float> OnTemperatureChanged;
    /// <summary>
    /// Raised when the room becomes available.
    /// </summary>
    public event Action OnReached;

    public RoomShape Shape { get; private set; }
    public BuildingEntity Building { get; set; }
    public List<PropsEntity> Props { get; private set; }
    public List<PropsEntity> DecorProps { get; private set; }
    public EffectContainer Effects { get; set; }

    [FullInspector.NotSerialized]
    public List<IHeatEmitter> HeatEmitters { get; private set; }

    [FullInspector.NotSerialized]
    public List<RoofTile> roofTiles;

    public RoomTag Tag
    {
        get { return this.Shape.tag; }
    }

    public float HeatRecieveTemperature { get; set; }
    public float FreezeRecieveTemperature { get; set; }

    /// <summary>
    /// The heat the room's emitters give, characters and working heaters alike.
    /// </summary>
    public float HeatTemperature
    {
        get { return this.HeatEmitters.Concat(this.Props.OfType<IHeatEmitter>()).Where(e => e.Temperature > 0).Sum(e => e.Temperature); }
    }

    /// <summary>
    /// The cold of the room's cold sources, zero or below.
    /// </summary>
    public float FreezeTemperature
    {
        get { return this.Props.OfType<IHeatEmitter>().Where(e => e.Temperature < 0).Sum(e => e.Temperature); }
    }

    public float Temperature
    {
        get { return this.temperature; }
    }

    /// <summary>
    /// A room is lit while any of its generators works.
    /// </summary>
    public bool IsLightOn
    {
        get { return this.isLightOn; }
    }

    /// <summary>
    /// An unavailable room shows its roof and hides its props. Becoming available raises OnReached.
    /// </summary>
    public bool IsAvailable
    {
        get { return this.isAvailable; }
        set
        {
            if (this.isAvailable == value)
            {
                return;
            }
            this.isAvailable = value;
            this.SyncState();
            if (value && this.OnReached != null)
            {
                this.OnReached();
            }
        }
    }

    public void Update(double time)
    {
        foreach (var fuel in this.Props.OfType<FuelEntity>().ToList())
        {
            fuel.Update(time);
        }

        var coeff = B.worldGeneration.ArcticBaseConfig.Temperature.PassHeatInBuildingCoeff;
        var newTemperature = this.Building.ArcticBase.Temperature
            + Mathf.Max(this.HeatTemperature, this.HeatRecieveTemperature * coeff)
            + Mathf.Min(this.FreezeTemperature, this.FreezeRecieveTemperature * coeff);
        if (newTemperature != this.temperature)
        {
            this.temperature = newTemperature;
            if (this.OnTemperatureChanged != null)
            {
                this.OnTemperatureChanged(B.gameSettings.visual.Frozen.TransparanseByTemperature(newTemperature));
            }
        }

        var lightOn = this.Props.OfType<GeneratorEntity>().Any(generator => generator.IsWorking());
        if (lightOn != this.isLightOn)
        {
            this.isLightOn = lightOn;
            if (this.OnLightOnOff != null)
            {
                this.OnLightOnOff(lightOn);
            }
        }
    }

    /// <summary>
    /// Shows the roof and the props as availability says; windows keep their own availability.
    /// </summary>
    public void SyncState()
    {
        foreach (var roof in this.roofTiles)
        {
            roof.gameObject.SetActive(!this.isAvailable);
        }
        foreach (var props in this.Props.Concat(this.DecorProps))
        {
            if (props.Instance != null && !(props.Props is WindowProps))
            {
                props.Instance.IsAvailable = this.isAvailable;
            }
        }
    }

    /// <summary>
    /// Shows the room as if visited: roofs off, props on. The flags found are recorded in oldState
    /// so the caller can put them back.
    /// </summary>
    public void FakeVisit(Dictionary<GameObject, bool> oldState)
    {
        foreach (var roof in this.roofTiles)
        {
            oldState[roof.gameObject] = roof.gameObject.activeSelf;
            roof.gameObject.SetActive(false);
        }
        foreach (var props in this.Props.Concat(this.DecorProps))
        {
            if (props.Instance != null)
            {
                var go = props.Instance.gameObject;
                oldState[go] = go.activeSelf;
                go.SetActive(true);
            }
        }
    }

    public string PrintInfo()
    {
        return string.Format("[Room] {0} props {1} temperature {2} available {3}", this.Tag == null ? "Common" : this.Tag.name, this.Props.Count, this.temperature, this.isAvailable);
    }
}
