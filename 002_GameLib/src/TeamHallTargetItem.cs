/*
 * Displays one map target in the team hall's target list and tracks which target is highlighted.
 * Every item shares highlight state through two statics: ChooseTarget, the coordinate string of
 * the selected tile, and m_ChooseItem, the item currently drawn as selected. Clicking an item
 * moves the highlight and asks TeamHallWindow to show that target's teams.
 */
using HonorCore.Enent;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class TeamHallTargetItem : MonoSwitch
    {
        public static string ChooseTarget;
        static TeamHallTargetItem m_ChooseItem;
        TeamTargetInfoPanel m_Panel;

        AorButton m_SelectBtn;
        AorRawImage m_Bg;
        AorImage m_IconBg;

        MapTileData m_TargetData;
        int m_Index;

        public MapTileData TargetData { get { return m_TargetData; } set { m_TargetData = value; RefreshUI(); } }

        /// <summary>
        /// 设置Index
        /// </summary>
        /// <param name="index"></param>
        public void SetIndex(int index)
        {
            m_Index = index;
        }

        public override void OnAwake()
        {
            base.OnAwake();

            m_Panel = transform.Find("root").GetComponent<TeamTargetInfoPanel>();

            m_SelectBtn = transform.Find("root/Btn").GetComponent<AorButton>();
            m_SelectBtn.onClick.AddListener(SelectBtnEvent);
            m_Bg = transform.Find("root/bg").GetComponent<AorRawImage>();
            m_IconBg = transform.Find("root/targetInfo/IconPoint/bg").GetComponent<AorImage>();
        }

        /// <summary>
        /// Starts true, so a first SetBg(true) loads no textures, while a first SetBg(false)
        /// switches to the normal ones.
        /// </summary>
        bool m_IsChoose = true;
        public void SetBg(bool isSelect)
        {
            // The first item drawn as selected becomes the shared highlighted item when none is
            // recorded yet.
            if(m_ChooseItem == null && isSelect)
            {
                m_ChooseItem = this;
            }
            if (m_IsChoose == isSelect) {
                return;
            }
            m_IsChoose = isSelect;
            m_Bg.LoadImage(isSelect ? "Texture/TeamTexture/btn_choose_01" : "Texture/TeamTexture/btn_nomal_01");
            m_IconBg.LoadImage("Atlas/NewQualityAtlas/RGB/NewQualityAtlas_RGB", "btn_frame_" + (isSelect ? "choose" : "blue"));
        }

        void RefreshUI()
        {
            m_Panel.Data = TeamInfo.GetTeamInfoByMapTileData(TargetData);

            // The item is highlighted when its tile's coordinate string equals ChooseTarget, which
            // the hall window sets before rebuilding the list.
            SetBg(ChooseTarget == MapUtils.UVToStr(m_TargetData.u, m_TargetData.v));
        }

        void SelectBtnEvent()
        {
            if(m_ChooseItem != null)
                m_ChooseItem.SetBg(false);
            m_ChooseItem = this;
            m_ChooseItem.SetBg(true);
            if (TeamHallWindow.View != null) {
                TeamHallWindow.View.RefreshTeamItem(TargetData, m_Index);
            }
        }
    }
}
