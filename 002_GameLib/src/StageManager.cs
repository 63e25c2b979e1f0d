/*
 * Turns a set of GUI stack node changes into opened and closed stages and runs the switch in a
 * fixed order. OpenStage applies each node's switch type to close parent nodes, then splits the
 * nodes into open and close lists. It updates a stack of scene types, initialises the stages,
 * opens them one by one, closes the rest one by one, and only then announces the switch. Stages
 * are built lazily per component name from StageConfig entries and cached in stageDic. A separate
 * list holds one-shot callbacks run when loading completes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using HonorFore.GUI;
using HonorFore.App;
using HonorCore.Config;
using HonorCore;
using HonorCore.Set;
using HonorCore.Misc;
using HonorFore.Asset;

namespace GameLib
{
    public class StageManager
    {
        /// <summary>
        /// Set to each stage as it starts opening, so after a switch it holds the last opened
        /// stage; it stays unchanged when nothing opens.
        /// </summary>
        public GameStage currentStage;

        /// <summary>
        /// Cache keyed by GUI component name, filled by GetStage and emptied by Dispose.
        /// </summary>
        public Dictionary<string, GameStage> stageDic = new Dictionary<string, GameStage>();
        List<GameStage> _openStageList = new List<GameStage>();
        List<GameStage> _closeStageList = new List<GameStage>();
        /// <summary>
        /// Used as a stack of scene types: the last element is the current scene.
        /// </summary>
        List<SceneType> _sceneList = new List<SceneType>();
        /// <summary>
        /// One-shot callbacks run by OnReceiveLoadingComplete.
        /// </summary>
        List<CallBack> _loadingCallBack = new List<CallBack>();

        public static StageManager CreateInstance()
        {
            return new StageManager();
        }

        public static string GetSceneStageName(SceneType type)
        {
            // Only MainGame, MapView and Battle have a page; any other type gives an empty string.
            switch (type)
            {
                case SceneType.MainGame:
                    return Def.eWindowType.TS_MainPage.ToString();
                case SceneType.MapView:
                    return Def.eWindowType.MapViewPage.ToString();
                case SceneType.Battle:
                    return Def.eWindowType.TS_BattlePage.ToString();
            }
            return "";
        }

        public static Def.eWindowType GetSceneStageWindowType(SceneType type)
        {
            switch (type)
            {
                case SceneType.MainGame:
                    return Def.eWindowType.TS_MainPage;
                case SceneType.MapView:
                    return Def.eWindowType.MapViewPage;
                case SceneType.Battle:
                    return Def.eWindowType.TS_BattlePage;
            }
            // Types without a page fall back to TS_MainPage.
            return Def.eWindowType.TS_MainPage;
        }

        public SceneType CurSceneType
        {
            get
            {
                if (_sceneList.Count > 0)
                {
                    return _sceneList[_sceneList.Count - 1];
                }
                return SceneType.None;
            }
        }

        /// <summary>
        /// 上个场景类型
        /// </summary>
        public SceneType PreSceneType
        {
            get
            {
                // Needs at least two scenes on the stack; otherwise None.
                if (_sceneList.Count > 1)
                {
                    return _sceneList[_sceneList.Count - 2];
                }
                return SceneType.None;
            }
        }

        /// <summary>
        /// 设置缓冲界面关闭后的回调
        /// </summary>
        /// <param name="back"></param>
        public void SetLoadingCompleteEvent(CallBack back)
        {
            // Null callbacks are ignored.
            if (back != null)
            {
                _loadingCallBack.Add(back);
            }
        }

        public void OnReceiveLoadingComplete(params object[] arg)
        {
            // Count is read on every pass, so a callback added while this loop runs also runs. The
            // list is then cleared, so each callback runs at most once.
            for (int i = 0; i < _loadingCallBack.Count; i++)
            {
                if (_loadingCallBack[i] != null)
                {
                    _loadingCallBack[i].Invoke();
                    _loadingCallBack[i] = null;
                }
            }
            _loadingCallBack.Clear();
        }

        public GameStage GetStage(GUIStackComponent component)
        {
            if (!stageDic.ContainsKey(component.Name))
            {
                StageConfig cfg = GetStageConfigByName(component.Name);
                GameStage stage = null;
                // A component without a config still gets a plain GameStage with a null config. It
                // is cached, so the error is logged only once per name.
                if (cfg == null)
                {
                    Log.Error(GetType().Name, "GetStage", "cfg is null name=" + component.Name);
                    stage = new GameStage(null, component);
                    stageDic.Add(component.Name, stage);
                    return stage;
                }
                // StageClass must resolve through Type.GetType and have a constructor taking
                // (StageConfig, GUIStackComponent). An unresolved name makes CreateInstance throw.
                Type t = Type.GetType(cfg.StageClass);
                stage = (GameStage)Activator.CreateInstance(t, new object[] { cfg, component });
                stageDic.Add(component.Name, stage);
            }
            return stageDic[component.Name];
        }

        /// <summary>
        /// 根据不同的状态开关界面
        /// </summary>
        /// <param name="treeNodeChangeDir"></param>
        public void OpenStage(DictionaryExpand<GUIStackComponent, bool> treeNodeChangeDir, ELoadType loadType = ELoadType.Async)
        {
            // An empty change set does nothing: no scene update, no event.
            if (treeNodeChangeDir.Count == 0)
            {
                return;
            }

            _openStageList.Clear();
            _closeStageList.Clear();

            // Walks consecutive pairs of entries, letting the later one's switch type close
            // earlier ones. For A, B, C all opening: if C is CloseParent, B becomes false; if C is
            // CloseAllParent, A and B both become false.
            for (int i = 0; i < treeNodeChangeDir.Keys.Size - 1; i++)
            {
                GameStage nextStage = GetStage(treeNodeChangeDir.Keys[i + 1]);
                if (nextStage.switchType == EUiSwitchType.CloseAllParent)
                {
                    //根往上的都关
                    for (int j = 0; j < i + 1; j++)
                    {
                        treeNodeChangeDir.Values[j] = false;
                    }
                }
                else if (nextStage.switchType == EUiSwitchType.CloseParent)
                {
                    //下一级开了，上一级要关闭
                    if (treeNodeChangeDir.Values[i + 1])
                    {
                        treeNodeChangeDir.Values[i] = false;
                    }
                }
            }

            // Splits entries by their final flag, keeping their order within each list.
            treeNodeChangeDir.Foreach((key, info) =>
            {
                GameStage stage = GetStage(key);
                if (info)
                {
                    _openStageList.Add(stage);
                }
                else
                {
                    _closeStageList.Add(stage);
                }
                return true;
            });

            // The scene stack is updated before any stage opens.
            _UpdateSceneType();

            _OnSwitchStage(loadType);
        }

        /// <summary>
        /// 根据开关界面的顺时更新场景
        /// </summary>
        private void _UpdateSceneType()
        {
            for (int i = 0; i < _openStageList.Count; i++)
            {
                var cfg = GetStageConfigByName(_openStageList[i].guiStackComponent.Name);
                // Every opened component needs a StageConfig here, because cfg is read without a
                // null check.
                SceneType type = (SceneType)cfg.SceneType;
                if (type != SceneType.None)
                {
                    if (_sceneList.Contains(type))
                    {
                        // Reopening a scene already on the stack drops everything above it: with
                        // [MainGame, MapView, Battle], opening a MapView stage leaves [MainGame,
                        // MapView].
                        int index = _sceneList.IndexOf(type) + 1;
                        _sceneList.RemoveRange(index, _sceneList.Count - index);
                    }
                    else
                    {
                        _sceneList.Add(type);
                    }
                }
            }
        }

        /// <summary>
        /// 清空场景，只保留当前界面的场景
        /// </summary>
        /// <param name="stack"></param>
        public void ResetSceneList(GUIStackComponent stack)
        {
            // Rebuilds the stack with only the given component's scene, or leaves it empty when
            // that scene type is None.
            _sceneList.Clear();
            var cfg = GetStageConfigByName(stack.Name);
            SceneType type = (SceneType)cfg.SceneType;

            if (type != SceneType.None)
            {
                _sceneList.Add(type);
            }

        }

        private void _OnSwitchStage(ELoadType loadType)
        {
            // Every stage to be opened is initialised before the first one opens.
            _InitStage();
            _OpenStage(0, () =>
            {
                // Runs only after all opens and then all closes have called back.
                AppMain.Instance.GlobalEvent.DispatchEvent(eNameUI.SwitchStage);
                SGGame.Instance.OnStageSwitchFinish();

            }, loadType);
        }

        /// <summary>
        /// 全局初始化
        /// </summary>
        private void _InitStage()
        {
            for (int i = 0; i < _openStageList.Count; i++)
            {
                if (!_openStageList[i].IsInitFinish)
                {
                    _openStageList[i].Init();
                }
            }
        }

        /// <summary>
        /// Recursion advances only from the OpenUI callback, so a stage that never calls back
        /// stalls the whole switch. An empty list goes straight to the closes.
        /// </summary>
        private void _OpenStage(int index, CallBack callBack, ELoadType loadType)
        {
            if (_openStageList.Count == 0)
            {
                _CloseStage(0, callBack);
                return;
            }
            // Opens run strictly one after another, and closes start only after the last open has
            // called back.
            currentStage = _openStageList[index];
            _openStageList[index].OpenUI(() =>
            {
                index++;
                if (index < _openStageList.Count)
                {
                    _OpenStage(index, callBack, loadType);
                }
                else
                {
                    _CloseStage(0, callBack);
                }
            }, loadType);
        }

        /// <summary>
        /// 关闭不显示的界面
        /// </summary>
        /// <param name="index"></param>
        /// <param name="callBack"></param>
        private void _CloseStage(int index, CallBack callBack)
        {
            // With nothing to close, the completion callback runs at once.
            if (_closeStageList.Count == 0)
            {
                if (callBack != null)
                {
                    callBack();
                }
                return;
            }
            // Each close waits for the previous stage's OnLeaveStage callback.
            _closeStageList[index].OnLeaveStage(() =>
            {
                index++;
                if (index < _closeStageList.Count)
                {
                    _CloseStage(index, callBack);
                }
                else
                {
                    if (callBack != null)
                    {
                        callBack();
                    }
                }
            });
        }

        public StageConfig GetStageConfigByName(string ComponentName)
        {
            // Linear scan over every StageConfig, matching on ParentComponent; the first match
            // wins and no match gives null.
            var sids = ConfigManager.Instance.GetConfigSidDic<StageConfig>();
            for (int i = 0; i < sids.Length; i++)
            {
                var config = ConfigManager.Instance.GetConfigFromDic<StageConfig>(sids[i]);
                if (config.ParentComponent == ComponentName)
                {
                    return config;
                }
            }
            return null;
        }

        public void Dispose()
        {
            // Leaves the scene stack, pending loading callbacks and currentStage as they are.
            stageDic.Clear();
            _openStageList.Clear();
            _closeStageList.Clear();
        }
    }
}
