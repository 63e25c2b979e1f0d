/*
 * Holds one player's profile for display: identity, name, icon, VIP flags, union, power, troop
 * count, level, official rank, map position and country flag. Callers fill most fields in one pass
 * through UpdateData, which also looks up the icon and the official rank name. Single values
 * change later through the smaller update methods. Apart from the constructor's uid, these methods
 * are the only way to change the state, since every property is read-only from outside.
 */
using UnityEngine;
namespace GameLib
{
    public class UserData
    {

        #region UserInfo
        #region Base
        private string m_Uid;
        private string m_Name;
        private long m_Style;
        private string m_Icon;
        private string m_UnionUid;
        private IconInfo m_UnionFlag;
        private long m_FightValue;
        private long m_SoldierCount;
        private int m_Lv;
        private int m_Official;
        private string m_OfficialName;

        /// <summary>
        /// The union name fields start as empty strings rather than null, so reading them before
        /// UpdateData yields "".
        /// </summary>
        private string m_UnionName = "";
        private string m_UnionNameSX = "";
        private Vector2 m_nLocalization;
        private int m_CountryFlag;

        public UserData()
        {

        }

        /// <summary>
        /// Sets only the uid; every other field keeps its default until UpdateData or a setter
        /// runs.
        /// </summary>
        public UserData(string uid)
        {
            this.m_Uid = uid;
        }
       
        /// <summary>
        /// 唯一id
        /// </summary>
        public string Uid
        {
            get { return m_Uid; }
        }
        /// <summary>
        /// 玩家昵称
        /// </summary>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// 用户图标
        /// </summary>
        public long Style
        {
            get { return m_Style; }
        }

        public string Icon
        {
            get { return m_Icon; }
        }

        public string[] HalfBodyIconInfo
        {
            get { return null; }
        }
        /// <summary>
        /// VIP等级
        /// </summary>
        public int Vip
        {
            get; private set;
        }

        public bool IsShowVIP
        {
            get; private set;
        }

        /// <summary>
        /// 联盟UID
        /// </summary>
        public string UnionUid
        {
            get { return m_UnionUid; }
        }

        /// <summary>
        /// 联盟Name
        /// </summary>
        public string UnionName
        {
            get { return m_UnionName; }
        }
        public string UnionNameSX
        {
            get { return m_UnionNameSX; }
        }
        /// <summary>
        /// 联盟图标
        /// </summary>
        public IconInfo UnionFlag
        {
            get { return m_UnionFlag; }
        }
       

        /// <summary>
        /// 战力
        /// </summary>
        public long FightValue
        {
            get { return m_FightValue; }
        }
        /// <summary>
        /// 兵力
        /// </summary>
        public long SoldierCount
        {
            get { return m_SoldierCount; }
        }

        /// <summary>
        /// 等级
        /// </summary>
        public int Lv
        {
            get { return m_Lv; }
        }

        /// <summary>
        /// 官衔
        /// </summary>
        public int Official
        {
            get { return m_Official; }
        }

        public string OfficialName
        {
            get { return m_OfficialName; }
        }

        public Vector2 Localization
        {
            get { return m_nLocalization; }
        }

        public int CountryFlag
        {
            get { return m_CountryFlag; }
        }
        #endregion
        #endregion

        #region Method

        /// <summary>
        /// Overwrites every listed field, including the uid, so omitted optional arguments reset
        /// power, level, rank and troops to 0 and the short union name to "". The icon string and
        /// rank name come from the shared model instances, so those must be ready before this is
        /// called.
        /// </summary>
        public void UpdateData(string uid,  string name,
                int style, int vip, bool isShowVIP, string unionId,  string unionName, long fightValue = 0,
                 int lv=0, int official = 0, int soldierCount = 0, string unionNameSX = "")
        {
            m_Uid = uid;
            m_Name = name;
            m_Style = style;
            m_Icon = UserIconModel.Inst.GetIcon ( style );
            Vip = vip;
            IsShowVIP = isShowVIP;
            m_UnionUid = unionId;
            m_UnionName = unionName;
            m_UnionNameSX = unionNameSX;
            m_FightValue = fightValue;
            m_Lv = lv;
            m_Official = official;
            m_SoldierCount = soldierCount;
            // Reads m_Official after it is assigned above, so the name matches the new rank.
            m_OfficialName = OfficialModel.Instance.GetName(m_Official);
        }

        /// <summary>
        /// Changes only the power value; all other profile fields stay as they were.
        /// </summary>
        public void UpdateFight(int _newFightValue)
        {
            m_FightValue = _newFightValue;
        }    
       
        public void UpdateLocalization(string pos)
        {
            // Converts the position string into a map coordinate through MapUtils.StrToUV; the raw
            // string is not kept.
            m_nLocalization = MapUtils.StrToUV(pos);
        }

        /// <summary>
        /// UpdateData never touches the union flag, map position or country flag, so these keep
        /// their values across later UpdateData calls.
        /// </summary>
        public void UpdateUnionFlag(IconInfo flag)
        {
            m_UnionFlag = flag;
        }

        public void SetCountryFlag(int flag)
        {
            m_CountryFlag = flag;
        }

        // 判断是否有联盟
        public bool HasUnion()
        {
            // A union id of "0" means no union; any other value, including null or an empty
            // string, counts as having one.
            return m_UnionUid != "0";
        }
        #endregion
    }
}
