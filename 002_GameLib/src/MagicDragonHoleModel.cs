using System.Collections.Generic;
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net.Erl;

namespace GameLib
{
    /// <summary>
    /// The dragon hole: one MagicDragonHoleData a floor (MapDragonHoleConfig row), the highest
    /// floor passed, the challenges used today and whether a ticket item is used on its own.
    /// </summary>
    class MagicDragonHoleModel : ModelBase
    {
        private static MagicDragonHoleModel m_Inst;

        public static MagicDragonHoleModel Inst
        {
            get
            {
                if (m_Inst == null)
                {
                    m_Inst = new MagicDragonHoleModel();
                }
                return m_Inst;
            }
        }

        public List<MagicDragonHoleData> mData = new List<MagicDragonHoleData>();
        public int maxChallengeFloor;
        public int usedChallengeNum;
        public bool isAutoUseItem;

        private MagicDragonHoleModel()
        {
            long[] sids = ConfigManager.Instance.GetConfigSidDic<MapDragonHoleConfig>();
            for (int i = 0; i < sids.Length; i++)
            {
                mData.Add(new MagicDragonHoleData(ConfigManager.Instance.GetConfigFromDic<MapDragonHoleConfig>(sids[i])));
            }
            mData.Sort((a, b) => a.id.CompareTo(b.id));
        }

        /// <summary>
        /// The settings of the hole: the first row of MagicDragonHoleConfig.
        /// </summary>
        public MagicDragonHoleConfig magicDragonHoleConfig
        {
            get { return ConfigManager.Instance.GetConfigFromDic<MagicDragonHoleConfig>(ConfigManager.Instance.GetConfigSidDic<MagicDragonHoleConfig>()[0]); }
        }

        public int magicPotSid
        {
            get { return magicDragonHoleConfig.magicPotSid; }
        }

        public long TeamSampleId
        {
            get { return magicDragonHoleConfig.teamSampleId; }
        }

        public int residueChallengeNum
        {
            get { return System.Math.Max(0, magicDragonHoleConfig.maxChallengeNum - usedChallengeNum); }
        }

        public MagicDragonHoleData GetMagicDragonHoleDataById(long id)
        {
            return mData.Find(v => v.id == id);
        }

        /// <summary>
        /// Reads [highest floor passed, challenges used today, auto use (1/0),
        /// [[floor, award state], ...]], sent at login ("cave") and on each pass ("cave_pass").
        /// </summary>
        public void ReadDragonHoleErlData(ErlArray data)
        {
            maxChallengeFloor = StringUtils.Str2Int(data.Value[0].GetValueString());
            usedChallengeNum = StringUtils.Str2Int(data.Value[1].GetValueString());
            isAutoUseItem = StringUtils.Str2Int(data.Value[2].GetValueString()) == 1;
            ErlArray awards = data.Value[3] as ErlArray;
            for (int i = 0; awards != null && i < awards.Value.Length; i++)
            {
                ErlArray award = awards.Value[i] as ErlArray;
                MagicDragonHoleData floor = GetMagicDragonHoleDataById(StringUtils.Str2Long(award.Value[0].GetValueString()));
                if (floor != null)
                {
                    floor.mRewardState = (TaskAwardBoxState)StringUtils.Str2Int(award.Value[1].GetValueString());
                }
            }
            Main.Inst.GlobalEvent.DispatchEvent(eNameUI.RefreshMagicDragonHoleAward);
        }

        /// <summary>
        /// A floor can be fought when it is open at the player's level, the floor below it has
        /// been passed, and a challenge is left today or a ticket will be used.
        /// </summary>
        public bool CheckEnableGoToBattle(bool isTips, int floor)
        {
            MagicDragonHoleData data = GetMagicDragonHoleDataById(floor);
            string tip = null;
            if (data == null || !data.isUnlock || floor > maxChallengeFloor + 1)
            {
                tip = "MagicDragonHole_Desc_9";
            }
            else if (residueChallengeNum <= 0 && !(isAutoUseItem && BagManager.Inst.GetItemDataCountBySid(magicPotSid) > 0))
            {
                tip = "MagicDragonHole_Item_Desc1";
            }
            if (tip != null && isTips)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get(tip));
            }
            return tip == null;
        }

        /// <summary>
        /// Claims the award of a passed floor and shows what it gave.
        /// </summary>
        public void GetPassAward(int floor, CallBack callBack)
        {
            GameNetBase.getNet<MapDragonHoleNet>().GetPassAward(floor, delegate(object obj)
            {
                if (obj == null)
                {
                    return;
                }
                List<AwardData> awards = PlayerModel.Inst.ParseAward(obj as ErlArray, 2);
                if (awards != null && awards.Count > 0)
                {
                    GetAwardManager.Instance.ShowGetAwardWindow(awards);
                }
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        /// <summary>
        /// Turns the automatic ticket use over.
        /// </summary>
        public void SetAutoUseCave(CallBack callBack)
        {
            GameNetBase.getNet<MapDragonHoleNet>().SetAutoUseCave(isAutoUseItem ? "0" : "1", delegate(object obj)
            {
                if (obj == null)
                {
                    return;
                }
                isAutoUseItem = !isAutoUseItem;
                if (callBack != null)
                {
                    callBack();
                }
            });
        }

        public override void Dispose()
        {
            base.Dispose();
            m_Inst = null;
        }
    }
}
