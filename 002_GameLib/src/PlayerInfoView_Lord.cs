/*
 * Fills a player profile panel with the lord's name, id, guild, server, city map position, level
 * and experience, plus two recovering resources whose counts and refill countdowns are redrawn
 * every second. The constructor looks up each widget by path, wires the rename button and
 * subscribes to OnNickNameChange. ShowView reads the models, caches each resource's interval and
 * cap, draws once and starts a one-second timer on OnUpDate. Hide and OnDestroy both remove that
 * timer, and only OnDestroy drops the event listener. A rename goes through a window callback and
 * a server request; on success it updates the models and raises the nickname event that refreshes
 * the name label.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Enent;
using HonorFore.GUI.AorUI.layout;
using HonorCore.Misc;
using HonorCore.Net;
using HonorFore.App;
using HonorCore.Time;
using HonorFore.Asset;

namespace GameLib
{
    /// <summary>
    /// This is a plain class, not a MonoBehaviour, so its owner must call ShowView, Hide and
    /// OnDestroy itself.
    /// </summary>
    public class PlayerInfoView_Lord
    {
        //base Info
        private GameObject m_objWgt;
        private Text m_txtName;
        private Text m_txtServer;
        private Text m_txtLocalization;
        private Text m_txtId;
        private Text m_txtUnion;
        private Slider m_sldExp;
        private Text m_txtExp;
        private Text m_txtLv;
        private Text m_txtTili;
        private AorImage m_imgTiliTitle;
        private Text m_txtTili_Next_1;
        private Text m_txtTili_Next_2;
        private Text m_txtTili_All_1;
        private Text m_txtTili_All_2;

        private Text m_txtTaofaling;
	    private AorImage m_imgTaofalingTitle;
        private Text m_txtTaofaling_Next_1;
        private Text m_txtTaofaling_Next_2;
        private Text m_txtTaofaling_All_1;
        private Text m_txtTaofaling_All_2;

		private PlayerModel m_kModel;
        /// <summary>
        /// Recovery interval and cap for each resource. ShowView caches them and OnUpDate reads
        /// them on every tick, so they change only when ShowView runs again.
        /// </summary>
        private int m_nPveTimeInternal;
        private int m_nPveMaxPoint;
        private int m_nPvpTimeInternal;
        private int m_nPvpMaxPoint;
        private string m_strPveName;
        private string m_strPvpName;
		
        public PlayerInfoView_Lord(GameObject obj)
        {
			m_objWgt = obj;
		    m_txtLocalization = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_Localization/Txt_ID", true);		
		    m_txtServer = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_Server/Txt_ID", true);
            m_txtName = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_Name", true);
			AorButton changeNameBtn = UIUtils.GetChild<AorButton>(m_objWgt, "Info/Txt_Name/Btn_ChangeName", true);
			// Clicking the button opens the rename window through OnBtnChangeNameClick.
			changeNameBtn.onClick.AddListener(OnBtnChangeNameClick);
		    m_txtId = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_ID/Txt_ID", true);
		    m_txtUnion = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_Union/Txt_ID", true);

		    m_sldExp = UIUtils.GetChild<Slider>(m_objWgt, "Info/Sld_Exp", true);
		    m_txtExp = UIUtils.GetChild<Text>(m_objWgt, "Info/Sld_Exp/Lbl_Exp", true);
		    m_txtLv = UIUtils.GetChild<Text>(m_objWgt, "Info/Sld_Exp/Lbl_Lv", true);

		    //pve
		    m_txtTili = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_Tili", true);
		    m_imgTiliTitle = UIUtils.GetChild<AorImage>(m_objWgt, "Info/Txt_Tili/Image", true);
		    m_txtTili_Next_1 = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_TiliNext", true);
            m_txtTili_All_1 = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_TiliAll", true);
            m_txtTili_Next_2 = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_TiliNext/Text", true);
            m_txtTili_All_2 = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_TiliAll/Text", true);

            //pvp
            m_txtTaofaling = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_Taofaling", true);
            m_imgTaofalingTitle = UIUtils.GetChild<AorImage>(m_objWgt, "Info/Txt_Taofaling/Image", true);
            m_txtTaofaling_Next_1 = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_TaofalingNext", true);
            m_txtTaofaling_All_1 = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_TaofalingAll", true);
            m_txtTaofaling_Next_2 = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_TaofalingNext/Text", true);
            m_txtTaofaling_All_2 = UIUtils.GetChild<Text>(m_objWgt, "Info/Txt_TaofalingAll/Text", true);

            // Registered here and removed only in OnDestroy, so the name label follows nickname
            // changes even while the panel is hidden.
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnNickNameChange, RefreshNameEvent);

            m_kModel = PlayerModel.Inst;
        }

	    public void OnDestroy()
	    {
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnNickNameChange, RefreshNameEvent);
            // Also stops the one-second timer, in case the panel is destroyed without a Hide call.
            TimerManager.RemoveTimer(OnUpDate);
	    }

	    public void ShowView()
	    {
		    m_objWgt.SetActive(true);
		    
		    m_txtName.text = m_kModel.Nickname;
		    m_txtId.text = m_kModel.Uid.ToString();
		    // 主公的公会通知
            if (SociatySystemModel.Inst.HasSociaty())
            {
                // The guild label shows NameSX in brackets followed by Name; with no guild it
                // shows a localised placeholder.
                m_txtUnion.text = "[" + SociatySystemModel.Inst.MySociatyData.NameSX + "]" + SociatySystemModel.Inst.MySociatyData.Name;
            }
            else
            {
                m_txtUnion.text = Lang.get("Common_Null");
            }
		    m_txtLv.text = Lang.get("Common_Level", m_kModel.Lv);

            m_txtServer.text = CommonModel.Inst.CurServerName;

		    int mapX = (int)MapModel.Instance.myCityMapPos.x;
		    int mapY = (int)MapModel.Instance.myCityMapPos.y;
		    // Shows the city's map position as formatted by StringUtils.Vector2ToString.
		    m_txtLocalization.text = StringUtils.Vector2ToString(MapModel.Instance.myCityMapPos);

            //方便后续时间改表调整
            m_strPveName = GameUtils.GetResChineseNameByType(ResType.Res_Pve);
            m_strPvpName = GameUtils.GetResChineseNameByType(ResType.Res_Pvp);
            // Both resource titles use sprites from the same common atlas, picked by resource
            // type.
            m_imgTiliTitle.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_Pve));
            m_imgTaofalingTitle.LoadImage("Atlas/Common/RGB/Common_RGB", GameUtils.GetResSpriteNameByType_2(ResType.Res_Pvp));

            long lastSegment = m_kModel.GetCurrentLVBeyond;
            long currSegment = m_kModel.GetCurrentLVSegment;
            //经验条
            m_sldExp.value = PlayerModel.Inst.GetCurrenBeyondExp;
            // The label shows progress within the current level as beyond/segment, while the
            // slider takes GetCurrenBeyondExp straight from the model.
            m_txtExp.text = string.Format("{0}/{1}",lastSegment,currSegment);

            //pve
            m_nPveTimeInternal = m_kModel.PveRecoveryInterval;
            m_nPveMaxPoint = m_kModel.GetMaxPvePoint();
            
            //pvp
            m_nPvpTimeInternal = m_kModel.PvPRecoveryInterval;
            m_nPvpMaxPoint = m_kModel.GetMaxPvpPoint();

            // Draws right away so the labels are filled before the first timer tick one second
            // later.
            OnUpDate();

            //输出计时器
            TimerManager.AddTimer(1f, OnUpDate);
	    }

        //频繁刷新，输出显示
        void OnUpDate()
        {
            //pve
            m_txtTili.text = string.Format("{0}/{1}", m_kModel.GetCoinCount(ResType.Res_Pve), m_nPveMaxPoint);
            // Countdowns run only while the point count is below the cap; at or above it, both
            // time labels show dashes.
            if (m_kModel.PvePoint < m_nPveMaxPoint)
            {
                // Seconds until the next point: the last recovery time plus one interval, minus
                // now. For example, last 1000, interval 300 and now 1100 give 200.
                int nextTime = m_kModel.PveLastRTime + m_nPveTimeInternal - TimeKit.GetSecondTime();
                // Seconds until full: each missing point costs one interval, less the time since
                // the last recovery. For example, cap 100, 97 points, interval 300 and 100 s
                // elapsed give 3 × 300 − 100 = 800.
                int allTime = (m_nPveMaxPoint - m_kModel.PvePoint) * m_nPveTimeInternal - (TimeKit.GetSecondTime() - m_kModel.PveLastRTime);
                string nextTimeDesc = TimeUtils.GetTimeDescExtra(m_kModel.PveLastRTime);
                
                m_txtTili_Next_1.text = Lang.get("PlayerInfo_PveRecoverTime", m_strPveName);
                m_txtTili_Next_2.text = TimeUtils.GetTimeDesc(nextTime, 3);

                m_txtTili_All_1.text = Lang.get("PlayerInfo_PveRecoverAllTime", m_strPveName);
                m_txtTili_All_2.text = TimeUtils.GetTimeDesc(allTime, 3);
            }else
            {
                m_txtTili_Next_1.text = Lang.get("PlayerInfo_PveRecoverTime", m_strPveName);
                m_txtTili_All_1.text = Lang.get("PlayerInfo_PveRecoverAllTime", m_strPveName);
                
                m_txtTili_Next_2.text = "--:--:--";
                m_txtTili_All_2.text = "--:--:--";
            }

            //pvp
            m_txtTaofaling.text = string.Format("{0}/{1}", m_kModel.GetCoinCount(ResType.Res_Pvp), m_nPvpMaxPoint);
            // Pvp follows the same rules as Pve, using its own cached interval and cap.
            if (m_kModel.PvpPoint < m_nPvpMaxPoint)
            {
                int nextTime = m_kModel.PvpLastRTime + m_nPvpTimeInternal - TimeKit.GetSecondTime();
                int allTime = (m_nPvpMaxPoint - m_kModel.PvpPoint) * m_nPvpTimeInternal - (TimeKit.GetSecondTime() - m_kModel.PvpLastRTime);
                string nextTimeDesc = TimeUtils.GetTimeDescExtra(m_kModel.PvpLastRTime);
                
                m_txtTaofaling_Next_1.text = Lang.get("PlayerInfo_PvpRecoverTime", m_strPvpName);
                m_txtTaofaling_All_1.text = Lang.get("PlayerInfo_PvpRecoverAllTime", m_strPvpName);

                m_txtTaofaling_Next_2.text = TimeUtils.GetTimeDesc(nextTime, 3);
                m_txtTaofaling_All_2.text = TimeUtils.GetTimeDesc(allTime, 3);
            }
            else
            {
                m_txtTaofaling_Next_1.text = Lang.get("PlayerInfo_PvpRecoverTime", m_strPvpName);
                m_txtTaofaling_All_1.text = Lang.get("PlayerInfo_PvpRecoverAllTime", m_strPvpName);

                m_txtTaofaling_Next_2.text = "--:--:--";
                m_txtTaofaling_All_2.text = "--:--:--";
            }

        }



        public void Hide()
		{
			m_objWgt.SetActive(false);
            // Stops the per-second refresh while hidden; ShowView starts it again.
            TimerManager.RemoveTimer(OnUpDate);
		}


        /// <summary>
        /// Handles OnNickNameChange, including the event this class raises after a successful
        /// rename. It rereads the model and ignores the event arguments.
        /// </summary>
        private void RefreshNameEvent(params object[] _Args)
        {
            m_txtName.text = m_kModel.Nickname;
        }

        private void OnBtnChangeNameClick()
        {
            string args = Lang.get( "ChangeNickName_Tip9");
            // The rename cost comes from global config as a string and is parsed to an int.
            int ChangeNickNameCost = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.ChangeNickNameCost));
            // The configured value is multiplied by GameUtils.ONE_HOUR_SECOND and added to the
            // last rename stamp. The resulting stamp is passed to the rename window.
            int ChangeNickInterval = StringUtils.Str2Int(GameUtils.GetGlobalDef(GlobalDef.ChangeNickInterval)) * GameUtils.ONE_HOUR_SECOND + PlayerModel.Inst.LastChangeNickNameStamp;
            // Counts the renames done so far; the callback treats a count of 0 as a free rename.
            int ShowCounts = PlayerModel.Inst.ChangeNickNameCount;
            ShowWindowManager.Instance.OpenUI(Def.eWindowType.ChangeNickNameWindow, ELoadType.Sync, args, ChangeNickNameCost, ChangeNickInterval, ShowCounts, 
                    new CallBack<string>(
                        (newName) =>
                        {
                            // The first rename (count 0) skips the cost check. Later renames need
                            // enough Res_Rmb for the configured cost, and a failed check returns
                            // with the window still open.
                            if (PlayerModel.Inst.ChangeNickNameCount > 0 && !PlayerModel.Inst.CheckCoinEnough(ResType.Res_Rmb, ChangeNickNameCost, true))
                            {
                                //cost is not enough 
                                return;
                            }
                            // The server decides validity. On a false result nothing changes and
                            // the window stays open.
                            GameNetBase.getNet<UserInfoNet>().SendUpdateUserNickName(newName, new CallBack<bool>(
                                    (_IsValid) =>
                                    {
                                        if (_IsValid)
                                        {
                                            // The cost is deducted only for paid renames, judged
                                            // by the count before the increment below.
                                            if (PlayerModel.Inst.ChangeNickNameCount > 0)
                                            {
                                                PlayerModel.Inst.UseCoinResource(ResType.Res_Rmb, ChangeNickNameCost);
                                            }
                                            PlayerModel.Inst.ChangeNickNameCount++;
                                            PlayerModel.Inst.Nickname = newName;
                                            // Raising the event refreshes this panel's name label
                                            // through RefreshNameEvent, along with any other
                                            // listeners.
                                            AppMain.Instance.GlobalEvent.DispatchEvent(eName.OnNickNameChange);
                                            PopViewManager.Instance.ShowFloatView(Lang.get("ChangeNickName_Tip6"), 0.5f, 0.0f);
                                            // When the player is the guild's president, the cached
                                            // guild data's masterName is updated to the new name
                                            // as well.
                                            if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySelf.Position == SociatyPositionType.President)
                                            {
                                                SociatySystemModel.Inst.MySociatyData.masterName = newName;
                                            }
                                            // Fire the changenickname win close event
                                            ShowWindowManager.Instance.CloseUI(Def.eWindowType.ChangeNickNameWindow, null);
                                        }
                                    }));
                        }));
        }
    }

}
