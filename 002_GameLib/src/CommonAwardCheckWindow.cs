/*
 * Shows a reward-preview window. On start it reads a reward list, a CheckType, an info string and
 * a received flag from the window's start args. It then picks one of two scroll areas by how many
 * rewards there are, wires the close button and calls Init, which chooses the info label per
 * CheckType and asynchronously loads one ItemPref per reward into the chosen content. The
 * role-model helper creates a render prefab once and keeps it in view and modelView, and OnDestroy
 * destroys that instance.
 */
using HonorFore.GUI.AorUI.layout;
using System.Collections.Generic;
using UnityEngine;
using HonorFore.GUI.AorUI.Components;
using HonorFore.Asset;
using HonorCore.Misc;
using HonorFore.App;

namespace GameLib
{
    public class CommonAwardCheckWindow : AorWindowBase
    {

        /// <summary>
        /// The value arrives as StartArgs[1] and decides which text label Init shows and whether
        /// info goes through a Lang key first.
        /// </summary>
        public enum CheckType
        {
            ActivityTask,//军团活跃度奖励
            Dupilcate,//副本奖励
            KnightGlory,//骑士团荣耀
            MagicDragonHoleChallenge,//高塔奖励
            UserLvAward,//角色升级奖励
        }


        /// <summary>
        /// Starts empty; Init either shows it as is or passes it to Lang.get, depending on
        /// checkType.
        /// </summary>
        private string info = "";
        private CheckType checkType;
        private Transform wind;
        private RenderTXView _roleImage;    //Render贴工件
        private AorButton _SureBtn;         //确定按钮
        private GameObject _rewardItem;     //奖励物品的物体
        private Transform _rewardItemContent;  //奖励物品物体的父节点
        private AorWindowBase _aorWindowBase;   //窗口信息，获取窗口属性
        private Transform title;//标题
        private AorText _info1;             //查看奖励的Text东西
        private AorText _info2;             //查看奖励的Text信息   
       
        private bool isAlreadyReceived; //奖励是否已领取，目前只用在活动奖励中
        /// <summary>
        /// Shown only when isAlreadyReceived is true.
        /// </summary>
        private GameObject receivedIcon;

        /// <summary>
        /// Each entry becomes one ItemPref slot in Init, and its count chooses the scroll area in
        /// OnStart.
        /// </summary>
        List<ItemData> _dataList = new List<ItemData>();
        /// <summary>
        /// Set by _InitRoleModelPrefab on the loaded prefab; OnDestroy destroys its GameObject.
        /// </summary>
        private ModelView modelView;
        /// <summary>
        /// Null until the first prefab load completes; _InitRoleModelPrefab uses that to decide
        /// between creating and reusing.
        /// </summary>
        private RoleModelRenderView view;           //这个是Role的rencder View
        private Transform mRotate;
        protected override void OnStart()
        {
            base.OnStart();
            // StartArgs are read through the first AorWindowBase component found on this same
            // object.
            _aorWindowBase = transform.GetComponent<AorWindowBase>();
            //添加从外界传过来的鲜活信息
            if (_aorWindowBase.StartArgs != null && _aorWindowBase.StartArgs.Length != 0)
            {
                // Nothing assigns _dataList outside this block, so opening without args leaves the
                // list empty.
                _dataList = (List<ItemData>)_aorWindowBase.StartArgs[0];        //奖励列表
                // The args are positional (list, CheckType, string, bool), so callers must supply
                // all four in this order for these casts to succeed.
                checkType = (CheckType)_aorWindowBase.StartArgs[1];             //奖励类型
                info = (string)_aorWindowBase.StartArgs[2];                     //副本中，这个信息传过来字段等于null
                isAlreadyReceived = (bool)_aorWindowBase.StartArgs[3];          //是否已领取奖励，只在活动奖励预览中
            }
            //基础路径
            wind = transform.Find("Window#");
            // Found here so Init can line its x up with the reward content.
            title = UIUtils.GetChild<Transform>(gameObject, "Window#/Background/Txt_Title", true);
            //初始化物体滚动列表
            if ( _dataList.Count > 3)
            {
                // More than three rewards use ScrollRect and hide ScrollRect_1. For example, 4
                // rewards go to ScrollRect, while 3 or fewer go to ScrollRect_1.
                _rewardItemContent = wind.Find("ScrollRect/Content");
                wind.Find("ScrollRect_1").gameObject.SetActive(false);
            }
            else
            {
                _rewardItemContent = wind.Find("ScrollRect_1/Content");
                wind.Find("ScrollRect").gameObject.SetActive(false);
            }
            // The chosen Content's parent is the chosen scroll area, so this makes sure that area
            // is visible whichever one was picked.
            _rewardItemContent.parent.gameObject.SetActive(true);

            _SureBtn = wind.Find("CloseBtn").GetComponent<AorButton>();
            // Clicking the close button only asks ShowWindowManager to close this window type.
            UIUtils.JustAddOneButtonEvent(_SureBtn, _Close);

        

            _info1 = wind.Find("Info1/Text").GetComponent<AorText>();
            _info2 = wind.Find("Info2").GetComponent<AorText>();
            receivedIcon = wind.Find("receivedIcon").gameObject;

            // Done before Init so the stamp matches the flag read from the args.
            receivedIcon.SetActive(isAlreadyReceived);
            // Must run last, because it uses the labels, the content transform and the title found
            // above.
            Init();
        }



