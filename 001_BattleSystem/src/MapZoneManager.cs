/*
 * Sorts roles into a uniform grid of cells so nearby roles can be found without scanning every
 * role. Add_ places a role in the cell that holds its mZonePosition and records that cell in
 * mZoneX and mZoneY. Update moves the role when its position enters another cell, and Remove_
 * takes it out using the recorded cell. SelectRound gathers all roles in a square block of cells
 * around a role into one reused list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using HonorCore.Misc;
using HonorCore.Set;

namespace BattleSystem
{
	public class MapZoneManager
	{
		/// <summary>
		/// Indexed [column][row]; every column has the same row count, so _zones[0].Length is the
		/// row count.
		/// </summary>
		private ArrayList<BattleRole>[][] _zones;
		private float _unitWidth ;
		private float _unitHeight ;
		/// <summary>
		/// Shared result buffer for SelectRound, cleared and refilled on each call.
		/// </summary>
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
			// Ceiling covers a partial last cell: for example, a width of 200 over a unitWidth of
			// 30 gives 7 columns.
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
			
			double cellX = role.mZonePosition.x ;
			double cellY = role.mZonePosition.y ;
			
			cellX/=_unitWidth ;
			cellY/=_unitHeight;
			
			// Example: position (95, 40) with 10-unit cells and round 2 gives cellX 9.5 and cellY
			// 4, so columns 7 to 11 and rows 2 to 6, which are then clamped to the grid.
			var minX = (int)(cellX - round);
			var maxX = (int)(cellX + round);
			var minY = (int)(cellY - round);
			var maxY = (int)(cellY + round);
			
			// A block lying wholly past the far edge returns null. A block lying wholly below zero
			// gives an empty list, because the minimum clamps to 0 while the maximum stays
			// negative.
			if (minX>=_zones.Length)return null ;
			if (maxX>=_zones.Length)maxX=_zones.Length-1;
			if (minY>=_zones[0].Length)return null ;
			if (maxY>=_zones[0].Length)maxY=_zones[0].Length-1;
			if (minX<0)minX=0;
			if (minY<0)minY=0;
			
			tempList.Clear();
			for (var i = minX; i <=maxX; i++)
			{
				for (var j = minY; j <=maxY; j++){
					tempList.AddRange(_zones[i][j]);
				}
			}
			// Callers get the shared list itself, so the next SelectRound call overwrites it.
			return tempList ;
		}

		/// <summary>
		/// 单节点改变坐标，更新节点
		/// </summary>
		/// <param name="role">Role.</param>
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void Update(BattleRole role){
			
			var cellX = (int)(role.mZonePosition.x/_unitWidth) ;
			var cellY = (int)(role.mZonePosition.y/_unitHeight);
			
			// A position outside the grid leaves the role in its old cell.
			if (cellX<0)return;
			if (cellX>=_zones.Length) return;
			if (cellY<0)return;
			if (cellY>=_zones[0].Length)return;

			var zoneX = role.mZoneX ;
			var zoneY = role.mZoneY ;
			
			if (cellX==zoneX && cellY ==zoneY)return ;
			
			// The old cell comes from mZoneX and mZoneY, so the role must already have been placed
			// by Add_.
			_zones[zoneX][zoneY].RemoveAtFast(role);
			_zones[cellX][cellY].Add(role);
			
			role.mZoneX = cellX;
			role.mZoneY = cellY ;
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
			int cellX,cellY;
			ArrayList<BattleRole> zone;
			for (int i = 0; i < nodes.Length; i++)
			{
			    if (nodes[i] == null) continue;
				cellX = (int)(nodes[i].mZonePosition.x / _unitWidth);
			    if (cellX < 0) continue;
			    if (cellX >= _zones.Length) continue;

			    cellY = (int)(nodes[i].mZonePosition.y / _unitHeight);
			    if (cellY < 0) continue;
			    if (cellY >= _zones[0].Length) continue;

			    zone = _zones[cellX][cellY];
			    lock (zone)
			    {
                    zone.Add(nodes[i]);
                    nodes[i].mZoneX = cellX;
                    nodes[i].mZoneY = cellY;
                }
            }
			
		}

		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void Add_(BattleRole node){
			if (_zones==null)
				return;

			int cellX = (int)(node.mZonePosition.x/_unitWidth);
			if (cellX<0)return;
			if (cellX>=_zones.Length)return;

			int cellY = (int)(node.mZonePosition.y/_unitHeight);
			if (cellY<0)return;
			if (cellY>=_zones[0].Length)return;

			var zone = _zones[cellX][cellY];
			lock (zone){
				zone.Add(node);
				node.mZoneX = cellX;
				node.mZoneY = cellY;
			}
		}




		[MethodImpl(MethodImplOptions.NoInlining)] 
		public void Remove_(BattleRole node){


			if(node == null)
				return ;
			if (_zones==null)
				return;
			
			// The cell is found from mZoneX and mZoneY, the cell the role was last placed in.
			var cellX = node.mZoneX;
			if (cellX<0)return;
			if (cellX>=_zones.Length)return ;
			
			var cellY = node.mZoneY;
			if (cellY<0)return;
			if (cellY>=_zones[0].Length)return;
			
			var zone = _zones[cellX][cellY];
			lock (zone){
				zone.RemoveAtFast(node);
				// After removal, the role's stored cell reads (0, 0).
				node.mZoneX = 0;
				node.mZoneY = 0;
			}
		}
		
		
	}
}
