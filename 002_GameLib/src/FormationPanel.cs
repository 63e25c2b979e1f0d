/*
 * Builds and maintains the grid of formation cards. Init clears the grid and starts loading one
 * FormationItem prefab per formation config, optionally filtered by a list of ids. Each card that
 * loads is keyed by formation id in formationItemDic and bound to the scene-root child at its
 * position in the filtered list. Once the load count reaches the config count, an AsyncCombiner
 * completion selects the starting card, subscribes to global queue and formation-update events,
 * and sets isInit. Clicking a card reports its id through the stored callback and moves the
 * selection, and the events refresh either one card or all of them.
 */
using System.Collections.Generic;
using System.Linq;
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.UI;
using HonorCore;
using HonorFore.App;
using HonorFore.Asset;
using UnityEngine.Events;
using Game;


namespace GameLib
{
    public class FormationPanel : MonoSwitch
    {
        public GridLayoutGroup grid;

        /// <summary>
        /// Fight-value animations of the cards, appended in load order rather than config order.
        /// </summary>
        public List<UITextAnimation> uiTextAnimationList = new List<UITextAnimation>();
        /// <summary>
        /// Cards keyed by formation id, which is also the key used for selection and refresh.
        /// </summary>
        private Dictionary<int, FormationItem> formationItemDic = new Dictionary<int, FormationItem>();

        public bool IsInit => isInit;
        private CallBack<int> m_CallBack;

        private bool isInit = false;
        private AsyncCombiner _asyncCombiner;


        /// <summary>
        /// currentIndex is a formation id used as a dictionary key, not a grid position, so it must
        /// be among the loaded ids.
        /// </summary>
        public void Init(CallBack<int> _callback,int currentIndex, Transform mItemParentRoot, Camera mSceneCamera, List<int> InitFormation = null)
        {
            m_CallBack = _callback;
            uiTextAnimationList.Clear();
            UIUtils.ClearChildren(grid.transform);

            // Runs only after every card has loaded, so the selection covers every card and events
            // are not handled before the dictionary is filled.
            var completeCall = new CallBack(() =>
            {
                SetAllBtnViewUnselected(formationItemDic);
                SetBtnViewSelected(currentIndex);
                InitEvent();
                isInit = true;
            });
            var asyncCombiner = new AsyncCombiner();
            asyncCombiner.AddCompletionCall(completeCall);
            InitFormationItem(mItemParentRoot,  mSceneCamera, InitFormation,asyncCombiner.CreateAsyncHandle());
        }
     
        private void InitFormationItem(Transform mItemParentRoot, Camera mSceneCamera, List<int> InitFormation , AsyncCombiner.AsyncHandle asyncHandle)
        {
            var configs = new List<FormationConfig>();
            ConfigManager.Instance.GetConfigDic(configs);

            // The first entry of the config list is dropped and never gets a card.
            configs.RemoveAt(0);

            if (InitFormation != null)
            {
                // Keeps only the configs whose id is in the list, while a null list keeps them
                // all.
                configs.RemoveAll(x => !InitFormation.Contains((int)x.id));
            }
                   
            // Destroys the cards from any earlier build, since their ids would clash with the new
            // ones when they are added.
            var items = formationItemDic.Values.ToList();
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                Destroy(item.gameObject);
            }
            formationItemDic.Clear();
            var allFormationCount = configs.Count;
            var loadFormationCount = 0;
            for (var i = 0; i < configs.Count; i++)
            {
                // The loop variable is shared by all iterations, so the load callback needs this
                // per-iteration copy to read the right position later.
                var index = i;
                var formationId = (int)configs[index].id;

                var formationConfig = configs[index];
                ResourceTool.CreatObj("TSUprefabs/FormationView/FormationItem",_go =>
                {
                    loadFormationCount++;
                    // Uses Unity's destroyed-object null check. If the panel is gone when the load
                    // returns, the new object is discarded and not counted.
                    if (this == null || gameObject == null)
                    {
                        Destroy(_go);
                        loadFormationCount--;
                        return;
                    }
                    _go.transform.SetParent(grid.transform, false);
                    _go.transform.SetAsLastSibling();
                    _go.transform.localScale = Vector3.one;
                    _go.transform.localPosition = Vector3.zero;

                    var item = _go.GetComponent<FormationItem>();
                    if (null == item)
                    {
                        item = _go.AddComponent<FormationItem>();
                    }
                    
                    formationItemDic.Add(formationId, item);
                    var cb = new CallBack(() =>
                    {
                        if(m_CallBack!= null) 
                            m_CallBack.Invoke(formationId);
                        SetAllBtnViewUnselected(formationItemDic);
                        SetBtnViewSelected(formationId);
                    });
                    
                    var data = FormationManager.Instance.FormationDic[formationId];
                    // The card at position index takes the child at the same index, so the scene
                    // root needs at least as many children as the filtered configs.
                    var sceneRoot =  mItemParentRoot.GetChild(index); 
                    item.Init(formationConfig, data, cb,sceneRoot , mSceneCamera);
                    uiTextAnimationList.Add( item._textFightValue.GetComponent<UITextAnimation>());
                    // Finishes the handle once every card has loaded. With zero configs no
                    // callback runs, so Finish is not reached here.
                    if (loadFormationCount >= allFormationCount )
                    {
                        asyncHandle.Finish();
                    }
                },ELoadType.Default);
            }
            
        }
        private void InitEvent()
        {
            Main.Inst.GlobalEvent.AddEvent(MSGQueueState.QueueChange, Refresh);
            Main.Inst.GlobalEvent.AddEvent(eName.OnFormationUpdate, FormationUpdate);
        }

