/*
 * Client side of the sociaty feature's server traffic. It installs push handlers that fold server
 * broadcasts into the shared singleton models (SociatySystemModel, SociatyAllyModel,
 * SociatySupportModel, MapTownModel) and chat state, and it offers request methods that send
 * ErlKVMessage paths through the inherited Access call and parse the replies. Push handlers read
 * the "msg" value by fixed positions, update those models, then dispatch a global event so
 * listeners can refresh. Most request handlers return early unless the receive state is Succeed,
 * so their callbacks fire only on success. Joining chains requests: agreeApply fetches members,
 * then cities, and only then announces the join.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HonorCore;
using HonorCore.Net;
using HonorCore.Net.Erl;
using HonorCore.Time;
using HonorCore.Misc;
using HonorFore.App;

namespace GameLib
{
    public class SociatySystemNet : GameNetBase
    {
        /// <summary>
        /// Second-based time of the last member fetch started by DelayGetMember. It starts at 0,
        /// and only DelayGetMember writes it.
        /// </summary>
        public int GetMemberLastTimer = 0;
        /// <summary>
        /// Installs the push listeners by calling each Broadcast method in turn; each one registers
        /// a lambda with GlobalNet.addEvent under a server event name. ListeningSociatyNameChange
        /// is not called here, so its listener has to be registered separately.
        /// </summary>
        public void RegistSociatyBroadcast()
        {
            BroadcastApply();
            BroadcastCancelApply();
            BroadcastRefuseApply();
            BroadcastAgreeApply();
            BroadcastAgreeApplyExceptApplier();
            BroadcastAgreeInvitation();
            corps_request_enter();
            BroadcastKickOut();
            BroadcastQuit();
            BroadcastTechLevelUp();
            BroadcastInvited();
            BroadcastSetPosition();
            BroadcastTranslatePosition();
            BroadcastReplacePresident();
            BroadcastDismiss();
            BroadcastExpUpdate();
            BroadcastChangeFlag();
            BroadcastAbandonCity();
            BroadcastCancelAbandonCity();
            BroadcastSociatyTecUpdate();
            SociatyNoticeChange_Public_Listen();
            SociatyNoticeChange_Private_Listen();
            BroadcastSociatySupportChange();
            BroadcastAskNewSociatySupport();
            BroadcastInviteSociatyAlly();
            BroadcastAgreeInviteSociatyAlly();
            BroadcastDissolutionSociatyAlly();
            BroadcastAddSociatyAllyMember();
            BroadcastDeleteSociatyAllyMember();
            BroadcastSetPower();
            BroadcastSetPosName();
            BroadcastArmyStageChange();
            BroadcastStartDownArmyStageChange();
            BroadcastStartUpStageChange();
            BroadcastTechPointUpdate();
            BroadcastTeamDiss();
            BroadcastTeamTotemChange();
            BroadcastTeamTickMember();
            BroadcastTeamAddMember();
            BroadcastPowerChange();
            BroadcastSocityMemberNameChange();
            BroadcastSocityTowerNameChange();
        }
        /// <summary>
        /// Handles "corps_request", a player applying to join; the payload is parsed as an
        /// application row by ParseApplyData. The row is kept only when the local player belongs to
        /// a sociaty, and HasCheckApply is then reset to false. A uid already in the apply list is
        /// skipped, which keeps the list free of duplicates and suppresses SociatyApplyUpdate for
        /// repeated pushes.
        /// </summary>
        public void BroadcastApply()
        {
            GlobalNet.addEvent("corps_request", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                SociatyMemberData applyData = new SociatyMemberData();
                applyData.ParseApplyData(data);
                if (SociatySystemModel.Inst.HasSociaty())
                {
                    SociatySystemModel.Inst.HasCheckApply = false;
                    if (!SociatySystemModel.Inst.MySociatyData.GetApplyList().Exists((SociatyMemberData v) => { return v.Uid.Equals(applyData.Uid); }))
                    {
                        SociatySystemModel.Inst.MySociatyData.AddApplyData(applyData);
                        AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyApplyUpdate);
                    }
                }
            });
        }

        /// <summary>
        /// Handles "town_owner_info", whose payload is [cityId, [uid, name]]. The inner uid and
        /// name go to SetMemberNameByUid to rename that member in MySociatyData. No event is
        /// dispatched, so views only see the new name on their next redraw.
        /// </summary>
        public void BroadcastSocityMemberNameChange()
        {
            GlobalNet.addEvent("town_owner_info", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;

                long cityId = StringUtils.ToLong(data.Value[0].GetValueString());
                ErlArray strData = data.Value[1] as ErlArray;
                string uid = strData.Value[0].GetValueString();
                string name = strData.Value[1].GetValueString();

                SociatySystemModel.Inst.MySociatyData.SetMemberNameByUid(uid, name);
            });
        }

        /// <summary>
        /// Handles "town_onwer_change", whose payload is [cityId, name, uid]; the uid is parsed as
        /// a long. ChangeCityer receives them in the order cityId, uid, name, which differs from
        /// the wire order, so keep this mapping in step if the payload changes.
        /// </summary>
        public void BroadcastSocityTowerNameChange()
        {
            GlobalNet.addEvent("town_onwer_change", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;

                long cityId = StringUtils.ToLong(data.Value[0].GetValueString());
                string name = data.Value[1].GetValueString();
                long uid = StringUtils.ToLong(data.Value[2].GetValueString());

                SociatySystemModel.Inst.MySociatyData.ChangeCityer(cityId, uid, name);
            });
        }


        /// <summary>
        /// Handles "set_power", an ErlList of [positionType, name, permissionValue] triples. Each
        /// permission value is written into SociatyPermissionsDic under its position type, while a
        /// non-empty name replaces PositionNameList at the entry's list index i rather than at the
        /// type; an empty name keeps the current one. SoicatyPowerChange is dispatched inside the
        /// loop, once per entry. Example: with entries [1,"",5] and [2,"Chief",9], permissions 1→5
        /// and 2→9 are stored and only PositionNameList[1] becomes "Chief".
        /// </summary>
        public void BroadcastPowerChange()
        {
            GlobalNet.addEvent("set_power", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlList data = msg.GetValue("msg") as HonorCore.Net.Erl.ErlList;

                for (int i = 0; i < data.Value.Length; i++)
                {
                    ErlArray tempData = data.Value[i] as ErlArray;

                    SociatyPositionType type = (SociatyPositionType)StringUtils.ToInt(tempData.Value[0].GetValueString());
                    string name = tempData.Value[1].GetValueString();
                    int quanxianNumber = StringUtils.ToInt(tempData.Value[2].GetValueString());

                    SociatySystemModel.Inst.SociatyPermissionsDic[type] = quanxianNumber;
                    if (!string.IsNullOrEmpty(name))
                    {
                        SociatySystemModel.Inst.PositionNameList[i] = name;
                    }
                    Main.Inst.GlobalEvent.DispatchEvent(eName.SoicatyPowerChange);
                }
            });
        }

        /// <summary>
        /// Handles "corps_cancel_request"; the payload is the applicant's uid alone. The row is
        /// removed only when the local player has a sociaty and the uid is in the apply list, so a
        /// cancel for an unknown applicant changes nothing and fires no event.
        /// </summary>
        public void BroadcastCancelApply()
        {
            GlobalNet.addEvent("corps_cancel_request", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlType data = msg.GetValue("msg");
                string uid = data.GetValueString();
                if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySociatyData.GetApplyList().Exists((SociatyMemberData v) => { return v.Uid.Equals(uid); }))
                {
                    SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.GetApplyList().Find((SociatyMemberData v) => { return v.Uid.Equals(uid); });
                    SociatySystemModel.Inst.MySociatyData.RemoveApplyData(member);
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyApplyUpdate);
                }
            });
        }

        /// <summary>
        /// Handles "corps_refuse_request", whose payload is [sociatyUid, applicantUid]. The
        /// applicant is dropped from both the apply list and RecomendInvitationList if present.
        /// When the refused applicant is the local player, the refusing sociaty is also taken off
        /// SociatyRecommendList and RecommendUidList, and SociatyInvitationUpdate is dispatched for
        /// the match.
        /// </summary>
        public void BroadcastRefuseApply()
        {
            GlobalNet.addEvent("corps_refuse_request", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;

                string sociatyUid = data.Value[0].GetValueString();
                string uid = data.Value[1].GetValueString();

                if (SociatySystemModel.Inst.MySociatyData.GetApplyList().Exists(v => v.Uid.Equals(uid)))
                {
                    SociatyMemberData applyData = SociatySystemModel.Inst.MySociatyData.GetApplyList().Find(v => v.Uid.Equals(uid));
                    SociatySystemModel.Inst.MySociatyData.RemoveApplyData(applyData);
                }

                if (SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Exists(v => v.Uid.Equals(uid)))
                {
                    SociatyMemberData invitationData = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Find(v => v.Uid.Equals(uid));
                    SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(invitationData);
                }

                if (PlayerModel.Inst.Uid.Equals(uid))
                {
                    for (int i = 0; i < SociatySystemModel.Inst.SociatyRecommendList.Count; i++)
                    {
                        string sociatyUidTemp = sociatyUid;
                        if (SociatySystemModel.Inst.SociatyRecommendList[i].Uid.Equals(sociatyUidTemp))
                        {
                            SociatySystemModel.Inst.RecommendUidList.Remove(sociatyUidTemp);
                            SociatySystemModel.Inst.SociatyRecommendList.Remove(SociatySystemModel.Inst.SociatyRecommendList[i]);
                            AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyInvitationUpdate);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Handles "corps_agree_request", sent when the local player's application is accepted. The
        /// payload goes straight to agreeApply, which Applay also uses for immediate admissions.
        /// </summary>
        public void BroadcastAgreeApply()
        {
            GlobalNet.addEvent("corps_agree_request", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                agreeApply(data);
            });
        }

        /// <summary>
        /// Makes the local player a member of the sociaty given in erlArray[0]. It stores that uid
        /// and calls InitMySociatyTown, then reads erlArray[1] as a list of [sid, level] pairs for
        /// AddFightingCityData; for example, [[101,2],[205,0]] adds city 101 at level 2 and city
        /// 205 at level 0. The recommendation lists are cleared. Members are fetched first and
        /// cities only inside that callback. The award state, invitation cleanup and
        /// SociatyJoinSuccessfully event come last, so listeners see both lists filled. If either
        /// request fails, its callback never runs and the join event is not sent.
        /// </summary>
        private void agreeApply(ErlArray erlArray)
        {
            string sociatyUid = erlArray.Value[0].GetValueString();
            SociatySystemModel.Inst.MySociatyData.Uid = sociatyUid;
            SociatySystemModel.Inst.MySociatyData.InitMySociatyTown();
            ErlArray userdata = erlArray.Value[1] as ErlArray;
            int tempSid = 0;
            int tempAdcvnceLevel = 0;
            for (int i = 0; i < userdata.Value.Length; i++)
            {
                ErlArray arrayTemp = userdata.Value[i] as ErlArray;
                tempSid = StringUtils.Str2Int(arrayTemp.Value[0].GetValueString());
                tempAdcvnceLevel = StringUtils.Str2Int(arrayTemp.Value[1].GetValueString());
                SociatySystemModel.Inst.MySociatyData.AddFightingCityData(tempSid, tempAdcvnceLevel);
            }
            SociatySystemModel.Inst.SociatyRecommendList.Clear();
            SociatySystemModel.Inst.RecommendUidList.Clear();
            GetMember(() =>
            {
                GetCity(() =>
                {
                    JoinSociatyAwardModel.Inst.UpdateState(TaskState.FinishButNotAward);
                    SociatySystemModel.Inst.ClearInvitationData();
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyJoinSuccessfully, PlayerModel.Inst.Uid);
                });
            });
        }

        /// <summary>
        /// Handles "corps_agree_request_member", sent to existing members when someone is admitted;
        /// payload[0] is the new member's uid. The member list is refetched, and
        /// SociatyMemberUpdate carries that uid once the reply arrives. The apply and invitation
        /// removals below do not depend on that fetch's callback.
        /// </summary>
        public void BroadcastAgreeApplyExceptApplier()
        {
            GlobalNet.addEvent("corps_agree_request_member", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                string uid = data.Value[0].GetValueString();
                GetMember(() =>
                {
                    string memberName = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(uid).name;
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyMemberUpdate, uid);
                });

                if (SociatySystemModel.Inst.MySociatyData.GetApplyList().Exists((SociatyMemberData v) => v.Uid.Equals(uid)))
                {
                    SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.GetApplyList().Find((SociatyMemberData v) => v.Uid.Equals(uid));
                    SociatySystemModel.Inst.MySociatyData.RemoveApplyData(member);
                }

                if (SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Exists((SociatyMemberData v) => v.Uid.Equals(uid)))
                {
                    SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Find((SociatyMemberData v) => v.Uid.Equals(uid));
                    SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(member);
                }
            });
        }

        /// <summary>
        /// Handles "corps_agree_invite". It shares SomeoneJoinSociaty with the
        /// "corps_request_enter" handler because both payloads are [sociatyUid, uid].
        /// </summary>
        public void BroadcastAgreeInvitation()
        {
            GlobalNet.addEvent("corps_agree_invite", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                SomeoneJoinSociaty(data);
            });
        }

        /// <summary>
        /// Handles "corps_request_enter" with the same [sociatyUid, uid] payload and the same
        /// processing as an accepted invitation.
        /// </summary>
        public void corps_request_enter()
        {
            GlobalNet.addEvent("corps_request_enter", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                SomeoneJoinSociaty(data);
            });
        }

        /// <summary>
        /// Reacts to a player joining some sociaty. The member list is refetched only when the
        /// local player has a sociaty whose uid equals erlArray[0]. The joiner is removed from the
        /// apply and invitation lists whichever sociaty they joined, so a player who joined
        /// elsewhere also leaves these lists.
        /// </summary>
        private void SomeoneJoinSociaty(ErlArray erlArray)
        {
            string sociatyUid = erlArray.Value[0].GetValueString();
            string uid = erlArray.Value[1].GetValueString();

            if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySociatyData.Uid.Equals(sociatyUid))
            {
                GetMember(() =>
                {
                    string memberName = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(uid).name;
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyMemberUpdate, uid);
                });
            }
            // 删除申请
            if (SociatySystemModel.Inst.MySociatyData.GetApplyList().Exists((SociatyMemberData v) => v.Uid.Equals(uid)))
            {
                SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.GetApplyList().Find((SociatyMemberData v) => v.Uid.Equals(uid));
                SociatySystemModel.Inst.MySociatyData.RemoveApplyData(member);
            }
            // 如果被邀请列表里有，也删除
            if (SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Exists((SociatyMemberData v) => v.Uid.Equals(uid)))
            {
                SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Find((SociatyMemberData v) => v.Uid.Equals(uid));
                SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Remove(member);
            }
        }



        /// <summary>
        /// Handles "corps_kickout"; the payload is the removed uid. The member is looked up before
        /// the HasSociaty test, and SociatyMemberKickOut is dispatched first in both branches. If
        /// the local player is the one removed, MySociatyData.Quit(false) ends the membership,
        /// every window except the main page closes, and Legion and Union chat records are cleared.
        /// Otherwise the member is only taken out of MemberList before SociatyMemberUpdate.
        /// </summary>
        public void BroadcastKickOut()
        {
            GlobalNet.addEvent("corps_kickout", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlType data = msg.GetValue("msg");
                string uid = data.GetValueString();
                SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(uid);
                string name = member.name;
                if (SociatySystemModel.Inst.HasSociaty())
                {
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyMemberKickOut, uid);
                    if (PlayerModel.Inst.Uid.Equals(uid))
                    {
                        SociatySystemModel.Inst.MySociatyData.Quit(false);
                        AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyMemberUpdate, uid);
                        ShowWindowManager.Instance.CloseAllWindowUIExcept(Def.eWindowType.TS_MainPage);
                        ChatModel.Instance.ClearChatRecordByChannel(ChatChannel.Legion);
                        ChatModel.Instance.ClearChatRecordByChannel(ChatChannel.Union);
                    }
                    else
                    {
                        SociatySystemModel.Inst.MySociatyData.MemberList.Remove(member);
                        AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyMemberUpdate, uid);
                    }
                }
            });
        }

        /// <summary>
        /// Handles "corps_science_up", whose payload is [techUid, level]. The tech entry's current
        /// teamID is read and passed back, so only the level changes. Additive attributes from
        /// SocialTech are then recalculated.
        /// </summary>
        public void BroadcastTechLevelUp()
        {
            GlobalNet.addEvent("corps_science_up", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                long uid = StringUtils.ToLong(data.Value[0].GetValueString());
                int level = StringUtils.ToInt(data.Value[1].GetValueString());
                SociatyTecData tecData = SociatySystemModel.Inst.MySociatyData.GetTecData(uid);
                SociatySystemModel.Inst.MySociatyData.UpdateTecData(uid, level, tecData.teamID);
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.SocialTech, true);
            });
        }

        /// <summary>
        /// Handles "corps_quit"; the payload is the leaving member's uid. CancleCityer clears city
        /// ownership held by that uid before the row returned by GetMemberByUid is removed from
        /// MemberList.
        /// </summary>
        public void BroadcastQuit()
        {
            GlobalNet.addEvent("corps_quit", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlType data = msg.GetValue("msg");
                string uid = data.GetValueString();
                SociatySystemModel.Inst.MySociatyData.CancleCityer(uid);
                SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(uid);
                SociatySystemModel.Inst.MySociatyData.MemberList.Remove(member);
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyMemberUpdate, uid);
            });
        }

        /// <summary>
        /// Handles "corps_invite", an invitation to the local player. The payload holds seven
        /// values read in order by a running index: uid, name, level, stage, member count, banner
        /// icon id and country. Any added or reordered field must keep that sequence. A sociaty
        /// already in the invitation list is not added again, but SociatyInvitationUpdate is
        /// dispatched either way.
        /// </summary>
        public void BroadcastInvited()
        {
            GlobalNet.addEvent("corps_invite", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                SociatyData invitationData = new SociatyData();
                int index = 0;
                invitationData.Uid = data.Value[index++].GetValueString();
                invitationData.Name = data.Value[index++].GetValueString();
                invitationData.Level = StringUtils.Str2Int(data.Value[index++].GetValueString());
                invitationData.CurSociatyStage = StringUtils.ToInt(data.Value[index++].GetValueString());
                invitationData.memberCount = StringUtils.ToInt(data.Value[index++].GetValueString());
                invitationData.IconInfoData = new IconInfo(StringUtils.Str2Long(data.Value[index++].GetValueString()));
                invitationData.Country = StringUtils.Str2Int(data.Value[index++].GetValueString());

                if (!SociatySystemModel.Inst.GetSociatyInvitationList().Exists((SociatyData v) => v.Uid.Equals(invitationData.Uid)))
                {
                    SociatySystemModel.Inst.AddInvitationData(invitationData);
                }
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyInvitationUpdate);
            });
        }

        /// <summary>
        /// Handles "corps_set_position", whose payload is [uid, positionNumber]; the number is cast
        /// straight to SociatyPositionType. The event argument is a bool that is true only when the
        /// changed member is the local player.
        /// </summary>
        public void BroadcastSetPosition()
        {
            GlobalNet.addEvent("corps_set_position", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                string uid = data.Value[0].GetValueString();
                SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(uid);
                int posNumber = StringUtils.Str2Int(data.Value[1].GetValueString());
                string name = member.name;
                member.Position = (SociatyPositionType)posNumber;
                bool isSelf = false;
                if (PlayerModel.Inst.Uid.Equals(uid))
                {
                    isSelf = true;
                }
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyMemberUpdate, isSelf);
            });
        }

        /// <summary>
        /// Handles "corps_set_power", a single [positionType, permissionValue] pair that overwrites
        /// that position's entry in SociatyPermissionsDic. The event always passes false as its
        /// bool argument.
        /// </summary>
        public void BroadcastSetPower() /*设置权限*/
        {
            GlobalNet.addEvent("corps_set_power", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                int type = StringUtils.ToInt(data.Value[0].GetValueString());
                int quanxianNumber = StringUtils.ToInt(data.Value[1].GetValueString());
                SociatySystemModel.Inst.SociatyPermissionsDic[(SociatyPositionType)type] = quanxianNumber;
                bool isSelf = false;
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyMemberUpdate, isSelf);
            });
        }

        /// <summary>
        /// Handles "corps_set_position_name", a list of [positionType, name] pairs. Here
        /// PositionNameList is indexed by the type value in the entry, and empty names are skipped.
        /// No event is dispatched.
        /// </summary>
        public void BroadcastSetPosName() /*设置职位名字*/
        {
            GlobalNet.addEvent("corps_set_position_name", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                for (int i = 0; i < data.Value.Length; i++)
                {
                    ErlArray tempArray = data.Value[i] as ErlArray;
                    int type = StringUtils.ToInt(tempArray.Value[0].GetValueString());
                    string name = tempArray.Value[1].GetValueString();
                    if (!string.IsNullOrEmpty(name))
                    {
                        SociatySystemModel.Inst.PositionNameList[type] = name;
                    }
                }
            });
        }

        /// <summary>
        /// Handles "send_corps_set_grade", whose payload is one ErlInt holding the new stage.
        /// Storing it also zeroes monsterID and monsterCoord, the stage-up target that
        /// BroadcastStartUpStageChange and SociatyStartUpStage fill in.
        /// </summary>
        public void BroadcastArmyStageChange()
        {
            GlobalNet.addEvent("send_corps_set_grade", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlInt data = msg.GetValue("msg") as ErlInt;
                SociatySystemModel.Inst.MySociatyData.CurSociatyStage = data.Value;
                SociatySystemModel.Inst.MySociatyData.monsterID = 0;
                SociatySystemModel.Inst.MySociatyData.monsterCoord = Vector2.zero;
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyStageChange);
            });
        }

        /// <summary>
        /// Handles "group_dismiss", whose payload is an ErlByte carrying the team id. For a team in
        /// m_SociatyTeamDataDic, tech entries bound to it are reset to team 0 (the id is narrowed
        /// to int for that call), the team object is dismissed and removed from the dictionary, and
        /// MySelf.TeamID returns to 0. Attribute recalculation, the position change event, Legion
        /// chat clearing and the log line run even when the id is unknown.
        /// </summary>
        public void BroadcastTeamDiss()
        {
            GlobalNet.addEvent("group_dismiss", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlByte data = msg.GetValue("msg") as ErlByte;
                long iTeamId = StringUtils.ToLong(data.GetValueString());
                if (SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic.ContainsKey(iTeamId))
                {
                    SociatySystemModel.Inst.MySociatyData.UpdateTecDataTeamID((int)iTeamId, 0);
                    SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[iTeamId].DissmissTeam();
                    SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic.Remove(iTeamId);
                    SociatySystemModel.Inst.MySelf.TeamID = 0;
                }
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.SocialTech, true);
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnSociatyPositionChange);
                ChatModel.Instance.ClearChatRecordByChannel(ChatChannel.Legion);
                Log.Error("军团解散" + StringUtils.ToInt(data.GetValueString()));
            });
        }

        /// <summary>
        /// Handles "group_kick". The payload is only a team id, so the member removed from that
        /// team is MySelf.Uid, and MySelf.TeamID is set to 0. Attribute recalculation,
        /// SociatyTeamMemberUpdate and Legion chat clearing run whether or not the team is known.
        /// </summary>
        public void BroadcastTeamTickMember()
        {
            GlobalNet.addEvent("group_kick", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlByte data = msg.GetValue("msg") as ErlByte;
                long iTeamId = StringUtils.ToLong(data.GetValueString());
                if (SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic.ContainsKey(iTeamId))
                {
                    SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[iTeamId].RemoveMember(SociatySystemModel.Inst.MySelf.Uid);
                    SociatySystemModel.Inst.MySelf.TeamID = 0L;
                }
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.SocialTech);
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyTeamMemberUpdate);
                ChatModel.Instance.ClearChatRecordByChannel(ChatChannel.Legion);
                Log.Error("军团踢人" + iTeamId);
            });
        }

        /// <summary>
        /// Handles "group_add". As with group_kick, only a team id arrives; MySelf is added to that
        /// team when it exists in m_SociatyTeamDataDic, and attributes are recalculated either way.
        /// </summary>
        public void BroadcastTeamAddMember()
        {
            GlobalNet.addEvent("group_add", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlByte data = msg.GetValue("msg") as ErlByte;
                long iTeamId = StringUtils.ToLong(data.GetValueString());
                if (SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic.ContainsKey(iTeamId))
                {
                    SociatySystemModel.Inst.MySociatyData.m_SociatyTeamDataDic[iTeamId].AddMember(SociatySystemModel.Inst.MySelf);
                }
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.SocialTech);
                Log.Error("军团添加人" + iTeamId);
            });
        }

        /// <summary>
        /// Handles "group_statue", whose payload is three values: a first value, old and new. The
        /// tech entry addressed is old when old is non-zero, otherwise new. So attaching (old 0,
        /// new 7) and detaching (old 7, new 0) both address entry 7. When new is 0 the entry's team
        /// becomes 0; otherwise it becomes the first value. The level is kept in both cases.
        /// </summary>
        public void BroadcastTeamTotemChange()
        {
            GlobalNet.addEvent("group_statue", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                int uid = StringUtils.ToInt(data.Value[0].GetValueString());
                int old = StringUtils.ToInt(data.Value[1].GetValueString());
                int newType = StringUtils.ToInt(data.Value[2].GetValueString());
                long iTeamID = old != 0 ? old : newType;
                SociatyTecData tecData = SociatySystemModel.Inst.MySociatyData.GetTecData(iTeamID);
                if (newType == 0)
                {
                    SociatySystemModel.Inst.MySociatyData.UpdateTecData(iTeamID, tecData.Lv, 0);
                }
                else
                {
                    SociatySystemModel.Inst.MySociatyData.UpdateTecData(iTeamID, tecData.Lv, uid);
                }
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.SocialTech, true);
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnSociatyPositionChange);
            });
        }

        /// <summary>
        /// Handles "send_corps_grade_time": a single ErlInt is stored as downStageTime, then
        /// SociatyStageChange is dispatched.
        /// </summary>
        public void BroadcastStartDownArmyStageChange()
        {
            GlobalNet.addEvent("send_corps_grade_time", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlInt data = msg.GetValue("msg") as ErlInt;
                SociatySystemModel.Inst.MySociatyData.downStageTime = data.Value;
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyStageChange);
            });
        }

        /// <summary>
        /// Handles "send_corps_start_grade_up", whose payload is [coordinateString, monsterId]. The
        /// coordinate is parsed into a Vector2 by MapUtils.StrToUV. SociatyStartUpStage parses its
        /// reply into the same two fields.
        /// </summary>
        public void BroadcastStartUpStageChange()
        {
            GlobalNet.addEvent("send_corps_start_grade_up", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                SociatySystemModel.Inst.MySociatyData.monsterCoord = MapUtils.StrToUV(data.Value[0].GetValueString());
                SociatySystemModel.Inst.MySociatyData.monsterID = StringUtils.ToLong(data.Value[1].GetValueString());
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyStageChange);
            });
        }

        /// <summary>
        /// Handles "corps_trans_position", whose payload is [uid, positionNumber]. The current
        /// President is set to Normal first, then the target takes the new position, and masterName
        /// takes the target's name. The bool event argument is true when the target is the local
        /// player.
        /// </summary>
        public void BroadcastTranslatePosition()
        {
            GlobalNet.addEvent("corps_trans_position", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                string uid = data.Value[0].GetValueString();
                SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(uid);
                int posNumber = StringUtils.Str2Int(data.Value[1].GetValueString());
                string name = member.name;
                SociatySystemModel.Inst.MySociatyData.President.Position = SociatyPositionType.Normal;
                member.Position = (SociatyPositionType)posNumber;
                SociatySystemModel.Inst.MySociatyData.masterName = name;
                bool isSelf = false;
                if (PlayerModel.Inst.Uid.Equals(uid))
                {
                    isSelf = true;
                }
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyMemberUpdate, isSelf);
            });
        }

        /// <summary>
        /// Handles "corps_replace_owner", whose payload is [uid]. The current President is demoted
        /// to Normal before the named member becomes President, and masterName takes that member's
        /// name. MemberList is then re-sorted with the same key chain as GetMember, so its order
        /// reflects the new positions. The bool event argument is true when the new president is
        /// the local player.
        /// </summary>
        public void BroadcastReplacePresident()
        {
            GlobalNet.addEvent("corps_replace_owner", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                SociatySystemModel.Inst.MySociatyData.President.Position = SociatyPositionType.Normal;
                string uid = data.Value[0].GetValueString();
                SociatyMemberData member = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(uid);
                string name = member.name;
                member.Position = SociatyPositionType.President;
                SociatySystemModel.Inst.MySociatyData.masterName = name;
                bool isSelf = false;
                if (PlayerModel.Inst.Uid.Equals(uid))
                {
                    isSelf = true;
                }
                SociatySystemModel.Inst.MySociatyData.MemberList = SociatySystemModel.Inst.MySociatyData.MemberList.OrderBy(v => v.Position).ThenByDescending(v => v.onLine).ThenByDescending(v => v.Level).ThenByDescending(v => v.Contribution).ToList();
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyMemberUpdate, isSelf);
            });
        }

        /// <summary>
        /// Handles "corps_dissolve"; the payload is the dissolved sociaty's uid. Membership ends
        /// with Quit(true) only when it is the local player's sociaty. The uid is purged from the
        /// recommend list, the invitation list and RecommendUidList in every case. Legion and Union
        /// chat records are cleared and SociatyDismiss is dispatched for any dissolution that
        /// reaches this handler.
        /// </summary>
        public void BroadcastDismiss()
        {
            GlobalNet.addEvent("corps_dissolve", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlType data = msg.GetValue("msg");
                string sociatyUid = data.GetValueString();
                if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySociatyData.Uid.Equals(sociatyUid))
                {
                    SociatySystemModel.Inst.MySociatyData.Quit(true);
                }
                if (SociatySystemModel.Inst.SociatyRecommendList.Exists((SociatyData v) => v.Uid.Equals(sociatyUid)))
                {
                    SociatyData recommendData = SociatySystemModel.Inst.SociatyRecommendList.Find((SociatyData v) => v.Uid.Equals(sociatyUid));
                    SociatySystemModel.Inst.SociatyRecommendList.Remove(recommendData);
                }
                if (SociatySystemModel.Inst.GetSociatyInvitationList().Exists((SociatyData v) => v.Uid.Equals(sociatyUid)))
                {
                    SociatyData invitationData = SociatySystemModel.Inst.GetSociatyInvitationList().Find((SociatyData v) => v.Uid.Equals(sociatyUid));
                    SociatySystemModel.Inst.RemoveInvitationData(invitationData);
                }
                if (SociatySystemModel.Inst.RecommendUidList.Contains(sociatyUid))
                {
                    SociatySystemModel.Inst.RecommendUidList.Remove(sociatyUid);
                }
                ChatModel.Instance.ClearChatRecordByChannel(ChatChannel.Legion);
                ChatModel.Instance.ClearChatRecordByChannel(ChatChannel.Union);
                AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyDismiss, sociatyUid);
            });
        }

        /// <summary>
        /// Handles "corps_exp": one value, parsed with Str2Int and stored as the sociaty's Exp. It
        /// is ignored when the local player has no sociaty.
        /// </summary>
        public void BroadcastExpUpdate()
        {
            GlobalNet.addEvent("corps_exp", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlType data = msg.GetValue("msg");
                int exp = StringUtils.Str2Int(data.GetValueString());
                if (SociatySystemModel.Inst.HasSociaty())
                {
                    SociatySystemModel.Inst.MySociatyData.Exp = exp;
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyInfoUpdate);
                }
            });
        }

        /// <summary>
        /// Handles "corps_science_point": the sociaty's tech point total as one value, stored in
        /// TechNumber only while the player has a sociaty. SociatyTechUpLevel subtracts from the
        /// same field.
        /// </summary>
        public void BroadcastTechPointUpdate()
        {
            GlobalNet.addEvent("corps_science_point", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlType data = msg.GetValue("msg");
                int tecPoint = StringUtils.Str2Int(data.GetValueString());
                if (SociatySystemModel.Inst.HasSociaty())
                {
                    SociatySystemModel.Inst.MySociatyData.TechNumber = tecPoint;
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyInfoUpdate);
                }
            });
        }

        /// <summary>
        /// Handles "corps_change_banner", whose payload is [sociatyUid, bannerId]. MapTownModel is
        /// told about every banner change, whichever sociaty it belongs to. The banner is stored on
        /// MySociatyData, with SociatyInfoUpdate, only when the uid is the player's own sociaty.
        /// </summary>
        public void BroadcastChangeFlag()
        {
            GlobalNet.addEvent("corps_change_banner", (ErlKVMessage _msg) =>
            {
                ErlArray data = _msg.GetValue("msg") as ErlArray;
                string sociatyUid = data.Value[0].GetValueString();
                IconInfo banner = new IconInfo(StringUtils.Str2Long(data.Value[1].GetValueString()));
                MapTownModel.Instance.OnSociatyFlagChange(sociatyUid, banner);
                if (SociatySystemModel.Inst.HasSociaty() && sociatyUid == SociatySystemModel.Inst.MySociatyData.Uid)
                {
                    SociatySystemModel.Inst.MySociatyData.IconInfoData = banner;
                    AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyInfoUpdate);
                }
            });
        }

        /// <summary>
        /// Handles "corps_abandon_town", whose payload is [sociatyUid, citySid, giveUpTime]. While
        /// the player has a sociaty, the town is always reset on the map with owner 0, an empty
        /// name, icon 0 and giveUpTime. The city is removed from m_OccupatedCitySidList only when
        /// the uid is the player's sociaty and the list holds the city. In that case
        /// RemainGiveUpCityCount drops by one and SociatyAbandonCity is sent with the city id.
        /// </summary>
        public void BroadcastAbandonCity()
        {
            GlobalNet.addEvent("corps_abandon_town", (ErlKVMessage _msg) =>
            {
                if (SociatySystemModel.Inst.HasSociaty())
                {
                    ErlArray msg = _msg.GetValue("msg") as ErlArray;
                    string sociatyUid = msg.Value[0].GetValueString();
                    long citySid = StringUtils.Str2Long(msg.Value[1].GetValueString());
                    int giveUpTime = StringUtils.Str2Int(msg.Value[2].GetValueString());
                    MapTownModel.Instance.OnCityChange(citySid, 0, "", giveUpTime, new IconInfo(0), null, true);
                    if (SociatySystemModel.Inst.MySociatyData.Uid.Equals(sociatyUid) && SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Exists((SociatyCityData v) => v.config.id.Equals(citySid)))
                    {
                        SociatyCityData cityData = SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Find((SociatyCityData v) => v.config.id.Equals(citySid));
                        SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Remove(cityData);
                        SociatySystemModel.Inst.MySociatyData.RemainGiveUpCityCount--;
                        AppMain.Instance.GlobalEvent.DispatchEvent(eName.SociatyAbandonCity, citySid);
                    }
                }
            });
        }

        /// <summary>
        /// Handles "corps_abandoning_town", whose payload starts with [type, citySid]. Type 1
        /// starts an abandon countdown and carries two more values, a time and an hour count, at
        /// positions 2 and 3. Type 2 cancels the countdown, and any other type is logged. Both
        /// branches act only on cities in m_OccupatedCitySidList. SociatyAbandonCity is dispatched
        /// without arguments after any type.
        /// </summary>
        public void BroadcastCancelAbandonCity()
        {
            GlobalNet.addEvent("corps_abandoning_town", (ErlKVMessage _msg) =>
            {
                if (SociatySystemModel.Inst.HasSociaty())
                {
                    ErlArray msg = _msg.GetValue("msg") as ErlArray;
                    int type = StringUtils.Str2Int(msg.Value[0].GetValueString());
                    long citySid = StringUtils.Str2Long(msg.Value[1].GetValueString());
                    if (type == 1)
                    {
                        int time = StringUtils.Str2Int(msg.Value[2].GetValueString());
                        int giveUphour = StringUtils.Str2Int(msg.Value[3].GetValueString());
                        if (SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Exists((SociatyCityData v) => v.config.id.Equals(citySid)))
                        {
                            SociatySystemModel.Inst.MySociatyData.AbandonCity(citySid, time, giveUphour);
                        }
                    }
                    else if (type == 2)
                    {
                        if (SociatySystemModel.Inst.MySociatyData.m_OccupatedCitySidList.Exists((SociatyCityData v) => v.config.id.Equals(citySid)))
                        {
                            SociatySystemModel.Inst.MySociatyData.CancelAbandonCity(citySid);
                        }
                    }
                    else
                    {
                        Log.Error("BroadcastCancelAbandonCity, BroadCast Type Error: type is " + type);
                    }

                    Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAbandonCity);
                }
            });
        }

        /// <summary>
        /// Handles "corps_skill_up", whose payload is [techUid, level]. GetTecData is checked for
        /// null, so a tech uid with no local entry is ignored. The entry's teamID is kept while the
        /// level changes.
        /// </summary>
        public void BroadcastSociatyTecUpdate()
        {
            GlobalNet.addEvent("corps_skill_up", (ErlKVMessage _msg) =>
            {
                if (SociatySystemModel.Inst.HasSociaty())
                {
                    ErlArray msg = _msg.GetValue("msg") as ErlArray;
                    long uid = StringUtils.Str2Long(msg.Value[0].GetValueString());
                    int lv = StringUtils.Str2Int(msg.Value[1].GetValueString());
                    SociatyTecData tecData = SociatySystemModel.Inst.MySociatyData.GetTecData(uid);
                    if (tecData != null)
                    {
                        SociatySystemModel.Inst.MySociatyData.UpdateTecData(uid, lv, tecData.teamID);
                        AppMain.Instance.GlobalEvent.DispatchEvent(eName.AddAttrRecalculate, AddAttrSource.SocialTech, true);
                    }
                }
            });
        }

        /// <summary>
        /// Handles "complete_help"; the raw payload array is passed to SociatySupportModel only
        /// when the player has a sociaty.
        /// </summary>
        public void BroadcastSociatySupportChange()
        {
            GlobalNet.addEvent("complete_help", (ErlKVMessage _msg) =>
            {
                ErlArray _array = _msg.GetValue("msg") as ErlArray;
                if (SociatySystemModel.Inst.HasSociaty())
                {
                    SociatySupportModel.Inst.ParseListenSupportDataChange(_array);
                }
            });
        }

        /// <summary>
        /// Handles "request_help"; parsing is left to
        /// SociatySupportModel.ParseListenAskNewSupportData, again only for a player who has a
        /// sociaty.
        /// </summary>
        public void BroadcastAskNewSociatySupport()
        {
            GlobalNet.addEvent("request_help", (ErlKVMessage _msg) =>
            {
                ErlArray _array = _msg.GetValue("msg") as ErlArray;
                if (SociatySystemModel.Inst.HasSociaty())
                {
                    SociatySupportModel.Inst.ParseListenAskNewSupportData(_array);
                }
            });
        }

        /// <summary>
        /// Requests "/game/corps/get_base". The reply is [base, ally, activity]. The base record is
        /// always parsed into MySociatyData, while the ally and activity parts are passed on only
        /// when non-null. The callback runs after all three are handled.
        /// </summary>
        public void GetSociatyBase(CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_base");
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                ErlArray msgArray = erlMsg.GetValue("msg") as ErlArray;
                SociatySystemModel.Inst.MySociatyData.ParseBaseData(msgArray.Value[0] as ErlArray);
                if (msgArray.Value[1] != null)
                {
                    SociatyAllyModel.Instance.InitAllyData(msgArray.Value[1] as ErlArray);
                }
                if(msgArray.Value[2] != null)
                {
                    SociatySystemModel.Inst.InitScociatyActivity(msgArray.Value[2] as ErlArray);
                }
                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Requests another sociaty's record by uid from "/game/corps/get_other" and hands the raw
        /// reply array to the callback; nothing is stored locally.
        /// </summary>
        public void GetSociatyOther(string uid, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_other");
            msg.AddValue("uid", new ErlString(uid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                ErlArray msgArray = erlMsg.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback(msgArray);
                }
            });

        }

        /// <summary>
        /// Requests "/game/corps/get_recommends" with the uid sent as "cuid". The reply array goes
        /// to the callback unparsed.
        /// </summary>
        public void GetRecommend(string uid, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_recommends");
            msg.AddValue("cuid", new ErlString(uid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback(erlMsg.GetValue("msg") as ErlArray);
                }
            });

        }

        /// <summary>
        /// Fetches the invitation list from "/game/corps/get_role_invite_list" and returns the raw
        /// array; parsing and storage are left to the caller.
        /// </summary>
        public void GetInitation(CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_role_invite_list");
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback(erlMsg.GetValue("msg") as ErlArray);
                }
            });

        }

        /// <summary>
        /// Sends "/game/corps/check_invite" with the sociaty uid as "cuid" and an int type. The
        /// reply, read as an ErlArray, is passed through the object-typed callback.
        /// </summary>
        public void CheckInvite(string uid, int type, CallBack<object> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/check_invite");
            msg.AddValue("cuid", new ErlString(uid));
            msg.AddValue("type", new ErlInt(type));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback(erlMsg.GetValue("msg") as ErlArray);
                }
            });

        }

        /// <summary>
        /// Sends an application to the sociaty with the given uid. The reply is [flag, userData].
        /// Flag "1" means the player was admitted at once, and userData then goes through
        /// agreeApply, read at the same positions as the corps_agree_request payload. Any other
        /// flag leaves state untouched. The callback fires in both cases, so it cannot assume
        /// membership.
        /// </summary>
        public void Applay(string uid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/request");
            msg.AddValue("cuid", new ErlString(uid));

            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                ErlArray data = erlMsg.GetValue("msg") as ErlArray;
                if (data.Value[0].GetValueString().Equals("1"))
                {
                    ErlArray userData = data.Value[1] as ErlArray;
                    agreeApply(userData);
                }
                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Withdraws the application to the given sociaty. The reply body is not read, and local
        /// apply state is not changed here.
        /// </summary>
        public void CancelApplay(string uid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/cancel_request");
            msg.AddValue("cuid", new ErlString(uid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;

                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Searches sociaties by name through "/game/corps/search_by_name"; the raw result array
        /// goes to the callback.
        /// </summary>
        public void Search(string name, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/search_by_name");
            msg.AddValue("name", new ErlString(name));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback(erlMsg.GetValue("msg") as ErlArray);
                }
            });

        }

        /// <summary>
        /// Creates a sociaty from a name, the _sxName value sent as "short_name", a country number
        /// and the banner serialized by InfoToString. The reply's first element is the new sociaty
        /// uid and is the only value passed to the callback; MySociatyData is not filled here.
        /// </summary>
        public void Create(string name, string _sxName, int country, IconInfo banner, CallBack<string> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/create");
            msg.AddValue("name", new ErlString(name));
            msg.AddValue("short_name", new ErlString(_sxName));
            msg.AddValue("country", new ErlInt(country));
            msg.AddValue("banner", new ErlString(banner.InfoToString()));

            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                ErlArray data = erlMsg.GetValue("msg") as ErlArray;
                string uid = data.Value[0].GetValueString();
                if (callback != null)
                {
                    callback(uid);
                }
            });

        }

        /// <summary>
        /// Sends a new banner in its InfoToString form. This handler does not change the local
        /// banner; the corps_change_banner handler stores banners.
        /// </summary>
        public void ChangeFlag(IconInfo data, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/change_banner");
            msg.AddValue("banner", new ErlString(data.InfoToString()));

            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Sends "/game/corps/change_country" with the country number; the callback only signals
        /// success.
        /// </summary>
        public void ChangeCountry(int countryNum, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/change_country");
            msg.AddValue("country", new ErlInt(countryNum));

            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Queries town storage for the towns named in sid, sent as "town_sids", and returns the
        /// raw array.
        /// </summary>
        public void GetOccupyCityInfo(string sid, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/town_port/get_town_storage_info");
            msg.AddValue("town_sids", new ErlString(sid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                ErlArray data = erlMsg.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback(data);
                }
            });

        }

        /// <summary>
        /// Asks the server to let the player leave the sociaty. Nothing local changes in this
        /// handler; the callback only signals success.
        /// </summary>
        public void Quit(CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/quit");
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Throttled member fetch. If fewer than delayTime seconds separate now from
        /// GetMemberLastTimer, the callback runs at once against the cached list; otherwise the
        /// time is recorded and GetMember runs. Example with the default 15: a last fetch at 1000
        /// and a call at 1010 give |1000-1010| = 10 &lt; 15, so no request is sent, while a call at
        /// 1020 gives 20 and fetches again.
        /// </summary>
        public void DelayGetMember(CallBack callback, int delayTime = 15 /*延迟时间*/)
        {
            // Because the difference is absolute, a clock value earlier than the stored time
            // within the window also counts as recent.
            if (Mathf.Abs(GetMemberLastTimer - TimeKit.GetSecondTime()) < delayTime)
            {
                callback();
                return;
            }
            else
            {
                // The time is recorded before the request is sent, so a failed fetch still holds
                // off the next one for delayTime seconds.
                GetMemberLastTimer = TimeKit.GetSecondTime();
                GetMember(callback);
            }
        }

        /// <summary>
        /// Rebuilds MemberList from "/game/corps/get_corps_member". The list is cleared and every
        /// reply row parsed with ParseData. It is then sorted by Position ascending, then by higher
        /// onLine value, then higher Level, then higher Contribution. Example: two members with
        /// equal position and onLine at levels 30 and 10 sort with 30 first. If the request fails,
        /// the old list stays and the callback does not run.
        /// </summary>
        public void GetMember(CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_corps_member");
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                ErlArray data = erlMsg.GetValue("msg") as ErlArray;
                SociatySystemModel.Inst.MySociatyData.MemberList.Clear();
                for (int i = 0; i < data.Value.Length; i++)
                {
                    SociatyMemberData memData = new SociatyMemberData();
                    memData.ParseData(data.Value[i] as ErlArray);
                    SociatySystemModel.Inst.MySociatyData.MemberList.Add(memData);
                }
                SociatySystemModel.Inst.MySociatyData.MemberList = SociatySystemModel.Inst.MySociatyData.MemberList.OrderBy(v => v.Position).ThenByDescending(v => v.onLine).ThenByDescending(v => v.Level).ThenByDescending(v => v.Contribution).ToList();
                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Reloads pending applications. m_bShowRedPoint is set false, the apply list is cleared
        /// and refilled with rows parsed by ParseApplyData, and RedPoint_Update is dispatched with
        /// Union_UntreatedApply before the callback.
        /// </summary>
        public void GetApply(CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_corps_requests");
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                ErlArray data = erlMsg.GetValue("msg") as ErlArray;
                SociatySystemModel.Inst.m_bShowRedPoint = false;
                SociatySystemModel.Inst.MySociatyData.ClearApplyData();
                List<SociatyMemberData> applyDataList = new List<SociatyMemberData>();
                for (int i = 0; i < data.Value.Length; i++)
                {
                    SociatyMemberData memData = new SociatyMemberData();
                    memData.ParseApplyData(data.Value[i] as ErlArray);
                    applyDataList.Add(memData);
                }
                SociatySystemModel.Inst.MySociatyData.AddApplyList(applyDataList);

                Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RedPoint_Update, RedPointType.Union_UntreatedApply);

                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Sends "/game/corps/check_request" with uid under "ruids" and type as an int, and passes
        /// the reply array through. Local apply lists are not touched in this handler.
        /// </summary>
        public void CheckApply(string uid, int type, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/check_request");
            msg.AddValue("ruids", new ErlString(uid));
            msg.AddValue("type", new ErlInt(type));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback(erlMsg.GetValue("msg") as ErlArray);
                }
            });

        }

        /// <summary>
        /// Sends "/game/corps/trans_position" with the target as "ruid". Positions change locally
        /// in the corps_trans_position handler, not here.
        /// </summary>
        public void TranPosition(string uid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/trans_position");
            msg.AddValue("ruid", new ErlString(uid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Sends member ruid and position number pos. The model is updated by the
        /// corps_set_position handler, not by this reply.
        /// </summary>
        public void SetPosition(string uid, int pos, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/set_position");
            msg.AddValue("ruid", new ErlString(uid));
            msg.AddValue("pos", new ErlInt(pos));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Requests removal of member ruid. Local removal is left to the corps_kickout handler.
        /// </summary>
        public void KickOut(string uid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/kickout");
            msg.AddValue("ruid", new ErlString(uid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Loads candidates to invite, filtered by name. RecomendInvitationList is cleared and
        /// refilled with rows in the application layout read by ParseApplyData, and the raw array
        /// also goes to the callback.
        /// </summary>
        public void GetRecomendInvitation(string name, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_invite_role_list");

            msg.AddValue("name", new ErlString(name));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                ErlArray data = erlMsg.GetValue("msg") as ErlArray;
                SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Clear();
                for (int i = 0; i < data.Value.Length; i++)
                {
                    SociatyMemberData memData = new SociatyMemberData();
                    memData.ParseApplyData(data.Value[i] as ErlArray);
                    SociatySystemModel.Inst.MySociatyData.RecomendInvitationList.Add(memData);
                }

                if (callback != null)
                {
                    callback(data);
                }
            });
        }

        /// <summary>
        /// Sends "/game/corps/invite" with the uid string under "ruids" and passes the reply array
        /// through.
        /// </summary>
        public void Invite(string uid, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/invite");
            msg.AddValue("ruids", new ErlString(uid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback(erlMsg.GetValue("msg") as ErlArray);
                }
            });
        }


        /// <summary>
        /// Loads one page of the sociaty log. The enum maps to a server code: Annoucement→1,
        /// Task→2, CityDonate→3, CityFight→4, Other→5. Any other value keeps the default 1. The
        /// reply is stored under the original enum through UpdateSociatyLog, so CityFight sends
        /// type 4 but its logs are filed as CityFight.
        /// </summary>
        public void SociatyLog(SociatyLogType type, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_corps_log");
            int typeTemp = 1;
            if (type == SociatyLogType.Annoucement)
            {
                typeTemp = 1;
            }
            else if (type == SociatyLogType.CityFight)
            {
                typeTemp = 4;
            }
            else if (type == SociatyLogType.Task)
            {
                typeTemp = 2;
            }
            else if (type == SociatyLogType.CityDonate)
            {
                typeTemp = 3;
            }
            else if (type == SociatyLogType.Other)
            {
                typeTemp = 5;
            }

            msg.AddValue("type", new ErlInt(typeTemp));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }

                ErlKVMessage erlMsg = obj as ErlKVMessage;
                ErlArray logs = erlMsg.GetValue("msg") as ErlArray;
                SociatySystemModel.Inst.MySociatyData.UpdateSociatyLog(type, logs);

                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Posts notice text with the type as an int and the text under the key "context". The
        /// stored notices are written by the two notice listeners, not here.
        /// </summary>
        public void SetNotice(int type, string content, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/set_notice");
            msg.AddValue("type", new ErlInt(type));
            msg.AddValue("context", new ErlString(content));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Sends "/game/corps/replace_owner" with Uid as "ruid". Local positions follow the
        /// corps_replace_owner handler.
        /// </summary>
        public void ReplacePresident(string Uid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/replace_owner");
            msg.AddValue("ruid", new ErlString(Uid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Reloads the pending abandonments of the sociaty's cities; each row [citySid, time,
        /// hours] goes to AbandonCity. agreeApply calls this after the member fetch during a join.
        /// </summary>
        public void GetCity(CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_corps_town");
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                ErlArray data = erlMsg.GetValue("msg") as ErlArray;
                SociatySystemModel.Inst.MySociatyData.ClearAbandonCity(); //先清空等待转移城池的信息，防止在push的协议时没加，在这里再加时重复
                for (int i = 0; i < data.Value.Length; i++)
                {
                    ErlArray temp = data.Value[i] as ErlArray;
                    long citySid = StringUtils.Str2Long(temp.Value[0].GetValueString());
                    int time = StringUtils.Str2Int(temp.Value[1].GetValueString());
                    int giveUphour = StringUtils.Str2Int(temp.Value[2].GetValueString());
                    SociatySystemModel.Inst.MySociatyData.AbandonCity(citySid, time, giveUphour);
                }
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Requests abandoning the town with this sid. Local city data changes through the
        /// corps_abandon_town and corps_abandoning_town handlers.
        /// </summary>
        public void AbandonCity(int sid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/abandon_town");
            msg.AddValue("town_sid", new ErlInt(sid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Requests cancelling a pending abandonment for town sid. Local state is updated by the
        /// corps_abandoning_town handler with type 2.
        /// </summary>
        public void CancelAbandonCity(int sid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/cancel_abandon_town");
            msg.AddValue("town_sid", new ErlInt(sid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Sends "/game/corps/abandon_town_assist" with a town sid and a sociaty uid. No callback
        /// is taken and the reply is not used.
        /// </summary>
        public void AbandonTownAssist(int sid, string sociatyUid) /*弃地汇报联盟*/
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/abandon_town_assist");
            msg.AddValue("town_sid", new ErlInt(sid));
            msg.AddValue("corps_sid", new ErlString(sociatyUid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
            });
        }

        /// <summary>
        /// Reads the conditions of sociaty uid from "/game/corps/get_condition" and returns the raw
        /// array.
        /// </summary>
        public void GetCondition(string uid, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_condition");
            msg.AddValue("cuid", new ErlString(uid));

            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                ErlArray data = erlMsg.GetValue("msg") as ErlArray;

                if (callback != null)
                {
                    callback(data);
                }
            });

        }

        /// <summary>
        /// Saves conditions, sending joinCondition as "ef", applyCondition as "rf" and lordLv as
        /// "rlv". The reply array is read, but the callback takes no arguments.
        /// </summary>
        public void SetCondition(int joinCondition, int applyCondition, int lordLv, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/set_condition");
            msg.AddValue("ef", new ErlInt(joinCondition));
            msg.AddValue("rf", new ErlInt(applyCondition));
            msg.AddValue("rlv", new ErlInt(lordLv));

            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                ErlArray data = erlMsg.GetValue("msg") as ErlArray;

                if (callback != null)
                {
                    callback();
                }
            });

        }

        /// <summary>
        /// Claims the first join award. The reply array is parsed into AwardData with
        /// AwardViewType.NormalType, the award window opens with AutoClose, and the raw array also
        /// goes to the callback.
        /// </summary>
        public void GetFirstJoinSociatyAward(CallBack<object> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/award_first_enter_corps");

            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                ErlArray msgErlArray = erlMsg.GetValue("msg") as ErlArray;

                List<AwardData> messageCenterAwardList = PlayerModel.Inst.ParseAward(msgErlArray, (int)AwardViewType.NormalType);
                GetAwardManager.Instance.ShowGetAwardWindow(messageCenterAwardList, AwardCloseType.AutoClose);
                if (callback != null)
                {
                    callback(msgErlArray);
                }
            });

        }

        /// <summary>
        /// Listens for "corps_public_notice_time", whose payload is [value, text]. The text
        /// replaces publicNotice, and the first value, parsed as a long, goes to
        /// SetSociatyNoticeChangeTime_Public. No event is dispatched.
        /// </summary>
        public void SociatyNoticeChange_Public_Listen()
        {
            GlobalNet.addEvent("corps_public_notice_time", (ErlKVMessage msg) =>
            {
                ErlArray msgArray = msg.GetValue("msg") as ErlArray;
                long uid = StringUtils.Str2Long(msgArray.Value[0].GetValueString());
                string notice = msgArray.Value[1].GetValueString();
                SociatySystemModel.Inst.MySociatyData.publicNotice = notice;
                SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Public(uid);

            });
        }

        /// <summary>
        /// Mirrors the public listener for "corps_private_notice_time", updating privateNotice and
        /// the private change time.
        /// </summary>
        public void SociatyNoticeChange_Private_Listen()
        {
            GlobalNet.addEvent("corps_private_notice_time", (ErlKVMessage msg) =>
            {
                ErlArray msgArray = msg.GetValue("msg") as ErlArray;
                long uid = StringUtils.Str2Long(msgArray.Value[0].GetValueString());
                string notice = msgArray.Value[1].GetValueString();
                SociatySystemModel.Inst.MySociatyData.privateNotice = notice;
                SociatySystemModel.Inst.SetSociatyNoticeChangeTime_Private(uid);

            });
        }

        /// <summary>
        /// Sends the building sid as "bsid"; the reply is not parsed, and the callback only signals
        /// success.
        /// </summary>
        public void AskSociatyHelp(int _BuildingSID, CallBack _CallBack)  // 请求联盟内帮助
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/request_help");
            msg.AddValue("bsid", new ErlInt(_BuildingSID));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (_CallBack != null)
                {
                    _CallBack();
                }
            });

        }

        /// <summary>
        /// Loads all help entries and hands the array to SociatySupportModel.InitServerData before
        /// the callback.
        /// </summary>
        public void GetSociatyHelpInfo(CallBack _CallBack)  // 拉取帮助信息
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_help");
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                SociatySupportModel.Inst.InitServerData(erlMsg.GetValue("msg") as ErlArray);
                if (_CallBack != null)
                {
                    _CallBack();
                }
            });
        }

        /// <summary>
        /// Sends the ids string under "id"; the reply is not read before the callback.
        /// </summary>
        public void SetOherSociatyHelp(string _AllSpeedIDs, CallBack _CallBack)   // 帮助其他联盟帮助
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/help_other");
            msg.AddValue("id", new ErlString(_AllSpeedIDs));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                if (_CallBack != null)
                {
                    _CallBack();
                }
            });
        }

        /// <summary>
        /// Sends "/game/corps/donate" with an int type and number, and passes the reply array to
        /// the object-typed callback. This and the handlers below that cast obj with (ErlKVMessage)
        /// throw on a different object type instead of yielding null.
        /// </summary>
        public void SociatyContribution(int type, int number, CallBack<object> callBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/donate");
            msg.AddValue("type", new ErlInt(type));
            msg.AddValue("number", new ErlInt(number));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlKVMessage = (ErlKVMessage)obj;
                ErlArray value = erlKVMessage.GetValue("msg") as ErlArray;
                if (callBack != null)
                {
                    callBack(value);
                }
            });
        }

        /// <summary>
        /// Claims the position reward. The raw array is handed back unparsed, so any award display
        /// is up to the caller.
        /// </summary>
        public void GetContributeAward(CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/position_award");
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlKVMessage = (ErlKVMessage)obj;
                ErlArray value = erlKVMessage.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback(value);
                }
            });
        }

        /// <summary>
        /// Fetches the profile shown for member ruid and passes the array through.
        /// </summary>
        public void GetMemberInfoView(string uid, CallBack<ErlArray> callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_corps_show");
            msg.AddValue("ruid", new ErlString(uid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlKVMessage = (ErlKVMessage)obj;
                ErlArray value = erlKVMessage.GetValue("msg") as ErlArray;
                if (callback != null)
                {
                    callback(value);
                }
            });
        }

        /// <summary>
        /// Reloads ally data through SociatyAllyModel.InitAllyData, the same parser GetSociatyBase
        /// uses for its second element and the ally_reply handler uses for its payload.
        /// </summary>
        public void GetSociatyAllyData(CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/ally_get_corps_info");
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlKVMessage = (ErlKVMessage)obj;
                ErlArray data = erlKVMessage.GetValue("msg") as ErlArray;

                SociatyAllyModel.Instance.InitAllyData(data);

                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Leaves the alliance with sociaty "corps_uid". On success the local ally state is reset
        /// in this handler, with AllyData set to null and the invite and member lists emptied, then
        /// the callback runs.
        /// </summary>
        public void RelieveSociatyAlly(string uid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/ally_delete");
            msg.AddValue("corps_uid", new ErlString(uid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlKVMessage = (ErlKVMessage)obj;
                ErlArray data = erlKVMessage.GetValue("msg") as ErlArray;

                SociatyAllyModel.Instance.AllyState = SociatyAllyModel.EAllyState.Time; //解除联盟后变成时间状态
                SociatyAllyModel.Instance.AllyTimeCountDown = TimeKit.GetSecondTime(); //点击后往服务器请求数据，或推送时  记录下这一刻的秒数，用于计算读秒时间
                SociatyAllyModel.Instance.AllyData = null;
                SociatyAllyModel.Instance.AllyInviteList.Clear();
                SociatyAllyModel.Instance.AllySociatyMemberList.Clear();

                Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyRelieve);// 主动脱离联盟后，通知自己ui更新

                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Loads pending alliance requests for the sociaty uid into
        /// SociatyAllyModel.InitInviteList.
        /// </summary>
        public void GetSociatyAllyInvite(string uid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/ally_get_request");
            msg.AddValue("cuid", new ErlString(uid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlKVMessage = (ErlKVMessage)obj;
                ErlArray data = erlKVMessage.GetValue("msg") as ErlArray;

                SociatyAllyModel.Instance.InitInviteList(data);

                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Sends "/game/corps/ally_request". The reply array is read but not used before the
        /// callback.
        /// </summary>
        public void SeedSociatyAllyInvite(string uid, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/ally_request");
            msg.AddValue("corps_uid", new ErlString(uid));// 即将发起邀请的军团uid
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlKVMessage = (ErlKVMessage)obj;
                ErlArray data = erlKVMessage.GetValue("msg") as ErlArray;

                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Replies to an alliance request. This is the only request here with a failure path: any
        /// non-Succeed state calls errorCallBack when one is given, and the success callback is
        /// skipped.
        /// </summary>
        public void AgreeSociatyAllyInvite(string ally_uid, int reply, CallBack callback, CallBack errorCallBack = null)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/ally_reply");
            msg.AddValue("corps_uid", new ErlString(ally_uid));
            msg.AddValue("reply", new ErlInt(reply));// 0拒绝  1同意

            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    if (errorCallBack != null)
                    {
                        errorCallBack();
                    }
                    return;
                }
                ErlKVMessage erlKVMessage = (ErlKVMessage)obj;
                ErlArray data = erlKVMessage.GetValue("msg") as ErlArray;

                if (callback != null)
                {
                    callback();
                }
            });
        }

        /// <summary>
        /// Searches alliance candidates by name. SearchDataList is cleared first. An empty result
        /// shows the "SociatyRankWindow_1" text as a floating message and returns without the
        /// callback. Each row is [uid, name, level, advance level, power, president name, state],
        /// with the numbers read by int.Parse and long.Parse, which throw on non-numeric text. The
        /// State expression yields the parsed number in both branches: "1" gives 1 and "3" gives 3.
        /// </summary>
        public void AllySearchSociaty(string name, CallBack callback)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/ally_search_by_name");
            msg.AddValue("name", new ErlString(name));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlKVMessage = (ErlKVMessage)obj;
                ErlArray data = erlKVMessage.GetValue("msg") as ErlArray;

                SociatyAllyModel.Instance.SearchDataList.Clear();
                if (data.Value.Length == 0)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("SociatyRankWindow_1"));
                    return;
                }
                else
                {
                    for (int i = 0; i < data.Value.Length; i++)
                    {
                        ErlArray array = data.Value[i] as ErlArray;

                        SociatySearchData sociatySearchData = new SociatySearchData();
                        sociatySearchData.Uid = array.Value[0].GetValueString();
                        sociatySearchData.SociatyName = array.Value[1].GetValueString();
                        sociatySearchData.SociatyLevel = int.Parse(array.Value[2].GetValueString());
                        sociatySearchData.SociatyAdvanceLv = int.Parse(array.Value[3].GetValueString());
                        sociatySearchData.SociatyPower = int.Parse(array.Value[4].GetValueString());
                        sociatySearchData.SociatyPresidentName = array.Value[5].GetValueString();
                        sociatySearchData.State = long.Parse(array.Value[6].GetValueString()) == 1 ? 1 : long.Parse(array.Value[6].GetValueString());
                        SociatyAllyModel.Instance.SearchDataList.Add(sociatySearchData);
                    }
                }


                if (callback != null)
                {
                    callback();
                }
            });
        }
        /// <summary>
        /// Handles "ally_request", whose payload is [uid, name, level, power]. Each push appends a
        /// new SociatyInviteData without looking for an earlier entry from the same uid, then
        /// SociatyAllyInvite is dispatched.
        /// </summary>
        public void BroadcastInviteSociatyAlly()
        {
            GlobalNet.addEvent("ally_request", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                SociatyInviteData sociatyInviteData = new SociatyInviteData();

                sociatyInviteData.Uid = data.Value[0].GetValueString();
                sociatyInviteData.SociatyName = data.Value[1].GetValueString();
                sociatyInviteData.SociatyLevel = int.Parse(data.Value[2].GetValueString());
                sociatyInviteData.SociatyPower = int.Parse(data.Value[3].GetValueString());
                SociatyAllyModel.Instance.AllyInviteList.Add(sociatyInviteData);
                Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyInvite);
            });
        }

        /// <summary>
        /// Handles "ally_reply": the payload replaces the ally data through InitAllyData, then
        /// SociatyAllyAgree is dispatched.
        /// </summary>
        public void BroadcastAgreeInviteSociatyAlly()
        {
            GlobalNet.addEvent("ally_reply", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                SociatyAllyModel.Instance.InitAllyData(data);

                Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyAgree);

            });
        }

        /// <summary>
        /// Handles "ally_delete"; the payload is read but not used. The countdown base, AllyData
        /// and both lists are reset as in RelieveSociatyAlly, while the resulting state depends on
        /// the local player's position.
        /// </summary>
        public void BroadcastDissolutionSociatyAlly()
        {
            GlobalNet.addEvent("ally_delete", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                if (SociatySystemModel.Inst.HasSociaty() && (int)SociatySystemModel.Inst.MySelf.Position == (int)SociatyPositionType.President)//军团长有时间显示
                {
                    SociatyAllyModel.Instance.AllyState = SociatyAllyModel.EAllyState.Time;
                }
                else //成员无时间显示
                {
                    SociatyAllyModel.Instance.AllyState = SociatyAllyModel.EAllyState.No;
                }

                SociatyAllyModel.Instance.AllyTimeCountDown = TimeKit.GetSecondTime();
                SociatyAllyModel.Instance.AllyData = null;
                SociatyAllyModel.Instance.AllyInviteList.Clear();
                SociatyAllyModel.Instance.AllySociatyMemberList.Clear();
                Main.Inst.GlobalEvent.DispatchEvent(eName.SociatyAllyRelieve);
            });
        }

        /// <summary>
        /// Handles "ally_add_member": each element of the array is a sociaty uid passed to
        /// ChangeAllyMember with true.
        /// </summary>
        public void BroadcastAddSociatyAllyMember()
        {
            GlobalNet.addEvent("ally_add_member", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                for (int i = 0; i < data.Value.Length; i++)
                {
                    SociatyAllyModel.Instance.ChangeAllyMember(data.Value[i].GetValueString(), true);
                }
            });
        }

        /// <summary>
        /// Handles "ally_delete_member": same layout as ally_add_member, with each uid passed with
        /// false.
        /// </summary>
        public void BroadcastDeleteSociatyAllyMember()
        {
            GlobalNet.addEvent("ally_delete_member", (ErlKVMessage _msg) =>
            {
                ErlKVMessage msg = _msg;
                ErlArray data = msg.GetValue("msg") as ErlArray;
                for (int i = 0; i < data.Value.Length; i++)
                {
                    SociatyAllyModel.Instance.ChangeAllyMember(data.Value[i].GetValueString(), false);
                }
            });
        }

        /// <summary>
        /// Loads the current donation limits through SociatySystemModel.PraseCurrDonateLimit; the
        /// callback always receives null.
        /// </summary>
        public void GetSocDonatePersonalTimes(CallBack<object> _CallBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_corps_donate_award");
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                SociatySystemModel.Inst.PraseCurrDonateLimit(erlMsg.GetValue("msg") as ErlArray);
                if (_CallBack != null)
                {
                    _CallBack(null);
                }
            });

        }

        /// <summary>
        /// Sends the new name and an int type. ListeningSociatyNameChange shows how type 0 and
        /// other values are applied when the change comes back.
        /// </summary>
        public void ChangeSociatyName(string newName, int type, CallBack _CallBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/change_name");
            msg.AddValue("name", new ErlString(newName));
            msg.AddValue("type", new ErlInt(type));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (_CallBack != null)
                {
                    _CallBack();
                }
            });
        }

        /// <summary>
        /// Handles "corps_change_name", whose payload is [sociatyUid, name, type]. Type 0 goes to
        /// OnMineSociatyNameChange and any other value to OnMineSociatyNameSXChange, both with the
        /// uid. MapTownModel, MapModel and OnSociatyNameChange listeners are told in every case.
        /// RegistSociatyBroadcast does not call this method.
        /// </summary>
        public void ListeningSociatyNameChange()
        {
            GlobalNet.addEvent("corps_change_name", (ErlKVMessage msg) =>
            {
                ErlArray msgArray = msg.GetValue("msg") as ErlArray;
                string copsUid = msgArray.Value[0].GetValueString();
                string name = msgArray.Value[1].GetValueString();
                int type = StringUtils.ToInt(msgArray.Value[2].GetValueString());

                if (type == 0)
                {
                    SociatySystemModel.Inst.OnMineSociatyNameChange(copsUid, name);
                }
                else
                {
                    SociatySystemModel.Inst.OnMineSociatyNameSXChange(copsUid, name);
                }

                MapTownModel.Instance.OnSociatyNameChange(copsUid, name);
                MapModel.Instance.OnSociatyNameChange(copsUid, name);
                Main.Inst.GlobalEvent.DispatchEvent(eName.OnSociatyNameChange, copsUid, name);
            });

        }


        /// <summary>
        /// Sends roleUID and town cityID, both as strings, to "/game/corps/set_town_owner". Local
        /// ownership data is handled by the town_onwer_change listener.
        /// </summary>
        public void SetSociatyCityer(string roleUID, string cityID, CallBack _CallBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/set_town_owner");
            msg.AddValue("role_uid", new ErlString(roleUID));
            msg.AddValue("town_sid", new ErlString(cityID));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (_CallBack != null)
                {
                    _CallBack();
                }
            });
        }

        /// <summary>
        /// Sends town cityID to "/game/corps/backout_town_owner"; the callback only signals
        /// success.
        /// </summary>
        public void CancleSociatyCityer(string cityID, CallBack _CallBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/backout_town_owner");
            msg.AddValue("town_sid", new ErlString(cityID));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (_CallBack != null)
                {
                    _CallBack();
                }
            });
        }


        /// <summary>
        /// Sends type as "declare_type", the target sociaty as "corps_uid" and the mail text as
        /// "content".
        /// </summary>
        public void SendFightMail(int type, string uid, string content, CallBack _CallBack)  // 发送宣战 弹劾 求和 邮件
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/corps_declare_war");
            msg.AddValue("declare_type", new ErlInt(type));
            msg.AddValue("corps_uid", new ErlString(uid));
            msg.AddValue("content", new ErlString(content));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlMsg = obj as ErlKVMessage;
                if (_CallBack != null)
                {
                    _CallBack();
                }
            });
        }
        /// <summary>
        /// Saves permissions as the string "pow". The reply is parsed like the set_power push:
        /// permission values by position type, non-empty names at list index i. Unlike that push,
        /// no event is dispatched here.
        /// </summary>
        public void SetSociatyPower(string power, CallBack _CallBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/set_power");
            msg.AddValue("pow", new ErlString(power));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlList data = erlmessage.GetValue("msg") as ErlList;

                for (int i = 0; i < data.Value.Length; i++)
                {
                    ErlArray tempData = data.Value[i] as ErlArray;
                    SociatyPositionType type = (SociatyPositionType)StringUtils.ToInt(tempData.Value[0].GetValueString());
                    string name = tempData.Value[1].GetValueString();
                    int quanxianNumber = StringUtils.ToInt(tempData.Value[2].GetValueString());
                    SociatySystemModel.Inst.SociatyPermissionsDic[type] = quanxianNumber;
                    if (!string.IsNullOrEmpty(name))
                    {
                        SociatySystemModel.Inst.PositionNameList[i] = name;
                    }
                }

                if (_CallBack != null)
                {
                    _CallBack();
                }
            });
        }

        /// <summary>
        /// Saves position names sent as "name". The reply list holds rows whose second value is a
        /// name, and non-empty names land at list index i.
        /// </summary>
        public void SetSociatyPosName(string power, CallBack _CallBack)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/set_position_name");
            msg.AddValue("name", new ErlString(power));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlList data = erlmessage.GetValue("msg") as ErlList;

                for (int i = 0; i < data.Value.Length; i++)
                {
                    ErlArray tempData = data.Value[i] as ErlArray;
                    string name = tempData.Value[1].GetValueString();
                    if (!string.IsNullOrEmpty(name))
                    {
                        SociatySystemModel.Inst.PositionNameList[i] = name;
                    }
                }

                if (_CallBack != null)
                {
                    _CallBack();
                }
            });
        }
        /// <summary>
        /// Upgrades a tech, sending sid and level as strings. The reply is [atom, list]. The second
        /// value of the list's first entry is subtracted from TechNumber, and the callback runs
        /// only when the atom reads "ok". Example: TechNumber 500 with a first entry [x, 120]
        /// leaves 380.
        /// </summary>
        public void SociatyTechUpLevel(string sid, string level, CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/up_grade_corps_science");
            msg.AddValue("science_sid", new ErlString(sid));
            msg.AddValue("level", new ErlString(level));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlArray data = erlmessage.GetValue("msg") as ErlArray;
                ErlAtom res = data.Value[0] as ErlAtom;
                ErlArray msgTemp = data.Value[1] as ErlArray;
                ErlArray firstEntry = msgTemp.Value[0] as ErlArray;
                SociatySystemModel.Inst.MySociatyData.TechNumber -= StringUtils.ToInt(firstEntry.Value[1].GetValueString());
                if (res.GetValueString() == "ok")
                {
                    if (call != null)
                    {
                        call();
                    }
                }
            });
        }

        /// <summary>
        /// Creates a team from id, name and role id, all sent as strings. The callback runs only
        /// when the reply is the atom "ok".
        /// </summary>
        public void SociatyCreatGroup(string id, string name, string roleid, CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/create_group");
            msg.AddValue("group_id", new ErlString(id));
            msg.AddValue("group_name", new ErlString(name));
            msg.AddValue("group_role", new ErlString(roleid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlAtom data = erlmessage.GetValue("msg") as ErlAtom;
                if (data.GetValueString() == "ok")
                {
                    if (call != null)
                    {
                        call();
                    }
                }
            });
        }

        /// <summary>
        /// Renames team id; the callback runs only on "ok".
        /// </summary>
        public void SociatyChangeName(string id, string name, CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/change_group_name");
            msg.AddValue("group_id", new ErlString(id));
            msg.AddValue("group_name", new ErlString(name));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlAtom data = erlmessage.GetValue("msg") as ErlAtom;
                if (data.GetValueString() == "ok")
                {
                    if (call != null)
                    {
                        call();
                    }
                }
            });
        }

        /// <summary>
        /// Sends team id and roleid to "/game/corps/appoint_commander"; the callback runs only on
        /// "ok".
        /// </summary>
        public void SociatyChangeTeamer(string id, string roleid, CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/appoint_commander");
            msg.AddValue("group_id", new ErlString(id));
            msg.AddValue("group_role", new ErlString(roleid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlAtom data = erlmessage.GetValue("msg") as ErlAtom;
                if (data.GetValueString() == "ok")
                {
                    if (call != null)
                    {
                        call();
                    }
                }
            });
        }
        /// <summary>
        /// Adds roleid to team id and passes the reply value untouched, so the caller decides what
        /// counts as success.
        /// </summary>
        public void SociatyAddMember(string id, string roleid, CallBack<ErlType> call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/add_group_member");
            msg.AddValue("group_id", new ErlString(id));
            msg.AddValue("group_role", new ErlString(roleid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlType data = erlmessage.GetValue("msg");
                if (call != null)
                {
                    call(data);
                }
            });
        }
        /// <summary>
        /// Sends team id and totemid to "/game/corps/on_group_statue"; the callback runs only on
        /// "ok". Tech team bindings change in the group_statue handler.
        /// </summary>
        public void SociatyAddTotem(string id, string totemid, CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/on_group_statue");
            msg.AddValue("group_id", new ErlString(id));
            msg.AddValue("group_statue", new ErlString(totemid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlAtom data = erlmessage.GetValue("msg") as ErlAtom;
                if (data.GetValueString() == "ok")
                {
                    if (call != null)
                    {
                        call();
                    }
                }
            });
        }
        /// <summary>
        /// Removes roleid from team id. The reply is not inspected, and the callback runs once the
        /// handler is invoked.
        /// </summary>
        public void SociatyKickMember(string id, string roleid, CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/kick_group_member");
            msg.AddValue("group_id", new ErlString(id));
            msg.AddValue("group_role", new ErlString(roleid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                if (call != null)
                {
                    call();
                }
            });
        }
        /// <summary>
        /// Dismisses team id; the callback runs only on "ok". Local team cleanup is done by the
        /// group_dismiss handler.
        /// </summary>
        public void SociatyDissmissArmy(string id, CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/dismiss_group");
            msg.AddValue("group_id", new ErlString(id));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlAtom data = erlmessage.GetValue("msg") as ErlAtom;
                if (data.GetValueString() == "ok")
                {
                    if (call != null)
                    {
                        call();
                    }
                }
            });
        }

        /// <summary>
        /// Starts a stage-up for sociaty uid. The reply [coordinate, monsterId] is stored in the
        /// same fields the send_corps_start_grade_up handler writes, before the callback.
        /// </summary>
        public void SociatyStartUpStage(string uid, CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/start_up_grade");
            msg.AddValue("corps_uid", new ErlString(uid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlArray data = erlmessage.GetValue("msg") as ErlArray;
                SociatySystemModel.Inst.MySociatyData.monsterCoord = MapUtils.StrToUV(data.Value[0].GetValueString());
                SociatySystemModel.Inst.MySociatyData.monsterID = StringUtils.ToLong(data.Value[1].GetValueString());
                if (call != null)
                {
                    call();
                }
            });
        }

        /// <summary>
        /// Sends "/game/corps/set_grade" for sociaty uid. On "ok" with a callback present, a log
        /// line is written and the callback runs. The stored stage changes in the
        /// send_corps_set_grade handler.
        /// </summary>
        public void SociatyDownStage(string uid, CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/set_grade");
            msg.AddValue("corps_uid", new ErlString(uid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlAtom data = erlmessage.GetValue("msg") as ErlAtom;
                if (data.GetValueString() == "ok")
                {
                    if (call != null)
                    {
                        Log.Error("发送降阶");
                        call();
                    }
                }
            });
        }
        /// <summary>
        /// Loads team info. An empty array leaves the current team data as is; anything else goes
        /// to ParseSociatyTeamData. The callback runs in both cases.
        /// </summary>
        public void GetSociatyTeamInfo(CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_group_info");
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlArray data = erlmessage.GetValue("msg") as ErlArray;
                if (data.Value.Length != 0)
                {
                    SociatySystemModel.Inst.MySociatyData.ParseSociatyTeamData(data);
                }

                if (call != null)
                {
                    call();
                }
            });
        }
        /// <summary>
        /// Loads map territory info from "/game/point_port/get_map_info" into
        /// MapTownModel.ParseServerData before the callback.
        /// </summary>
        public void GetSociatyInfluenceColor(CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/point_port/get_map_info");
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlArray data = erlmessage.GetValue("msg") as ErlArray;
                MapTownModel.Instance.ParseServerData(data);
                if (call != null)
                {
                    call();
                }
            });
        }
        /// <summary>
        /// Sets the sociaty's map color. _colorId is cast to int for the ErlInt, so a value outside
        /// the int range wraps.
        /// </summary>
        public void SetSociatyInfluenceColor(long _colorId, string _sociatyUid, CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/change_map_color");
            msg.AddValue("color", new ErlInt((int)_colorId));
            msg.AddValue("corps_uid", new ErlString(_sociatyUid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                if (call != null)
                {
                    call();
                }
            });
        }

        /// <summary>
        /// Loads the town reward list for sociaty corps_uid. AwardCityList is replaced with a new
        /// list, and each row [citySid, a, b] becomes an AwardCityInfo whose second argument is
        /// true when a is "1" and third when b is "0". The list is sorted with IsStar entries
        /// first, then by ascending CityType, then by descending CitySid. Example: unstarred 300 of
        /// type 1, starred 100 of type 2 and starred 200 of type 2 order as 200, 100, 300. A null
        /// or empty reply leaves the list empty and skips the callback.
        /// </summary>
        public void GetCityInfo(string corps_uid, CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/format_town_award");
            msg.AddValue("corps_uid", new ErlString(corps_uid));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlArray data = erlmessage.GetValue("msg") as ErlArray;
                SociatySystemModel.Inst.AwardCityList = new List<AwardCityInfo>();
                if (data != null && data.Value.Length != 0)
                {
                    for (int i = 0; i < data.Value.Length; i++)
                    {
                        ErlArray userData = data.Value[i] as ErlArray;
                        SociatySystemModel.Inst.AwardCityList.Add(new AwardCityInfo(StringUtils.Str2Long(userData.Value[0].GetValueString()), userData.Value[1].GetValueString() == "1", userData.Value[2].GetValueString() == "0"));
                    }
                    SociatySystemModel.Inst.AwardCityList = SociatySystemModel.Inst.AwardCityList.OrderByDescending(p => p.IsStar).ThenBy(p => p.CityData.config.CityType).ThenByDescending(p => p.CitySid).ToList();
                    if (call != null)
                    {
                        call();
                    }
                }
            });
        }

        /// <summary>
        /// Claims town rewards. With a non-empty reply, IsCanSociatyAward becomes false, the parsed
        /// awards are shown when there is at least one, and the callback runs. A null or empty
        /// reply leaves the flag and skips the callback.
        /// </summary>
        public void GetCityAward(CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/get_town_award");
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlKVMessage = (ErlKVMessage)obj;
                ErlArray data = erlKVMessage.GetValue("msg") as ErlArray;
                if (data != null && data.Value.Length != 0)
                {
                    SociatySystemModel.Inst.IsCanSociatyAward = false;
                    List<AwardData> messageCenterAwardList = PlayerModel.Inst.ParseAward(data, (int)AwardViewType.NormalType);
                    if (messageCenterAwardList != null && messageCenterAwardList.Count > 0)
                    {
                        GetAwardManager.Instance.ShowGetAwardWindow(messageCenterAwardList, AwardCloseType.AutoClose);
                    }
                    if (call != null)
                    {
                        call();
                    }
                }
            });
        }

        /// <summary>
        /// Marks or unmarks town sid, sending both values as strings. On "ok", SetTagSociatyCity
        /// receives true for type 1 and false for any other type, before the callback.
        /// </summary>
        public void SetCityStar(long sid, int type, CallBack call)
        {
            ErlKVMessage msg = new ErlKVMessage("/game/corps/set_town_star");
            msg.AddValue("town_sid", new ErlString(sid.ToString()));
            msg.AddValue("type", new ErlString(type.ToString()));
            Access(msg, (Connect c, object obj, NetDef.ReceiveFunState state) =>
            {
                if (state != NetDef.ReceiveFunState.Succeed)
                {
                    return;
                }
                ErlKVMessage erlmessage = obj as ErlKVMessage;
                ErlType data = erlmessage.GetValue("msg");
                if (data.GetValueString() == "ok")
                {
                    SociatySystemModel.Inst.SetTagSociatyCity(sid, type == 1);
                    if (call != null)
                    {
                        call();
                    }
                }
            });
        }
    }
}
