/*
 * Draws one guild row of a ranking from a SociatyRankData entry. OnAwake caches the child text and
 * image widgets once, so InitView can redraw the same row with another entry. InitView fills the
 * order cell and its background icon, then writes name, level, stage, member count and power. When
 * the entry's UID matches the viewer's own guild, each of these values is wrapped in the
 * RankList_MyItemColor format.
 */
using HonorCore.Config;
using HonorCore.Enent;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
	public class SociatyRankItem : MonoSwitch
	{
		#region 成员
        AorText m_order;
        AorText m_name;
        AorText m_advanceLv;
        AorText m_level;
        AorText m_memberCount;
        AorText m_Power;
        SociatyRankData CurrentData;
        private Transform m_Transform;
        private AorImage mRankBG;

		#endregion
        public override void OnAwake()
        {
            base.OnAwake();
            m_Transform = transform;
            mRankBG = m_Transform.Find("Rank/bg").GetComponent<AorImage>();
            m_order = m_Transform.Find("Rank/order").GetComponent<AorText>();
            m_name = m_Transform.Find("name").GetComponent<AorText>();
            m_advanceLv = m_Transform.Find("advanceLv").GetComponent<AorText>();
            m_level = m_Transform.Find("level").GetComponent<AorText>();
            m_memberCount = m_Transform.Find("memberCount").GetComponent<AorText>();
            m_Power = m_Transform.Find("Power").GetComponent<AorText>();
        }
        public void InitView(RankData data)
        {
            CurrentData = data as SociatyRankData;
            m_order.gameObject.SetActive(true);
            // An order of 0 or below shows the localised not-ranked text and hides the rank
            // background.
            if (CurrentData.Order <= 0)
            {
                m_order.text = Lang.get("RankList_NotInRank");
                mRankBG.gameObject.SetActive(false);
            }
            else
            {
                // Orders 1 to 3 use per-rank icons; others use the generic one. The native size is
                // applied inside the load callback, so it uses the sprite that actually arrived.
                if (CurrentData.Order == 1 || CurrentData.Order == 2 || CurrentData.Order == 3)
                {
                    mRankBG.LoadImage("Atlas/NewTagIcon/NewTagIconAtlas_RGB", "RankOrder_" + CurrentData.Order,
                        (img) =>
                        {
                            img.SetNativeSize();
                        });
                }
                else
                {
                    mRankBG.LoadImage("Atlas/NewTagIcon/NewTagIconAtlas_RGB", "RankOrder",
                        (img) =>
                        {
                            img.SetNativeSize();
                        });
                }

                m_order.text = CurrentData.Order.ToString();
            }
            

            // The row's UID is turned into a string to compare with the stored Uid of the viewer's
            // guild.
            bool showColor = CurrentData.UID.ToString() == SociatySystemModel.Inst.MySociatyData.Uid;
            m_name.text = showColor ? Lang.get("RankList_MyItemColor", CurrentData.Name) : CurrentData.Name;
            m_level.text = showColor ? Lang.get("RankList_MyItemColor", CurrentData.Level) : CurrentData.Level.ToString();

           
            
            // The stage label key is SociatyStage followed by the number, so AdvanceLv 2 reads
            // SociatyStage2.
            string advanceLvStr = Lang.get("SociatyStage" + CurrentData.AdvanceLv);
            m_advanceLv.text = showColor ? Lang.get("RankList_MyItemColor", advanceLvStr) : advanceLvStr;
            // Shows members against the cap for the guild's level; 18 members with a cap of 30
            // displays as 18/30.
            string memberCountStr = CurrentData.MemberCount + "/" +
                                    SociatySystemModel.GetMaxMemberCount(CurrentData.Level);
            m_memberCount.text = showColor ? Lang.get("RankList_MyItemColor", memberCountStr) : memberCountStr;
            m_Power.text = showColor ? Lang.get("RankList_MyItemColor", CurrentData.Power) : CurrentData.Power.ToString();
        }
	}
}
