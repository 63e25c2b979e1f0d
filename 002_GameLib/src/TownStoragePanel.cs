/*
 * Shows a town storage window with each stored resource's amount against its level-based limit,
 * plus a daily resource total and a progress bar. A lazily created singleton is loaded from a
 * prefab and placed under the static Parent, so Parent must be set before Instance is first read.
 * OnAwake caches the text and bar components that RefreshPanel fills in. RefreshPanel passes one
 * StringBuilder to ShowStorageData, which formats and colours each line.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;
using HonorFore.GUI.AorUI;
using HonorFore.GUI.AorUI.Components;
using HonorFore.App;
using HonorFore.Asset;
using BattleSystem;
using HonorCore;

namespace GameLib
{
    public class TownStoragePanel : MonoSwitch
    {
        public static Transform Parent;
        private static TownStoragePanel _instance;

        /// <summary>
        /// Loads the prefab only while _instance is null, and the returned value is whatever
        /// _instance holds once CreatObj returns, since it is assigned only inside the callback.
        /// </summary>
        public static TownStoragePanel Instance
        {
            get
            {
                if (_instance == null)
                {
                    ResourceTool.CreatObj("TSUprefabs/TownBuildingWindow/" + typeof(TownStoragePanel).Name,
                        (GameObject obj) =>
                        {
                            // A missing Parent is logged but not stopped, so the panel is still
                            // attached with a null parent.
                            if (Parent==null)
                            {
                                Log.Error("当前Panel挂载父节点为空!!!");
                            }
                            obj.transform.parent = Parent;
                            obj.transform.localScale = Vector3.one;
                            obj.transform.localPosition = Vector3.zero;
                            _instance = obj.GetComponent<TownStoragePanel>();
                        });
                }
                return _instance;
            }
        }

        private GameObject storageInfoContainer;

        private AorText forageNumText;
        private AorText woodNumText;
        private AorText ironNumText;
        private AorText mineralNumText;
        private AorText resSumNumText;
        private ProgressBarHandler curAollocBar;

        /// <summary>
        /// Each Find path must exist under this object, or GetComponent is called on null and Awake
        /// fails.
        /// </summary>
        public override void OnAwake()
        {
            base.OnAwake();
            Transform SelfTransform = transform;
            forageNumText= SelfTransform.Find("ResNumGrid/forage/ShowText").GetComponent<AorText>();
            woodNumText = SelfTransform.Find("ResNumGrid/wood/ShowText").GetComponent<AorText>();
            ironNumText = SelfTransform.Find("ResNumGrid/iron/ShowText").GetComponent<AorText>();
            mineralNumText = SelfTransform.Find("ResNumGrid/mineral/ShowText").GetComponent<AorText>();
            resSumNumText= SelfTransform.Find("ResSumNum").GetComponent<AorText>();
            curAollocBar= SelfTransform.Find("curAollocProgressBar").GetComponent<ProgressBarHandler>();
        }

        /// <summary>
        /// Does nothing when storageData is null, and otherwise re-activates the panel before
        /// writing the four resource lines and the daily total.
        /// </summary>
        public void RefreshPanel(string name, int townLv, TileTownBuilding_StorageData storageData)
        {
            if (storageData==null)
            {
                return;
            }
            if (gameObject.activeInHierarchy==false)
            {
                gameObject.SetActive(true);
            }

            StringBuilder tempStr = new StringBuilder();

            var forageLimitNum = storageData.GetAttrValue(townLv, MapBuildingAttributeType.ForageLimit);
            ShowStorageData(tempStr, forageNumText, storageData.CurStorageResNumDic[TownStorageGoodsType.Forage], forageLimitNum);

            var woodLimitNum = storageData.GetAttrValue(townLv, MapBuildingAttributeType.WoodLimit);
            ShowStorageData(tempStr, woodNumText, storageData.CurStorageResNumDic[TownStorageGoodsType.Wood], woodLimitNum);

            var mineralLimitNum = storageData.GetAttrValue(townLv, MapBuildingAttributeType.MineralLimit);
            ShowStorageData(tempStr,mineralNumText, storageData.CurStorageResNumDic[TownStorageGoodsType.Mineral], mineralLimitNum);

            var ironLimitNum = storageData.GetAttrValue(townLv, MapBuildingAttributeType.IronLimit);
            ShowStorageData(tempStr, ironNumText, storageData.CurStorageResNumDic[TownStorageGoodsType.Iron], ironLimitNum);

            ShowStorageData(tempStr, resSumNumText, storageData.CurResDayNum, storageData.CurResDayLimitNum);
            // The bar takes a percentage, so 30 used of a 120 daily limit gives 25.
            curAollocBar.LoadedBytes = ((float)storageData.CurResDayNum / (float)storageData.CurResDayLimitNum)*100;
        }

        /// <summary>
        /// Values at or over the limit are clamped for display and turn red, so 150 against a limit
        /// of 100 shows "100/100" in red, while 40 shows "40/100" in purple.
        /// </summary>
        private void ShowStorageData(StringBuilder str, AorText showText, int curResNum, long limitNum)
        {
            if (curResNum >= limitNum)
            {
                showText.color = ColorTools.Color_NewRed;
                curResNum =(int)limitNum;
            }
            else
            {
                showText.color = ColorTools.Color_NewPurple;
            }
            str.Append(curResNum).Append("/").Append(limitNum);
            showText.text = str.ToString();
            // Clears the shared builder so the next call starts from an empty string.
            str.Length = 0;
        }

        public void HidePanel()
        {
            gameObject.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Clears the static reference so the next Instance read loads a fresh panel.
            _instance = null;
        }
    }
}
