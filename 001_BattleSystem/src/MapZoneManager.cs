using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore.Misc;
using HonorCore.Set;

namespace BattleSystem
{
	public class MapZoneManager
	{
		private ArrayList<BattleRole>[][] _zones;
		private float _unitWidth ;
		private float _unitHeight ;
		private ArrayList<BattleRole> tempList ;


		/// <summary>
		/// A grid over a map of width by height, in cells of unitWidth by unitHeight. The map's
		/// lower left corner is at (-100, -100) (see RoleObject.mZonePosition).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MapZoneManager(float width, float height, float unitWidth, float unitHeight)
		{
			_unitWidth = unitWidth;
			_unitHeight = unitHeight;
			int columns = (int)Math.Ceiling(width / unitWidth);
			int rows = (int)Math.Ceiling(height / unitHeight);
			_zones = new ArrayList<BattleRole>[columns][];
			for (int i = 0; i < columns; i++)
			{
				_zones[i] = new ArrayList<BattleRole>[rows];
				for (int j = 0; j < rows; j++)
				{
					_zones[i][j] = new ArrayList<BattleRole>();
				}
			}
			tempList = new ArrayList<BattleRole>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public  ArrayList<BattleRole> SelectRound(BattleRole role,int round){
			
			if (_zones==null)
				return null ;
			
			// Positions are divided by cell size to get cell indices, e.g. x 25 with width 10
			// gives column 2.5.
			double speci = role.mZonePosition.x ;
			double speco = role.mZonePosition.y ;
			
			speci/=_unitWidth ;
			speco/=_unitHeight;
			
			// With round 1 that column spans cells 1 to 3; the casts truncate toward zero, so
			// slightly negative bounds become 0.
			var mini = (int)(speci - round);
			var maxi = (int)(speci + round);
			var mino = (int)(speco - round);
			var maxo = (int)(speco + round);
			
			// Only the low edge past the grid returns null; a high edge is clamped to the last
			// cell.
			if (mini>=_zones.Length)return null ;
			if (maxi>=_zones.Length)maxi=_zones.Length-1;
			if (mino>=_zones[0].Length)return null ;
			if (maxo>=_zones[0].Length)maxo=_zones[0].Length-1;
			if (mini<0)mini=0;
			if (mino<0)mino=0;
			
			// The same list is returned on every call, so a caller must finish with it before the
			// next query.
			tempList.Clear();
			for (var i = mini; i <=maxi; i++)
			{
				for (var j = mino; j <=maxo; j++){
					tempList.AddRange(_zones[i][j]);
				}
			}
			return tempList ;
		}

		/// <summary>
		/// 单节点改变坐标，更新节点
		/// </summary>
		/// <param name="role">Role.</param>
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void Update(BattleRole role){
			
			var p = (int)(role.mZonePosition.x/_unitWidth) ;
			var q = (int)(role.mZonePosition.y/_unitHeight);
			
			// A role that moves off the grid keeps its old cell rather than being removed.
			if (p<0)return;
			if (p>=_zones.Length) return;
			if (q<0)return;
			if (q>=_zones[0].Length)return;

			var zoneX = role.mZoneX ;
			var zoneY = role.mZoneY ;
			
			// Nothing is done while the role stays in its recorded cell.
			if (p==zoneX && q ==zoneY)return ;
			
			// This relies on mZoneX and mZoneY naming the cell the role is actually in.
			_zones[zoneX][zoneY].RemoveAtFast(role);
			_zones[p][q].Add(role);
			
			role.mZoneX = p;
			role.mZoneY = q ;
		}

		/// <summary>
		/// Add the specified nodes.
		/// </summary>
		/// <param name="nodes">Nodes.</param>
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void Add_(BattleRole[] nodes)
		{
			if (_zones==null)
				return;
			int p,q;
			ArrayList<BattleRole> temp, lockList = null;
			for (int i = 0; i < nodes.Length; i++)
			{
			    if (nodes[i] == null) continue;
				p = (int)(nodes[i].mZonePosition.x / _unitWidth);
			    if (p < 0) continue;
			    if (p >= _zones.Length) continue;

			    q = (int)(nodes[i].mZonePosition.y / _unitHeight);
			    if (q < 0) continue;
			    if (q >= _zones[0].Length) continue;

			    // Each cell is locked on its own, so adds to different cells do not wait on each
			    // other.
			    temp = _zones[p][q];
			    lockList = temp;
			    lock (lockList)
			    {
                    temp.Add(nodes[i]);
                    nodes[i].mZoneX = p;
                    nodes[i].mZoneY = q;
                }
            }
			
		}

		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void Add_(BattleRole node){
			if (_zones==null)
				return;

			int p = (int)(node.mZonePosition.x/_unitWidth);
			if (p<0)return;
			if (p>=_zones.Length)return;

			int q = (int)(node.mZonePosition.y/_unitHeight);
			if (q<0)return;
			if (q>=_zones[0].Length)return;

			var temp = _zones[p][q];
			var lockList = temp;
			lock (lockList){
				temp.Add(node);
				node.mZoneX = p;
				node.mZoneY = q;
			}
		}




		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void Remove_(BattleRole node){


			if(node == null)
				return ;
			if (_zones==null)
				return;
			
			// The cell is found from mZoneX and mZoneY, the cell the role was last placed in.
			var p = node.mZoneX;
			if (p<0)return;
			if (p>=_zones.Length)return ;
			
			var q = node.mZoneY;
			if (q<0)return;
			if (q>=_zones[0].Length)return;
			
			var temp = _zones[p][q];
			var lockList = temp;
			lock (lockList){
				temp.RemoveAtFast(node);
				// After removal the recorded cell reads as 0,0, the same as a role really in the
				// first cell.
				node.mZoneX = 0;
				node.mZoneY = 0;
			}
		}
		
		
	}
}
