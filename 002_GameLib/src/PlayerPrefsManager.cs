/*
 * Wraps Unity PlayerPrefs behind a lazily created singleton. Each setting has its own key and a
 * default that is returned while nothing is stored. Booleans are stored as 1 or 0. Values
 * PlayerPrefs cannot hold, such as longs, lists and tuples, are kept as strings and parsed on
 * reading. UserKey prefixes per-account keys with the current uid, so those settings read
 * PlayerModel's uid at call time and must not be used before it is set.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// Settings kept on the device through PlayerPrefs. Keys of settings that belong to one
    /// account start with the player's uid; device-wide settings (account, sound, language,
    /// server history) do not.
    /// </summary>
    public class PlayerPrefsManager
    {
        private static PlayerPrefsManager instance;

        public static PlayerPrefsManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PlayerPrefsManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// For example, uid 1001 and key "FirstTime" give "1001_FirstTime".
        /// </summary>
        private string UserKey(string key)
        {
            return PlayerModel.Inst.Uid + "_" + key;
        }

        private void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        private bool GetBool(string key)
        {
            // Only a stored 1 reads as true; a missing key falls back to 0 and reads as false.
            return PlayerPrefs.GetInt(key, 0) == 1;
        }

        #region 账号与服务器
        public string GetAccount()
        {
            return PlayerPrefs.GetString("Account", "");
        }

        public void SetAccount(string account)
        {
            PlayerPrefs.SetString("Account", account);
        }

        public string GetTrusteeshipName()
        {
            return PlayerPrefs.GetString("TrusteeshipName", "");
        }

        public void SetTrusteeshipName(string name)
        {
            PlayerPrefs.SetString("TrusteeshipName", name);
        }

        public string GetTrusteeshipAddress()
        {
            return PlayerPrefs.GetString("TrusteeshipAddress", "");
        }

        public void SetTrusteeshipAddress(string address)
        {
            PlayerPrefs.SetString("TrusteeshipAddress", address);
        }

        /// <summary>
        /// Server ids joined by '+', newest first ("5+2"); empty when none was used yet.
        /// </summary>
        public string GetHistoryServer()
        {
            return PlayerPrefs.GetString("HistoryServer", "");
        }

        public void SaveHistoryServer(string history)
        {
            PlayerPrefs.SetString("HistoryServer", history);
        }

        /// <summary>
        /// Set when the server refuses the login because this device is banned.
        /// </summary>
        public void SetClientBanded(bool banded)
        {
            SetBool("ClientBanded", banded);
        }

        public void SetFirstTime(int value)
        {
            PlayerPrefs.SetInt(UserKey("FirstTime"), value);
        }
        #endregion

        #region 系统设置
        public int GetMusic()
        {
            // Music and sound default to 1 (on) until the player changes them.
            return PlayerPrefs.GetInt("Music", 1);
        }

        public int GetSound()
        {
            return PlayerPrefs.GetInt("Sound", 1);
        }

        public void SetMusic(int on)
        {
            PlayerPrefs.SetInt("Music", on);
        }

        public void SetSound(int on)
        {
            PlayerPrefs.SetInt("Sound", on);
        }

        public EGraphicsQuality GetPicQuality()
        {
            // The stored int is cast straight back to the enum; Better is used while nothing is
            // stored.
            return (EGraphicsQuality)PlayerPrefs.GetInt("PicQuality", (int)EGraphicsQuality.Better);
        }

        public void SetPicQuality(EGraphicsQuality quality)
        {
            PlayerPrefs.SetInt("PicQuality", (int)quality);
        }

        /// <summary>
        /// The language chosen on this device; English until one is chosen.
        /// </summary>
        public ISOLanguage GetPlayerPrefSystemLang()
        {
            return (ISOLanguage)PlayerPrefs.GetInt("SystemLang", (int)ISOLanguage.en);
        }

        public void SetPlayerPrefSystemLang(ISOLanguage lang)
        {
            PlayerPrefs.SetInt("SystemLang", (int)lang);
        }

        public string GetPlayerPrefSystemLangStr()
        {
            // This returns the enum member's name, so the default language gives "en".
            return GetPlayerPrefSystemLang().ToString();
        }

        public long GetPlayerPrefSystemCountry()
        {
            // The country is stored as an int and widened to long on return.
            return PlayerPrefs.GetInt("SystemCountry", 0);
        }

        public int GetAutoTranslate()
        {
            return PlayerPrefs.GetInt(UserKey("AutoTranslate"), 0);
        }

        /// <summary>
        /// Bit mask of the enabled local pushes (PushType bits); all on until set.
        /// </summary>
        public int GetSDKPushState()
        {
            // -1 has every bit set, so every PushType bit tests as enabled until a mask is saved.
            return PlayerPrefs.GetInt("SDKPushState", -1);
        }

        public void SetSDKPushState(int bitMask)
        {
            PlayerPrefs.SetInt("SDKPushState", bitMask);
        }

        /// <summary>
        /// Quiet hours as "start+end+open", e.g. "0+8+1".
        /// </summary>
        public string GetSDKShieldState()
        {
            return PlayerPrefs.GetString("SDKShieldState", "0+0+0");
        }

        public void SetSDKShieldState(int start, int end, int isOpen)
        {
            // For example, start 22, end 8 and open 1 are stored as "22+8+1".
            PlayerPrefs.SetString("SDKShieldState", start + "+" + end + "+" + isOpen);
        }

        public EFirstHorseClick GetFirstClick()
        {
            return (EFirstHorseClick)PlayerPrefs.GetInt(UserKey("FirstClick"), (int)EFirstHorseClick.Horse);
        }

        public void SetFirstClick(EFirstHorseClick click)
        {
            PlayerPrefs.SetInt(UserKey("FirstClick"), (int)click);
        }

        public void SetTroopsHide(ETroopsHide hide)
        {
            PlayerPrefs.SetInt(UserKey("TroopsHide"), (int)hide);
        }

        /// <summary>
        /// Whether the last level battle was fought on auto (the flag the battle page saves).
        /// </summary>
        public bool GetLevelModeLastTime()
        {
            // This key joins the uid and name without the underscore UserKey adds; uid 1001 gives
            // "1001isautobattle".
            return PlayerPrefs.GetInt(PlayerModel.Inst.Uid + "isautobattle", 0) == 1;
        }
        #endregion

        #region 弹框
        /// <summary>
        /// Records that popups of this kind are not to be shown again (until SetRemovePopState).
        /// </summary>
        public void SetNotPopState(POP_TYPE type)
        {
            // NONE is never recorded, and IsNotPop always reports it as shown.
            if (type == POP_TYPE.NONE)
            {
                return;
            }
            // The enum's name is part of the key, so each popup kind has its own flag per account.
            SetBool(UserKey("NotPop_" + type), true);
        }

        public bool IsNotPop(POP_TYPE type)
        {
            return type != POP_TYPE.NONE && GetBool(UserKey("NotPop_" + type));
        }

        /// <summary>
        /// Shows every kind of popup again.
        /// </summary>
        public void SetRemovePopState()
        {
            // Every enum value is visited, NONE included; deleting a key that was never set does
            // nothing.
            foreach (POP_TYPE type in System.Enum.GetValues(typeof(POP_TYPE)))
            {
                PlayerPrefs.DeleteKey(UserKey("NotPop_" + type));
            }
        }
        #endregion

        #region 游戏记录
        public int GetActivtyGetDataTerm(string scriptName, int sid)
        {
            // The key holds both the script name and sid, so each activity instance keeps its own
            // term per account.
            return PlayerPrefs.GetInt(UserKey("ActivityTerm_" + scriptName + "_" + sid), 0);
        }

        public void SetActivtyGetDataTerm(string scriptName, int sid, int term)
        {
            PlayerPrefs.SetInt(UserKey("ActivityTerm_" + scriptName + "_" + sid), term);
        }

        public void SetSociatyNoticeWatchTime_Public(string sociatyUid, long time)
        {
            // The time is a long, so it is stored as a string because PlayerPrefs only holds ints,
            // floats and strings.
            PlayerPrefs.SetString(UserKey("SociatyNoticePublic_" + sociatyUid), time.ToString());
        }

        public void SetSociatyNoticeWatchTime_Private(string sociatyUid, long time)
        {
            PlayerPrefs.SetString(UserKey("SociatyNoticePrivate_" + sociatyUid), time.ToString());
        }

        public bool GetSociatyAllyHasLooked()
        {
            return GetBool(UserKey("SociatyAllyLooked"));
        }

        public void SetSociatyAllyHasLooked()
        {
            SetBool(UserKey("SociatyAllyLooked"), true);
        }

        public bool GetSociatyAllySeedHasLooked()
        {
            return GetBool(UserKey("SociatyAllySeedLooked"));
        }

        public void SetSociatyAllySeedHasLooked()
        {
            SetBool(UserKey("SociatyAllySeedLooked"), true);
        }

        public bool Get_IsOperateDarkSoulActivity()
        {
            return GetBool(UserKey("OperateDarkSoul"));
        }

        public void Set_OperateDarkSoulActivity(bool operate)
        {
            SetBool(UserKey("OperateDarkSoul"), operate);
        }

        public int GetMagicDragonUseDiamond()
        {
            return PlayerPrefs.GetInt(UserKey("MagicDragonUseDiamond"), 0);
        }

        public void SetMagicDragonUseDiamond(int value)
        {
            PlayerPrefs.SetInt(UserKey("MagicDragonUseDiamond"), value);
        }

        public int GetHeropalace()
        {
            return PlayerPrefs.GetInt(UserKey("HeroPalaceGroup"), 0);
        }

        public void SetGetHeropalace(int groupId)
        {
            PlayerPrefs.SetInt(UserKey("HeroPalaceGroup"), groupId);
        }

        public string GetNormalLevel()
        {
            return PlayerPrefs.GetString(UserKey("NormalLevel"), "");
        }

        public void SetNormalLevel(string level)
        {
            PlayerPrefs.SetString(UserKey("NormalLevel"), level);
        }

        public string GetEliteLevel()
        {
            return PlayerPrefs.GetString(UserKey("EliteLevel"), "");
        }

        public void SetEliteLevel(string level)
        {
            PlayerPrefs.SetString(UserKey("EliteLevel"), level);
        }

        public void SetMaxFight(int fight)
        {
            PlayerPrefs.SetInt(UserKey("MaxFight"), fight);
        }

        /// <summary>
        /// When the shop was last opened, in seconds; 0 before the first time.
        /// </summary>
        public long GetShopOpenLastTime()
        {
            // The value is written as a string because it is a long; "0" is parsed when nothing is
            // stored yet.
            return long.Parse(PlayerPrefs.GetString(UserKey("ShopOpenTime"), "0"));
        }

        /// <summary>
        /// The friends' garrison teams already seen, as pairs of friend uid and team id.
        /// </summary>
        public List<KeyValuePair<string, int>> GetGarrisonOpenLastTime()
        {
            List<KeyValuePair<string, int>> list = new List<KeyValuePair<string, int>>();
            // The stored form is "uidA+3|uidB+5", pairs of friend uid and team id.
            string saved = PlayerPrefs.GetString(UserKey("GarrisonOpened"), "");
            foreach (string pair in saved.Split('|'))
            {
                string[] parts = pair.Split('+');
                // Splitting an empty string yields one empty entry with a single part, so an empty
                // store gives an empty list; any entry without exactly one '+' is skipped.
                if (parts.Length == 2)
                {
                    list.Add(new KeyValuePair<string, int>(parts[0], StringUtils.Str2Int(parts[1])));
                }
            }
            return list;
        }

        public void SetGarrisonOpenLastTime(List<OtherFormationData> friendFormations)
        {
            StringBuilder builder = new StringBuilder();
            // The whole list is replaced on each save, and an empty list stores "".
            for (int i = 0; i < friendFormations.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append('|');
                }
                builder.Append(friendFormations[i].RoleUid).Append('+').Append(friendFormations[i].TeamId);
            }
            PlayerPrefs.SetString(UserKey("GarrisonOpened"), builder.ToString());
        }

        /// <summary>
        /// The last exile notice, its five parts joined by '+'; shown once and then cleared.
        /// </summary>
        public void SetCityExlieInfo(string part1, string part2, string part3, string part4, string part5)
        {
            // For example, parts a to e are stored as "a+b+c+d+e"; the reader splits on '+' to
            // recover them.
            PlayerPrefs.SetString(UserKey("CityExlie"), string.Join("+", part1, part2, part3, part4, part5));
        }

        public bool HasCityExlieInfo()
        {
            // Any non-empty stored string counts as a pending notice until ClearCityExlieInfo
            // deletes the key.
            return !string.IsNullOrEmpty(PlayerPrefs.GetString(UserKey("CityExlie"), ""));
        }

        public string GetCityExlieInfo()
        {
            return PlayerPrefs.GetString(UserKey("CityExlie"), "");
        }

        public void ClearCityExlieInfo()
        {
            PlayerPrefs.DeleteKey(UserKey("CityExlie"));
        }
        #endregion
    }
}
