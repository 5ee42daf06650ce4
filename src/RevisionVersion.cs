/// <summary>
/// Balance object holding the SVN and Git revision strings that DistrustReleaseLog writes at
/// startup.
/// </summary>
public class RevisionVersion : Balance.BalanceObject<RevisionVersion>
{
	public string svnRevision;

	public string gitRevision;
}
