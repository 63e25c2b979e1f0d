/*
 * Spreads out overlapping HP bars that are children of this object so they don't stack on screen.
 * ChangeHpUiPosition reads each child's BattleRolePropUpdateUI and sorts the bars by vertical
 * position. Starting from the middle bar, it pushes each neighbour away by offset_Y whenever it
 * overlaps the bar before it. SetOffset must set the overlap box first.
 */
using HonorFore.App;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GameLib
{
    class HpUIManager : MonoSwitch
    {
        private float offset_X;
        private float offset_Y;
        List<BattleRolePropUpdateUI> iList = new List<BattleRolePropUpdateUI>();
        public void SetOffset(float x, float y)
        {
            offset_X = x;
            offset_Y = y;
        }

        public void ChangeHpUiPosition()
        {
            int count = transform.childCount;
            if (count == 0)
                return;

            iList.Clear();
            for (int i = 0; i < count; i++)
            {
                iList.Add(transform.GetChild(i).GetComponent<BattleRolePropUpdateUI>());
                iList[i].willTo = iList[i].GetAnchoredPosition();
            }

            iList.Sort((l, r) =>
            {
                var step = l.willTo.y - r.willTo.y;
                return step > 0 ? 1 : step < 0 ? -1 : 0;
            });
            // The middle bar keeps its place. For 5 bars that is index 2, and the loops below walk
            // up to index 4 and down to index 0, each comparing against the neighbour that was
            // already adjusted.
            int middle = count / 2;
            iList[middle].ChangePosition();
            for (int i = middle; i < count - 1; i++)
            {
                BattleRolePropUpdateUI mainPosition = iList[i];
                BattleRolePropUpdateUI toPosition = iList[i + 1];
                if (CheckCollision(mainPosition.willTo, toPosition.willTo))
                {
                    // For example, with offsets 100 and 40, a bar at y 0 and the next at y 10, 20
                    // apart in x, overlap, so the next bar moves to y 40.
                    toPosition.willTo = new Vector2(toPosition.willTo.x, mainPosition.willTo.y + offset_Y);
                }
                toPosition.ChangePosition();

            }
            for (int i = middle; i > 0; i--)
            {
                BattleRolePropUpdateUI mainPosition = iList[i];
                BattleRolePropUpdateUI toPosition = iList[i - 1];

                if (CheckCollision(mainPosition.willTo, toPosition.willTo))
                {
                    toPosition.willTo = new Vector2(toPosition.willTo.x, mainPosition.willTo.y - offset_Y);
                }
                toPosition.ChangePosition();

            }
        }

        /// <summary>
        /// 碰撞检测
        /// </summary>
        /// <param name="mainPos"></param>
        /// <param name="toPos"></param>
        /// <returns></returns>
        private bool CheckCollision(Vector2 mainPos, Vector2 toPos)
        {
            // Counts as overlap only when both gaps are strictly smaller than the offsets; a gap
            // exactly equal to an offset leaves the bars where they are.
            return Math.Abs(mainPos.x - toPos.x) < offset_X && Math.Abs(mainPos.y - toPos.y) < offset_Y;
        }
    }
}
