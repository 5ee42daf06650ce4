
/// <summary>
/// Static access to the session and tutorial singletons. Both return null while Enabled is false,
/// and the static constructor turns Enabled on.
/// </summary>
public static class R {
	static R()
	{
		Enabled = true;
	}

    public static bool Enabled { get; set; }
    public static uint Seed { get; set; }

    public static GameSessionControllersAggregator game
    {
        get { return Enabled ? SingletonComponent<GameSessionControllersAggregator>.Instance : null; }
    }

	public static TutorialController tutorialController {
		get { return Enabled ? SingletonComponent<TutorialController>.Instance : null; }
	}
}