        private void RemoveEvent()
        {
            Main.Inst.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, Refresh);
            Main.Inst.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, FormationUpdate);
        }

        /// <summary>
        /// Iterates over a copy of the keys and turns off each card's selection sprite.
        /// </summary>
        private void SetAllBtnViewUnselected(Dictionary<int, FormationItem> dic)
        {
            int[] resultTemp = new int[dic.Count];
            dic.Keys.CopyTo(resultTemp, 0);
            for (int i = 0; i < resultTemp.Length; i++)
            {
                dic[resultTemp[i]].SetBtnSelected(false);
            }
        }

       

        /// <summary>
        /// Existing card callbacks read m_CallBack when clicked, so a replacement also applies to
        /// cards already built.
        /// </summary>
        public void SetAllBtnCallBack(CallBack<int> _callback)
        {
            m_CallBack = _callback;
        }

        /// <summary>
        /// The dictionary indexer throws if no card holds this id.
        /// </summary>
        private void SetBtnViewSelected(int index)
        {
            formationItemDic[index].SetBtnSelected(true);
        }

        /// <summary>
        /// 刷新列表
        /// </summary>
        private void Refresh(params object[] args)
        {
            // args[0] must be a boxed MSGQueueType, and only Formation queue changes rebuild every
            // card.
            MSGQueueType type = (MSGQueueType)args[0];

            if (type == MSGQueueType.Formation)
            {
                OnRefresh();
            }
        }

        private void FormationUpdate(params object[] args)
        {
            if (args.Length == 0)
            {
                return;
            }

            // The id may arrive boxed as int or long. A boxed long must be unboxed as long before
            // narrowing, because casting it straight to int throws.
            if (args[0] is int)
            {
                OnRefresh((int) args[0]);
            }

            if (args[0] is long)
            {
                OnRefresh((int)(long) args[0]);
            }
        }

        public void OnRefresh(int _id)
        {
            // Ignores ids without a card, such as ones filtered out or removed in Init.
            if (formationItemDic.ContainsKey(_id))
            {
                formationItemDic[_id].RefreshItem(FormationManager.Instance.FormationDic[_id]);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveEvent();
            // Destroys the card objects, each of which then removes its scene sprite in its own
            // OnDestroy.
            var items = formationItemDic.Values.ToList();
            for (int i = 0; i < items.Count; i++)
            {
                var item = items[i];
                Destroy(item.gameObject);
            }
        }

      

        /// <summary>
        /// 强制刷新列表
        /// </summary>
        public void OnRefresh()
        {
            // Each card gets its data fresh from FormationManager, which must hold every id in the
            // dictionary.
            int[] resultTemp = new int[formationItemDic.Count];
            formationItemDic.Keys.CopyTo(resultTemp, 0);
            for (int i = 0; i < resultTemp.Length; i++)
            {
                formationItemDic[resultTemp[i]].RefreshItem(FormationManager.Instance.FormationDic[resultTemp[i]]);
            }
        }
    }
}
