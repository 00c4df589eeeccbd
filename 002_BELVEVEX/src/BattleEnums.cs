using System.Collections.Generic;

/// <summary>
/// Steps in one shooting turn, ending in a finished alive or dead state.
/// </summary>
public enum TankState {
    // List states that dictate behavior of the tank, rather than simply animation.

    Idle = 0,
    Waiting,
    BonusCharge,
    Reloading,   // ends automatically
	PreAiming,   // preaim state, does prep work for start of aiming
    AwaitShot, // automatic end after shot has countdown
    Aiming, 
	PreFiring,
    Firing,
    ShotFired,
    WaitingForReset, // Wait for the shot to finish being processed
    FinishedDead,
    FinishedAlive
}

/// <summary>
/// Difficulty values are explicit so stored numbers stay stable.
/// </summary>
public enum GameMode { 
	MODE_EASY = 0,
	MODE_NORMAL = 1,
	MODE_HARD = 2,
	MODE_INSANE = 3
};

/// <summary>
/// Values after C1 run on from 1, so C7 is 7; append new entries at the end.
/// </summary>
public enum BattleMechanicType
{
	Original=0,
	Mechanic_C1 =1,
	Mechanic_C2,
	Mechanic_C3,
	Mechanic_C4,
	Mechanic_C5,
	Mechanic_C6,
	Mechanic_C7
}
