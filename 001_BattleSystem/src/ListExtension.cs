using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore.Misc;
using HonorCore.Set;
using UnityEngine;
using System.Collections;

namespace BattleSystem
{
	public static class ListExtension
	{
		/// <summary>
		/// Removes all.
		/// </summary>
		/// <returns>The number of items removed from the list.</returns>
		/// <param name="list">List.</param>
		/// <param name="match">Match.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public static int RemoveAll<T> (this LinkedList<T> list, CallbackBool<T,BattleRole> match, BattleRole role){
			
			var linkNode = list.First ;
			var count = 0 ;
			while (linkNode!=null){
				// Next is read before any removal so the walk can continue after the current node
				// is taken out.
				var nextNode = linkNode.Next ;
				if (match(linkNode.Value,role)){
					list.Remove(linkNode) ;
					count++ ;
				}
				linkNode = nextNode ;
			}
			return count ;
		}

		/// <summary>
		/// Removes all at fast.
		/// </summary>
		/// <returns>The number of items removed from the list.</returns>
		/// <param name="array">Array.</param>
		/// <param name="match">Match.</param>
		/// <param name="role">Role.</param>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public static int RemoveAllAtFast<T> (this ArrayList<T> array, CallbackBool<T,BattleRole> match, BattleRole role){
			
			var count = 0 ;
			
			// Walking from the end keeps unvisited indices in place when a removal moves the last
			// item into the freed slot.
			for (var i = array.Size-1; i >-1; i--){
				
				if (match(array[i],role)){
					// Removal is by value, so a duplicate earlier in the list may be the one
					// removed while this slot stays.
					array.RemoveAtFast(array[i]) ;
					count++ ;
				}
			}
			
			return count ;
		}
	}
}
