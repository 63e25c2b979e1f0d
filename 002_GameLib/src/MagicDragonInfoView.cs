/*
 * A small popup that breaks one magic dragon stat into its level part, its crest part and their
 * total. The start arguments hold the dragon data, a mode number and an optional mouse position
 * for placing the panel. Mode 2 shows anger, and mode 3 shows anger recovery rate. The mask button
 * closes the window through the window manager.
 */
namespace GameLib {
    using HonorCore.Config;
    using HonorCore.Misc;
    using HonorFore.GUI.AorUI;
    using HonorFore.GUI.AorUI.layout;
    using UnityEngine;
    using UnityEngine.UI;
using HonorFore.App;
    /// <summary>
    /// 魔龙的部分信息界面，目前只有 -- 加成
    /// </summary>
    class MagicDragonInfoView : AorWindowBase {

        // 显示魔龙怒气加成
        public const int CONST_WINDOWTYPW_MAGIC = 2;
        // 显示魔龙怒气恢复加成
        public const int CONST_WINDOWTYPW_MAGICRECOVERY = 3;

        private AorButton m_CloseBtn;
        private AorText m_Title;
        private Transform m_InfoContent;
        private GameObject m_ItemPrefab;
        private AorText m_ItemTitle;
        /// <summary>
        /// The three value labels come from three separate rows: level value, crest value and
        /// combined total.
        /// </summary>
        private AorText m_ItemValue1;
        private AorText m_ItemValue3;
        private AorText m_ItemValue4;
        private OpenPanelFollowMousePosition m_FollowPanel;
        private MagicDragonData m_Data;

        public override void OnAwake() {
            base.OnAwake();
            m_CloseBtn = transform.Find("mask").GetComponent<AorButton>();
            m_Title = transform.Find("Root/title/value").GetComponent<AorText>();
            m_InfoContent = transform.Find("Root/info");
            m_ItemPrefab = transform.Find("Root/info/item").gameObject;
            m_ItemTitle = transform.Find("Root/info/item/title").GetComponent<AorText>();
            m_ItemValue1 = transform.Find("Root/info/item/value").GetComponent<AorText>();
            m_ItemValue3 = transform.Find("Root/info/item (2)/value").GetComponent<AorText>();
            m_ItemValue4 = transform.Find("Root/info/item (3)/value").GetComponent<AorText>();
            // This component places the root panel at the MousePosition passed in the start
            // arguments.
            m_FollowPanel = transform.Find("Root").GetComponent<OpenPanelFollowMousePosition>();
            m_CloseBtn.onClick.AddListener(CloseWindow);
        }

        protected override void OnStart() {
            base.OnStart();
            RefreshUI();
        }

        private void RefreshUI() {
            // Expected layout: [0] MagicDragonData, [1] boxed int mode, [2] optional Vector3. With
            // only two arguments, the follow panel keeps its default position.
            object[] objs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MagicDragonInfoView);
            m_Data = objs[0] as MagicDragonData;
            if (objs.Length > 2)    // 这里判断，是为了兼容以前面板的存在问题。
                m_FollowPanel.MousePosition = (Vector3)objs[2];
            // An unboxing cast, so it throws unless objs[1] is a boxed int. A mode other than 2 or
            // 3 leaves the labels as they are in the prefab.
            m_WindowType = (int)objs[1];
            if (m_WindowType == CONST_WINDOWTYPW_MAGIC) {       // 怒气
                MagicUI();
            } else if (m_WindowType == CONST_WINDOWTYPW_MAGICRECOVERY) {       // 怒气恢复
                MagicRecoveryUI();
            }
        }

        /// <summary>
        /// Holds the mode of the current opening; it is overwritten on every RefreshUI.
        /// </summary>
        private int m_WindowType = 1;

        private void MagicUI() {
            // The level part is read for the current lv, and the crest part comes from equipped
            // crests only.
            AttributeClass lvAttr = m_Data.GetMagicDragonSelfAttributeByLv(m_Data.lv);
            AttributeClass crestAttr = m_Data.GetMagicDragonSelfAttributeByWenZhang();
            m_Title.text = Lang.get("MagicDragon_Tab_39");
            m_ItemTitle.text = Lang.get("MagicDragon_Tab_33");
            m_ItemValue1.text = lvAttr.GetShowAttributeByType(PropType.MDAnger).ToString();
            m_ItemValue3.text = crestAttr.GetShowAttributeByType(PropType.MDAnger).ToString();
            // The total comes from adding the two AttributeClass values before reading the stat,
            // not from adding the two displayed strings.
            m_ItemValue4.text = (lvAttr + crestAttr).GetShowAttributeByType(PropType.MDAnger).ToString();
        }

        /// <summary>
        /// Same layout as MagicUI, but for the anger recovery rate stat and its own title keys.
        /// </summary>
        private void MagicRecoveryUI() {
            AttributeClass lvAttr = m_Data.GetMagicDragonSelfAttributeByLv(m_Data.lv);
            AttributeClass crestAttr = m_Data.GetMagicDragonSelfAttributeByWenZhang();
            m_Title.text = Lang.get("MagicDragon_Tab_38");
            m_ItemTitle.text = Lang.get("MagicDragon_Tab_32");
            m_ItemValue1.text = lvAttr.GetShowAttributeByType(PropType.MDRageRecoveryRate).ToString();
            m_ItemValue3.text = crestAttr.GetShowAttributeByType(PropType.MDRageRecoveryRate).ToString();
            m_ItemValue4.text = (lvAttr + crestAttr).GetShowAttributeByType(PropType.MDRageRecoveryRate).ToString();
        }

        private void CloseWindow() {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MagicDragonInfoView);
        }
    }
}
