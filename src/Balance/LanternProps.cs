namespace Balance
{
    /// <summary>
    /// A lantern along lanes and zone borders; its meshes are never merged.
    /// </summary>
    public class LanternProps : CommonProps
    {
    }
}
