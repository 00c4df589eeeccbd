/*
 * Declares the battle view-state contract and the delegate signatures for battle state changes,
 * shots, hits and battle start.
 */
using UnityEngine;

namespace Battle {
	public interface iViewState {
		BattleConstants.ViewState State {
			get;
			set;
		}
	}

	public delegate void OnStateChange( BattleConstants.BattleState nextState );
	public delegate void OnTankFiredHandler( BattleConstants.ShotDetails details );
	public delegate void OnTankHitHandler( TankHit details );

	public delegate void OnBattleInit( BattleSettings battleSettings, Tank playerSettings );
}
