/*
 * Turns one mail record, received as Erlang-style terms (ErlArray, ErlString, ErlByte), into a
 * MailData and builds the localized strings the mail screens show. ParseData walks the top-level
 * array with a running index and then calls ParseTheme. ParseTheme reads the theme array according
 * to SourceType, and for fights also the battle type, and fills three CombatantShortInfo slots
 * (attacker, defender, city owner) plus a few report fields. Every title, detail and share builder
 * reads those slots, so ParseData has to run before any of them. GetMailTitle chooses between the
 * battle-report list title and the theme title. The public GetDetailThemeFormat replaces '@'
 * markers with coordinate links, and GetShareFormat builds '#'-separated key strings for sharing.
 */
using HonorCore;
using System;
using UnityEngine;
using System.Collections.Generic;

namespace GameLib
{
    /// <summary>
    /// Holds one parsed mail in public fields that ParseData fills and the format methods read;
    /// Clone copies it shallowly through ICloneable.
    /// </summary>
    public class MailData : ICloneable
    {
        /// <summary>
        /// Tags what a CombatantShortInfo describes. Init sets Player, and ParseTheme overwrites
        /// the tag after Init when the target is really a city, resource, monster or building.
        /// </summary>
        public enum ShortInfoType
        {
            Player = 0,
            City = 1,
            Resource = 2,
            Monster = 3,
            MapBuilding = 4,

        }

        /// <summary>
        /// One side of a report. Only the fields that suit its kind are filled and the rest keep
        /// their defaults (0, null, a zero vector). The name properties below pick their text by
        /// which sid is non-zero, so leaving a sid at 0 is what keeps a slot from showing that kind
        /// of name.
        /// </summary>
        public class CombatantShortInfo
        {
            public MailData.ShortInfoType InfoType;
            /// <summary>
            /// MapMonsterConfig id; when it is non-zero and nothing earlier in the precedence of
            /// Name and NameKey is set, the monster's name is used.
            /// </summary>
            public long MonsterSid;
            /// <summary>
            /// Read as a string from element 0 of the player array in Init.
            /// </summary>
            public string UID;
            /// <summary>
            /// Raw name as received. The PlayerName getter adds color markup on every read, and a
            /// non-null value here makes Name prefer it over every sid.
            /// </summary>
            private  string _PlayerName;
            /// <summary>
            /// Raw guild name; the SociatyName property decorates it for display and GetSociatyName
            /// returns it bare.
            /// </summary>
            private string m_sociatyName;
            /// <summary>
            /// Holds different things by battle type: the player level from Init, a monster or
            /// resource level copied from config, or a building level read from the theme.
            /// </summary>
            public int Level;
            /// <summary>
            /// Map coordinate combined into one int by MapUtils.UVToInt in Init; the title for null
            /// subtype 34 turns it back into a point by passing its decimal string to
            /// MapUtils.StrToUV.
            /// </summary>
            public int PlayerPoint;
            public int CityLv;
            public long CitySid;
            public long ResourceSid;
            public string ResourceName;
            public int ResourceLevel;
            /// <summary>
            /// Map coordinate as a Vector2, filled from "u,v" strings through MapUtils.StrToUV;
            /// display code truncates each component to int.
            /// </summary>
            public Vector2 Point;
            /// <summary>
            /// Floor number for MagicDragonHoleArmy reports, read from theme element 2 and shown in
            /// the list title.
            /// </summary>
            public int mDragonHoleFloor;
            /// <summary>
            /// Filled from theme element 2 only for the Investigation battle type and shown in its
            /// detail sentence.
            /// </summary>
            public int CurrentFlourish;
            /// <summary>
            /// Selects the MapBuildingConfig row behind BuildingName and BuildingNamekey; a
            /// non-zero value also makes Name fall back to the building name when no player, city
            /// or resource is set.
            /// </summary>
            public long BuildingSid;
            public int BuildingLv;
            /// <summary>
            /// First element of the {lost, max} building value pair in the theme; the
            /// BuildingPlayerDefence loss sentence branches on whether this is above zero.
            /// </summary>
            public int LostBuildingValue;
            public int BuildingValue;
            public int MaxBuildingValue;
            public int TransportNum;  //运送的部队张数
            public int TransportRecieveNum;  //实际送达的部队张数
            //被遗迹攻击相关部分
            public int AttackedByTowerCount;      //被遗迹攻击数
            public int AttackedTimesByTower;      //被受到遗迹的攻击数
            public int AttackMapEventBuildValue;  //对地图事件建筑造成的伤害值
            public Int64 TowerSid;                //被攻击的遗迹的sid
            /// <summary>
            /// Looks up the MapAreaTownConfig row for CitySid on every read, with no caching, and
            /// returns its nameKey behind a "key:" prefix. Share strings keep the prefix so the
            /// receiver can resolve the key, while Name strips it again before calling
            /// Lang.getLang.
            /// </summary>
            public string CityNameKey
            {
                get
                {
                    return "key:" + HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(CitySid, null).nameKey;
                }
            }
            /// <summary>
            /// Builds a language key from the town's mapShowType, but only for the four city show
            /// types listed. Any other type leaves strKey null, and concatenating null in C# gives
            /// the bare prefix "key:".
            /// </summary>
            public string CityTypeKey
            {
                get
                {
                    MapAreaTownConfig cfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(CitySid, null);
                    string strKey = null;
                    TileDataType type = (TileDataType)cfg.mapShowType;
                    switch (type)
                    {
                        case TileDataType.city_KingCity:
                        case TileDataType.city_Town:
                        case TileDataType.city_City:
                        case TileDataType.city_AvalonCity:
                            // The key is a fixed prefix followed by the numeric mapShowType, so
                            // each of the four city kinds needs its own language entry with that
                            // exact name.
                            strKey = "MailData_CityType_" + cfg.mapShowType;
                            break;
                        default:
                            break;
                    }
                    return "key:" + strKey;
                }
            }

            /// <summary>
            /// Same pattern as CityNameKey, reading MapResourseConfig by ResourceSid on every call.
            /// </summary>
            public string ResourceNameKey
            {
                get
                {
                    return "key:" + HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(ResourceSid, null).nameKey;
                }
            }

            /// <summary>
            /// Same pattern again, reading MapBuildingConfig by BuildingSid.
            /// </summary>
            public string BuildingNamekey
            {
                get
                {
                    return "key:" + HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(BuildingSid, null).nameKey;
                }
            }

            /// <summary>
            /// Same pattern again, reading MapMonsterConfig by MonsterSid.
            /// </summary>
            public string MonsterNamekey
            {
                get
                {
                    return "key:" + HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(MonsterSid, null).nameKey;
                }
            }

            /// <summary>
            /// Reading returns the stored name wrapped by ColorTools in the orange label color;
            /// writing stores the raw value, so the markup is added fresh on each read rather than
            /// kept in the field.
            /// </summary>
            public  string PlayerName
            {
                get
                {
                    return ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Orange, _PlayerName);
                }
                set
                {
                    _PlayerName = value;
                }
            }

