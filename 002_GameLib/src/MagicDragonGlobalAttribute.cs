/*
 * Shows a grid of the dragon's global attribute totals and forwards a "look" button press to a
 * caller-supplied callback. Each time InitAttribute runs, it gathers the totals from
 * MagicDragonModel and reads the attribute list from global config entry 78. It then rebuilds the
 * grid with one icon-and-number cell per listed attribute.
 */
namespace GameLib {
    using HonorCore.Config;
    using HonorCore.Misc;
    using HonorFore.GUI.AorUI;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
using HonorFore.App;

    public class MagicDragonGlobalAttribute {
        private AorButton lookBtn;
        private GridLayoutGroup mGrid;
        private Transform mAttribute;
        private GameObject mObj;
        private CallBack call;
        private AorRawImage mBG;


        /// <summary>
        /// Finds the grid, button, template and background under the given object, so those
        /// children must exist. The click listener is added here once, so the callback can be
        /// swapped only by building a new instance.
        /// </summary>
        public MagicDragonGlobalAttribute(GameObject obj,CallBack callBack) {
            mObj = obj;
            mGrid = UIUtils.GetChild<GridLayoutGroup>(obj.transform, "Grid", true);
            lookBtn = UIUtils.GetChild<AorButton>(obj.transform, "Btn",true);
            mAttribute = obj.transform.Find("attribute");
            mBG = UIUtils.GetChild<AorRawImage>(obj.transform, "RawImage", true);
            call = callBack;
            lookBtn.onClick.AddListener(LookInfoBtnClick);
            mBG.LoadImage("Texture/MagicDragon/btn_page_02");
        }


        public void InitAttribute() {
            Dictionary<PropType, double> att_dic = new Dictionary<PropType, double>();
            string fenleix = "all";
            string[] fenleilist = { fenleix };
            // Fills att_dic in place with the totals for category "all"; attributes the model does
            // not add are simply missing from the dictionary.
            MagicDragonModel.Instance.AddBaseAttributeValue(att_dic, fenleilist,1,false);

            UIUtils.ClearChildren(mGrid.transform);
            GlobalConfig globalConfig = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>(78);
            // The config value is a '+'-separated list of PropType names, so "X+Y+end" gives three
            // tokens, of which "end" is skipped below and X and Y become cells.
            string[] all_data = globalConfig.value.Split('+');

            for (int i = 0; i < all_data.Length; i++) {
                if(all_data[i] != "end") {
                    GameObject tex = UIUtils.AddChild(mAttribute.gameObject, mGrid.transform);
                    // Enum.Parse throws ArgumentException for any token that is not a PropType
                    // name, which stops the loop part way through.
                    PropType type = (PropType)System.Enum.Parse(typeof(PropType), all_data[i]);
                    // A missing attribute shows as 0 rather than hiding the cell.
                    double tex_num = att_dic.ContainsKey(type) ? att_dic[type] : 0;
                    SetAttributeInfo(tex, type.ToString(), tex_num);
                }
            }
        }

        private void SetAttributeInfo(GameObject item, string attrName, double value) {
            AorImage icon = item.transform.Find("Icon").GetComponent<AorImage>();
            icon.LoadImage("Atlas/Common/RGB/Common_RGB", "icon_" + attrName);
            AorText numText = item.transform.Find("num").GetComponent<AorText>();
            numText.text = value.ToString();
        }

        /// <summary>
        /// Does nothing when no callback was given.
        /// </summary>
        private void LookInfoBtnClick() {
            if(call != null) {
                call();
            }
        }
    }
}
