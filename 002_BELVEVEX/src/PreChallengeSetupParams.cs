/*
 * Carries the setup values for PreChallengeScreen, where Mode decides which properties are read.
 * Initial uses EnemyPlayer and Enemies; Response uses ActiveChallenge, RemoteTank, RemoteTankTPI,
 * RemotePlayerScore and Enemies.
 */
using MobileGameServices.DtoModels;

public class PreChallengeSetupParams : IScreenSetupParams
{
	public enum PreChallengeMode
	{
		Initial,
		Response,
		Tutorial
	}

	public ChallengeDTO ActiveChallenge
	{
		get;
		set;
	}

	public LimitedUserDTO EnemyPlayer
	{
		get;
		set;
	}

	public EnemyTank[] Enemies
	{
		get;
		set;
	}

	public PlayerTank RemoteTank
	{
		get;
		set;
	}

	public int RemoteTankTPI
	{
		get;
		set;
	}

	public long RemotePlayerScore
	{
		get;
		set;
	}

	public PreChallengeMode Mode
	{
		get;
		set;
	}
}