            /// <summary>
            /// Display name chosen by precedence: the player name, then city, resource, building
            /// and monster, taking the first sid that is non-zero. For example, with no player
            /// name, CitySid 0 and ResourceSid 7, the orange localized resource name is returned.
            /// When nothing is set the result is an empty string.
            /// </summary>
            public string Name
            {
                get
                {
                    // The test here is for null only, so an empty player name still wins in Name,
                    // while NameKey uses IsNullOrEmpty and falls through to the sids.
                    if (_PlayerName!=null)
                    {
                        return PlayerName;
                    }
                    else if (CitySid != 0)
                    {
                        // The key properties carry a "key:" prefix meant for share text; it is
                        // removed here because Lang.getLang takes the bare key.
                        return ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Orange,Lang.getLang(CityNameKey.Replace("key:", ""), new object[0]));
                    }
                    else if (ResourceSid != 0)
                    {
                        return ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Orange, Lang.getLang(ResourceNameKey.Replace("key:", ""), new object[0]));
                    }
                    else if (BuildingSid != 0)
                    {
                        return ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Orange, Lang.getLang(BuildingNamekey.Replace("key:", ""), new object[0]));
                    }
                    else if (MonsterSid != 0)
                    {
                        return ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Orange, Lang.getLang(MonsterNamekey.Replace("key:", ""), new object[0]));
                    }
                    else
                    {
                        return "";
                    }
                }
            }

            /// <summary>
            /// Share-string form of Name with the same precedence. Config-backed names come back as
            /// "key:"-prefixed keys for later lookup, but a player name comes back as its colored
            /// display text, and with nothing set the result is an empty string.
            /// </summary>
            public string NameKey
            {
                get
                {
                    if (!string.IsNullOrEmpty(_PlayerName))
                    {
                        return PlayerName;
                    }
                    else if (CitySid != 0)
                    {
                        return CityNameKey;
                    }
                    else if (ResourceSid != 0)
                    {
                        return ResourceNameKey;
                    }
                    else if (BuildingSid != 0)
                    {
                        return BuildingNamekey;
                    }
                    else if (MonsterSid != 0)
                    {
                        return MonsterNamekey;
                    }
                    return "";
                }
            }

            /// <summary>
            /// Localized type name for the town. It returns null for any mapShowType outside the
            /// four city kinds, which the title for null subtype 16 checks before falling back to
            /// CityName.
            /// </summary>
            public string CityTypeName
            {
                get
                {
                    MapAreaTownConfig cfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(CitySid, null);
                    string strType = null;
                    TileDataType type = (TileDataType)cfg.mapShowType;
                    switch (type)
                    {
                        case TileDataType.city_KingCity:
                        case TileDataType.city_Town:
                        case TileDataType.city_City:
                        case TileDataType.city_AvalonCity:
                            // The language key is built the same way as in CityTypeKey, but here
                            // it is resolved immediately through Lang.get.
                            strType = Lang.get("MailData_CityType_" + cfg.mapShowType, new object[0]);
                            break;
                        default:
                            break;
                    }
                    return strType;
                }
            }

            /// <summary>
            /// Uses the config's plain name field rather than a language key and colors it orange;
            /// the config is read again on every call.
            /// </summary>
            public string CityName
            {
                get
                {
                    return ColorTools.HandlerTextAddColor(ColorTools.LabelColor_Orange, HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(CitySid, null).name);
                }
            }
            /// <summary>
            /// Returns an empty string when BuildingSid is 0; otherwise it returns the plain config
            /// name with no color markup, unlike the other name properties.
            /// </summary>
            public string BuildingName
            {
                get
                {
                    string strBuildingName = "";
                    if (BuildingSid != 0)
                    {
                        MapBuildingConfig cfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapBuildingConfig>(BuildingSid, null);
                        strBuildingName =  cfg.name;
                    }
                    return strBuildingName;
                }
            }

            /// <summary>
            /// The getter returns a null or empty name unchanged; otherwise it returns the name in
            /// parentheses tinted with a fixed light blue color, so "Wolves" reads back as
            /// "(Wolves)" inside color markup. Titles and share text receive this decorated form.
            /// </summary>
            public string SociatyName
            {

                get
                {
                   
                    if (string.IsNullOrEmpty(m_sociatyName))
                    {
                        return m_sociatyName;
                    }
                    else
                    {
                        return ColorTools.HandlerTextAddColor(new UnityEngine.Color(0.5058824f, 0.79607844f, 1f), "(" + m_sociatyName + ")");
                    }
                }
                set
                {
                    m_sociatyName = value;
                }
            }

            /// <summary>
            /// Returns the raw stored guild name, without parentheses or color.
            /// </summary>
            public string GetSociatyName()
            {
                return m_sociatyName;
            }
         
            /// <summary>
            /// Fills the player fields from an array laid out as {uid, name, guild, level, {u, v}}.
            /// Only arrays with more than two elements are read, so an empty array, such as the
            /// owner of an unoccupied resource, leaves every field as it was. InfoType becomes
            /// Player, and callers that describe a city, resource or building set it again after
            /// this call.
            /// </summary>
            public void Init(HonorCore.Net.Erl.ErlArray _erl)
            {
                if (_erl.Value.Length>2)
                {                 
                    InfoType = ShortInfoType.Player;
                    UID = _erl.Value[0].GetValueString();
                    // Goes through the PlayerName setter, so the raw name is stored and the color
                    // is added only when it is read.
                    PlayerName = _erl.Value[1].GetValueString();
                    SociatyName = _erl.Value[2].GetValueString();
                    // Level arrives as a string term and is converted with StringUtils.Str2Int.
                    Level = StringUtils.Str2Int(_erl.Value[3].GetValueString());
                    HonorCore.Net.Erl.ErlArray pointArr = _erl.Value[4] as HonorCore.Net.Erl.ErlArray;
                    // The two coordinates are parsed separately and then combined by
                    // MapUtils.UVToInt into the single int kept in PlayerPoint.
                    PlayerPoint = MapUtils.UVToInt(StringUtils.Str2Int(pointArr.Value[0].GetValueString()), StringUtils.Str2Int(pointArr.Value[1].GetValueString()));                             
                }               
            }
            
            /// <summary>
            /// Truncates both components toward zero and joins them with a comma, so a point of
            /// (12.7, 3.2) gives "12,3".
            /// </summary>
            public string GetPointToString()
            {
                return ((int)Point.x).ToString() + "," + ((int)Point.y).ToString();
            }
        }

        /// <summary>
        /// Parsed with Str2Long from the first element of the mail array.
        /// </summary>
        public long Uid;//id
        public MailSourceType SourceType;//邮件来源类型
	    /// <summary>
	    /// ParseData stores a plain string when the title arrives as an ErlString and keeps the raw
	    /// Erl term otherwise; ParseTheme and every format method branch on this runtime type.
	    /// </summary>
	    public object Theme;//主题，有ErlString及ErlArray两种
	    /// <summary>
	    /// Follows the same split as Theme, and is left unchanged by ParseData when the content
	    /// term is neither an ErlString nor an ErlArray.
	    /// </summary>
	    public object Content;//内容，有ErlString及ErlArray两种
	    public object Attachment;//附件
	    /// <summary>
	    /// Filled, together with SociatyLv, mIconInfo and SenderPos, only when the sender array
	    /// starts with "corps_declare_war" and has more than two elements.
	    /// </summary>
	    public string SociatyName;//发件者所属工会
	    public int SociatyLv;//发件者所属工会等级
	    public IconInfo mIconInfo;//发件者icon信息
	    public string SenderName;//发件者名字
	    /// <summary>
	    /// Position name resolved through SociatySystemModel from the numeric position, for both
	    /// guild sender layouts.
	    /// </summary>
	    public string SenderPos;//发件者官职
	    public long StartTime;//当天时间/0
	    public long EndTime;//战报结束时间/1970年1月1日
	    /// <summary>
	    /// Zero means unread, as Readed shows; any other value counts as read.
	    /// </summary>
	    public int State;//state/mail
	    /// <summary>
	    /// Collected is true only when this is exactly 1.
	    /// </summary>
	    public int Flag;//是否已收藏	
	    /// <summary>
	    /// CheckIsUnreadOrUnattached treats the value 1 as a reason to highlight the mail.
	    /// </summary>
	    public int AttachmentState;//附件是否已领取
	    /// <summary>
	    /// Starts as System and is reassigned from SourceType in ParseData; GetMailTitle uses it to
	    /// choose between the report title and the theme title.
	    /// </summary>
	    public MailType MailType = MailType.System;//系统邮件
        public int lvPoor;//双方当事人等级差
        /// <summary>
        /// Battle subtype read from theme element 0 for most source types; the DarkSoulEnd branch
        /// does not read it, so there it keeps its default.
        /// </summary>
        public GameBattleType m_battleType;
        /// <summary>
        /// Outcome read from theme element 1 in ParseTheme, and -1 until then. The formatters treat
        /// 0 as selecting the first wording and any other value the second; the Tower type forces
        /// it to 1 and the Null type resets it to -1.
        /// </summary>
        public int Result { get; private set; } = -1;
        /// <summary>
        /// Null battle report subtype from theme element 2. ParseTheme uses it to choose which slot
        /// receives the payload, and the detail and review builders read it again from the theme
        /// before branching.
        /// </summary>
        private int m_nullType;
        /// <summary>
        /// Location of a null report, parsed from theme element 1; it is the first, and usually
        /// only, coordinate link in the detail text.
        /// </summary>
        public Vector2 NullPoint;//空报告地点
        /// <summary>
        /// Read only for null subtype 29, where it becomes the second coordinate link after
        /// NullPoint.
        /// </summary>
        public Vector2 NullAttackPoint;  //打击碰碰乐事件坐标点
        /// <summary>
        /// Return flag from theme element 3 of Patrol reports; the detail text compares it with 11,
        /// 12, 13, 14 and 19, and any other value gives an empty sentence.
        /// </summary>
        private long m_LookFor_GoHome;   //侦查和寻找的回程标志
        /// <summary>
        /// Strings from theme elements 3 and 4 of player attack, defense and ally reports, inserted
        /// unchanged into the detail sentences.
        /// </summary>
        public string LostFlourish;
        public string CurrentFlourish;
        /// <summary>
        /// Read from theme element 4 of AttackNanman reports and shown only in the Result 0
        /// sentence.
        /// </summary>
        public int NanmanTimes;  //攻击蛮族的次数
        public bool Collected
        {
            get
            {
                return Flag == 1;
            }
        }
        /// <summary>
        /// Any non-zero State counts as read, because Equals(0) is negated.
        /// </summary>
        public bool Readed
        {
            get
            {
                return !State.Equals(0);
            }
        }
        /// <summary>
        /// The three slots are created once per MailData and filled in place, so parsing the same
        /// object twice keeps any field the second theme does not overwrite.
        /// </summary>
        public CombatantShortInfo m_attackerInfo = new CombatantShortInfo();
        public CombatantShortInfo m_defenserInfo = new CombatantShortInfo();
        public CombatantShortInfo m_cityOwnerInfo = new CombatantShortInfo();

        /// <summary>
        /// Report details; ParseTheme writes only GeneralReport.MonsterSid and multiReport here,
        /// while the detail and share builders also read WallType, CityHp, PointInt and
        /// GeneralReport from it.
        /// </summary>
        public BattleReportData m_BattleReportData = new BattleReportData();


        /// <summary>
        /// Turns a {key, arg1, arg2, ...} array into localized text. A single element goes through
        /// Lang.get, more elements pass the rest as string arguments to Lang.GetLangAndLangPackage,
        /// and an empty array gives null. For example, {k, "a", "b"} becomes
        /// GetLangAndLangPackage(k, ["a", "b"]).
        /// </summary>
        private string GetArrayString( HonorCore.Net.Erl.ErlArray arr)
        {
            if (arr.Value.Length>0)
            {             
                string strKey = arr.Value[0].GetValueString();                
                if (arr.Value.Length>1)
                {
                    // args is one shorter than the array because element 0 is the key, which is
                    // why the loop starts at 1 and writes to i-1.
                    string[] args = new string[arr.Value.Length - 1];
                    for (int i=1;i< arr.Value.Length; i++)
                    {
                        args[i-1] = arr.Value[i].GetValueString();
                    }

                    return Lang.GetLangAndLangPackage(strKey, args);
                }
                else
                {
                    return Lang.get(strKey);
                }                
            }

            return null;
        }

        /// <summary>
        /// Reads the top-level mail array in a fixed order: uid, source type, sender, title,
        /// content, state, flag, start time, end time and attachment state. The running index i
        /// advances once per field, so adding or removing a read shifts every later field.
        /// ParseTheme runs last because it needs both SourceType and Theme.
        /// </summary>
        public void ParseData(HonorCore.Net.Erl.ErlArray erlArray)
        {
           
                int i = 0;
                this.Uid = StringUtils.Str2Long(erlArray.Value[i++].GetValueString());
                this.SourceType = (MailSourceType)StringUtils.Str2Int(erlArray.Value[i++].GetValueString());
                // Source type decides MailType, which later routes GetMailTitle. Report-like
                // sources become BattleReport; guild, reward and dark-soul-end mails become
                // Normal; everything else becomes System.
                switch (this.SourceType)
                {
                    case MailSourceType.Fight://战报
                    case MailSourceType.Collection://采集
                    case MailSourceType.Investigation://调查
                    case MailSourceType.NullBattleReport://空报告
                    case MailSourceType.Patrol://侦查寻找
                    case MailSourceType.AttackWall://攻城拔寨
                    case MailSourceType.TransportSolder:  //部队传送报告
                        this.MailType = MailType.BattleReport;
                        break;
                    case MailSourceType.Sociaty://工会邮件
                    case MailSourceType.AttackCity://发送奖励
                    case MailSourceType.DarkSoulEnd://黑魂进攻结束
                        this.MailType = MailType.Normal;
                        break;
                    default:
                        this.MailType = MailType.System;
                        break;
                }

                //发件者
                var senderObject = erlArray.Value[i++];
                // An exact runtime type comparison is used, so only a plain ErlArray sender is
                // treated as structured; any other term is read as a plain name string.
                if (typeof(HonorCore.Net.Erl.ErlArray) == senderObject.GetType())
                {
                    HonorCore.Net.Erl.ErlArray senderArr = senderObject as HonorCore.Net.Erl.ErlArray;

               
                    var senderKey = senderArr.Value[0].GetValueString();
                    // The first element tags the sender layout; any tag other than the two below
                    // leaves SenderName and the guild fields unset.
                    switch (senderKey)
                    {
                        case "corps_declare_war":
                            // The long form is {tag, guild name, guild level, icon id, position,
                            // name}; a shorter array is treated as a {key, args...} text array and
                            // localized as a whole by GetArrayString.
                            if (senderArr.Value.Length > 2)
                            {
                                this.SociatyName = senderArr.Value[1].GetValueString();
                                this.SociatyLv = StringUtils.ToInt(senderArr.Value[2].GetValueString());
                                this.mIconInfo = new IconInfo(StringUtils.Str2Long(senderArr.Value[3].GetValueString()));
                                long position = StringUtils.ToInt(senderArr.Value[4].GetValueString());
                                this.SenderPos = SociatySystemModel.Inst.GetPositionName(position);

                                var name = senderArr.Value[5];
                                // The name may itself be a {key, args...} array, localized through
                                // GetArrayString; the break leaves the switch so the plain-string
                                // read below does not overwrite it.
                                if (name is HonorCore.Net.Erl.ErlArray)
                                {
                                    this.SenderName = this.GetArrayString((HonorCore.Net.Erl.ErlArray)name);
                                    break;
                                }
                                this.SenderName = name.GetValueString();
                            }
                            else
                                this.SenderName = this.GetArrayString(senderArr);
                            break;
                        case "corps_mail":
                            // Guild mail senders are laid out as {tag, position, name}.
                            long senderPosition = StringUtils.ToInt(((HonorCore.Net.Erl.ErlArray)senderObject).Value[1].GetValueString());
                            this.SenderPos = SociatySystemModel.Inst.GetPositionName(senderPosition);
                            this.SenderName = ((HonorCore.Net.Erl.ErlArray)senderObject).Value[2].GetValueString();
                            break;
                    }
                }
                else
                    this.SenderName = senderObject.GetValueString();

                //mail_title
                var titleObject = erlArray.Value[i++];
                // A string title is stored as text; any other term is kept as the raw object, so
                // ParseTheme can read it as an array.
                if (titleObject is HonorCore.Net.Erl.ErlString)
                    this.Theme = titleObject.GetValueString();
                else if (erlArray != null)
                    this.Theme = titleObject;
                
                //content的格式是列表型{gmsg0034,source}
                var contentObject = erlArray.Value[i++];
                // Content keeps the same split as the title; a term of any other type leaves
                // Content as it was before the call.
                if (contentObject is HonorCore.Net.Erl.ErlString)
                    this.Content = contentObject.GetValueString();
                else if (contentObject is HonorCore.Net.Erl.ErlArray)
                    this.Content = contentObject;


                // State, Flag and AttachmentState feed Readed, Collected and
                // CheckIsUnreadOrUnattached.
                this.State = StringUtils.Str2Int(erlArray.Value[i++].GetValueString());
                this.Flag = StringUtils.Str2Int(erlArray.Value[i++].GetValueString());
                // Both times are kept as the raw long values from the array, with no conversion.
                this.StartTime = StringUtils.Str2Long(erlArray.Value[i++].GetValueString());
                this.EndTime = StringUtils.Str2Long(erlArray.Value[i++].GetValueString());
                this.AttachmentState = StringUtils.Str2Int(erlArray.Value[i++].GetValueString());

                // Has to run after Theme and SourceType are set; it fills the info slots and
                // report fields that every format method reads.
                this.ParseTheme();                  
        }

        #region 空报告类型 { 0, X, Y, userType1, { 1, X, Y, userType2, { 2, X, Y, { City, Name }, { 3, X, Y, { City, Name } }，｝
                                                //{ 4, X, Y, { Resource_Name, Resource }，
                                                //{ 5, X, Y, { MonsterName, MonsterLv } },
                                                //{ 6, X, Y, { Name, CityLv, CityType } },
                                                //｝
        public int GetNullBattleReportType()
        {
            // Returns the null-report subtype from theme element 2, but only when SourceType is
            // NullBattleReport and theme element 0 is 0; in every other case it returns -1. For a
            // theme of {0, "10,20", 6, ...} it returns 6, and for a theme starting with 3 it
            // returns -1.
            int nullReportType = -1;
            if (SourceType == MailSourceType.NullBattleReport)
            {
                HonorCore.Net.Erl.ErlArray theme = this.Theme as HonorCore.Net.Erl.ErlArray;

                int nullReportTag = StringUtils.Str2Int(theme.Value[0].GetValueString());
                if (nullReportTag.Equals(0)) //空报告
                {
                    nullReportType = StringUtils.Str2Int(theme.Value[2].GetValueString());
                }
            }

            return nullReportType; // 返回-1表明不是空报告
        }

        #endregion

        /// <summary>
        /// Reads the theme array into the info slots by SourceType, and for Fight reports also by
        /// battle type. Element 0 is the battle type in every branch except DarkSoulEnd. Most Fight
        /// layouts put the result at element 1, a tuple of participant arrays at element 2, a sid
        /// or city tuple at element 3 and flourish strings at element 4. Source types without a
        /// branch here leave the slots at their defaults.
        /// </summary>
        private void ParseTheme()
        {
            HonorCore.Net.Erl.ErlArray themeArr = this.Theme as HonorCore.Net.Erl.ErlArray;

            if (this.SourceType == MailSourceType.Fight)
            {
                 this.m_battleType = (GameBattleType)StringUtils.Str2Int(themeArr.Value[0].GetValueString());
                 // The award report has no result field; its element 1 is the city sid, which is
                 // read in its own case below.
                 if (this.m_battleType != GameBattleType.AtkCityAwardReport) {
                        this.Result = StringUtils.Str2Int(themeArr.Value[1].GetValueString());
                 }

                switch (this.m_battleType)
                {
                     // A Null battle resets Result to -1 even though element 1 was already read
                     // above.
                     case GameBattleType.Null:
                        this.Result = -1;
                        break;
                     case GameBattleType.AttackWildMonster:
                        // Element 2 holds the participant arrays and only the attacker is read
                        // from it; the monster is identified by its sid at element 3.
                        HonorCore.Net.Erl.ErlArray attackWildMonster = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;

                        HonorCore.Net.Erl.ErlArray attackWildMonster_attacker_data = attackWildMonster.Value[0] as HonorCore.Net.Erl.ErlArray;

                        m_attackerInfo.Init(attackWildMonster_attacker_data);

                        long monster_sid = StringUtils.Str2Long(themeArr.Value[3].GetValueString());
                        // The monster's level is copied from config, and Name later finds the
                        // monster through MonsterSid.
                        MapMonsterConfig monster_cfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(monster_sid, null);
                        m_defenserInfo.MonsterSid = monster_sid;
                        m_defenserInfo.Level = monster_cfg.Lv;
                        break;
                    case GameBattleType.AttackBuildingValue:
                        // Layout is {attacker, building sid, building level, guild name}; the
                        // level is written to both Level and BuildingLv.
                        HonorCore.Net.Erl.ErlArray attackerbuildingvalue = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        m_attackerInfo.Init(attackerbuildingvalue.Value[0] as HonorCore.Net.Erl.ErlArray);
                        m_defenserInfo.BuildingSid = StringUtils.Str2Long(attackerbuildingvalue.Value[1].GetValueString());
                        m_defenserInfo.InfoType = ShortInfoType.MapBuilding;
                        m_defenserInfo.Level = m_defenserInfo.BuildingLv =StringUtils.Str2Int(attackerbuildingvalue.Value[2].GetValueString());
                        // The defender's guild is stored raw and only decorated when SociatyName
                        // is read.
                        m_defenserInfo.SociatyName = attackerbuildingvalue.Value[3].GetValueString();
                        break;
                    case GameBattleType.AttackNanman:
                        HonorCore.Net.Erl.ErlArray attackNanMan = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;

                        HonorCore.Net.Erl.ErlArray attackNanMan_attacker_data = attackNanMan.Value[0] as HonorCore.Net.Erl.ErlArray;

                        m_attackerInfo.Init(attackNanMan_attacker_data);

                        long nanMan_sid = StringUtils.Str2Long(themeArr.Value[3].GetValueString());
                        MapMonsterConfig nanMan_cfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(nanMan_sid, null);
                        m_defenserInfo.InfoType = ShortInfoType.Monster;
                        m_defenserInfo.Level = nanMan_cfg.Lv;
                        m_defenserInfo.MonsterSid = nanMan_sid;
                        // Element 4 is the attack count that the winning detail sentence shows
                        // after the monster sentence.
                        NanmanTimes = StringUtils.Str2Int(themeArr.Value[4].GetValueString());
                        break;
                    case GameBattleType.AttackResourceMonster:
                        HonorCore.Net.Erl.ErlArray attackresourceMonster = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray attackResourceMonster_attacker_data = attackresourceMonster.Value[0] as HonorCore.Net.Erl.ErlArray;

                        m_attackerInfo.Init(attackResourceMonster_attacker_data);

                        // Element 3 is a resource sid whose config supplies the defender level;
                        // setting ResourceSid makes Name resolve to the resource.
                        long resourceMonster_sid = StringUtils.Str2Long(themeArr.Value[3].GetValueString());

                        MapResourseConfig resourceMonster_cfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(resourceMonster_sid, null);
                        m_defenserInfo.Level = resourceMonster_cfg.Lv;
                        m_defenserInfo.InfoType = ShortInfoType.Resource;
                        m_defenserInfo.ResourceSid = resourceMonster_sid;
                        break;
                    case GameBattleType.AttackPlayer:
                        // Element 2 is {attacker, city owner}; the owner array fills both the
                        // owner and the defender slots, so titles can name the target through
                        // either one.
                        HonorCore.Net.Erl.ErlArray attackPlayer_tuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;

                        HonorCore.Net.Erl.ErlArray attackPlayer_attacker_data = attackPlayer_tuple.Value[0] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray attackPlayer_cityowner_data = attackPlayer_tuple.Value[1] as HonorCore.Net.Erl.ErlArray;

                        m_attackerInfo.Init(attackPlayer_attacker_data);
                        m_cityOwnerInfo.Init(attackPlayer_cityowner_data);
                        m_defenserInfo.Init(attackPlayer_cityowner_data);
                        // Flourish values stay strings because they are only inserted into text.
                        LostFlourish = themeArr.Value[3].GetValueString();
                        CurrentFlourish = themeArr.Value[4].GetValueString();
                        break;
                    case GameBattleType.PlayerDefense:
                        // Defense reports use the same layout, with the second array describing
                        // the defending player.
                        HonorCore.Net.Erl.ErlArray defense_tuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;

                        HonorCore.Net.Erl.ErlArray defense_attacker_data = defense_tuple.Value[0] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray defense_cityowner_data = defense_tuple.Value[1] as HonorCore.Net.Erl.ErlArray;

                        m_attackerInfo.Init(defense_attacker_data);
                        m_defenserInfo.Init(defense_cityowner_data);
                        LostFlourish = themeArr.Value[3].GetValueString();
                        CurrentFlourish = themeArr.Value[4].GetValueString();


                        break;
                    case GameBattleType.AttackResourcePlayer:
                        HonorCore.Net.Erl.ErlArray attackResourcePlayer_tuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;

                        HonorCore.Net.Erl.ErlArray attackResourcePlayer_attacker_data = attackResourcePlayer_tuple.Value[0] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray attackResourcePlayer_cityowner_data = attackResourcePlayer_tuple.Value[1] as HonorCore.Net.Erl.ErlArray;

                        m_attackerInfo.Init(attackResourcePlayer_attacker_data);
                        m_defenserInfo.Init(attackResourcePlayer_cityowner_data);

                        // Element 3 is the resource sid; its config gives the name and level, and
                        // InfoType is switched to Resource after Init set it to Player.
                        long cityownerSid = StringUtils.Str2Long(themeArr.Value[3].GetValueString());
                        MapResourseConfig cityOwnerCfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(cityownerSid, null);
                        m_defenserInfo.ResourceSid = cityownerSid;
                        m_defenserInfo.ResourceName = cityOwnerCfg.name;
                        m_defenserInfo.ResourceLevel = cityOwnerCfg.Lv;
                        m_defenserInfo.InfoType = ShortInfoType.Resource;

                        break;
                    case GameBattleType.ResourcePlayerDefense:
                        HonorCore.Net.Erl.ErlArray resourcedefense_tuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;

                        HonorCore.Net.Erl.ErlArray resourcedefense_attacker_data = resourcedefense_tuple.Value[0] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray resourcedefense_cityowner_data = resourcedefense_tuple.Value[1] as HonorCore.Net.Erl.ErlArray;

                        m_attackerInfo.Init(resourcedefense_attacker_data);
                        m_defenserInfo.Init(resourcedefense_cityowner_data);
                        // In this defense case InfoType stays Player even though the resource
                        // fields below are filled as well.
                        m_defenserInfo.InfoType = ShortInfoType.Player;

                        long cityownerSid1 = StringUtils.Str2Long(themeArr.Value[3].GetValueString());
                        MapResourseConfig cityOwnerCfg1 = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(cityownerSid1, null);
                        m_defenserInfo.ResourceSid = cityownerSid1;
                        m_defenserInfo.ResourceName = cityOwnerCfg1.name;
                        m_defenserInfo.ResourceLevel = cityOwnerCfg1.Lv;
                        break;
                    case GameBattleType.AllyDefense:
                        // Ally layouts carry three arrays, attacker, city owner and defending
                        // ally, and each goes into its own slot.
                        HonorCore.Net.Erl.ErlArray allyDefense_tuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;

                        HonorCore.Net.Erl.ErlArray allyDefense_attacker_data = allyDefense_tuple.Value[0] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray allyDefense_cityowner_data = allyDefense_tuple.Value[1] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray allyDefense_defenser_data = allyDefense_tuple.Value[2] as HonorCore.Net.Erl.ErlArray;
                        m_attackerInfo.Init(allyDefense_attacker_data);
                        m_cityOwnerInfo.Init(allyDefense_cityowner_data);
                        m_defenserInfo.Init(allyDefense_defenser_data);
                        LostFlourish = themeArr.Value[3].GetValueString();
                        CurrentFlourish = themeArr.Value[4].GetValueString();

                        break;
                    case GameBattleType.AttackCityMonster:
                        // Element 2 holds only the attacker array here; the monster-held city
                        // comes from element 3 as {city sid, city level, "u,v"}.
                        HonorCore.Net.Erl.ErlArray attackcitymonster_attacker_tuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray attackcitymonster_attacker_tuple_data = attackcitymonster_attacker_tuple.Value[0] as HonorCore.Net.Erl.ErlArray;
                        m_attackerInfo.Init(attackcitymonster_attacker_tuple_data);

                        HonorCore.Net.Erl.ErlArray attackcitymonster_defenser_tuple = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;

                        m_defenserInfo.CitySid = StringUtils.Str2Long(attackcitymonster_defenser_tuple.Value[0].GetValueString());
                        m_defenserInfo.InfoType = ShortInfoType.City;
                        MapAreaTownConfig attackcitymonster_cfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.CitySid, null);

                        m_defenserInfo.CityLv = StringUtils.Str2Int(attackcitymonster_defenser_tuple.Value[1].GetValueString());
                        // The point arrives as a string, and MapUtils.StrToUV converts it into the
                        // Vector2.
                        m_defenserInfo.Point = MapUtils.StrToUV(attackcitymonster_defenser_tuple.Value[2].GetValueString());
                        break;
                    case GameBattleType.AttackCityPlayer:
                        HonorCore.Net.Erl.ErlArray attackcityplayer_parent_tuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray attackcityplayer_attacker_tuple = attackcityplayer_parent_tuple.Value[0] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray attackcityplayer_defenser_tuple = attackcityplayer_parent_tuple.Value[1] as HonorCore.Net.Erl.ErlArray;
                        m_attackerInfo.Init(attackcityplayer_attacker_tuple);
                        m_defenserInfo.Init(attackcityplayer_defenser_tuple);

                        HonorCore.Net.Erl.ErlArray attackcityplayer_defenser_tuple1 = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                        // Init above set InfoType to Player; it is switched to City because the
                        // tuple at element 3 describes the target city.
                        m_defenserInfo.InfoType = ShortInfoType.City;
                        m_defenserInfo.CitySid = StringUtils.Str2Long(attackcityplayer_defenser_tuple1.Value[0].GetValueString());
                        MapAreaTownConfig attackcityplayer_cfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.CitySid, null);
                        m_defenserInfo.CityLv = StringUtils.Str2Int(attackcityplayer_defenser_tuple1.Value[1].GetValueString());
                        m_defenserInfo.Point = MapUtils.StrToUV(attackcityplayer_defenser_tuple1.Value[2].GetValueString());
                        break;
                    case GameBattleType.AtkCityAwardReport:
                        // The award layout is {type, city sid, city level}, with no participant
                        // arrays.
                        m_defenserInfo.InfoType = ShortInfoType.City;
                        m_defenserInfo.CitySid  = StringUtils.Str2Long(themeArr.Value[1].GetValueString());
                        m_defenserInfo.CityLv   = StringUtils.Str2Int(themeArr.Value[2].GetValueString());
                        break;
                    case GameBattleType.CityPlayerDefense:
                        HonorCore.Net.Erl.ErlArray citydefense_parent_tuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray citydefense_attacker_tuple = citydefense_parent_tuple.Value[0] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray citydefense_defenser_tuple = citydefense_parent_tuple.Value[1] as HonorCore.Net.Erl.ErlArray;
                        m_attackerInfo.Init(citydefense_attacker_tuple);
                        m_defenserInfo.Init(citydefense_defenser_tuple);

                        HonorCore.Net.Erl.ErlArray citydefense_defenser_tuple1 = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                        m_defenserInfo.InfoType = ShortInfoType.City;
                        m_defenserInfo.CitySid = StringUtils.Str2Long(citydefense_defenser_tuple1.Value[0].GetValueString());
                        MapAreaTownConfig attackcityplayer_cfg1 = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.CitySid, null);
                        m_defenserInfo.CityLv = StringUtils.Str2Int(citydefense_defenser_tuple1.Value[1].GetValueString());
                        m_defenserInfo.Point = MapUtils.StrToUV(citydefense_defenser_tuple1.Value[2].GetValueString());
                        break;
                    case GameBattleType.NpcAttackCityPlayer:
                        // NPC attacks carry no attacker array; element 2 holds only the defender.
                        HonorCore.Net.Erl.ErlArray NpcAttackcityplayer_parent_tuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray NpcAttackcityplayer_defenser_tuple = NpcAttackcityplayer_parent_tuple.Value[0] as HonorCore.Net.Erl.ErlArray;
                        m_defenserInfo.Init(NpcAttackcityplayer_defenser_tuple);
                        HonorCore.Net.Erl.ErlArray attackcityplayer_defenser_tuple2 = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;

                        // InfoType stays Player in this case while CitySid also becomes non-zero,
                        // and Name still prefers the player name when one was set.
                        m_defenserInfo.CitySid = StringUtils.Str2Long(attackcityplayer_defenser_tuple2.Value[0].GetValueString());
                        MapAreaTownConfig NpcAttackcityplayer_cfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.CitySid, null);
                        m_defenserInfo.CityLv = StringUtils.Str2Int(attackcityplayer_defenser_tuple2.Value[1].GetValueString());
                        m_defenserInfo.Point = MapUtils.StrToUV(attackcityplayer_defenser_tuple2.Value[2].GetValueString());
                        
                        break;
                    case GameBattleType.AttackPlayerAlly:
                        HonorCore.Net.Erl.ErlArray attackAllianceTuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray attackAlliance_attacker_data = attackAllianceTuple.Value[0] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray attackAlliance_cityowner_data = attackAllianceTuple.Value[1] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray attackAlliance_defenser_data = attackAllianceTuple.Value[2] as HonorCore.Net.Erl.ErlArray;
                        m_attackerInfo.Init(attackAlliance_attacker_data);
                        m_cityOwnerInfo.Init(attackAlliance_cityowner_data);
                        m_defenserInfo.Init(attackAlliance_defenser_data);
                        LostFlourish = themeArr.Value[3].GetValueString();
                        CurrentFlourish = themeArr.Value[4].GetValueString();
                        break;
                    case GameBattleType.CityPlayerPointDefense:
                        // Point defense reads the city sid and level but not the point string, so
                        // the defender Point keeps whatever value it had.
                        HonorCore.Net.Erl.ErlArray cityplayerpointdefense = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray cityplayerpointdefense_attacker = cityplayerpointdefense.Value[0] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray cityplayerpointdefense_defenser = cityplayerpointdefense.Value[1] as HonorCore.Net.Erl.ErlArray;
                        m_attackerInfo.Init(cityplayerpointdefense_attacker);
                        m_defenserInfo.Init(cityplayerpointdefense_defenser);
                        HonorCore.Net.Erl.ErlArray cityplayerpointdefense_defenser1 = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                        m_defenserInfo.CitySid = StringUtils.Str2Long(cityplayerpointdefense_defenser1.Value[0].GetValueString());

                        MapAreaTownConfig cityplayerpointdefense_cfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.CitySid, null);
                        m_defenserInfo.CityLv = StringUtils.Str2Int(cityplayerpointdefense_defenser1.Value[1].GetValueString());                       
                        break;
                    case GameBattleType.AttackBuildingPlayer:
                        // The defending player fills both the owner and the defender slots, and
                        // both receive the building sid and level from element 3.
                        HonorCore.Net.Erl.ErlArray attackBuildingPlayer = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray attackBuildingPlayer_attacker = attackBuildingPlayer.Value[0] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray attackBuildingPlayer_defens = attackBuildingPlayer.Value[1] as HonorCore.Net.Erl.ErlArray;
                        m_attackerInfo.Init(attackBuildingPlayer_attacker);
                        m_cityOwnerInfo.Init(attackBuildingPlayer_defens);
                        m_defenserInfo.Init(attackBuildingPlayer_defens);
                        HonorCore.Net.Erl.ErlArray attackBuildingInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                        m_defenserInfo.BuildingSid = m_cityOwnerInfo.BuildingSid = StringUtils.Str2Long(attackBuildingInfo.Value[0].GetValueString());
                        m_defenserInfo.BuildingLv = m_cityOwnerInfo.BuildingLv = StringUtils.Str2Int(attackBuildingInfo.Value[1].GetValueString());
                        // Element 2 of the building info is the {lost value, max value} pair.
                        HonorCore.Net.Erl.ErlArray attackBuildingValues = attackBuildingInfo.Value[2] as HonorCore.Net.Erl.ErlArray;
                        m_defenserInfo.LostBuildingValue = StringUtils.Str2Int(attackBuildingValues.Value[0].GetValueString());
                        m_defenserInfo.MaxBuildingValue = StringUtils.Str2Int(attackBuildingValues.Value[1].GetValueString());
                        break;
                    case GameBattleType.BuildingPlayerDefence:
                        HonorCore.Net.Erl.ErlArray BuildingPlayerDefence = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray BuildingPlayerDefence_attacker = BuildingPlayerDefence.Value[0] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray BuildingPlayerDefence_defenser = BuildingPlayerDefence.Value[1] as HonorCore.Net.Erl.ErlArray;
                        m_attackerInfo.Init(BuildingPlayerDefence_attacker);
                        m_cityOwnerInfo.Init(BuildingPlayerDefence_defenser);
                        m_defenserInfo.Init(BuildingPlayerDefence_defenser);
                        HonorCore.Net.Erl.ErlArray defenceBuildingInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                        m_defenserInfo.BuildingSid = m_cityOwnerInfo.BuildingSid = StringUtils.Str2Long(defenceBuildingInfo.Value[0].GetValueString());
                        m_defenserInfo.BuildingLv = m_cityOwnerInfo.BuildingLv = StringUtils.Str2Int(defenceBuildingInfo.Value[1].GetValueString());
                        HonorCore.Net.Erl.ErlArray defenceBuildingValues = defenceBuildingInfo.Value[2] as HonorCore.Net.Erl.ErlArray;
                        m_defenserInfo.LostBuildingValue = StringUtils.Str2Int(defenceBuildingValues.Value[0].GetValueString());
                        m_defenserInfo.MaxBuildingValue = StringUtils.Str2Int(defenceBuildingValues.Value[1].GetValueString());
                         break;
                    case GameBattleType.Tower:
                         // Tower reports force Result to 1 whatever element 1 held.
                         this.Result = 1;
                         HonorCore.Net.Erl.ErlArray towerTuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                         HonorCore.Net.Erl.ErlArray towerattacker = towerTuple.Value[0] as HonorCore.Net.Erl.ErlArray;
                         HonorCore.Net.Erl.ErlArray towerdefenser = towerTuple.Value[1] as HonorCore.Net.Erl.ErlArray;
                         m_attackerInfo.Init(towerattacker);
                         // towerdefenser is read but never applied.
                         HonorCore.Net.Erl.ErlArray toweradditional = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                         // Element 3 is {guild, {count, times}, building sid}. The guild part may
                         // be a plain term or an array whose first element is the name, which is
                         // why the cast result is checked for null.
                         HonorCore.Net.Erl.ErlArray toweradditional1 = toweradditional.Value[0] as HonorCore.Net.Erl.ErlArray;
                         HonorCore.Net.Erl.ErlArray toweradditional2 = toweradditional.Value[1] as HonorCore.Net.Erl.ErlArray;
                         if (toweradditional1 == null)
                         {
                             m_attackerInfo.SociatyName = toweradditional.Value[0].GetValueString();
                         }
                         else
                         {
                             m_attackerInfo.SociatyName = toweradditional1.Value[0].GetValueString();
                         }                                                    
                         // An AttackedByTowerCount of exactly 1 selects the first detail sentence;
                         // any other count uses the second.
                         m_attackerInfo.AttackedByTowerCount = StringUtils.Str2Int(toweradditional2.Value[0].GetValueString());
                         m_attackerInfo.AttackedTimesByTower = StringUtils.Str2Int(toweradditional2.Value[1].GetValueString());
                         m_attackerInfo.BuildingSid = StringUtils.Str2Long(toweradditional.Value[2].GetValueString());
                         break;
                     case GameBattleType.AttackPublicResource:
                     case GameBattleType.DefencePublicResource:
                     case GameBattleType.AttackPublicResourceMonster:
                        HonorCore.Net.Erl.ErlArray publicResource = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray publicResource_Attacker_Data = publicResource.Value[0] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray publicResource_Cityowner_Data = publicResource.Value[1] as HonorCore.Net.Erl.ErlArray;

                        m_attackerInfo.Init(publicResource_Attacker_Data);
                        // An empty owner array leaves the defender slot without player data, as
                        // for an unoccupied resource; the resource fields below are filled either
                        // way.
                        if (publicResource_Cityowner_Data.Value.Length>0)
                        {
                            m_defenserInfo.Init(publicResource_Cityowner_Data);
                        }                      
                        
                        // The three public resource types share this layout, and the detail text
                        // tells them apart only by battle type.
                        long publicResourceSid = StringUtils.Str2Long(themeArr.Value[3].GetValueString());
                        MapResourseConfig publicResource_cfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(publicResourceSid, null);
                        m_defenserInfo.ResourceName = publicResource_cfg.name;
                        m_defenserInfo.ResourceLevel = publicResource_cfg.Lv;
                        m_defenserInfo.ResourceSid = publicResourceSid;
                        break;

                     case GameBattleType.DefensScoutFriend:
                        // The scout-friend layout mirrors the ally one, with three arrays going
                        // into three slots.
                        HonorCore.Net.Erl.ErlArray friendScoutTuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray friend_attacker =  friendScoutTuple.Value[0] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray friend_cityowner = friendScoutTuple.Value[1] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray friend_defenser = friendScoutTuple.Value[2] as HonorCore.Net.Erl.ErlArray;
                        m_attackerInfo.Init(friend_attacker);
                        m_cityOwnerInfo.Init(friend_cityowner);
                        m_defenserInfo.Init(friend_defenser);
                         break;
                     case GameBattleType.TeamCrystalReport:  //组队打水晶
                     case GameBattleType.AttackDarkSoulArmy:
                        // Element 2 is a monster sid kept in the report data; the share text looks
                        // up that monster's level and name key from it.
                        m_BattleReportData.GeneralReport.MonsterSid = StringUtils.Str2Long(themeArr.Value[2].GetValueString());
                         break;
                     case GameBattleType.MagicDragonHoleArmy:
                        // A new multi-team report object replaces any earlier one; the detail and
                        // share text for this type come entirely from multiReport.
                        m_BattleReportData.multiReport=new MultiTeamBattleReport();
                        m_attackerInfo.Point = MapUtils.StrToUV(themeArr.Value[3].GetValueString());
                        // Floor at element 2 and point string at element 3, both stored on the
                        // attacker slot.
                        m_attackerInfo.mDragonHoleFloor = StringUtils.ToInt(themeArr.Value[2].GetValueString());
                        break;
                     case GameBattleType.TransportSolderSend:
                        // Send reports fill the attacker slot and receive reports the defender
                        // slot, each taking its point from element 3.
                        HonorCore.Net.Erl.ErlArray transSolder = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        m_attackerInfo.Init(transSolder);
                        m_attackerInfo.Point = MapUtils.StrToUV(themeArr.Value[3].GetValueString());
                        break;
                     case GameBattleType.TransportSolderRecieve:
                        HonorCore.Net.Erl.ErlArray transSolderrRecieve = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                        m_defenserInfo.Init(transSolderrRecieve);
                        m_defenserInfo.Point = MapUtils.StrToUV(themeArr.Value[3].GetValueString());
                        break;                    
                }
            }
            else if (this.SourceType == MailSourceType.Collection)
            {
                // The Collection layout is {type, resource sid}; only the defender's resource
                // fields are filled, so Name resolves to the resource.
                this.m_battleType = (GameBattleType)StringUtils.Str2Int(themeArr.Value[0].GetValueString());

                long resourceSid = StringUtils.Str2Long(themeArr.Value[1].GetValueString());
                MapResourseConfig cfgData = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(resourceSid, null);
                m_defenserInfo.ResourceName = cfgData.name;
                m_defenserInfo.ResourceLevel = cfgData.Lv;
                m_defenserInfo.ResourceSid = resourceSid;
            }
            else if (this.SourceType == MailSourceType.Investigation)
            {
                this.m_battleType = (GameBattleType)StringUtils.Str2Int(themeArr.Value[0].GetValueString());

                switch (this.m_battleType)
                {
                    case GameBattleType.Investigation:
                        // Element 1 wraps the target player array one level deep, so element 0 of
                        // it is passed to Init.
                        HonorCore.Net.Erl.ErlArray investigationArray = themeArr.Value[1] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray investigationObj = investigationArray.Value[0] as HonorCore.Net.Erl.ErlArray;

                        m_defenserInfo.Init(investigationObj);
                        m_defenserInfo.CurrentFlourish = StringUtils.Str2Int(themeArr.Value[2].GetValueString());                 
                        break;
                    case GameBattleType.InvestigatieResourceInfo:
                        HonorCore.Net.Erl.ErlArray resourceInvestigationArray = themeArr.Value[1] as HonorCore.Net.Erl.ErlArray;
                        HonorCore.Net.Erl.ErlArray resourceInvestigationObj = resourceInvestigationArray.Value[0] as HonorCore.Net.Erl.ErlArray;

                        m_defenserInfo.Init(resourceInvestigationObj);

                        long resourceInvestigationSid = StringUtils.Str2Long(themeArr.Value[2].GetValueString());
                        // A zero resource sid is replaced by a fixed sid before the config lookup,
                        // so this branch looks up a non-zero id.
                        if (resourceInvestigationSid == 0)
                        {
                            resourceInvestigationSid = 61;
                        }

                        MapResourseConfig cfgData = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapResourseConfig>(resourceInvestigationSid, null);
                        m_defenserInfo.ResourceName = cfgData.name;
                        m_defenserInfo.ResourceLevel = cfgData.Lv;
                        m_defenserInfo.ResourceSid = resourceInvestigationSid;
                        break;
                }
            }
            else if (this.SourceType == MailSourceType.Patrol)
            {
                // The Patrol layout is {type, result, {city sid, city level, "u,v"}, return flag}.
                this.m_battleType = (GameBattleType)StringUtils.Str2Int(themeArr.Value[0].GetValueString());

                this.Result = StringUtils.Str2Int(themeArr.Value[1].GetValueString());
                HonorCore.Net.Erl.ErlArray patrolCityTuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                this.m_defenserInfo.CitySid = StringUtils.Str2Long(patrolCityTuple.Value[0].GetValueString());

                MapAreaTownConfig cityCfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.CitySid, null);
                m_defenserInfo.CityLv = StringUtils.Str2Int(patrolCityTuple.Value[1].GetValueString());
                m_defenserInfo.Point = MapUtils.StrToUV(patrolCityTuple.Value[2].GetValueString());

                // The flag is parsed as an int and widened into the long field that the detail
                // text compares against.
                m_LookFor_GoHome = StringUtils.Str2Int(themeArr.Value[3].GetValueString());
            }
            else if (this.SourceType == MailSourceType.AttackWall)
            {
                // The wall layout is {type, result, {attacker, ...}, {city sid, city level,
                // "u,v"}}; only the attacker array is taken from element 2.
                this.m_battleType = (GameBattleType)StringUtils.Str2Int(themeArr.Value[0].GetValueString());

                this.Result = StringUtils.Str2Int(themeArr.Value[1].GetValueString());
                HonorCore.Net.Erl.ErlArray attackWallParentTuple = themeArr.Value[2] as HonorCore.Net.Erl.ErlArray;
                HonorCore.Net.Erl.ErlArray attackWallAttackerData = attackWallParentTuple.Value[0] as HonorCore.Net.Erl.ErlArray;



                m_attackerInfo.Init(attackWallAttackerData);

                HonorCore.Net.Erl.ErlArray attackCityInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                m_defenserInfo.CitySid = StringUtils.Str2Long(attackCityInfo.Value[0].GetValueString());
                MapAreaTownConfig attackCityInfo_cfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.CitySid, null);
                m_defenserInfo.CityLv = StringUtils.Str2Int(attackCityInfo.Value[1].GetValueString());
                m_defenserInfo.Point = MapUtils.StrToUV(attackCityInfo.Value[2].GetValueString());
            }
            else if (this.SourceType == MailSourceType.NullBattleReport)
            {
                // The null report layout is {type, "u,v", subtype, payload}; the payload's shape,
                // and the slot it fills, depend on the subtype.
                this.m_battleType = (GameBattleType)StringUtils.Str2Int(themeArr.Value[0].GetValueString());
                this.NullPoint = MapUtils.StrToUV(themeArr.Value[1].GetValueString());

                this.m_nullType = StringUtils.Str2Int(themeArr.Value[2].GetValueString());
                // Subtypes 1, 3, 4 and 26 carry a player array for the defender slot, while 2, 13
                // and 14 fill the city owner slot instead, matching the slot that the title and
                // detail texts read for each subtype.
                if (1 == this.m_nullType)
                {
                    HonorCore.Net.Erl.ErlArray nullColonizeInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_defenserInfo.Init(nullColonizeInfo);
                }
                else if (2 == this.m_nullType)
                {
                    HonorCore.Net.Erl.ErlArray nullColonizedInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_cityOwnerInfo.Init(nullColonizedInfo);
                }
                else if (3 == this.m_nullType || 26 == this.m_nullType)
                {
                    HonorCore.Net.Erl.ErlArray nullMonsterColonizeInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_defenserInfo.Init(nullMonsterColonizeInfo);
                }
                else if (4 == this.m_nullType)
                {
                    HonorCore.Net.Erl.ErlArray nullMonsterColonizedInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_defenserInfo.Init(nullMonsterColonizedInfo);
                }
                else if (5 == this.m_nullType)
                {
                    // Subtype 5's payload is a bare monster sid, and the level comes from its
                    // config.
                    long monsterSid = StringUtils.Str2Long(themeArr.Value[3].GetValueString());
                    MapMonsterConfig monsterCfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(monsterSid, null);
                    m_defenserInfo.MonsterSid = monsterSid;
                    m_defenserInfo.Level = monsterCfg.Lv;
                }
                else if (6 == this.m_nullType)
                {
                    // City subtypes carry {city sid, city level}; subtype 7 writes the city owner
                    // slot, while 6, 8, 9, 10, 11, 12, 15, 16 and 17 write the defender slot.
                    HonorCore.Net.Erl.ErlArray nullCityInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_defenserInfo.CitySid = StringUtils.Str2Long(nullCityInfo.Value[0].GetValueString());
                    MapAreaTownConfig nullCityInfoCfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.CitySid, null);
                    m_defenserInfo.CityLv = StringUtils.Str2Int(nullCityInfo.Value[1].GetValueString());

                }
                else if (7 == this.m_nullType)
                {
                    HonorCore.Net.Erl.ErlArray nullCityInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_cityOwnerInfo.CitySid = StringUtils.Str2Long(nullCityInfo.Value[0].GetValueString());
                    MapAreaTownConfig nullCityInfoCfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_cityOwnerInfo.CitySid, null);                    
                    m_cityOwnerInfo.CityLv = StringUtils.Str2Int(nullCityInfo.Value[1].GetValueString());
                    
                }
                else if (8 == this.m_nullType)
                {
                    HonorCore.Net.Erl.ErlArray nullCityInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_defenserInfo.CitySid = StringUtils.Str2Long(nullCityInfo.Value[0].GetValueString());
                    MapAreaTownConfig nullCityInfoCfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.CitySid, null);
                    m_defenserInfo.CityLv = StringUtils.Str2Int(nullCityInfo.Value[1].GetValueString());


                }
                else if (9 == this.m_nullType)
                {
                    HonorCore.Net.Erl.ErlArray nullCityInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_defenserInfo.CitySid = StringUtils.Str2Long(nullCityInfo.Value[0].GetValueString());
                    MapAreaTownConfig nullCityInfoCfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.CitySid, null);
                    m_defenserInfo.CityLv = StringUtils.Str2Int(nullCityInfo.Value[1].GetValueString());

                }
                else if (10 == this.m_nullType || 11 == this.m_nullType || 12 == this.m_nullType || 15 == this.m_nullType
                    || 16 == this.m_nullType || 17 == this.m_nullType)
                {
                    HonorCore.Net.Erl.ErlArray nullCityInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_defenserInfo.CitySid = StringUtils.Str2Long(nullCityInfo.Value[0].GetValueString());
                    MapAreaTownConfig nullCityInfoCfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(m_defenserInfo.CitySid, null);
                    m_defenserInfo.CityLv = StringUtils.Str2Int(nullCityInfo.Value[1].GetValueString());

                }
                else if (13 == this.m_nullType)
                {
                    HonorCore.Net.Erl.ErlArray nullCityInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_cityOwnerInfo.Init(nullCityInfo);
                }
                else if (14 == this.m_nullType)
                {
                    HonorCore.Net.Erl.ErlArray nullCityInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_cityOwnerInfo.Init(nullCityInfo);
                }
                else if (18 == this.m_nullType)
                {
                    // Subtypes 18, 19 and 28 carry {name, guild, level} without a uid or point, so
                    // the fields are set one by one rather than through Init.
                    HonorCore.Net.Erl.ErlArray nullCityInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_defenserInfo.PlayerName = nullCityInfo.Value[0].GetValueString();
                    m_defenserInfo.SociatyName = nullCityInfo.Value[1].GetValueString();
                    m_defenserInfo.Level    = StringUtils.Str2Int(nullCityInfo.Value[2].GetValueString());
                }
                else if (19 == this.m_nullType)
                {
                    HonorCore.Net.Erl.ErlArray nullCityInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_cityOwnerInfo.PlayerName = nullCityInfo.Value[0].GetValueString();
                    m_cityOwnerInfo.SociatyName = nullCityInfo.Value[1].GetValueString();
                    m_cityOwnerInfo.Level    = StringUtils.Str2Int(nullCityInfo.Value[2].GetValueString());
                }
                else if (21 == this.m_nullType || 22 == this.m_nullType || 23 == this.m_nullType || 24 == this.m_nullType || 25 == this.m_nullType)
                {
                    // Building subtypes 21 to 25 carry just a building sid, which later resolves
                    // BuildingName and Name.
                    m_defenserInfo.BuildingSid = StringUtils.Str2Long(themeArr.Value[3].GetValueString());
                }
                else if (28 == this.m_nullType)
                {
                    HonorCore.Net.Erl.ErlArray nullCityInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_defenserInfo.PlayerName = nullCityInfo.Value[0].GetValueString();
                    m_defenserInfo.SociatyName = nullCityInfo.Value[1].GetValueString();
                    m_defenserInfo.Level = StringUtils.Str2Int(nullCityInfo.Value[2].GetValueString());
                }
                else if (29 == this.m_nullType)
                {
                    // Subtype 29 carries a second point, used as the second coordinate link in the
                    // detail text.
                    this.NullAttackPoint = MapUtils.StrToUV(themeArr.Value[3].GetValueString());
                }
                else if (34 == this.m_nullType)
                {
                    // Subtype 34's payload is {player array, sent count, received count}; the
                    // detail text shows the received count and the difference between the two
                    // counts.
                    HonorCore.Net.Erl.ErlArray nullArmyInfo = themeArr.Value[3] as HonorCore.Net.Erl.ErlArray;
                    m_defenserInfo.Init(nullArmyInfo.Value[0] as HonorCore.Net.Erl.ErlArray);
                    m_defenserInfo.TransportNum = StringUtils.Str2Int(nullArmyInfo.Value[1].GetValueString());
                    m_defenserInfo.TransportRecieveNum = StringUtils.Str2Int(nullArmyInfo.Value[2].GetValueString());
                }
            }
            else if (this.SourceType == MailSourceType.DarkSoulEnd)
            {
                // Reads the nested element 1: its third element is the result, and the first
                // element of its second element is stored as the defender level.
                string strResult = (themeArr.Value[1] as HonorCore.Net.Erl.ErlArray).Value[2].GetValueString();
                this.Result = StringUtils.Str2Int(strResult);

                string strNanMan = (((themeArr.Value[1] as HonorCore.Net.Erl.ErlArray).Value[1])as HonorCore.Net.Erl.ErlArray).Value[0].GetValueString();
                this.m_defenserInfo.Level = StringUtils.Str2Int(strNanMan);
            }
            else if (this.SourceType == MailSourceType.AttackCity)
            {
                // The reward layout is {type, {city sid, city level}}; GetThemeFormat uses these
                // values in the reward title.
                this.m_battleType = (GameBattleType)StringUtils.Str2Int(themeArr.Value[0].GetValueString());

                var array = themeArr.Value[1] as HonorCore.Net.Erl.ErlArray;
                this.m_defenserInfo.CitySid = StringUtils.Str2Long(array.Value[0].GetValueString());
                this.m_defenserInfo.CityLv  = StringUtils.Str2Int (array.Value[1].GetValueString());
            }
        }

        //获取主题的格式
        private string GetThemeFormat(bool isReadView = false)
        {
            // Builds the title for non-report mails. With an array theme, the element at myIndex
            // acts as a selector: an ErlByte "0" means the next element is literal text, any other
            // ErlByte is a MailSourceConfig id, and an ErlArray supplies its own first element as
            // the text. A string theme is returned unchanged, and any other theme falls back to
            // Content.ToString().
            string result = "";
            if (this.Theme is HonorCore.Net.Erl.ErlArray)
            {
                HonorCore.Net.Erl.ErlArray arrayTheme = this.Theme as HonorCore.Net.Erl.ErlArray;
                int myIndex = 0;
                // Guild mails carry an extra leading element, so reading starts one position
                // later.
                if (this.SourceType == MailSourceType.Sociaty) myIndex = 1;
                HonorCore.Net.Erl.ErlType erlType = arrayTheme.Value[myIndex++];

                MailSourceConfig tla = null;
                if (erlType is HonorCore.Net.Erl.ErlByte)
                {
                    // The comparison is on the string form, so only a byte whose text is "0"
                    // selects the literal-text path.
                    if (erlType.GetValueString() == "0")
                    {
                        result = arrayTheme.Value[myIndex++].GetValueString();
                        return result;
                    }

                    tla = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MailSourceConfig>
                        (StringUtils.Str2Long(erlType.GetValueString()), null);
                }
                else if (erlType is HonorCore.Net.Erl.ErlArray)
                {
                    result = ((HonorCore.Net.Erl.ErlArray)erlType).Value[0].GetValueString();
                    return result;
                }

                String format = "";
                switch (this.SourceType)
                {
                    case MailSourceType.PlatformNotify://平台通知
                        // Platform notices use the element after the selector as the text, with no
                        // config lookup.
                        result = arrayTheme.Value[myIndex].GetValueString();
                        break;
                    case MailSourceType.AttackCity://发送奖励
                        // The reward title uses the defender name and the city level that
                        // ParseTheme read from theme element 1.
                        result = Lang.get("AttackCityMail", m_defenserInfo.Name, m_defenserInfo.CityLv);
                        break;
                    default:
                        if (tla != null)
                        {
                            // Needs an element after the selector that holds a non-empty array;
                            // otherwise the config's Content is used without arguments, and with
                            // no config entry the title stays empty.
                            if (arrayTheme.Value.Length > myIndex && (arrayTheme.Value[myIndex] as HonorCore.Net.Erl.ErlArray).Value.Length > 0)
                            {
                                // That element is {title args, content args}: the title args feed
                                // the list title and the content args feed the read view.
                                var titleContent = (arrayTheme.Value[myIndex] as HonorCore.Net.Erl.ErlArray).Value[0] as HonorCore.Net.Erl.ErlArray;
                                var titleParam = (arrayTheme.Value[myIndex] as HonorCore.Net.Erl.ErlArray).Value[1] as HonorCore.Net.Erl.ErlArray;
                                var tlaContent = titleContent.Value;
                                var tlaParam = titleParam.Value;
                                object[] arr = new object[tlaContent.Length];
                                object[] arrParam = new object[tlaParam.Length];

                                for (int i = 0; i < tlaContent.Length; i++)
                                {
                                    string strParam = tlaContent[i].GetValueString();
                                    arr[i] = strParam;
                                }

                                for (int i = 0; i < tlaParam.Length; i++)
                                {
                                    string strParam = tlaParam[i].GetValueString();
                                    arrParam[i] = strParam;
                                }                                
                                if (this.SourceType == MailSourceType.OfficialPosition)
                                {
                                    // For official-position mails, the first title arg is an
                                    // OfficialConfig id, and that official's name is put into the
                                    // config Content with String.Format.
                                    int officialId = StringUtils.Str2Int(arr[0].ToString());
                                    OfficialConfig officialCfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<OfficialConfig>(officialId, null);
                                    result = String.Format(tla.Content, officialCfg.name);
                                }
                                else
                                {
                                    // The read view formats the config Content, and the list view
                                    // formats the config Theme.
                                    string content = isReadView ? tla.Content : tla.Theme;
                                    if (SourceType == MailSourceType.DarkSoulEnd)//mail_Content_0043
                                    {
                                        // Dark-soul-end text holds two variants joined by '+':
                                        // Result 0 takes the first and any other value the second.
                                        // For "A+B" with Result 2, the key becomes "B".
                                        string[] preResult = content.Split('+');
                                        content = Result == 0 ? preResult[0] : preResult[1];    
                                    }
                                    try
                                    {                                        
                                        // If the read-view call with content args throws, it is
                                        // retried with the title args; the list view uses the
                                        // title args on both attempts.
                                        result = Lang.GetLangAndLangPackage(content, isReadView? arrParam : arr);
                                    }
                                    catch (System.Exception)
                                    {
                                        result = Lang.GetLangAndLangPackage(content, arr);
                                    }
                                }
                            }
                            else
                                result = tla.Content;
                        }
                        break;
                }
            }
            else if (this.Theme is string)
            {
                result = this.Theme.ToString();
            }
            else
            {
                // A theme that is neither an array nor a string is replaced by the content's text.
                result = this.Content.ToString();
            }
            
            return result;
        }

        //详细战报格式
        private string GetDetailThemeFormat()
        {
            // Builds the detail headline for a report. Sentences carry '@' wherever a coordinate
            // link belongs and "{0}" where a Patrol duration goes; the public overload fills both.
            // The branches follow the same SourceType and battle type split as ParseTheme and read
            // the slots it filled, and Result 0 picks the first key of each pair.
            string result = "";
            if (this.Theme is HonorCore.Net.Erl.ErlArray)
            {
                HonorCore.Net.Erl.ErlArray arrayTheme = this.Theme as HonorCore.Net.Erl.ErlArray;
                HonorCore.Net.Erl.ErlArray arrayContent = this.Content as HonorCore.Net.Erl.ErlArray;
                HonorCore.Net.Erl.ErlArray arrayAttachment = this.Attachment as HonorCore.Net.Erl.ErlArray;
                if (this.SourceType == MailSourceType.Sociaty)
                {
                    // Guild mails return theme element 1 directly, with no '@' markers.
                    result = arrayTheme.Value[1].GetValueString();
                    return result;
                }
                else
                {
                    if (this.SourceType == MailSourceType.Fight)
                    {
                        switch (this.m_battleType)
                        {
                            case GameBattleType.Null:
                                // A Null battle sets Result to -1, as ParseTheme does, and leaves
                                // the headline empty.
                                this.Result = -1;
                                break;
                            case GameBattleType.AttackWildMonster:
                                if (this.Result == 0)
                                {
                                    // Monster sentences take the level, then Name, which resolves
                                    // through the monster or resource sid, then a marker for the
                                    // battle location.
                                    result = Lang.get("MailData_Qs_1", m_defenserInfo.Level, m_defenserInfo.Name, "@");
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_2", m_defenserInfo.Level, m_defenserInfo.Name, "@");
                                }
                                break;
                            case GameBattleType.AttackNanman:
                                if (this.Result == 0)
                                {
                                    // On a win, the monster sentence is followed by a second
                                    // sentence showing NanmanTimes.
                                    result = Lang.get("MailData_Qs_1", m_defenserInfo.Level, m_defenserInfo.Name, "@") + Lang.get("MailData_Qs_3", NanmanTimes, m_defenserInfo.Name);
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_2", m_defenserInfo.Level, m_defenserInfo.Name, "@");
                                }
                                break;
                            case GameBattleType.AttackResourceMonster:
                                if (this.Result == 0)
                                {
                                    result = Lang.get("MailData_Qs_1", m_defenserInfo.Level, m_defenserInfo.Name, "@");
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_2", m_defenserInfo.Level, m_defenserInfo.Name, "@");
                                }

                                break;
                            case GameBattleType.AttackPlayer:

                                if (this.Result == 0)
                                {
                                    // Player attacks name the city owner slot, which was filled
                                    // from the same array as the defender; a win also shows the
                                    // flourish strings from theme elements 3 and 4.
                                    result = Lang.get("MailData_Qs_4", m_cityOwnerInfo.Name, "@", LostFlourish, CurrentFlourish);
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_5", m_cityOwnerInfo.Name, "@");
                                }

                                break;
                            case GameBattleType.PlayerDefense:
                                if (this.Result == 0)
                                {
                                    // Both markers here are later filled by the public overload,
                                    // first with the attacker's point and then with the battle
                                    // point.
                                    result = Lang.get("MailData_Qs_6", m_attackerInfo.Name, "@", "@");
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_7", m_attackerInfo.Name, "@", LostFlourish);
                                }
                                break;
                            case GameBattleType.AttackResourcePlayer:
                                if (this.Result == 0)
                                {
                                    // Resource player attacks show the defending player's name,
                                    // then the resource level and name taken from config.
                                    result = Lang.get("MailData_Qs_8", m_defenserInfo.Name, m_defenserInfo.ResourceLevel, m_defenserInfo.ResourceName, "@");
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_9", m_defenserInfo.Name, m_defenserInfo.ResourceLevel, m_defenserInfo.ResourceName, "@");
                                }
                                break;
                            case GameBattleType.ResourcePlayerDefense:
                                if (this.Result == 0)
                                {
                                    result = Lang.get("MailData_Qs_10", m_attackerInfo.Name, "@", m_defenserInfo.ResourceLevel, m_defenserInfo.ResourceName, "@");
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_11", m_attackerInfo.Name, "@", m_defenserInfo.ResourceLevel, m_defenserInfo.ResourceName, "@");
                                }
                                break;
                            case GameBattleType.AllyDefense:
                                if (this.Result == 0)
                                {
                                    // Ally defense names both the attacker and the city owner,
                                    // each followed by a link marker.
                                    result = Lang.get("MailData_Qs_12", m_attackerInfo.Name, "@", m_cityOwnerInfo.Name, "@");
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_13", m_attackerInfo.Name, "@", m_cityOwnerInfo.Name, "@");
                                }
                                break;
                            case GameBattleType.AttackCityMonster:
                            case GameBattleType.AttackCityPlayer:
                                if (this.Result == 0)
                                {
                                    // City attacks also pass a wall type word (the key ending in
                                    // 83 when WallType is 1, otherwise the one ending in 82) and
                                    // CityHp[2]; both come from m_BattleReportData, which
                                    // ParseTheme does not fill for these types.
                                    result = Lang.get("MailData_Qs_14", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@", Lang.get(m_BattleReportData.WallType == 1 ? "MailData_Qs_83" : "MailData_Qs_82"), m_BattleReportData.CityHp[2]);
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_15", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@");
                                }

                                break;
                            case GameBattleType.CityPlayerDefense:
                            case GameBattleType.NpcAttackCityPlayer:
                                if (this.Result == 0)
                                {
                                    result = Lang.get("MailData_Qs_16", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@");
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_16", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@");
                                }
                                break;
                            case GameBattleType.AttackPlayerAlly:
                                if (this.Result == 0)
                                {
                                    result = Lang.get("MailData_Qs_18", m_cityOwnerInfo.Name, "@");
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_19", m_cityOwnerInfo.Name, "@");
                                }


                                break;
                            case GameBattleType.CityPlayerPointDefense:
                                if (this.Result == 0)
                                {
                                    result = Lang.get("MailData_Qs_20", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@");
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_21", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@");
                                }
                                break;
                            case GameBattleType.AttackBuildingPlayer:
                                if (this.Result == 0)
                                {
                                    // The building sentences use BuildingName, the plain config
                                    // name, and on a win also the lost building value read into
                                    // LostBuildingValue.
                                    result = Lang.get("MailData_Qs_21", m_defenserInfo.BuildingName, m_defenserInfo.BuildingLv, m_defenserInfo.CityName, "@", m_defenserInfo.LostBuildingValue);
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_22", m_defenserInfo.BuildingName, m_defenserInfo.BuildingLv, m_defenserInfo.CityName, "@");
                                }

                                break;
                            case GameBattleType.BuildingPlayerDefence:
                                if (this.Result == 0)
                                {
                                    result = Lang.get("MailData_Qs_23", m_attackerInfo.Name, "@", m_defenserInfo.BuildingName, m_defenserInfo.BuildingLv, "@");
                                }
                                else
                                {
                                    // A positive loss value selects the sentence that also names
                                    // the building again with the loss; zero or less uses the
                                    // shorter sentence.
                                    var infectLv = m_defenserInfo.LostBuildingValue;
                                    if (infectLv > 0)
                                    {
                                        result = Lang.get("MailData_Qs_24", m_defenserInfo.Name, "@", m_defenserInfo.BuildingName, m_defenserInfo.BuildingLv, "@", m_defenserInfo.BuildingName, infectLv);
                                    }
                                    else
                                    {
                                        result = Lang.get("MailData_Qs_25", m_defenserInfo.Name, "@", m_defenserInfo.BuildingName, m_defenserInfo.BuildingLv, "@");
                                    }

                                }

                                break;
                            case GameBattleType.AttackBuildingValue:
                                if (this.Result == 0)
                                {
                                    result = Lang.get("MailData_Qs_26", m_defenserInfo.BuildingName, m_defenserInfo.BuildingLv, "@", m_defenserInfo.LostBuildingValue);
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_27", m_defenserInfo.BuildingName, m_defenserInfo.BuildingLv, m_defenserInfo.CityName, "@");
                                }


                                break;
                            case GameBattleType.Tower:
                                // Exactly one tower attack selects the first sentence; any other
                                // count uses the second, and both show AttackedTimesByTower.
                                if (1 == m_attackerInfo.AttackedByTowerCount)
                                {
                                    result = Lang.get("MailData_Qs_28", m_attackerInfo.SociatyName, "@", m_attackerInfo.AttackedTimesByTower);
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_29", m_attackerInfo.SociatyName, "@", m_attackerInfo.AttackedTimesByTower);
                                }

                                break;
                            case GameBattleType.AttackPublicResource:
                                if (Result == 0)
                                {
                                    result = Lang.get("MailData_Qs_30", m_defenserInfo.Name, m_defenserInfo.ResourceLevel, m_defenserInfo.ResourceName, "@");
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_31", m_defenserInfo.Name, m_defenserInfo.ResourceLevel, m_defenserInfo.ResourceName, "@");
                                }
                                break;
                            case GameBattleType.AttackPublicResourceMonster:
                                if (Result == 0)
                                {
                                    result = Lang.get("MailData_Qs_32", m_defenserInfo.ResourceLevel, m_defenserInfo.ResourceName, "@");
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_33", m_defenserInfo.ResourceLevel, m_defenserInfo.ResourceName, "@");
                                }
                                break;
                            case GameBattleType.DefencePublicResource:
                                if (Result == 0)
                                {
                                    result = Lang.get("MailData_Qs_34", m_defenserInfo.ResourceLevel, m_defenserInfo.ResourceName, "@");
                                }
                                else
                                {
                                    // A lost public resource defense also names the attacker,
                                    // which the won case does not.
                                    result = Lang.get("MailData_Qs_35", m_attackerInfo.Name, m_defenserInfo.ResourceLevel, m_defenserInfo.ResourceName, "@");
                                }
                                break;
                            case GameBattleType.DefensScoutFriend:
                                if (Result == 0)
                                {
                                    // Scout-friend sentences name the attacker and the defender,
                                    // each followed by a link marker.
                                    result = Lang.get("MailData_Qs_36", m_attackerInfo.Name, "@", m_defenserInfo.Name, "@");
                                }
                                else
                                {
                                    result = Lang.get("MailData_Qs_37", m_attackerInfo.Name, "@", m_defenserInfo.Name, "@");
                                }
                                break;
                            case GameBattleType.TeamCrystalReport:
                            case GameBattleType.AttackDarkSoulArmy:
                                // This sentence uses the report's monster name, enemy level and
                                // point directly, so it has no '@' markers.
                                result = Lang.get("MailData_Qs_38", m_BattleReportData.GeneralReport.GetName(), m_BattleReportData.GeneralReport.GetEnemyLv(), m_BattleReportData.PointInt.x, m_BattleReportData.PointInt.y);
                                break;
                            case GameBattleType.MagicDragonHoleArmy://魔龙洞
                                // The dragon hole text comes entirely from the multi-team report
                                // that ParseTheme created.
                                result = m_BattleReportData.multiReport.GetDescStr();
                                break;
                            default:
                                break;
                        }
                    }
                    else if (this.SourceType == MailSourceType.AttackCity)
                    {
                        // Only the award report type produces text for this source; any other
                        // battle type leaves it empty.
                        if (m_battleType == GameBattleType.AtkCityAwardReport)
                        {
                            result = Lang.get("MailData_Qs_41", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@");
                        }
                    }
                    else if (this.SourceType == MailSourceType.Collection)
                    {
                        // Name resolves to the resource here because ParseTheme set only
                        // ResourceSid in this slot.
                        result = Lang.get("MailData_Qs_43", m_defenserInfo.ResourceLevel, m_defenserInfo.Name, "@");
                    }
                    else if (this.SourceType == MailSourceType.Investigation)
                    {

                        if (m_battleType == GameBattleType.Investigation)
                        {
                            result = Lang.get("MailData_Qs_44", m_defenserInfo.Name, "@", m_defenserInfo.CurrentFlourish);
                        }
                        else if (m_battleType == GameBattleType.InvestigatieResourceInfo)
                        {
                            result = Lang.get("MailData_Qs_45", m_defenserInfo.Name, "@", m_defenserInfo.CurrentFlourish);
                        }
                    }
                    else if (this.SourceType == MailSourceType.Patrol)
                    {
                        if (11 == this.m_LookFor_GoHome)
                        {
                            // The extra "{0}" argument leaves a placeholder in the sentence, which
                            // the public overload fills with the travel time.
                            result = Lang.get("MailData_Qs_46", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@", "{0}");
                        }
                        else if (12 == this.m_LookFor_GoHome)
                        {
                            result = Lang.get("MailData_Qs_47", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@", "{0}");
                        }
                        else if (13 == this.m_LookFor_GoHome)
                        {
                            result = Lang.get("MailData_Qs_48", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@", "{0}");
                        }
                        else if (14 == this.m_LookFor_GoHome)
                        {
                            result = Lang.get("MailData_Qs_49", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@", "{0}", m_defenserInfo.CityName);
                        }
                        else if (19 == this.m_LookFor_GoHome)
                        {
                            result = Lang.get("MailData_Qs_50", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@", "{0}");
                        }
                    }
                    else if (this.SourceType == MailSourceType.AttackWall)
                    {
                        if (Result == 0)
                        {
                            result = Lang.get("MailData_Qs_51", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.Name, "@", Lang.get(m_BattleReportData.WallType == 1 ? "MailData_Qs_83" : "MailData_Qs_82"));
                        }
                        else
                        {
                            result = Lang.get("MailData_Qs_52", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.Name, "@");
                        }
                    }
                    else if (this.SourceType == MailSourceType.NullBattleReport)
                    {
                        // Re-reads the subtype from theme element 2, the same element ParseTheme
                        // used, before choosing the sentence.
                        m_nullType = StringUtils.Str2Int(arrayTheme.Value[2].GetValueString());
                        if (1 == this.m_nullType) //1征召出去
                        {
                            // Each subtype reads the slot that ParseTheme filled for it, so
                            // subtypes 2, 13 and 14 use the city owner slot, for example.
                            result = Lang.get("MailData_Qs_53", m_defenserInfo.Name, "@");

                        }
                        else if (2 == this.m_nullType)//2被征召
                        {
                            result = Lang.get("MailData_Qs_54", m_cityOwnerInfo.Name, "@");

                        }
                        else if (3 == this.m_nullType)//3 魔兽出击
                        {
                            result = Lang.get("MailData_Qs_55", m_defenserInfo.Name, "@");


                        }
                        else if (4 == this.m_nullType)//4 魔兽被征召
                        {
                            result = Lang.get("MailData_Qs_56", m_defenserInfo.Name, "@");

                        }
                        else if (5 == this.m_nullType)//5 魔兽占领
                        {
                            result = Lang.get("MailData_Qs_57", m_defenserInfo.Level, m_defenserInfo.Name, "@");

                        }
                        else if (6 == this.m_nullType)//6 自由魔兽城池出击
                        {
                            result = Lang.get("MailData_Qs_58", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@");

                        }
                        else if (7 == this.m_nullType)//7 被占领(掠夺)
                        {
                            result = Lang.get("MailData_Qs_59", m_cityOwnerInfo.CityLv, m_cityOwnerInfo.CityTypeName, m_cityOwnerInfo.CityName, "@");

                        }
                        else if (8 == this.m_nullType)//8 自由魔兽城池征召
                        {
                            result = Lang.get("MailData_Qs_60", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@");

                        }
                        else if (9 == this.m_nullType)//9 库存损失
                        {
                            // Subtypes 9, 11, 22, 23, 26, 27, 28 and 29 use fixed sentences that
                            // contain only link markers.
                            result = Lang.get("MailData_Qs_61", "@");

                        }
                        else if (10 == this.m_nullType)//10 占领新城池
                        {
                            result = Lang.get("MailData_Qs_62", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@");

                        }
                        else if (11 == this.m_nullType)//11 反叛出击
                        {
                            result = Lang.get("MailData_Qs_63", "@");

                        }
                        else if (12 == this.m_nullType)//12 反叛出击征召
                        {
                            result = Lang.get("MailData_Qs_64", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@");

                        }
                        else if (13 == this.m_nullType)//13出击被占领
                        {
                            result = Lang.get("MailData_Qs_65", m_cityOwnerInfo.Name, "@");

                        }
                        else if (14 == this.m_nullType)//14反叛蚕食出击
                        {
                            result = Lang.get("MailData_Qs_66", m_cityOwnerInfo.Name, "@");

                        }
                        else if (15 == this.m_nullType)//15被反叛掠夺
                        {
                            result = Lang.get("MailData_Qs_67", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@");

                        }
                        else if (16 == this.m_nullType)//16被反叛占领
                        {
                            result = Lang.get("MailData_Qs_68", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@");

                        }
                        else if (17 == this.m_nullType)//17被反叛蚕食
                        {
                            result = Lang.get("MailData_Qs_69", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName, "@");

                        }
                        else if (21 == this.m_nullType)//21攻击玩家建筑系
                        {
                            result = Lang.get("MailData_Qs_70", m_defenserInfo.BuildingName, "@");

                        }
                        else if (22 == this.m_nullType)//22玩家采集资源点
                        {
                            result = Lang.get("MailData_Qs_71", "@");

                        }
                        else if (23 == this.m_nullType)//23玩家占领资源点
                        {
                            result = Lang.get("MailData_Qs_72", "@");

                        }
                        else if (24 == this.m_nullType)//24玩家找到资源
                        {
                            // Subtype 24 has no marker; the public overload still appends the
                            // report point after the sentence, because a point follows each piece
                            // while points remain.
                            result = Lang.get("MailData_Qs_73");

                        }
                        else if (26 == this.m_nullType)//26 单人副本未占领魔兽出击
                        {
                            result = Lang.get("MailData_Qs_74", "@");

                        }
                        else if (27 == this.m_nullType)//27 副本监狱
                        {
                            result = Lang.get("MailData_Qs_75", "@");

                        }
                        else if (28 == this.m_nullType)//28幽灵攻击报告“攻击玩家：Name，工会名”
                        {
                            result = Lang.get("MailData_Qs_76", "@");
                        }
                        else if (29 == this.m_nullType)//29“打击资源事件”发起方邮件“打击：[10,10]”
                        {
                            result = Lang.get("MailData_Qs_77", "@", "@");
                        }
                        else if (30 == this.m_nullType)//30拆除建筑成功
                        {
                            result = Lang.get("MailData_Qs_78", m_defenserInfo.BuildingName, m_defenserInfo.BuildingLv, "@");
                        }
                        else if (34 == this.m_nullType)//34被部队占领
                        {
                            // Shows the received count and the sent count minus the received
                            // count, so 10 sent and 7 received give 7 and 3.
                            result = Lang.get("MailData_Qs_79", m_defenserInfo.Name, m_defenserInfo.Level, "@", m_defenserInfo.TransportRecieveNum, m_defenserInfo.TransportNum - m_defenserInfo.TransportRecieveNum);                         
                        }
                        else if (36 == this.m_nullType)
                        {
                            result = Lang.get("MailData_Qs_84", m_defenserInfo.Level, m_defenserInfo.Name, "@");
                        }
                    }
                    else if (this.SourceType == MailSourceType.GM)
                    {
                        // GM mails take content element 1 as the text.
                        result = arrayContent.Value[1].GetValueString();
                    }
                    else
                    {

                        // A missing config row is logged, as in GetReviewItemFormat.
                        long Sid = StringUtils.Str2Long(arrayContent.Value[0].GetValueString());
                        MailSourceConfig emsc = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MailSourceConfig>(Sid, null);
                        if (emsc != null)
                        {
                        // Content is {config id, arg1, arg2, ...} and the args fill the config
                        // Content by position; for {12, "a", "b"}, count is 2 and the call is
                        // String.Format(Content, "a", "b").
                        int count = arrayContent.Value.Length - 1;
                        object[] arr = new object[count];
                        for (int i = 0; i < count; i++)
                        {
                            arr[i] = arrayContent.Value[i + 1].GetValueString();
                        }
                        result = String.Format(emsc.Content, arr);
                        }
                        else
                        {
                            HonorCore.Log.Error("Can not find the MailSourceConfig with id " + Sid);
                        }
                    }

                }
            }
            else
            {
                // A non-array theme is returned as its text, with no markers.
                result = this.Theme.ToString();
            }
            
            return result;
        }

        public string GetDetailThemeFormat(BattleReportData _battleData)
        {
            // Produces the final detail headline. It takes the private text, adds the
            // source-specific extra, splits on '@' and appends one coordinate link after each
            // piece while points remain. For "Beat @ at @" with points (3,4) and (5,6), the pieces
            // are "Beat ", " at " and "", giving "Beat (3,4) at (5,6)", with each point passed
            // through GameUtils.ToHerfCoordText.
            string result = string.Empty;
            List<Vector2> poitList = new List<Vector2>();

            string orignResult = GetDetailThemeFormat();
            switch (SourceType)
            {
                case MailSourceType.Patrol:
                    // Fills the "{0}" left by the Patrol sentences with the cost time as described
                    // by TimeUtils.
                    orignResult = string.Format(orignResult,TimeUtils.GetTimeChineseDescWithDay(_battleData.m_LookFor_CostTime));
                    break;
                case MailSourceType.AttackWall:
                    // Wall reports append CityHp[2] to the end of the text before it is split.
                    orignResult += _battleData.CityHp[2].ToString();
                    break;
            }
            string[] strParams = orignResult.Split('@');
            switch (SourceType)
            {
                case MailSourceType.Fight:
                    {
                        // Points have to be added in the order the '@' markers appear in each
                        // sentence; this switch uses the report data's BattleType, not
                        // m_battleType.
                        switch (_battleData.BattleType)
                        {
                            case GameBattleType.AttackWildMonster:
                            case GameBattleType.AttackResourceMonster:
                            case GameBattleType.AttackPlayer:
                            case GameBattleType.AttackResourcePlayer:
                            case GameBattleType.AttackCityMonster:
                            case GameBattleType.AttackCityPlayer:
                            case GameBattleType.CityPlayerDefense:
                            case GameBattleType.NpcAttackCityPlayer:
                            case GameBattleType.AttackPlayerAlly:
                            case GameBattleType.CityPlayerPointDefense:
                            case GameBattleType.AttackBuildingPlayer:
                            case GameBattleType.BuildingPlayerDefence:
                            case GameBattleType.AttackBuildingValue:
                            case GameBattleType.AttackNanman:
                            case GameBattleType.Tower:
                            case GameBattleType.AttackPublicResource:
                            case GameBattleType.DefencePublicResource:
                            case GameBattleType.AttackPublicResourceMonster:
                                // Attack-style reports have one link, the battle location.
                                poitList.Add(_battleData.PointInt);
                                break;
                            case GameBattleType.PlayerDefense:
                            case GameBattleType.ResourcePlayerDefense:
                            case GameBattleType.AllyDefense:
                            case GameBattleType.DefensScoutFriend:
                                // Defense reports link the attacker's point first and the battle
                                // location second.
                                poitList.Add(_battleData.AttackerInfo.GetPoint);
                                poitList.Add(_battleData.PointInt);
                                break;
                            case GameBattleType.AtkCityAwardReport:
                                // The award report returns before the split, so any '@' in its
                                // text stays as it is.
                                return orignResult;

                        }
                        break;
                    }
                case MailSourceType.AttackWall:
                    // Wall reports link the defender point parsed from the city tuple.
                    poitList.Add(m_defenserInfo.Point);
                    break;
                case MailSourceType.Collection:
                case MailSourceType.Investigation:
                case MailSourceType.Patrol:
                    poitList.Add(_battleData.PointInt);
                    break;
                case MailSourceType.NullBattleReport:
                    {
                        // Subtype 29 has two links, the report point and the strike point; every
                        // other subtype uses only the report point.
                        switch (m_nullType)
                        {
                            case 29:
                                poitList.Add(NullPoint);
                                poitList.Add(NullAttackPoint);
                                break;
                            default:
                                poitList.Add(NullPoint);
                                break;
                        }
                    }
                    break;
                case MailSourceType.AttackCity:
                    if (_battleData.BattleType == GameBattleType.AtkCityAwardReport)
                    {
                        poitList.Add(m_defenserInfo.Point);
                    }
                    break;
            }
            // Pieces beyond the end of the point list are joined without links, and points beyond
            // the number of pieces are dropped.
            for (int i = 0; i < strParams.Length; ++i)
            {

                result += strParams[i];
                if (i < poitList.Count)
                {
                    // Coordinates are truncated to int before the link text is built.
                    string pointStr = "(" + (int)poitList[i].x + "," + (int)poitList[i].y + ")";
                    pointStr = GameUtils.ToHerfCoordText(pointStr);
                    result += pointStr;
                }
            }

            return result;
        }

        //邮件回顾条目格式
        private string GetReviewItemFormat()
        {
            // Builds the list title for battle reports. A non-array content returns the content's
            // text instead. Guild and reward mails return content element 1, the report sources
            // build text from the info slots, and the last branch formats a MailSourceConfig from
            // the content elements as the detail text does.
            string result = "";
            if (this.Content is HonorCore.Net.Erl.ErlArray)
            {
                // The theme array is read only by the transport and null report branches.
                HonorCore.Net.Erl.ErlArray arrayTheme = this.Theme as HonorCore.Net.Erl.ErlArray;
                HonorCore.Net.Erl.ErlArray arrayContent = this.Content as HonorCore.Net.Erl.ErlArray;
                if (this.SourceType == MailSourceType.Sociaty || this.SourceType == MailSourceType.AttackCity)
                {
                    // Guild and reward mails use content element 1 as the title, with no
                    // formatting.
                    result = arrayContent.Value[1].GetValueString();
                    return result;
                }
                else
                {
                    if (this.SourceType == MailSourceType.Fight)
                    {
                        switch (this.m_battleType)
                        {
                            case GameBattleType.Null:
                                this.Result = -1;
                                break;
                            case GameBattleType.AttackWildMonster:
                            case GameBattleType.AttackResourceMonster:
                            case GameBattleType.AttackNanman:
                                // Monster, resource monster and nanman reports share one title
                                // showing the level and the name.
                                result = Lang.get("MailData_Qs_Title_1", m_defenserInfo.Level, m_defenserInfo.Name);
                                break;
                            case GameBattleType.AttackPlayer:
                            case GameBattleType.AttackResourcePlayer:
                                // Player and resource player attacks show the defender's name and
                                // decorated guild.
                                result = Lang.get("MailData_Qs_Title_2", m_defenserInfo.Name, m_defenserInfo.SociatyName);
                                break;
                            case GameBattleType.AtkCityAwardReport:
                                result = Lang.get("MailData_Qs_Title_5", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName);
                                break;
                            case GameBattleType.PlayerDefense:
                            case GameBattleType.ResourcePlayerDefense:
                                // Both defense types name the attacker and the attacker's
                                // decorated guild.
                                result = Lang.get("MailData_Qs_Title_7", m_attackerInfo.Name, m_attackerInfo.SociatyName);
                                break;
                            case GameBattleType.AllyDefense:
                                result = Lang.get("MailData_Qs_Title_44", m_attackerInfo.Name, m_attackerInfo.SociatyName);
                                break;
                            case GameBattleType.AttackCityMonster:
                            case GameBattleType.AttackCityPlayer:
                                result = Lang.get("MailData_Qs_Title_45", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName);

                                break;
                            case GameBattleType.CityPlayerDefense:
                            case GameBattleType.NpcAttackCityPlayer:
                                // City defense titles show only the type name and the city name,
                                // without the level.
                                result = Lang.get("MailData_Qs_Title_46", m_defenserInfo.CityTypeName, m_defenserInfo.CityName);
                                break;
                            case GameBattleType.AttackPlayerAlly:
                                // Attacks on an ally reuse the player attack title but name the
                                // city owner instead of the defender.
                                result = Lang.get("MailData_Qs_Title_2", m_cityOwnerInfo.Name, m_cityOwnerInfo.SociatyName);
                                break;
                            case GameBattleType.CityPlayerPointDefense:
                                result = Lang.get("MailData_Qs_Title_47", m_defenserInfo.CityTypeName, m_defenserInfo.CityName);

                                break;
                            case GameBattleType.AttackBuildingPlayer:
                                // Building titles pair the plain building name with the defender's
                                // decorated guild.
                                result = Lang.get("MailData_Qs_Title_48", m_defenserInfo.BuildingName, m_defenserInfo.SociatyName);
                                break;
                            case GameBattleType.BuildingPlayerDefence:
                                result = Lang.get("MailData_Qs_Title_49", m_attackerInfo.Name, m_attackerInfo.SociatyName);

                                break;
                            case GameBattleType.AttackBuildingValue:
                                result = Lang.get("MailData_Qs_Title_50", m_defenserInfo.BuildingName, m_defenserInfo.SociatyName);
                                break;
                            case GameBattleType.Tower:
                                // The Tower title shows the attacker's decorated guild, read from
                                // theme element 3 in ParseTheme.
                                result = Lang.get("MailData_Qs_Title_51", m_attackerInfo.SociatyName);
                                break;
                            case GameBattleType.AttackPublicResource:
                                result = Lang.get("MailData_Qs_Title_3", m_defenserInfo.SociatyName);
                                break;
                            case GameBattleType.AttackPublicResourceMonster:
                                // ResourceLevel is joined to ResourceName by string concatenation,
                                // so level 5 and "Mine" become one argument, "5Mine".
                                result = Lang.get("MailData_Qs_Title_3", m_defenserInfo.ResourceLevel + m_defenserInfo.ResourceName);
                                break;
                            case GameBattleType.DefencePublicResource:
                                result = Lang.get("MailData_Qs_Title_9", m_attackerInfo.SociatyName);
                                break;
                            case GameBattleType.DefensScoutFriend:
                                result = Lang.get("MailData_Qs_Title_10", m_attackerInfo.Name, m_attackerInfo.SociatyName);
                                break;
                            case GameBattleType.AttackDarkSoulArmy:
                                // Both of these read the report data's GeneralReport, which holds
                                // the monster sid stored by ParseTheme.
                                result = Lang.get("MailData_Qs_Title_11", m_BattleReportData.GeneralReport.GetName(), m_BattleReportData.GeneralReport.GetEnemyLv());
                                break;
                            case GameBattleType.TeamCrystalReport:
                                result = Lang.get("MailData_Qs_Title_12", m_BattleReportData.GeneralReport.GetName());
                                break;
                            case GameBattleType.MagicDragonHoleArmy:
                                // The dragon hole title shows only the floor number read from
                                // theme element 2.
                                result = Lang.get("MailData_Qs_Title_13", m_attackerInfo.mDragonHoleFloor);
                                break;
                            default:
                                break;
                        }
                    }
                    else if (this.SourceType == MailSourceType.TransportSolder)
                    {
                        // Transport titles read theme element 0 as the start point and element 1
                        // as {kind, param, count}.
                        var vecStart = MapUtils.StrToUV(arrayTheme.Value[0].GetValueString());
                        var tupleContent = arrayTheme.Value[1] as HonorCore.Net.Erl.ErlArray;
                        int type = StringUtils.Str2Int(tupleContent.Value[0].GetValueString());
                        string param = tupleContent.Value[1].GetValueString();
                        int num = StringUtils.Str2Int(tupleContent.Value[2].GetValueString());
                        switch (type)
                        {
                            case 2:
                            case 4:
                            case 5:
                                // Kinds 2, 4 and 5 share one title that shows the param text
                                // itself.
                                result = Lang.get("MailData_Qs_Title_14", param, num, vecStart.x, vecStart.y);
                                break;
                            case 1:
                                result = Lang.get("MailData_Qs_Title_15", param, num, vecStart.x, vecStart.y);
                                break;
                            case 3:
                                // Kind 3 treats the param as a town sid and shows that town's
                                // config name; unknown kinds leave the title empty.
                                var cfg = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(StringUtils.Str2Long(param), null);
                                result = Lang.get("MailData_Qs_Title_16", cfg.name, num, vecStart.x, vecStart.y);
                                break;
                            default:
                                break;
                        }
                    }
                    else if (this.SourceType == MailSourceType.Collection)
                    {
                        // Name resolves to the resource, because Collection fills only the
                        // resource fields of this slot.
                        result = Lang.get("MailData_Qs_Title_17", m_defenserInfo.ResourceLevel, m_defenserInfo.Name);
                    }
                    else if (this.SourceType == MailSourceType.Investigation)
                    {

                        if (m_battleType == GameBattleType.Investigation)
                        {
                            // Both investigation titles show the target's name and decorated
                            // guild.
                            result = Lang.get("MailData_Qs_Title_18", m_defenserInfo.Name, m_defenserInfo.SociatyName);
                        }
                        else if (m_battleType == GameBattleType.InvestigatieResourceInfo)
                        {
                            result = Lang.get("MailData_Qs_Title_19", m_defenserInfo.Name, m_defenserInfo.SociatyName);
                        }
                    }
                    else if (this.SourceType == MailSourceType.Patrol)
                    {
                        // The Patrol title shows the city level, type and name, but not the return
                        // flag.
                        result = Lang.get("MailData_Qs_Title_20", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName);
                    }
                    else if (this.SourceType == MailSourceType.AttackWall)
                    {
                        result = Lang.get("MailData_Qs_Title_21", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.CityName);
                    }
                    else if (this.SourceType == MailSourceType.NullBattleReport)
                    {
                        // Re-reads the subtype from theme element 2, as the detail text does.
                        m_nullType = StringUtils.Str2Int(arrayTheme.Value[2].GetValueString());
                        switch (m_nullType)
                        {
                            case 1://1征召出去
                                result = Lang.get("MailData_Qs_Title_22", m_defenserInfo.Name, m_defenserInfo.SociatyName);
                                break;
                            case 2://2被征召
                                result = Lang.get("MailData_Qs_Title_23", m_cityOwnerInfo.Name);
                                break;
                            case 3://3 魔兽出击
                            case 26://26 单人副本未占领魔兽出击
                                result = Lang.get("MailData_Qs_Title_24", m_defenserInfo.Name);
                                break;
                            case 4://4 魔兽被征召
                                result = Lang.get("MailData_Qs_Title_22", m_defenserInfo.Name, m_defenserInfo.SociatyName);
                                break;
                            case 5://5 魔兽占领
                                result = Lang.get("MailData_Qs_Title_25", m_defenserInfo.Level, m_defenserInfo.Name);
                                break;
                            case 6://6 自由魔兽城池出击
                                result = Lang.get("MailData_Qs_Title_26", m_defenserInfo.Level, m_defenserInfo.CityTypeName, m_defenserInfo.Name);
                                break;
                            case 7://7 被占领(掠夺)
                                result = Lang.get("MailData_Qs_Title_27", m_cityOwnerInfo.CityLv, m_cityOwnerInfo.CityTypeName, m_cityOwnerInfo.CityName);
                                break;
                            case 8://8 自由魔兽城池征召
                            case 9://9 库存损失
                                // Subtypes 8 and 9 take the level and type from the city owner
                                // slot but the name from the defender slot.
                                result = Lang.get("MailData_Qs_Title_28", m_cityOwnerInfo.CityLv, m_cityOwnerInfo.CityTypeName, m_defenserInfo.Name);
                                break;
                            case 10://10 占领新城池
                            case 11://11 反叛出击
                            case 12://12 反叛出击征召
                            case 15:
                                // Subtypes 10, 11, 12 and 15 share one title built from the
                                // defender slot.
                                result = Lang.get("MailData_Qs_Title_29", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.Name);
                                break;
                            case 13://13出击被占领
                                result = Lang.get("MailData_Qs_Title_30", m_cityOwnerInfo.Name);
                                break;
                            case 14://14反叛蚕食出击
                                result = Lang.get("MailData_Qs_Title_31", m_cityOwnerInfo.Name);
                                break;
                            case 16://16被反叛占领
                                // CityTypeName is null for towns outside the four city kinds, and
                                // the city name is used in its place.
                                var typeName = m_defenserInfo.CityTypeName == null ? m_defenserInfo.CityName : m_defenserInfo.CityTypeName;
                                result = Lang.get("MailData_Qs_Title_32", m_defenserInfo.CityLv, typeName, m_defenserInfo.Name);
                                break;
                            case 17://17被反叛蚕食
                                result = Lang.get("MailData_Qs_Title_32", m_defenserInfo.CityLv, m_defenserInfo.CityTypeName, m_defenserInfo.Name);
                                break;
                            case 21://21攻击玩家建筑系
                                result = Lang.get("MailData_Qs_Title_33", m_defenserInfo.BuildingName);
                                break;
                            case 22://22玩家采集资源点
                                result = Lang.get("MailData_Qs_Title_38");
                                break;
                            case 23://23玩家占领资源点
                                result = Lang.get("MailData_Qs_Title_39");
                                break;
                            case 24://24玩家找到资源
                                result = Lang.get("MailData_Qs_Title_35", m_defenserInfo.BuildingName);
                                break;
                            case 25://25被攻击建筑系                        
                                // Subtype 25 filled only BuildingSid in ParseTheme, so Name
                                // resolves to the building name when no earlier field is set.
                                result = Lang.get("MailData_Qs_Title_36", m_defenserInfo.Name);
                                break;                            
                            case 27://27 副本监狱
                                result = Lang.get("MailData_Qs_Title_37");
                                break;
                            case 28://28幽灵攻击报告“攻击玩家：Name，工会名”
                                result = Lang.get("MailData_Qs_Title_40", m_defenserInfo.SociatyName);
                                break;
                            case 29://“打击资源事件”发起方邮件
                                result = Lang.get("MailData_Qs_Title_41");
                                break;
                            case 30://拆除建筑成功
                                result = Lang.get("MailData_Qs_Title_42", m_defenserInfo.BuildingName);
                                break;							
							case 34://被部队占领mail_Title_0034
                                // PlayerPoint holds the combined int from Init; its decimal string
                                // goes through MapUtils.StrToUV to get the coordinates back, which
                                // are truncated to int for display.
                                Vector2 vecPoint = MapUtils.StrToUV(m_defenserInfo.PlayerPoint.ToString());
                                string strPoint = "(" + (int)vecPoint.x + "," + (int)vecPoint.y + ")";
                                result = Lang.get("MailData_Qs_Title_43", m_defenserInfo.Name, m_defenserInfo.Level, strPoint);
								break;
                        }
                    }
                    else if (this.SourceType == MailSourceType.GM)
                    {
                        result = arrayContent.Value[1].GetValueString();
                    }
                    else
                    {
                        // Uses the same {config id, args...} layout as the detail text, formatted
                        // by position into the config Content.
                        long Sid = StringUtils.Str2Long(arrayContent.Value[0].GetValueString());
                        MailSourceConfig emsc = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MailSourceConfig>(Sid, null);
                        if (emsc != null)
                        {
                            int count = arrayContent.Value.Length - 1;
                            object[] arr = new object[count];
                            for (int i = 0; i < count; i++)
                            {
                                arr[i] = arrayContent.Value[i + 1].GetValueString();
                            }
                            result = String.Format(emsc.Content, arr);
                        }
                        else
                        {
                            HonorCore.Log.Error("Can not find the MailSourceConfig with id " + Sid);
                        }
                    }
                }
            }
            else
            {
                // A non-array content is returned as its text, whatever the source type.
                result = this.Content.ToString();
            }
            
            return result;
        }

        //获取邮件标题，返回最终的标题
        public string GetMailTitle(bool isReadView = false)
        {
            // Battle reports get their list title from GetReviewItemFormat and all other mails get
            // the theme format. isReadView affects only the theme format and whether the result
            // goes through GameUtils.GetInvalidTitleWithoutEnter with a limit of 20.
            string result = "";
            if (this.MailType == MailType.BattleReport)
            {
                result = GetReviewItemFormat();
            }
            else
            {
                result = GetThemeFormat(isReadView);
            }
            
            //非阅读界面时截断标题
            if (!isReadView) result = GameUtils.GetInvalidTitleWithoutEnter(result, 20);
            return result;
        }

        //获取战报分享格式的字符串
        public static string GetShareFormat(MailData mailData)
        {
            // Builds a share string of the form "shareKey#arg1#arg2...". Names come from NameKey,
            // so config-backed names carry a "key:" prefix for the receiver to resolve. Only
            // Fight, Patrol and AttackWall mails with array content produce text; non-array
            // content returns the content's text, and other sources return an empty string.
            string result = "";
            if (mailData.Content is HonorCore.Net.Erl.ErlArray)
            {
                HonorCore.Net.Erl.ErlArray arrayTheme = mailData.Theme as HonorCore.Net.Erl.ErlArray;
                HonorCore.Net.Erl.ErlArray arrayContent = mailData.Content as HonorCore.Net.Erl.ErlArray;
                MailSourceType type = mailData.SourceType;
                GameBattleType battleType = mailData.m_battleType;
                GameLib.MailData.CombatantShortInfo attackerInfo = mailData.m_attackerInfo;
                GameLib.MailData.CombatantShortInfo defenserInfo = mailData.m_defenserInfo;
                GameLib.MailData.CombatantShortInfo cityOwnerInfo = mailData.m_cityOwnerInfo;

                // The outcome is passed as a key as well: Result 0 gives the first key and any
                // other value the second.
                string strResult = mailData.Result.Equals(0) ? "MailData_Qs_80" : "MailData_Qs_81";
                // For AttackPlayer with attacker key A, Result 0 and defender key D, the result is
                // "MailData_Qs_Share_02#A#MailData_Qs_80#D".
                var shareFormat = "{0}#{1}";
                if (type == MailSourceType.Fight)
                {
                        switch (battleType)
                        {
                            case GameBattleType.Null:
                                break;
                            case GameBattleType.AttackWildMonster:
                            case GameBattleType.AttackResourceMonster:
                                result = string.Format(shareFormat, "MailData_Qs_Share_01", attackerInfo.NameKey + "#" + strResult + "#" + defenserInfo.Level + "#" + defenserInfo.NameKey);
                                break;
                            case GameBattleType.AttackPlayer:
                                result = string.Format(shareFormat, "MailData_Qs_Share_02", attackerInfo.NameKey + "#" + strResult + "#" + defenserInfo.NameKey);
                                break;
                            case GameBattleType.PlayerDefense:
                                result = string.Format(shareFormat, "MailData_Qs_Share_03", defenserInfo.NameKey + "#" + strResult + "#" + attackerInfo.NameKey);
                                break;
                            case GameBattleType.AttackResourcePlayer:
                                result = string.Format(shareFormat, "MailData_Qs_Share_04", attackerInfo.NameKey + "#" + strResult + "#" + defenserInfo.NameKey + "#" + defenserInfo.ResourceLevel + "#" + defenserInfo.ResourceNameKey);
                                break;
                            case GameBattleType.ResourcePlayerDefense:
                                result = string.Format(shareFormat, "MailData_Qs_Share_05", defenserInfo.NameKey + "#" + strResult + "#" + attackerInfo.NameKey + "#" + defenserInfo.ResourceLevel + "#" + defenserInfo.ResourceNameKey);
                                break;
                            case GameBattleType.AllyDefense:
                                result = string.Format(shareFormat, "MailData_Qs_Share_06", defenserInfo.NameKey + "#" + strResult + "#" + attackerInfo.NameKey);
                                break;
                            case GameBattleType.AttackCityMonster:
                                // City attacks pass CityTypeKey, which is only "key:" for towns
                                // outside the four city kinds.
                                result = string.Format(shareFormat, "MailData_Qs_Share_07", attackerInfo.NameKey + "#" + strResult + "#" + defenserInfo.CityLv + "#" + defenserInfo.CityTypeKey + "#" + defenserInfo.CityNameKey);
                                break;
                            case GameBattleType.AttackCityPlayer:
                                result = string.Format(shareFormat, "MailData_Qs_Share_08", attackerInfo.NameKey + "#" + strResult + "#" + defenserInfo.NameKey + "#" + defenserInfo.CityTypeKey + "#" + defenserInfo.CityNameKey);
                                break;
                            case GameBattleType.CityPlayerDefense:
                            case GameBattleType.NpcAttackCityPlayer:
                                result = string.Format(shareFormat, "MailData_Qs_Share_09", defenserInfo.NameKey + "#" + strResult + "#" + attackerInfo.NameKey + "#" + defenserInfo.CityLv + "#" + defenserInfo.CityTypeKey + "#" + defenserInfo.CityNameKey);
                                break;
                            case GameBattleType.AttackPlayerAlly:
                                result = string.Format(shareFormat, "MailData_Qs_Share_10", attackerInfo.NameKey + "#" + strResult + "#" + cityOwnerInfo.NameKey);
                                break;
                            case GameBattleType.CityPlayerPointDefense:
                                result = string.Format(shareFormat, "MailData_Qs_Share_9", defenserInfo.NameKey + "#" + strResult + "#" + attackerInfo.NameKey + "#" + defenserInfo.CityLv + "#" + defenserInfo.CityTypeKey + "#" + defenserInfo.CityNameKey);
                                break;
                            case GameBattleType.AttackBuildingPlayer:
                                result = string.Format(shareFormat, "MailData_Qs_Share_11", attackerInfo.NameKey + "#" + strResult + "#" + defenserInfo.NameKey + "#" + defenserInfo.BuildingLv + "#" + defenserInfo.BuildingNamekey);
                                break;
                            case GameBattleType.BuildingPlayerDefence:
                                result = string.Format(shareFormat, "MailData_Qs_Share_12", attackerInfo.NameKey + "#" + strResult + "#" + defenserInfo.NameKey + "#" + attackerInfo.NameKey + "#" + defenserInfo.BuildingNamekey);
                                break;
                            case GameBattleType.AttackBuildingValue:
                                result = string.Format(shareFormat, "MailData_Qs_Share_11", attackerInfo.NameKey + "#" + strResult + "#" + defenserInfo.BuildingLv + "#" + defenserInfo.BuildingNamekey);
                                break;
                            case GameBattleType.Tower:
                                // Tower shares the decorated guild name, with parentheses and
                                // color markup, rather than a key.
                                result = string.Format(shareFormat, "MailData_Qs_Share_13", attackerInfo.NameKey + "#" + attackerInfo.SociatyName);
                                break;
                            case GameBattleType.AttackPublicResource:
                            case GameBattleType.AttackPublicResourceMonster:
                                result = string.Format(shareFormat, "MailData_Qs_Share_14", defenserInfo.ResourceLevel + "#" + defenserInfo.ResourceNameKey);
                                break;
                            case GameBattleType.DefencePublicResource:
                                result = string.Format(shareFormat, "MailData_Qs_Share_15", defenserInfo.ResourceLevel + "#" + defenserInfo.ResourceNameKey);
                                break;
                            case GameBattleType.DefensScoutFriend:
                                result = string.Format(shareFormat, "MailData_Qs_Share_16", attackerInfo.NameKey + "#" + strResult + "#" + defenserInfo.NameKey + "#" + defenserInfo.NameKey);
                                break;
                            case GameBattleType.TeamCrystalReport:
                            case GameBattleType.AttackDarkSoulArmy:
                                // The monster is looked up from the sid ParseTheme stored; when no
                                // config row is found, the level is 0 and the name key is empty.
                                MapMonsterConfig cfgMonster = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<MapMonsterConfig>(mailData.m_BattleReportData.GeneralReport.MonsterSid, null);
                                int nLv = 0;
                                String strCityNameKey = "";
                                if (cfgMonster != null)
                                {
                                    nLv = cfgMonster.Lv;
                                    strCityNameKey = "key:" + cfgMonster.nameKey;
                                }
                                result = string.Format(shareFormat, "MailData_Qs_Share_17", nLv + "#" + strCityNameKey + "#" + strResult);
                                break;
                            case GameBattleType.MagicDragonHoleArmy:
                                // The multi-team report builds its own share text from the same
                                // "{0}#{1}" pattern.
                                result = mailData.m_BattleReportData.multiReport.GetShareStr(shareFormat);
                                break;
                            default:
                                break;
                        }
                    }
                    else if (type == MailSourceType.Patrol)
                    {
                        // Patrol shares the city level, type key and name key, with no result key.
                        result = string.Format(shareFormat, "MailData_Qs_Share_19", defenserInfo.CityLv + "#" + defenserInfo.CityTypeKey + "#" + defenserInfo.NameKey);
                    }
                    else if (type == MailSourceType.AttackWall)
                    {
                        // Wall shares use the attacker key, the result key and the city keys from
                        // the defender slot.
                        result = string.Format(shareFormat, "MailData_Qs_Share_20", attackerInfo.NameKey + "#" + strResult + "#" + defenserInfo.CityLv + "#" + defenserInfo.CityTypeKey + "#" + defenserInfo.CityNameKey);
                    }
            }
            else
            {
                result = mailData.Content.ToString();
            }
            
            return result;
        }

        /// <summary>
        /// 判断邮件是否为HighLight 未读或者未领取
        /// </summary>
        /// <returns></returns>
        public Boolean CheckIsUnreadOrUnattached()
        {
            // True when the mail is unread (State 0) or when AttachmentState equals 1; either
            // condition is enough on its own.
            Boolean retVal = false;
            if (!Readed || AttachmentState == 1)
            {
                retVal = true;
            }

            return retVal;
        }

        public object Clone()
        {
            // MemberwiseClone is shallow: the clone shares the three CombatantShortInfo objects,
            // m_BattleReportData and the Theme, Content and Attachment objects with the original,
            // so changing one of them through the clone also changes the original.
            return base.MemberwiseClone();
        }
    }
}
