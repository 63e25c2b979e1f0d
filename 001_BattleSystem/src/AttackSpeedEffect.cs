/*
 * Adds a configured amount to a role's base attack speed while the effect is active, and keeps the
 * role's attack behavior timeScale in step with it. SetData reads the bonus, the stacking flag and
 * the layer cap from the AttackSpeedEffectConfig in args[0]. OnStart applies the bonus, OnEnd
 * takes it back off, and OnCover passes the layer count and the summed bonus on to the effect that
 * replaces this one.
 */
using System.Runtime.CompilerServices;

namespace BattleSystem
{
	public class AttackSpeedEffect : BattleEffect
	{
		private double speedAdd;
		private int maxLayers;
		private int currentLayers = 1;
		public bool isStackable ;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetData (params object[] args)
		{
			base.SetData(args);
			var config= (AttackSpeedEffectConfig)args[0];
			speedAdd = config.addPer;
			isStackable = config.IsStackable;
			maxLayers = config.maxLayers;
		}

		/// <summary>
		/// Raises the start event.
		/// </summary>
		/// <param name="target">Target.</param>
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public override void OnStart(BattleRole target)
		{
			base.OnStart(target);
			target.Data.AddBaseProperty(ERoleProperty.AttackSpeed,speedAdd);
			resetAttackSpeed(target);
			// With realDuration 0 the effect is flagged for dispersal, and OnEnd then leaves the
			// added speed in place.
			if(realDuration==0)
			{
				isDisperse = true ;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)] 
		private void resetAttackSpeed(BattleRole target){
			
			// timeScale becomes ReallyAttackSpeed divided by AttackSpeed; a role with no attack
			// behavior is skipped.
			if(target.behaviors.ContainsKey(EBehaviorType.Attack) 
			   && target.behaviors[EBehaviorType.Attack]!=null){
				((BattleBehavior)target.behaviors[EBehaviorType.Attack]).timeScale =  target.Data[ERoleProperty.ReallyAttackSpeed] / target.Data[ERoleProperty.AttackSpeed];
			}
		}

		/// <summary>
		/// Raises the end event.
		/// </summary>
		/// <param name="target">Target.</param>
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public override void OnEnd(BattleRole target)
		{
			base.OnEnd(target);
			if(realDuration!=0)
			{
				target.Data.AddBaseProperty(ERoleProperty.AttackSpeed,-speedAdd);
				resetAttackSpeed(target);
			}
		}

		/// <summary>
		/// Raises the cover event.
		/// </summary>
		/// <param name="incomingEffect">Incoming effect.</param>
		/// <returns><c>true</c>, if cover was ond, <c>false</c> otherwise.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public override bool OnCover(Effect incomingEffect)
		{
			var incoming = (AttackSpeedEffect)incomingEffect;
			if(isStackable)
			{
				incoming.currentLayers = currentLayers ;
				// Example with a cap of 3 and 0.1 per layer: successive covers go to 2 layers at
				// 0.2, then 3 layers at 0.3, then stay at 3 layers and 0.3. A cap of 0 never adds
				// layers.
				if(maxLayers !=0 && currentLayers < maxLayers){
					incoming.currentLayers ++;
					incoming.speedAdd += speedAdd ;
				}else{
					incoming.speedAdd = speedAdd;
				}
			}
			return true;
		}
	}
}
