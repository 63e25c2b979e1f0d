/*
 * A window showing one magic dragon's details. These are a left info card, a title, the talent for
 * its current star, one entry per skill and five crest slots. OnStart takes the MagicDragonData
 * from the window manager's start arguments and fills every section. The talent item, skill prefab
 * and crest items are loaded asynchronously, so those sections appear only when their loads
 * finish. Clicking the talent, a skill or the biography button switches which side panel is
 * active, and each panel gets its data at that moment.
 */
namespace GameLib {
    using HonorFore.Asset;
    using HonorFore.GUI.AorUI;
    using HonorFore.GUI.AorUI.layout;
    using UnityEngine;
    using System.Collections.Generic;
    using HonorCore.Misc;
    using System;
using HonorFore.App;

    public class MagicDragonInfoShowWindow : AorWindowBase {
        

        public const string CONST_SKILL_SHOW_ITEM_PATH = "TSUprefabs/MagicDragonInfoShowWindow/SkillShowItem";
        public const string CONST_WENZHANG_ITEM_PATH = "TSUprefabs/MagicDragonInfoShowWindow/wenzhangItem";
        public const string CONST_TALENT_ITEM_PATH = "TSUprefabs/MagicDragonInfoShowWindow/talentItem";
        private List<WenzhangItem> m_CrestItemList = new List<WenzhangItem>();

        private MagicDragonInfoItem m_LeftInfoItem;

        private Transform m_TalentPoint;
        private AorText m_TanlentName;
        private StarPanel m_StarPanel;

        private Transform m_SkillPanle;

        private Transform m_CrestContent;

        private AorButton m_ClossBtn;
        private AorButton m_LieZhuanBtn;
        private TalentShowPanel m_TalentPanel;
        private SkillShowPanel m_SkillPanel;
        private LieZhuanPanel m_LieZhuanPanel;

        private MagicDragonData m_Data;
        private MagicDragonTalentItem m_Tanlent;
        private AorText mTittle;

        /// <summary>
        /// Caches every child by fixed hierarchy path; a renamed node makes Find return null and
        /// the following GetComponent throw.
        /// </summary>
        public override void OnAwake() {
            base.OnAwake();
            mTittle = UIUtils.GetChild<AorText>(transform, "root/Army/content/title/Text");
            m_LeftInfoItem = transform.Find("root/Army/content/MagicDragonInfoItem").GetComponent<MagicDragonInfoItem>();
            m_TalentPoint = transform.Find("root/Army/content/RightContent/talentContent/Panel/talentPoint");
            m_TanlentName = transform.Find("root/Army/content/RightContent/talentContent/Panel/nameAndStar/talentName").GetComponent<AorText>();
            m_StarPanel = transform.Find("root/Army/content/RightContent/talentContent/Panel/nameAndStar/starpanel").GetComponent<StarPanel>();
            m_SkillPanle = transform.Find("root/Army/content/RightContent/SkillContent/Panel");
            m_CrestContent = transform.Find("root/Army/content/RightContent/WenZhangContent/Panel");
            m_TalentPanel = transform.Find("root/TalentPanel").GetComponent<TalentShowPanel>();
            m_SkillPanel = transform.Find("root/SkillPanel").GetComponent<SkillShowPanel>();
            m_LieZhuanPanel = transform.Find("root/LiZhuanPanel").GetComponent<LieZhuanPanel>();
            m_ClossBtn = transform.Find("root/Army/content/closeBtn").GetComponent<AorButton>();
            m_LieZhuanBtn = transform.Find("root/Army/content/MagicDragonInfoItem/liezhuanBtn").GetComponent<AorButton>();
            m_LieZhuanBtn.onClick.AddListener(LieZhuanBtnClickEvent);
            m_ClossBtn.onClick.AddListener(CloseWindow);
        }

        protected override void OnStart() {
            base.OnStart();
            // Only the first start argument is used; if it is not a MagicDragonData, m_Data is
            // null and RefreshUI throws.
            m_Data = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.MagicDragonInfoShowWindow)[0] as MagicDragonData;
            RefreshUI();
        }

        private void RefreshUI() {
            m_LeftInfoItem.Data = m_Data;
            mTittle.text = m_Data.mBaseConfig.name;
            SetTalent();
            SetSkill();
            SetWenZhang();
        }

