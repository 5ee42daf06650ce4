using Balance;
using UnityEngine;

/// <summary>
/// A prop that burns fuel, such as a generator or a stove: on while it has fuel, burning
/// Consumption per second, and giving its heat to the room while on.
/// </summary>
public class FuelEntity : PropsEntity, IHeatEmitter
{
    [SerializeField]
    protected float fuel;

    [SerializeField]
    float startFuel;

    public FuelEntity()
    {
    }

    public FuelEntity(FuelProps props) : base(props)
    {
        this.StartFuel = props.StartFuel;
    }

    FuelProps FuelProps
    {
        get { return (FuelProps)this.Props; }
    }

    /// <summary>
    /// The fuel a zone starts the prop with; setting it fills the prop to that amount.
    /// </summary>
    public float StartFuel
    {
        get { return this.startFuel; }
        set
        {
            this.startFuel = value;
            this.Fuel = value;
        }
    }

    public virtual float Fuel
    {
        get { return this.fuel; }
        set { this.fuel = Mathf.Clamp(value, 0f, this.FuelProps.MaxFuel); }
    }

    public virtual float Consumption
    {
        get { return this.FuelProps.Consumption; }
    }

    public virtual float NormalizeFuel
    {
        get { return this.fuel / this.FuelProps.MaxFuel; }
    }

    public virtual TaskIconTag IconTag
    {
        get { return this.FuelProps.IconTag; }
    }

    public bool IsOn
    {
        get { return this.fuel > 0f; }
    }

    public float Temperature
    {
        get { return this.IsWorking() ? this.FuelProps.Heat : 0f; }
    }

    public bool IsWorking()
    {
        return this.IsOn;
    }

    public virtual bool ShouldShowProgress()
    {
        return true;
    }

    /// <summary>
    /// Burns fuel for time seconds while on.
    /// </summary>
    public void Update(double time)
    {
        if (this.IsOn)
        {
            this.Fuel -= this.Consumption * (float)time;
        }
    }
}
