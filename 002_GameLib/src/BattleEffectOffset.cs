/*
 * Spreads repeated copies of the same configured effect apart in position, rotation and scale.
 * AddOffset and RemoveOffset move a shared counter up and down. DisposeOffset shifts a transform
 * by its config step times that counter and records the result. RemoveOffset then steps every
 * recorded transform back by one config step with a short tween. Each entry point creates the
 * lists lazily, so the methods can be called in any order.
 */
using HonorFore.Asset;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

namespace GameLib
{
    public class BattleEffectOffset
    {
        /// <summary>
        /// Count of offsets currently added for paths that have a config; DisposeOffset multiplies
        /// the config step by it.
        /// </summary>
        private int _offsetCountDic;
        /// <summary>
        /// _pathList, _effectList and _effectTransList are parallel: index i holds a path, its
        /// transform, and that transform's target position, euler angles and scale.
        /// </summary>
        private List<string> _pathList;
        private List<Transform> _effectList;
        private List<Vector3[]> _effectTransList;

        private void _initDic()
        {
            _offsetCountDic = 0;
            _effectList = new List<Transform>();
            _pathList = new List<string>();
            _effectTransList = new List<Vector3[]>();
        }
        
        public void AddOffset(string path)
        {
            if (!EffectOffsetConfig.CheckConfig(path))
            {
                return;
            }
            if (_effectList == null)
            {
                _initDic();
            }            
            _offsetCountDic++;
        }
        ///位置，旋转，缩放偏移
        public void DisposeOffset(string path, Transform t)
        {
            if (_effectList == null)
            {
                _initDic();
            }
            EffectOffsetConfig config = EffectOffsetConfig.GetConfig(path);
            if (config == null)
            {
                return;
            }
            // The shift is the config step times the current count. For example, with a count of 2
            // and XPosOffset 0.5 the effect moves 1.0 along x; rotation and scale grow the same
            // way.
            t.position = t.position + new Vector3(config.XPosOffset, config.YPosOffset, config.ZPosOffset) * _offsetCountDic;
            t.eulerAngles = t.eulerAngles + new Vector3(config.XEulerAngleOffset, config.YEulerAngleOffset, config.ZEulerAngleOffset) * _offsetCountDic;
            t.localScale = t.localScale + new Vector3(config.XScaleOffset,config.YScaleOffset,config.ZScaleOffset) * _offsetCountDic;

            _pathList.Add(path);
            _effectList.Add(t);
            // The stored pose is the target for later RemoveOffset tweens, not a live copy of the
            // transform.
            _effectTransList.Add(new Vector3[]{t.position,t.eulerAngles,t.localScale});
        }

        public void RemoveOffset(string path)
        {
            if (!EffectOffsetConfig.CheckConfig(path))
            {
                return;
            }
            if (_effectList == null)
            {
                _initDic();
            }
            _offsetCountDic --;

            for (int i = 0; i < _effectList.Count; i++)
            {
                var t = _effectList[i];
                if (t != null)
                {
                    EffectOffsetConfig config = EffectOffsetConfig.GetConfig(_pathList[i]);
                    if (config != null)
                    {
                        // Each removal lowers every recorded pose by exactly one config step,
                        // whatever count the pose was placed with.
                        _effectTransList[i][0] = _effectTransList[i][0] - new Vector3(config.XPosOffset, config.YPosOffset, config.ZPosOffset);
                        _effectTransList[i][1] = _effectTransList[i][1] - new Vector3(config.XEulerAngleOffset, config.YEulerAngleOffset, config.ZEulerAngleOffset);
                        _effectTransList[i][2] = _effectTransList[i][2] - new Vector3(config.XScaleOffset, config.YScaleOffset, config.ZScaleOffset);
                        /// 让动画效果缓动变化 
                        t.DOMove(_effectTransList[i][0], 0.2f);
                        t.DORotate(_effectTransList[i][1], 0.2f);
                        t.DOScale(_effectTransList[i][2], 0.2f);
                    }
                }
                else
                {
                    // Transforms that compare as null (destroyed objects) are dropped from all
                    // three lists together to keep the indices aligned. Stepping i back keeps the
                    // element that shifts into slot i from being skipped.
                    _effectList.RemoveAt(i);
                    _pathList.RemoveAt(i);
                    _effectTransList.RemoveAt(i);
                    i = i - 1;
                }             

            }
        }
        public BattleEffectOffset()
        {
        }


    }
}
