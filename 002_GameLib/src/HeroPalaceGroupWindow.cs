/*
 * Opens the palace group list. OnStart reads the current group id, a mode and an optional team id
 * from StartArgs, then loads one row prefab per configured group and fills it as an owned or a
 * locked group. StartArgs[0] must box a long and StartArgs[1] an int, or the unboxing casts throw.
 */
using UnityEngine.UI;
using UnityEngine;
using HonorCore.Misc;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.layout;
using HonorFore.App;
using HonorCore;
using HonorFore.Asset;
using BattleSystem;

namespace GameLib
{
    internal class HeroPalaceGroupWindow : AorWindowBase
    {
        public AorButton mClose;
        AorRawImage mBG;
        Transform mGrid;
        Transform mContent;
        long mCurGroupID;
        int isEditor = 0;
        long teamID;
        public override void OnAwake()
        {
            base.OnAwake();
            mContent = transform.Find("Content");
            mGrid = mContent.GetChild("scrollView/Panel");
            mClose = mContent.GetChild<AorButton>("Background/closeBtn/close");
            mBG = mContent.GetChild<AorRawImage>("Background");
        }

        protected override void OnStart()
        {
            base.OnStart();
            mClose.onClick.AddListener(CloseClick);
            mCurGroupID = (long)StartArgs[0];
            isEditor = (int)StartArgs[1];
            if (StartArgs.Length > 2)
            {
                teamID = (long)StartArgs[2];
            }
            mBG.LoadImage("Texture/Common/bg_common_01", null);
            var list = HeroPalaceModel.Instance.config.Count;
            // Rows are created asynchronously; config is declared inside the loop, so each
            // callback sees its own entry.
            for (int i = 0; i < list; i++)
            {
                var config = HeroPalaceModel.Instance.config[i];
                ResourceTool.CreatObj("TSUprefabs/HeroPalaceGroupWindow/GroupItem", (GameObject item) =>
                {
                    item.transform.SetParent(mGrid, false);
                    var data = item.GetComponent<HeroPalaceGroupItem>();
                    var groupData = HeroPalaceModel.Instance.FindGroupDataByID(config.id);
                    // A group that has data in the model gets the owned-row overload; otherwise
                    // the row is built from config as locked.
                    if (groupData != null)
                    {
                        data.InitData(groupData, mCurGroupID, isEditor, teamID);
                    }
                    else
                    {
                        data.InitData(config, mCurGroupID, isEditor, teamID);
                    }
                });
            }
        }

        void CloseClick()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.HeroPalaceGroupWindow, null);
        }
    }
}
