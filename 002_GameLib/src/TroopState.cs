/*
 * Troop states with implicit values 0 to 3, following declaration order.
 */
using UnityEngine;

namespace GameLib
{
	public enum TroopState
	{
		Move,
		MoveTo,
		Alpha,
		Attack,
	}
}
