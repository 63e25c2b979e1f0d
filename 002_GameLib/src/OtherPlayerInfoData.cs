/*
 * Another player's profile as shown in the client, with checks for self, guild member and ally, a
 * protection lookup in the message queue, and a name colour chosen from those checks. The guild
 * and alliance checks read the current player's SociatySystemModel and SociatyAllyModel, so the
 * same object can answer differently after the player joins or leaves a guild.
 */
using UnityEngine;

using System;
using HonorCore.Misc;
using HonorCore;
using GameLib;
using UnityEngine.UI;

namespace GameLib
{
    public class OtherPlayerInfoData
    {
        public string armyGroupUid = "";
        public string uid;
        public string GetIcon { get { return UserIconModel.Inst.GetIcon(this.iconid); } }
        public string Nickname;
        public int iconid;
        public string fightPower;
        public int cityLv;
        public string armyChiefName;
        public IconInfo armyGroupflag;
        public byte sex;
        public int Lv;
        public int VipLv;
        public string armyGroupName;
        /// <summary>
        /// 军团简称
        /// </summary>
        public string armyGroupLogogramName;
        public string outPut;
        /// <summary>
        /// 2 while the player has a protection queue entry, otherwise 1.
        /// </summary>
        public int state { get { int _state = 1; if (IsProtect) { _state = 2; } return _state; } }

        public long mpaCitySkinId;
        private ResSkinConfig mpaCitySkinConfig;
        public ResSkinConfig MpaCitySkinConfig
        {
            get
            {
                // Reloaded whenever mpaCitySkinId no longer matches the cached config's id.
                if (mpaCitySkinConfig == null ||
                    mpaCitySkinConfig.id != mpaCitySkinId)
                {
                    mpaCitySkinConfig = ResSkinModel.Inst.GetConfig(ResSkinType.MapCity, mpaCitySkinId);
                }
                return mpaCitySkinConfig;
            }
        }

        public bool IsMe
        {
            get { return this.uid == PlayerModel.Inst.Uid; }
        }

        public bool IsFriend
        {
            get
            {
                // An empty guild uid or "0" means the current player has no guild.
                if (string.IsNullOrEmpty(SociatySystemModel.Inst.MySociatyData.Uid) ||
                    SociatySystemModel.Inst.MySociatyData.Uid.Equals("0"))
                {
                    return false;
                }

                SociatyMemberData myInfo = SociatySystemModel.Inst.MySociatyData.GetMemberByUid(this.uid);
                // A friend is either a listed member of the player's guild or someone whose
                // armyGroupUid equals the guild uid.
                return myInfo != null || armyGroupUid == SociatySystemModel.Inst.MySociatyData.Uid;
            }
        }

        public bool IsAlly
        {
            get
            {

                // Only when an alliance exists and its uid equals this player's armyGroupUid.
                if (SociatyAllyModel.Instance.AllyState == SociatyAllyModel.EAllyState.Have &&
                    SociatyAllyModel.Instance.AllyData.Uid == armyGroupUid.ToString())

                {
                    return true;
                }
                return false;
            }
        }

        public bool IsProtect
        {
            get
            {
                if (uid == null) { return false; }
                // Protection entries are keyed by the uid parsed as a long.
                MSGQueueItemData itemData = MSGQuequeManager.Inst.GetMSGQueue(StringUtils.Str2Long(uid), MSGQueueType.Protect);
                return itemData != null;
            }
        }


        public Color32 GetNameColor()
        {
            // First match wins: the player's own name, then guild friends, then everyone else in
            // the final colour.
            if (IsMe)
            {
                return new Color32(179, 247, 112, 255);
            }
            else if (IsFriend)
            {
                return new Color32(112, 247, 141, 255);
            }
            return new Color32(250, 78, 78, 255);
        }
    }
}
