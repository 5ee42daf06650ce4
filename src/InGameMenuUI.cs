/// <summary>
/// The pause menu, made once and then shown and hidden; closing it hides it.
/// </summary>
public class InGameMenuUI : ControlModal
{
    /// <summary>
    /// Shows or hides the menu; false when it already was in that state.
    /// </summary>
    public bool EnableWindow(bool show)
    {
        if (gameObject.activeSelf == show)
        {
            return false;
        }
        gameObject.SetActive(show);
        return true;
    }

    protected override void DoClose()
    {
        EnableWindow(false);
    }
}