        private void SetTalent() {

            // The talent shown depends on the dragon's current star, and both star-panel arguments
            // are that talent's openStar.
            MagicDragonTalentEffectConfig tanlentConfig = m_Data.GetTalent(m_Data.star);
            m_TanlentName.text = tanlentConfig.name;
            m_StarPanel.InitStar(tanlentConfig.openStar, tanlentConfig.openStar);
            // The talent item is loaded only once; later refreshes reuse the cached m_Tanlent and
            // just re-initialise it.
            if (m_Tanlent == null) {
                ResourceTool.CreatObj(CONST_TALENT_ITEM_PATH, data => {
                    if (data != null) {
            			//防止异步期间关闭窗口所引起的报错
                        if (this == null || gameObject == null) {
                            // Unity's overloaded equality treats a destroyed window as null, so a
                            // load that finishes after close discards its instance instead of
                            // parenting it.
                            Destroy(data);
                            return;
                        }

                        // The click handler is bound only on creation, because the reuse branch
                        // keeps the same item.
                        m_Tanlent = data.GetComponent<MagicDragonTalentItem>();
                        data.transform.SetParent(m_TalentPoint, false);
                        m_Tanlent.Init(m_Data, tanlentConfig);
                        m_Tanlent.HideStar();
                        m_Tanlent.ShowQualitBg();
                        m_Tanlent.SetBtnClickEvent(TanlentClickEvent);
                    }
                });
            } else {
                m_Tanlent.Init(m_Data, tanlentConfig);
                m_Tanlent.ShowQualitBg();
                m_Tanlent.HideStar();
            }
        }


        /// <summary>
        /// The prefab arrives through AorLoadObj; the callback returns early if the window is gone
        /// or the load failed.
        /// </summary>
        private void SetSkill() {
            AorLoadObj(CONST_SKILL_SHOW_ITEM_PATH, skillShowItemFab =>   {
                if (gameObject == null || skillShowItemFab == null) {
                    return;
                }
                mSkillShowItemFab = skillShowItemFab as GameObject;
                InitSkillShowItem();
            });
        }

        private GameObject mSkillShowItemFab;

        /// <summary>
        /// Index 0 reuses the instance created before the loop, and each later skill gets a fresh
        /// clone. Three skills therefore give three SkillShowItems under m_SkillPanle, each wired
        /// to SkillClickEvent.
        /// </summary>
        private void InitSkillShowItem() {
            List<MagicDragonSkillData> skillData = m_Data.SkillList;
            GameObject obj = UIUtils.AddChild(mSkillShowItemFab);
            obj.transform.SetParent(m_SkillPanle, false);
            for (int i = 0; i < skillData.Count; i++) {
                if (i == 0) {
                    obj.GetComponent<SkillShowItem>().SetData(skillData[i], SkillClickEvent);
                } else {
                    GameObject item = UIUtils.AddChild(mSkillShowItemFab);
                    item.transform.SetParent(m_SkillPanle, false);
                    item.GetComponent<SkillShowItem>().SetData(skillData[i], SkillClickEvent);
                }
            }
        }

        private void SetWenZhang() {
            // An empty list means the crest items were never created, so one is loaded and the
            // rest are cloned from it.
            if(m_CrestItemList.Count < 1) {
                ResourceTool.CreatObj(CONST_WENZHANG_ITEM_PATH, item => {
                    if(item != null) {
            			//防止异步期间关闭窗口所引起的报错
                        if (this == null || gameObject == null) {
                            Destroy(item);
                            return;
                        }

                        item.transform.SetParent(m_CrestContent, false);
                        m_CrestItemList.Add(item.GetComponent<WenzhangItem>());
                        // Clones the loaded item four times, giving exactly five slots in
                        // m_CrestItemList.
                        for (int i = 1; i < 5; i++) {
                            GameObject obj = UIUtils.AddChild(item, m_CrestContent);
                            m_CrestItemList.Add(obj.GetComponent<WenzhangItem>());
                        }
                        for (int i = 0; i < 5; i++) {    // 将文章设置显示
                            // With three crests, slots 0–2 get crest data and slots 3–4 get null;
                            // crests past the fifth are not shown.
                            if(i >= m_Data.mCrestDatas.Count) {
                                m_CrestItemList[i].Data = null;
                            } else {
                                m_CrestItemList[i].Data = m_Data.mCrestDatas[i];
                            }
                        }
                    }
                });
            } else {
                // The slots already exist here, so only their data is reassigned.
                for (int i = 0; i < 5; i++) {    // 将文章设置显示
                    if (i >= m_Data.mCrestDatas.Count) {
                        m_CrestItemList[i].Data = null;
                    } else {
                        m_CrestItemList[i].Data = m_Data.mCrestDatas[i];
                    }
                }
            }
        }

        private void TanlentClickEvent() {
            m_TalentPanel.gameObject.SetActive(true);
            m_TalentPanel.Data = m_Data;
        }
        /// <summary>
        /// Hides the talent panel so that only the skill panel shows.
        /// </summary>
        private void SkillClickEvent(MagicDragonSkillData data) {
            m_TalentPanel.gameObject.SetActive(false);
            m_SkillPanel.gameObject.SetActive(true);
            m_SkillPanel.Data = data;
        }
        private void LieZhuanBtnClickEvent() {
            // Plays a sound by its configured ID, then swaps the talent panel for the biography
            // panel fed with the base config.
            GameAudioManager.Inst.PlayAudioByID(113, false, null);
            m_TalentPanel.gameObject.SetActive(false);
            m_LieZhuanPanel.gameObject.SetActive(true);
            m_LieZhuanPanel.Data = m_Data.mBaseConfig;
        }
        private void CloseWindow() {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.MagicDragonInfoShowWindow);
        }
    }
}
