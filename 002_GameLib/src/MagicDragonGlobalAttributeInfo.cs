/*
 * Builds the detail panel behind the global attribute summary. It uses the same '+'-separated
 * PropType list from global config entry 78, and each token becomes one title block in the grid.
 * An ordinary token lists its value from two separate attribute sources and shows their sum. The
 * "end" token instead becomes a block of fixed tip texts. Closing only deactivates the panel, so
 * InitGlobalInfo must be called again to refresh it.
 */
namespace GameLib {
using HonorCore.Config;
using HonorFore.GUI.AorUI;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

    public class MagicDragonGlobalAttributeInfo {
        private GameObject mObj;
        private Transform mItem;
        private Transform mAttributeItem;
        private GridLayoutGroup mGrid;
        private AorButton mClose;

        /// <summary>
        /// The two "Prefab" children are templates that are cloned, never shown directly.
        /// </summary>
        public MagicDragonGlobalAttributeInfo(GameObject go) {
            mObj = go;
            mItem = mObj.transform.Find("Prefab/AttTittleItem");
            mAttributeItem = mObj.transform.Find("Prefab/attItem");
            mGrid = mObj.transform.Find("grid").GetComponent<GridLayoutGroup>();
            mClose = mObj.transform.Find("mask").GetComponent<AorButton>();
            mClose.onClick.AddListener(CloseClick);
        }


        private void CloseClick() {
            // Hides the panel without destroying it; the grid contents stay until the next
            // InitGlobalInfo clears them.
            mObj.SetActive(false);
        }

        public void InitGlobalInfo() {
            GlobalConfig globalConfig = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(78);
            string[] all_data = globalConfig.value.Split('+');
            List<string> all_tip = new List<string>();
            all_tip.Add(Lang.get("MagicDragon_tips24"));
            all_tip.Add(Lang.get("MagicDragon_tips25"));
            Dictionary<PropType, double> att_dic = new Dictionary<PropType, double>();
            Dictionary<PropType, double> user_att_dic = new Dictionary<PropType, double>();
            Dictionary<PropType, double> px_att_dic = new Dictionary<PropType, double>();
            string fenleix = "end";
            string[] fenleilist = { fenleix };
            // All three requests use category "end"; the trailing 2 and 3 select the two sources
            // whose values are shown per row.
            MagicDragonModel.Instance.AddBaseAttributeValue(att_dic, fenleilist,1,false);
            MagicDragonModel.Instance.AddBaseAttributeValue(user_att_dic, fenleilist,1,false,2);
            MagicDragonModel.Instance.AddBaseAttributeValue(px_att_dic, fenleilist,1,false,3);
            // Clearing first makes repeated calls rebuild the list instead of appending to it.
            UIUtils.ClearChildren(mGrid.transform);
            // The order here fixes the row order inside every block: source 2 first, then source
            // 3.
            List<Dictionary<PropType,double>> dics = new List<Dictionary<PropType, double>>();
            dics.Add(user_att_dic); dics.Add(px_att_dic);
            // Unlike the summary view, "end" is not skipped here; it produces its own block.
            for (int i = 0; i < all_data.Length; i++) {
                GameObject go = UIUtils.AddChild(mItem.gameObject, mGrid.transform);
                AorText tittle = go.transform.Find("Tittle").GetComponent<AorText>();
                AorText text = go.transform.Find("Text").GetComponent<AorText>();
                Transform content = go.transform.Find("Content");
                GridLayoutGroup content_grid = content.GetComponent<GridLayoutGroup>();
                AorText end = go.transform.Find("end").GetComponent<AorText>();
                // The "end" block hides its title and description and shows the two tip strings as
                // rows.
                if (all_data[i] == "end") {
                    end.text = Lang.get("MagicDragon_tips22");
                    tittle.gameObject.SetActive(false);
                    text.gameObject.SetActive(false);
                    for (int j = 0; j < all_tip.Count; j++) {
                        GameObject tip = UIUtils.AddChild(mAttributeItem.gameObject, content);
                        AorText t = tip.GetComponent<AorText>();
                        t.text = all_tip[j];
                    }
                } else {
                    double end_num = 0;
                    tittle.text = Lang.get("MagicDragon_Tittle_" + all_data[i]);
                    text.text = Lang.get("MagicDragon_Att_" + all_data[i]);
                    // Each source adds one row, and end_num sums them. If source 2 holds 5 for the
                    // type and source 3 lacks it, the rows read "5" and "0" and the total reads
                    // "5".
                    for (int j = 0; j < dics.Count; j++) {
                        GameObject tip = UIUtils.AddChild(mAttributeItem.gameObject, content);
                        AorText t = tip.GetComponent<AorText>();
                        Dictionary<PropType, double> dic = dics[j];
                        // Throws for a token that is not a PropType name, as in the summary view.
                        PropType ptype = (PropType)System.Enum.Parse(typeof(PropType), all_data[i]);
                        double att_num = dic.ContainsKey(ptype) ? dic[ptype] : 0;
                        end_num += dic.ContainsKey(ptype) ? dic[ptype] : 0;
                        t.text = att_num.ToString();
                    }
                    end.text = end_num.ToString();
                }
            }
        }
    }
}
