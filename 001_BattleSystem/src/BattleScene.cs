/*
 * Keeps the battle's roles in a table keyed by numeric id and runs their per-frame updates.
 * AddObject and RemoveObject only queue their changes. Update applies the queued changes first:
 * removals, then additions, then an update of every enabled role. Until Update has run,
 * GetSceneObject cannot find a newly added role.
 */
using HonorCore.Enent;
using HonorCore.Set;

using System;
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 战斗场景
    /// </summary>
    public class BattleScene : EventListeners
    {
        #region 字段

        /// <summary>
        /// Last id handed out; it starts at 0, so the first GenerateUUID call returns 1 and 0 is
        /// never issued.
        /// </summary>
        private ulong _uuidCurrent;

        private readonly DictionaryExpand<UInt64, BattleRole> _sceneObjects;

        /// <summary>
        /// 等待加入列表
        /// </summary>
        private readonly Queue<BattleRole> _addQueue;

        /// <summary>
        /// 等待移除列表
        /// </summary>
        private readonly Queue<UInt64> _removeQueue;

        #endregion

        public BattleScene()
        {
            _sceneObjects = new DictionaryExpand<UInt64, BattleRole>();
            _addQueue = new Queue<BattleRole>();
            _removeQueue = new Queue<UInt64>();
        }

        #region 方法

        /// <summary>
        /// 加入对象
        /// </summary>
        /// <param name="obj"></param>
        public void AddObject(BattleRole obj)
        {
            // A role that already has both a scene and a nonzero id keeps them, so re-adding a
            // removed role preserves its id.
            if (obj.Scene == null || obj.UUID == 0)
            {
                obj.Scene = this;

                obj.UUID = GenerateUUID();
            }

            _addQueue.Enqueue(obj);
        }

        public void Update()
        {
            #region 移除对象

            // Removals drain before additions, so a role both removed and added in the same frame
            // ends up in the table.
            while (_removeQueue.Count != 0)
            {
                _sceneObjects.Remove(_removeQueue.Dequeue());
            }

            #endregion

            #region 添加对象

            while (_addQueue.Count != 0)
            {
                BattleRole obj = _addQueue.Dequeue();

                // Indexer assignment overwrites any entry with the same id instead of throwing.
                _sceneObjects[obj.UUID] = obj;
            }

            #endregion

            #region 执行更新

            _sceneObjects.Foreach((key, value) =>
            {
                if (value.Enable == true)
                    value.Update();

                return true;
            });

            #endregion
        }

        /// <summary>
        /// 更新uuid
        /// </summary>
        /// <returns></returns>
        public UInt64 GenerateUUID()
        {
            return ++_uuidCurrent;
        }

        /// <summary>
        /// 获取场景对象
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public BattleRole GetSceneObject(UInt64 id)
        {
            // Returns null for absent ids, including roles still waiting in the add queue.
            if (!_sceneObjects.ContainsKey(id))
            {
                return null;
            }

            return _sceneObjects[id];
        }

        /// <summary>
        /// 移除对象
        /// </summary>
        /// <param name="obj"></param>
        public void RemoveObject(BattleRole obj)
        {
            _removeQueue.Enqueue(obj.UUID);
        }

        #endregion
    }
}
