/*
 * Base for prop interfaces that compare a code the player enters with a password. Password asks
 * the subclass to generate the value on first read and caches it in rightPassword. An empty result
 * is logged as an error and generated again on the next read. Enabling the component logs the
 * password. Ctor supplies the prop that CurrentZone and the subclass rely on.
 */
using System.Linq;
using Balance;
using FullInspector;
using UnityEngine;

public abstract class PropsInterfaceUI : BaseBehavior
{
    [SerializeField] protected Task successCompletion;
    [SerializeField] protected Task failureCompletion;

    protected IProps props;

    [SerializeField] protected string rightPassword = string.Empty;
    [SerializeField] protected string pressedPassword = string.Empty;
    public abstract void OnButtonPressed(int number, CharacterEntity hero = null);
    
    public ZoneEntity CurrentZone
    {
        get
        {
            // Single throws unless exactly one zone contains the prop.
            return this.props != null ? R.game.world.ZoneEntities.Single(zone => zone.AllProps.Contains(this.props.BaseEntity)) : null;
        }
    }

    public string Password
    {
        get
        {
            if (string.IsNullOrEmpty(this.rightPassword))
            {
                this.rightPassword = this.GeneratePassword();
                if (string.IsNullOrEmpty(this.rightPassword))
                {
                    LogModule<LogModuleConfigs.Global>.e("Impossible to generate password for {0}!", name);
                }
            }
            return this.rightPassword;
        }
    }

    protected abstract string GeneratePassword();

    public void Ctor(IProps props)
    {
        this.props = props;
    }
    
    private void OnEnable()
    {
        LogModule<LogModuleConfigs.Global>.i("Password \"{0}\" generated for {1}.", this.Password, name);
    }
}
