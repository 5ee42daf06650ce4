using UnityEngine;

/// <summary>
/// The hand flashlight. In the Cursor regime a hero aims it at the mouse through the animator's
/// flashlightAngle; Forward keeps it straight ahead; Off also puts the light out.
/// </summary>
public class CursorFlashlight : EquipmentObject
{
    public enum FlashlightRegime
    {
        Off,
        Forward,
        Cursor
    }

    [SerializeField]
    private float lightAngle = 60f;

    private Light beam;
    private FlashlightRegime regime = FlashlightRegime.Forward;

    public GameObject Model
    {
        get { return gameObject; }
    }

    public float LightAngle
    {
        get { return lightAngle; }
    }

    public bool IsOn
    {
        get { return beam != null && beam.enabled; }
    }

    protected override void OnInit()
    {
        base.OnInit();
        beam = GetComponentInChildren<Light>(true);
    }

    public void SwitchRegime(bool followCursor)
    {
        SwitchRegime(followCursor ? FlashlightRegime.Cursor : FlashlightRegime.Forward);
    }

    public void SwitchRegime(FlashlightRegime newRegime)
    {
        regime = newRegime;
        var hero = character as Hero;
        if (regime == FlashlightRegime.Forward && hero != null)
            hero.FlashlightAngle = 0f;
        if (regime == FlashlightRegime.Off)
            SwitchOnOff(false);
    }

    public void SwitchOnOff(bool on)
    {
        if (beam != null)
            beam.enabled = on;
    }

    void Update()
    {
        var hero = character as Hero;
        if (regime == FlashlightRegime.Cursor && hero != null && hero.ShouldFollowMouse)
            hero.FlashlightAngle = hero.DeltaModelAngleToCursor;
    }
}