        private void Init()
        {
            // Both labels are cleared first so the one that stays hidden carries no old text.
            _info1.text = "";
            _info2.text = "";
            //寻找这是什么界面的奖励
            switch (checkType)
            {
                // Dupilcate alone shows _info1 and hides _info2. ActivityTask and UserLvAward
                // format info through their own Lang keys into _info2, while KnightGlory and
                // MagicDragonHoleChallenge show info raw in _info2.
                case CheckType.ActivityTask:
                    _info1.transform.parent.gameObject.SetActive(false);
                    _info2.gameObject.SetActive(true);
                    _info2.text = Lang.get("CommonAwardCheckWindow_3", info);
                    break;
                case CheckType.Dupilcate:
                    _info1.transform.parent.gameObject.SetActive(true);
                    _info2.gameObject.SetActive(false);
                    _info1.text = info;
                    break;
                case CheckType.KnightGlory:
                    _info1.transform.parent.gameObject.SetActive(false);
                    _info2.gameObject.SetActive(true);
                    _info2.text = info;
                    break;
                case CheckType.MagicDragonHoleChallenge:
                    _info1.transform.parent.gameObject.SetActive(false);
                    _info2.gameObject.SetActive(true);
                    _info2.text = info;
                    break;
                case CheckType.UserLvAward:
                    _info1.transform.parent.gameObject.SetActive(false);
                    _info2.gameObject.SetActive(true);
                    _info2.text = Lang.get("CommonAwardCheckWindow_4", info);
                    break;
            }
            for (int i = 0;i < _dataList.Count; i++)
            {
                // Copies the loop counter so each async callback reads its own reward rather than
                // the final value of i.
                int index = i;
                ItemPref.LoadPref((GameObject _award) =>
                {
                    // The load can finish after the window is destroyed. Unity's overloaded
                    // equality then makes this compare to null, so the new item is destroyed
                    // instead of filled.
                    if (null == this)
                    {
                        if (null != _award)
                            Object.Destroy(_award);
                        return;
                    }
                    var _rewardItem = _award.GetComponent<ItemPref>();
                    _rewardItem.SetData(_dataList[index], true, true);
                    _rewardItem.ShowName(false, false);
                    _award.SetActive(true);
                }, _rewardItemContent, ItemPref.ItemPrefType.prop);
            }
            // Copies the content's local x to the title and to _info2 so both follow whichever
            // scroll area was chosen; their y stays unchanged.
            title.localPosition = new Vector3(_rewardItemContent.localPosition.x,title.localPosition.y,0);
            _info2.transform.localPosition = new Vector3(_rewardItemContent.localPosition.x, _info2.transform.localPosition.y, 0);
        }


        /// <summary>
        /// The first call loads RoleModelPrefab asynchronously, ensures it has a ModelView and
        /// initialises its RoleModelRenderView with path into _roleImage. Later calls skip the load
        /// and reinitialise the existing view; in both cases callBack is handed on to
        /// InitRoleRenderView.
        /// </summary>
        private void _InitRoleModelPrefab(string path, HonorCore.Misc.CallBack<GameObject> callBack)
        {
            if (view == null)
            {
                ResourceTool.CreatObj("CommRes/Common/Model/RoleModelPrefab", (GameObject obj) =>
                {
                    // A failed load stores nothing, so view stays null and the next call tries to
                    // load again.
                    if (null == obj)
                    {
                        return;
                    }
                    // The window was destroyed while loading, so the instance is discarded rather
                    // than kept.
                    if (null == this)
                    {
                        Object.Destroy(obj);
                        return;
                    }
                    modelView = obj.GetComponent<ModelView>();
                    if (null == modelView)
                    {
                        modelView = obj.AddComponent<ModelView>();
                    }
                    // Parks the model at y = 1000 in world space, away from the origin.
                    obj.transform.position = new Vector3(0f, 1000f, 0f);
                    obj.transform.localScale = Vector3.one;
                    view = obj.GetComponent<RoleModelRenderView>();
                    if (view == null)
                    {
                        Debug.LogError(GetType().Name + ",view is null");
                    }
                    view.InitRoleRenderView(path, _roleImage, Vector3.zero, Vector3.one, RoleModelRenderView.ModelType.Role, callBack, ELoadType.Default, 35.9f);
                }, ELoadType.Default);
            }
            else
            {
                // Reuses the already created render view with the new path.
                view.InitRoleRenderView(path, _roleImage, Vector3.zero, Vector3.one, RoleModelRenderView.ModelType.Role, callBack, ELoadType.Default, 35.9f);
            }
        }


        //窗口关闭调用的方法
        private void _Close()
        {
            // Closing goes through the manager by window type rather than destroying this object
            // directly.
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.CommonAwardCheckWindow);
        }
 
        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removes the model prefab instance created by _InitRoleModelPrefab together with the
            // window.
            if (modelView != null)
            {
                Object.Destroy(modelView.gameObject);
            }
        }

}
}
