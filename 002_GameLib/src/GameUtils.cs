using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using BattleSystem;
using HonorCore.Config;
using HonorCore.Misc;
using HonorFore.App;
using HonorFore.Asset;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static BattleSystem.SLGBattle;

namespace GameLib
{
    /// <summary>
    /// Helpers shared across the client: award and resource names, quality colours and sprite
    /// names, text formatting, effects, delayed calls, hero sorting and battle statistics.
    /// </summary>
    public static class GameUtils
    {
        public const int ONE_HOUR_SECOND = 3600;

        /// <summary>
        /// A monster's uid is its config sid times this, plus a serial number.
        /// </summary>
        private const long MONSTER_UID_FACTOR = 100000;

        /// <summary>
        /// A replayed battle that has not ended after this many frames is cut off.
        /// </summary>
        private const int MAX_REPLAY_FRAME = 100000;

        /// <summary>
        /// Effects made by ShowEffect and CreateContinueEffect that are still alive.
        /// </summary>
        private static List<GameObject> s_effectList = new List<GameObject>();

        #region 配置与枚举
        public static string GetGlobalDef(GlobalDef def)
        {
            GlobalConfig config = ConfigManager.Instance.GetConfigFromDic<GlobalConfig>((long)def);
            return config == null ? "" : config.value;
        }

        public static T EnumParse<T>(string name)
        {
            return (T)Enum.Parse(typeof(T), name);
        }

        public static bool IdInEnum<T>(int id)
        {
            return Enum.IsDefined(typeof(T), id);
        }

        public static List<T> SetListSize<T>(this List<T> list, int size)
        {
            list = list == null ? new List<T>() : new List<T>(list);
            while (list.Count < size)
            {
                list.Add(default(T));
            }
            if (list.Count > size)
            {
                list.RemoveRange(size, list.Count - size);
            }
            return list;
        }

        /// <summary>
        /// The level reached with this much exp: the configs (by id, one a level) hold the total
        /// exp each level needs.
        /// </summary>
        public static int ExpToLv<T>(long[] ids, long exp) where T : Config, IStringDataSource
        {
            List<long> sorted = new List<long>(ids);
            sorted.Sort();
            long[] table = new long[sorted.Count];
            for (int i = 0; i < sorted.Count; i++)
            {
                table[i] = StringUtils.Str2Long(ConfigManager.Instance.GetConfigFromDic<T>(sorted[i]).GetUpgradeExp("Exp"));
            }
            return new ExperienceUtils(table).GetLvByExp(exp);
        }
        #endregion

        #region 奖励与资源
        /// <summary>
        /// What an award type name stands for: a bag item, a month card, town exp, a dragon
        /// crystal, or otherwise a resource.
        /// </summary>
        public static ObjectType GetTypeWithAwardType(string type)
        {
            switch (type)
            {
                case Def.AwardType_goods:
                case Def.AwardType_part:
                case Def.AwardType_ChangePart:
                case Def.AwardType_equipment:
                case Def.AwardType_card:
                case Def.AwardType_material:
                case Def.PreAwardType_prop:
                    return ObjectType.Prop;
                case Def.AwardType_month_card:
                case Def.AwardType_super_card:
                    return ObjectType.Month_card;
                case Def.AwardType_town_exp:
                    return ObjectType.TownExp;
                case Def.AwardType_MagicCrystal:
                    return ObjectType.MagicCrystal;
            }
            return ObjectType.Resource;
        }

        public static ItemBagType GetItemBagType(string type)
        {
            switch (type)
            {
                case Def.AwardType_part:
                case Def.AwardType_ChangePart:
                    return ItemBagType.part;
                case Def.AwardType_equipment:
                    return ItemBagType.equipment;
                case Def.AwardType_card:
                    return ItemBagType.card;
                case Def.AwardType_material:
                    return ItemBagType.material;
            }
            return ItemBagType.goods;
        }

        /// <summary>
        /// The resource sid of an award type name ("money" is 90005); 0 for a name that is no
        /// resource.
        /// </summary>
        public static long GetResourceSid(string type)
        {
            switch (type)
            {
                case Def.AwardType_exp: return (long)ResType.Res_Exp;
                case Def.AwardType_money: return (long)ResType.Res_Money;
                case Def.AwardType_wood: return (long)ResType.Res_Wood;
                case Def.AwardType_mineral: return (long)ResType.Res_Mineral;
                case Def.AwardType_iron: return (long)ResType.Res_Iron;
                case Def.AwardType_forage: return (long)ResType.Res_Forage;
                case Def.AwardType_wood_safe: return (long)ResType.Res_Wood_Safe;
                case Def.AwardType_mineral_safe: return (long)ResType.Res_Mineral_Safe;
                case Def.AwardType_iron_safe: return (long)ResType.Res_Iron_Safe;
                case Def.AwardType_forage_safe: return (long)ResType.Res_Forage_Safe;
                case Def.AwardType_vipExp: return (long)ResType.Res_VipExp;
                case Def.AwardType_feats: return (long)ResType.Res_Feats;
                case Def.AwardType_rmb: return (long)ResType.Res_Rmb;
                case Def.AwardType_Crystal: return (long)ResType.Res_DragonCrystal;
                case Def.AwardType_corps_exp: return (long)ResType.Res_SociatyExp;
                case Def.AwardType_contribute: return (long)ResType.Res_SociatyContribute;
                case Def.AwardType_corps_money: return (long)ResType.Res_SociatyCoin;
                case Def.AwardType_corps_TechPoint: return (long)ResType.Res_SociatyTecPoint;
                case Def.AwardType_town_exp: return (long)ResType.Res_CityExp;
                case Def.AwardType_Dragon_ExpPool: return (long)ResType.Res_MagicDragonExpPool;
                case Def.AwardType_Card_ExpPool: return (long)ResType.Res_HeroCardExpPool;
                case Def.AwardType_PVP: return (long)ResType.Res_Pvp;
                case Def.PreAwardType_cardExp: return (long)ResType.Res_HeroCardExp;
                case Def.PreAwardType_SociatyNum: return (long)ResType.Res_SociatyNum;
                case Def.PreAwardType_PersonalNum: return (long)ResType.Res_PersonalNum;
                case "pve": return (long)ResType.Res_Pve;
                case "flourish": return (long)ResType.Res_Flourish;
            }
            return 0;
        }

        /// <summary>
        /// The safe (unplunderable) stock of a base resource: its id plus 6.
        /// </summary>
        public static ResType GetSafeResType(ResType type)
        {
            switch (type)
            {
                case ResType.Res_Wood:
                case ResType.Res_Iron:
                case ResType.Res_Mineral:
                case ResType.Res_Forage:
                    return (ResType)((int)type + 6);
            }
            return type;
        }

        public static ResType TypeConvertOf(WareHouseType type)
        {
            switch (type)
            {
                case WareHouseType.Forage: return ResType.Res_Forage;
                case WareHouseType.WoodGain: return ResType.Res_Wood;
                case WareHouseType.IronGain: return ResType.Res_Iron;
                case WareHouseType.Mineral: return ResType.Res_Mineral;
            }
            return ResType.Null;
        }

        public static string GetResChineseNameByType(ResType type)
        {
            return Lang.get(type.ToString());
        }

        public static string GetResSpriteNameByType_2(ResType type)
        {
            return "icon_" + type.ToString();
        }

        public static string GetIconPathByType(ResType type)
        {
            return "Texture/ResIcon/" + type.ToString();
        }

        public static string GetHarvestShowResIconPath(ResType type)
        {
            return "Texture/HarvestIcon/" + type.ToString();
        }

        /// <summary>
        /// Adds count of sid to the list, to the entry of the same sid when there is one.
        /// </summary>
        public static void AddToNeedItemList(List<NeedItem> list, long sid, int count)
        {
            NeedItem item = list.Find(need => need.sid == sid);
            if (item == null)
            {
                item = new NeedItem();
                item.sid = sid;
                list.Add(item);
            }
            item.NeedCount += count;
        }

        public static void AddToNeedItemList(List<NeedItem> list, List<NeedItem> addList)
        {
            for (int i = 0; addList != null && i < addList.Count; i++)
            {
                AddToNeedItemList(list, addList[i].sid, addList[i].NeedCount);
            }
        }

        /// <summary>
        /// Hero exp paid back as exp items: the biggest items first, what is left in smaller ones.
        /// </summary>
        public static List<NeedItem> ExpToProp(int exp)
        {
            List<NeedItem> list = new List<NeedItem>();
            List<ItemConfig> items = BagManager.GetItemConfigListByChildType(ItemChildType.recovery_goods).FindAll(config =>
                config.useResult != null && config.useResult.Length > 0 && config.useResult[0].Length > 1 &&
                StringUtils.Str2Int(config.useResult[0][0]) == (int)ResType.Res_HeroCardExp);
            items.Sort((a, b) => StringUtils.Str2Int(b.useResult[0][1]).CompareTo(StringUtils.Str2Int(a.useResult[0][1])));
            for (int i = 0; i < items.Count && exp > 0; i++)
            {
                int value = StringUtils.Str2Int(items[i].useResult[0][1]);
                if (value <= 0 || exp < value)
                {
                    continue;
                }
                AddToNeedItemList(list, items[i].id, exp / value);
                exp %= value;
            }
            return list;
        }

        /// <summary>
        /// Config rows [sid, count], each count multiplied by rate.
        /// </summary>
        public static List<ItemData> GetItemListForConfig(long[][] arr, int rate = 1)
        {
            List<ItemData> list = new List<ItemData>();
            for (int i = 0; arr != null && i < arr.Length; i++)
            {
                ItemData item = ItemData.GetNewItemData(arr[i][0], null, (int)arr[i][1] * rate);
                if (item != null)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        public static List<ItemData> GetItemListForConfig(string[][] arr, int rate = 1)
        {
            List<ItemData> list = new List<ItemData>();
            for (int i = 0; arr != null && i < arr.Length; i++)
            {
                ItemData item = ItemData.GetNewItemData(StringUtils.Str2Long(arr[i][0]), null, StringUtils.Str2Int(arr[i][1]) * rate);
                if (item != null)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// A drop row [sid, count] and, when given, the first-kill row, marked isFirst.
        /// </summary>
        public static List<AwardData> ParseItemToAwardData(string[] drop, string[] firstDrop)
        {
            List<AwardData> list = new List<AwardData>();
            if (drop != null && drop.Length > 1)
            {
                list.Add(new AwardData { sid = StringUtils.Str2Long(drop[0]), num = StringUtils.Str2Int(drop[1]) });
            }
            if (firstDrop != null && firstDrop.Length > 1)
            {
                list.Add(new AwardData { sid = StringUtils.Str2Long(firstDrop[0]), num = StringUtils.Str2Int(firstDrop[1]), isFirst = true });
            }
            return list;
        }

        /// <summary>
        /// "name xcount" for each item, separated by commas; with isAdd "+count", without "-count".
        /// </summary>
        public static string ItemListToNameAndNumStr(List<ItemData> list)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; list != null && i < list.Count; i++)
            {
                if (list[i] == null)
                {
                    continue;
                }
                if (builder.Length > 0)
                {
                    builder.Append(", ");
                }
                builder.Append(list[i].name).Append(" x").Append(list[i].count);
            }
            return builder.ToString();
        }

        public static string ItemListToNameAndNumStr(List<ItemData> list, bool isAdd)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 0; list != null && i < list.Count; i++)
            {
                if (list[i] == null)
                {
                    continue;
                }
                if (builder.Length > 0)
                {
                    builder.Append(", ");
                }
                builder.Append(list[i].name).Append(isAdd ? " +" : " -").Append(list[i].count);
            }
            return builder.ToString();
        }

        public static string ItemListToNameAndNumStr(long sid, int num)
        {
            return ItemListToNameAndNumStr(new List<ItemData> { ItemData.GetNewItemData(sid, null, num) });
        }

        /// <summary>
        /// Premium currency to finish time (seconds) at once and buy the missing resources, from
        /// the TimeResChangeConfig rows (type 0 for time, a resource id for that resource).
        /// Rounded up.
        /// </summary>
        public static int GetTimeAndResChangeRmb(long time, List<ItemData> lackList = null)
        {
            double cost = 0;
            List<TimeResChangeConfig> configs = new List<TimeResChangeConfig>();
            ConfigManager.Instance.GetConfigDic<TimeResChangeConfig>(configs);
            TimeResChangeConfig timeConfig = configs.Find(config => config.type == 0);
            if (time > 0 && timeConfig != null)
            {
                cost += timeConfig.GetCostCount(time);
            }
            for (int i = 0; lackList != null && i < lackList.Count; i++)
            {
                ItemData lack = lackList[i];
                TimeResChangeConfig resConfig = configs.Find(config => config.type == lack.sid);
                if (resConfig != null && lack.count > 0)
                {
                    cost += resConfig.GetCostCount(lack.count);
                }
            }
            return (int)Math.Ceiling(cost);
        }

        /// <summary>
        /// Asks the player to confirm spending premium currency.
        /// </summary>
        public static void UseRmbTips(string content, string title, string bottomTip, CallBack<object[]> okHandler, CallBack<object[]> cancelHandler = null, long endTime = 0, params object[] args)
        {
            PopViewManager.Instance.ShowConfirmView(content, title, bottomTip, okHandler, cancelHandler, endTime, args);
        }

        /// <summary>
        /// Not enough premium currency: offers the recharge page.
        /// </summary>
        public static void ShowNoEnoughRmb()
        {
            PopViewManager.Instance.ShowConfirmView(Lang.get("Tips_CoinNotEnough"), Lang.get("Common_Title"), "", (object[] args) =>
            {
                FunctionGuide.Instance.GuideRecharge();
            });
        }
        #endregion

        #region 品质与图标
        public static Color GetColorByQuality(int quality)
        {
            switch (quality)
            {
                case (int)ItemQuality.green: return ColorTools.Qulity_Green;
                case (int)ItemQuality.blue: return ColorTools.Qulity_Blue;
                case (int)ItemQuality.purple: return ColorTools.Qulity_Purple;
                case (int)ItemQuality.orange: return ColorTools.Qulity_Orange;
                case (int)ItemQuality.red: return ColorTools.Qulity_red;
            }
            return ColorTools.Color_White;
        }

        /// <summary>
        /// The item quality (colour) of a hero quality step, from gray to orange.
        /// </summary>
        public static int GetQualityBySumStage(int stage)
        {
            if (stage >= (int)RoleQuality.FRISTORANGE) return (int)ItemQuality.orange;
            if (stage >= (int)RoleQuality.FRISTPURPLE) return (int)ItemQuality.purple;
            if (stage >= (int)RoleQuality.FRISTBLUE) return (int)ItemQuality.blue;
            if (stage >= (int)RoleQuality.FRISTGREEN) return (int)ItemQuality.green;
            return (int)ItemQuality.gray;
        }

        /// <summary>
        /// The first hero quality step of the colour a step belongs to.
        /// </summary>
        private static int GetFirstStageOfQuality(int stage)
        {
            switch (GetQualityBySumStage(stage))
            {
                case (int)ItemQuality.orange: return (int)RoleQuality.FRISTORANGE;
                case (int)ItemQuality.purple: return (int)RoleQuality.FRISTPURPLE;
                case (int)ItemQuality.blue: return (int)RoleQuality.FRISTBLUE;
                case (int)ItemQuality.green: return (int)RoleQuality.FRISTGREEN;
            }
            return (int)RoleQuality.GRAY;
        }

        public static Color GetColorByQuality2(int stage)
        {
            return GetColorByQuality(GetQualityBySumStage(stage));
        }

        /// <summary>
        /// The "+N" of a hero quality step within its colour (0 for the first step).
        /// </summary>
        public static int GetColorByQualityToNum(int stage)
        {
            return Math.Max(0, stage - GetFirstStageOfQuality(stage));
        }

        public static string GetColorByQualityToString(int stage)
        {
            return Lang.get("Quality_" + (ItemQuality)GetQualityBySumStage(stage));
        }

        public static string GetSpriteNameByQuality(int stage)
        {
            return "quality_" + (ItemQuality)GetQualityBySumStage(stage);
        }

        public static string GetStageIconPathByQuality(int quality)
        {
            return "Texture/StageIcon/stage_" + (ItemQuality)quality;
        }

        /// <summary>
        /// Stars shown within the current level: five a level (6 shows as 1, 5 as 5).
        /// </summary>
        public static int GetCurStarBySumStar(int sumStar)
        {
            return sumStar <= 0 ? 0 : (sumStar - 1) % 5 + 1;
        }

        public static string GetSoldierSpriteNameByType(int commanderType)
        {
            return "soldier_" + (SoldierType)commanderType;
        }

        public static SoldierType BattleSoldierTypeToGame(SoldierType type)
        {
            return type;
        }

        public static IEnumerable<string> GetAllSoldierTypeStr(List<SoldierType> types)
        {
            List<string> list = new List<string>();
            for (int i = 0; types != null && i < types.Count; i++)
            {
                list.Add(Lang.get("SoldierType_" + types[i]));
            }
            return list;
        }

        public static string GetEquipTypeName(EquipPart part)
        {
            return Lang.get("EquipPart_" + part);
        }

        /// <summary>
        /// Part items (child types 6 and 7) carry the debris mark.
        /// </summary>
        public static bool IsDebris(int childType, out string path)
        {
            bool debris = childType == (int)ItemChildType.equipment_part || childType == (int)ItemChildType.card_part;
            path = debris ? "icon_debris" : "";
            return debris;
        }

        /// <summary>
        /// A tab's sprite, e.g. "tag_Item_0" selected and "tag_Item_1" not.
        /// </summary>
        public static string GetTagIconName(object tag, TagState state)
        {
            return "tag_" + tag + "_" + (int)state;
        }

        public static string GetBuildingBubbleIconNameBy(BuildingBubbleState state)
        {
            return "bubble_" + state;
        }

        public static string GetBuildingBuildCircleIconPath(object buildType)
        {
            return "Texture/BuildCircle/build_" + buildType;
        }

        public static string GetBuildingCircleFunctionIconPath(int function)
        {
            return "Texture/BuildCircle/function_" + function;
        }

        public static string GetBuildingEffectPath(BuildingSID sid)
        {
            return "Effect/BuildingEffect/" + sid + "_effect";
        }

        /// <summary>
        /// Buildings shown with an effect of their own (the altar's fire, the portal, the
        /// dragon's nest).
        /// </summary>
        public static bool IsHasSelfEffectBuilding(BuildingSID sid)
        {
            return sid == BuildingSID.Altar || sid == BuildingSID.Portal || sid == BuildingSID.MagicDragonNest;
        }

        public static string GetFunctionDescLangKey(BuildingSID sid)
        {
            return "BuildingFunctionDesc_" + sid;
        }

        public static string GetFormationTipSpriteName(long formationIndex)
        {
            return "formation_tip_" + formationIndex;
        }

        public static string GetMSGFormationIconName(int formationId)
        {
            return "formation_" + formationId;
        }

        /// <summary>
        /// A team's state icon; a team helping defend shows the target's kind when known.
        /// </summary>
        public static string GetFormationStateIcon(FormationState state, MapArmyData armyData = null)
        {
            if (state == FormationState.HelpDefense && armyData != null)
            {
                return "state_" + state + "_" + armyData.endPosype;
            }
            return "state_" + state;
        }

        /// <summary>
        /// The state text of a team that is out; empty for a team at home.
        /// </summary>
        public static string GetFormationStateDesc(FormationState state)
        {
            if (state == FormationState.Idle || state == FormationState.NotEdited || state == FormationState.StayInCity)
            {
                return "";
            }
            return Lang.get("FormationState_" + state);
        }

        public static MapArmyData GetArmyData(FormationData data)
        {
            return MapModel.Instance.MyArmyDatas.Find(army => army.armySid == data.id);
        }

        /// <summary>
        /// A map city's march box is the shape of its tile kind (0: a plain box).
        /// </summary>
        public static int MarchInfoTypeToSpriteId(MapInfoType type, long info)
        {
            if (type == MapInfoType.mapcity && ConfigManager.Instance.IsExistConfigFromDic<MapAreaTownConfig>(info))
            {
                return ConfigManager.Instance.GetConfigFromDic<MapAreaTownConfig>(info).mapShowType;
            }
            return 0;
        }

        public static long GetMonsterSidForUid(long uid)
        {
            return uid / MONSTER_UID_FACTOR;
        }

        /// <summary>
        /// Names on the map: mine green, my guild's blue, others white.
        /// </summary>
        public static Color32 GetPlayerNameColorInMap(string uid)
        {
            if (uid == PlayerModel.Inst.Uid)
            {
                return ColorTools.Color_NewGreen;
            }
            if (SociatySystemModel.Inst.HasSociaty() && SociatySystemModel.Inst.MySociatyData.GetMemberByUid(uid) != null)
            {
                return ColorTools.Color_NewBlue;
            }
            return ColorTools.Color_White;
        }

        /// <summary>
        /// The rank list the server knows by one number: the hundreds of the list kind plus the
        /// ranking key (a guild's level 4, power 5, fight capacity 6, as RankModel reads them).
        /// </summary>
        public static int RankTypeSConvertToServerType(RankType rankType, Enum referType)
        {
            return ((int)rankType + Convert.ToInt32(referType)) / 100;
        }

        /// <summary>
        /// Speed bonus of a hero linked to a building: 1% per 100 political power.
        /// </summary>
        public static double LinkRoleSpeedPercent(double politicalPower)
        {
            return politicalPower / 10000d;
        }

        public static string LinkRoleSpeedPercentDesc(double politicalPower)
        {
            return "+" + Math.Round(LinkRoleSpeedPercent(politicalPower) * 100, 1) + "%";
        }

        /// <summary>
        /// Close-combat troops fight near, shooters and mages far; no type fits either.
        /// </summary>
        public static List<AttackDistance> GetAttackDistanceBySoldierType(SoldierType type)
        {
            switch (type)
            {
                case SoldierType.Defense:
                case SoldierType.Attack:
                case SoldierType.Assault:
                    return new List<AttackDistance> { AttackDistance.Near };
                case SoldierType.Shooter:
                case SoldierType.Magic:
                    return new List<AttackDistance> { AttackDistance.Far };
            }
            return new List<AttackDistance> { AttackDistance.Near, AttackDistance.Far };
        }

        /// <summary>
        /// Formation slots below FormationData.nearIndex are near, the others far.
        /// </summary>
        public static AttackDistance GetAttackDistanceByIndex(int index)
        {
            return index < FormationData.nearIndex ? AttackDistance.Near : AttackDistance.Far;
        }

        public static bool IsAttackDistanceEqual(AttackDistance a, AttackDistance b)
        {
            return a == b;
        }
        #endregion

        #region 文本
        /// <summary>
        /// Thousands as K and millions as M above 10000: 12345 gives "12.3K".
        /// </summary>
        public static string NumToFormatString(long num)
        {
            if (Math.Abs(num) >= 1000000)
            {
                return (num / 1000000d).ToString("0.#") + "M";
            }
            if (Math.Abs(num) >= 10000)
            {
                return (num / 1000d).ToString("0.#") + "K";
            }
            return num.ToString();
        }

        /// <summary>
        /// Input length where a wide (CJK) character counts 2.
        /// </summary>
        public static int GetStringInputLength(string text)
        {
            int length = 0;
            for (int i = 0; text != null && i < text.Length; i++)
            {
                length += text[i] > 0xFF ? 2 : 1;
            }
            return length;
        }

        public static string UpperFirst(string text)
        {
            return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// A one-line title: cut at the first line break and at maxLength characters ("...").
        /// </summary>
        public static string GetInvalidTitleWithoutEnter(string title, int maxLength)
        {
            if (string.IsNullOrEmpty(title))
            {
                return title;
            }
            int enter = title.IndexOfAny(new char[] { '\r', '\n' });
            if (enter >= 0)
            {
                title = title.Substring(0, enter);
            }
            return title.Length > maxLength ? title.Substring(0, maxLength) + "..." : title;
        }

        /// <summary>
        /// A coordinate as a clickable link: "(12,34)" becomes a link whose target is the text.
        /// </summary>
        public static string ToHerfCoordText(string coord)
        {
            return "<a href=" + coord + ">" + ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, coord) + "</a>";
        }

        /// <summary>
        /// "12,34" (with or without brackets) as a coordinate link.
        /// </summary>
        public static string ToCoordText(string coord)
        {
            coord = coord.Trim('(', ')');
            return ToHerfCoordText("(" + coord + ")");
        }

        /// <summary>
        /// Coordinates written in a text as "*12,34*" become links.
        /// </summary>
        public static string DecodeLocationText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            return Regex.Replace(text, @"\*([0-9]+),([0-9]+)\*", match => ToHerfCoordText("(" + match.Groups[1].Value + "," + match.Groups[2].Value + ")"));
        }

        /// <summary>
        /// An attribute value: "12" or "12%" (read as 12).
        /// </summary>
        public static double GetValue(string value)
        {
            return StringUtils.Str2Double(value.TrimEnd('%'));
        }

        public static bool CheckIsPercentAttr(string value)
        {
            return !string.IsNullOrEmpty(value) && value.EndsWith("%");
        }

        public static string GetValueDes(string value)
        {
            return CheckIsPercentAttr(value) ? GetValue(value) + "%" : GetValue(value).ToString();
        }

        /// <summary>
        /// A skill description: {0}, {1}, ... take the parameters of the given level (parameter
        /// rows hold one value a level; the last one serves higher levels).
        /// </summary>
        public static string GetDescWithParameterArray(string desc, int level, string[][] parameters)
        {
            if (parameters == null || parameters.Length == 0)
            {
                return desc;
            }
            object[] args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                string[] row = parameters[i];
                args[i] = row.Length == 0 ? "" : row[Mathf.Clamp(level - 1, 0, row.Length - 1)];
            }
            return string.Format(desc, args);
        }

        /// <summary>
        /// A hero's name in its quality colour, with "+N" of the quality step when asked.
        /// </summary>
        public static string CommonRoleNameFormat(RoleConfig config, int stage, bool showStage)
        {
            string name = config.name;
            int num = GetColorByQualityToNum(stage);
            if (showStage && num > 0)
            {
                name += "+" + num;
            }
            return ColorTools.HandlerTextAddColor(GetColorByQuality2(stage), name);
        }

        public static string CommonRoleNameFormat(RoleData role, bool showStage)
        {
            return CommonRoleNameFormat(role.baseConfig, role.Stage, showStage);
        }
        #endregion

        #region 英雄排序
        /// <summary>
        /// Heroes by quality, star and level (highest first unless ascending). In the formation
        /// views the heroes already in a team come last. excludes drops heroes: in an SLG team,
        /// dispatched to a building, with no other use (in neither), outside the level team, or
        /// of a soldier type not in excludesParam.
        /// </summary>
        public static List<RoleData> HeroSortOrder(List<RoleData> list, RoleSortViewOrder view, bool ascending = false, bool showAll = true, List<RoleExcludeOrder> excludes = null, List<SoldierType> excludesParam = null)
        {
            List<RoleData> result = new List<RoleData>();
            for (int i = 0; list != null && i < list.Count; i++)
            {
                RoleData role = list[i];
                if (!showAll && excludes != null && IsExcluded(role, excludes, excludesParam))
                {
                    continue;
                }
                result.Add(role);
            }
            result.Sort((a, b) =>
            {
                if (view != RoleSortViewOrder.HeroView && a.IsInFormation != b.IsInFormation)
                {
                    return a.IsInFormation ? 1 : -1;
                }
                int compare = a.Stage.CompareTo(b.Stage);
                if (compare == 0) compare = a.Star.CompareTo(b.Star);
                if (compare == 0) compare = a.Lv.CompareTo(b.Lv);
                if (compare == 0) compare = b.sid.CompareTo(a.sid);
                return ascending ? compare : -compare;
            });
            return result;
        }

        private static bool IsExcluded(RoleData role, List<RoleExcludeOrder> excludes, List<SoldierType> excludesParam)
        {
            for (int i = 0; i < excludes.Count; i++)
            {
                switch (excludes[i])
                {
                    case RoleExcludeOrder.InSlgFormation:
                        if (role.IsInFormation) return true;
                        break;
                    case RoleExcludeOrder.Dispatch:
                        if (role.LinkBuildingItemData != null) return true;
                        break;
                    case RoleExcludeOrder.Residue:
                        if (!role.IsInFormation && role.LinkBuildingItemData == null) return true;
                        break;
                    case RoleExcludeOrder.NotInLevelFormation:
                        if (!role.InPveFormation) return true;
                        break;
                    case RoleExcludeOrder.SoldierType:
                        if (excludesParam != null && !excludesParam.Contains((SoldierType)role.baseConfig.commanderType)) return true;
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Hero pieces of the given soldier types only.
        /// </summary>
        public static List<HeroPieceData> PieceSortOrder(List<HeroPieceData> list, List<SoldierType> types)
        {
            return list.FindAll(piece =>
            {
                RoleConfig config = ConfigManager.Instance.GetConfigFromDic<RoleConfig>(piece.baseData.roleId);
                return config != null && (types == null || types.Contains((SoldierType)config.commanderType));
            });
        }

        public static List<HeroPieceData> HeroPieceSortOrder(List<HeroPieceData> list, RoleSortOrder order, bool descending)
        {
            List<HeroPieceData> result = new List<HeroPieceData>(list);
            result.Sort((a, b) =>
            {
                int compare = order == RoleSortOrder.Quality ? a.baseData.quality.CompareTo(b.baseData.quality) : a.count.CompareTo(b.count);
                if (compare == 0) compare = a.count.CompareTo(b.count);
                return descending ? -compare : compare;
            });
            return result;
        }
        #endregion

        #region 组件与特效
        public static T AddComponent<T>(GameObject obj) where T : Component
        {
            T component = obj.GetComponent<T>();
            return component != null ? component : obj.AddComponent<T>();
        }

        public static void AddUnityEvent(EventTrigger trigger, EventTriggerType type, UnityAction<BaseEventData> action)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = type;
            entry.callback.AddListener(action);
            trigger.triggers.Add(entry);
        }

        /// <summary>
        /// Adds the T of every object under root (root included) to the list.
        /// </summary>
        public static void GetAllChildInList<T>(List<T> list, GameObject root) where T : Component
        {
            list.AddRange(root.GetComponentsInChildren<T>(true));
        }

        public static void SetAllChildLayer(Transform root, int layer)
        {
            root.gameObject.layer = layer;
            for (int i = 0; i < root.childCount; i++)
            {
                SetAllChildLayer(root.GetChild(i), layer);
            }
        }

        public static void SwapGameObejctPos(Transform a, Transform b)
        {
            Vector3 pos = a.localPosition;
            a.localPosition = b.localPosition;
            b.localPosition = pos;
        }

        /// <summary>
        /// Lays the content out again after its text changed, so the sizes follow it.
        /// </summary>
        public static void UpdateChildContentSize(Transform root)
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(root as RectTransform);
        }

        public static Vector2 WorldToViewPoint(Camera camera, Vector3 worldPos)
        {
            Vector3 screen = camera.WorldToScreenPoint(worldPos);
            return new Vector2(screen.x - Screen.width * 0.5f, screen.y - Screen.height * 0.5f);
        }

        /// <summary>
        /// Makes the particles under root hide while another window covers the given one.
        /// </summary>
        public static void AddParticleHideController(Transform root, Def.eWindowType windowType)
        {
            AddComponent<ParticleHideController>(root.gameObject).rootName = windowType.ToString();
        }

        /// <summary>
        /// Loads an effect under parent (with the given placing), destroys it after lifeTime
        /// seconds when that is above 0, and hands it to the callback.
        /// </summary>
        public static void ShowEffect(string path, float lifeTime, Transform parent, bool worldPositionStays = false, bool resetPosition = true, bool resetScale = true, CallBack<GameObject> callBack = null)
        {
            ResourceTool.CreatObj(path, (GameObject effect) =>
            {
                if (effect == null)
                {
                    return;
                }
                PlaceEffect(effect, parent, worldPositionStays, resetPosition, resetScale, lifeTime);
                if (callBack != null)
                {
                    callBack(effect);
                }
            });
        }

        /// <summary>
        /// As ShowEffect, but an effect that loads after its caller was destroyed is dropped.
        /// </summary>
        public static void ShowEffectWithCaller(string path, float lifeTime, Transform parent, object caller, CallBack<GameObject> callBack = null, Vector3 offset = default(Vector3))
        {
            ResourceTool.CreatObj(path, (GameObject effect) =>
            {
                if (effect == null)
                {
                    return;
                }
                UnityEngine.Object owner = caller as UnityEngine.Object;
                if ((caller is UnityEngine.Object && owner == null) || parent == null)
                {
                    UnityEngine.Object.Destroy(effect);
                    return;
                }
                PlaceEffect(effect, parent, false, true, true, lifeTime);
                effect.transform.localPosition = offset;
                if (callBack != null)
                {
                    callBack(effect);
                }
            });
        }

        /// <summary>
        /// An effect that stays until destroyed, hidden while another window covers windowType.
        /// </summary>
        public static void CreateContinueEffect(string path, Transform parent, CallBack<GameObject> callBack = null, Def.eWindowType windowType = Def.eWindowType.TS_MainPage)
        {
            ResourceTool.CreatObj(path, (GameObject effect) =>
            {
                if (effect == null)
                {
                    return;
                }
                if (parent == null)
                {
                    UnityEngine.Object.Destroy(effect);
                    return;
                }
                PlaceEffect(effect, parent, false, true, true, 0f);
                AddParticleHideController(effect.transform, windowType);
                if (callBack != null)
                {
                    callBack(effect);
                }
            });
        }

        private static void PlaceEffect(GameObject effect, Transform parent, bool worldPositionStays, bool resetPosition, bool resetScale, float lifeTime)
        {
            effect.transform.SetParent(parent, worldPositionStays);
            if (resetPosition)
            {
                effect.transform.localPosition = Vector3.zero;
            }
            if (resetScale)
            {
                effect.transform.localScale = Vector3.one;
            }
            effect.SetActive(true);
            s_effectList.Add(effect);
            if (lifeTime > 0f)
            {
                UnityEngine.Object.Destroy(effect, lifeTime);
            }
        }

        /// <summary>
        /// Destroys the effects still alive (on logout).
        /// </summary>
        public static void ClearEffect()
        {
            for (int i = 0; i < s_effectList.Count; i++)
            {
                if (s_effectList[i] != null)
                {
                    UnityEngine.Object.Destroy(s_effectList[i]);
                }
            }
            s_effectList.Clear();
        }

        /// <summary>
        /// Runs the call after the given number of frames.
        /// </summary>
        public static void DelayFrameExcute(int frames, CallBack call)
        {
            Main.Inst.StartCoroutine(DelayFrame(frames, call));
        }

        private static IEnumerator DelayFrame(int frames, CallBack call)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
            if (call != null)
            {
                call();
            }
        }

        /// <summary>
        /// Waits while the animator plays the named state on the layer, then runs the call.
        /// </summary>
        public static IEnumerator YieldAniFinish(Animator animator, string stateName, int layer, CallBack call)
        {
            yield return null;
            while (animator != null)
            {
                AnimatorStateInfo info = animator.GetCurrentAnimatorStateInfo(layer);
                if (!info.IsName(stateName) || info.normalizedTime >= 1f)
                {
                    break;
                }
                yield return null;
            }
            if (call != null)
            {
                call();
            }
        }
        #endregion

        #region 战斗统计
        /// <summary>
        /// Starts the statistics of a battle: one record a chief (troops count for their chief),
        /// adding up damage dealt (normal attacks and skills apart), damage taken and healing, of
        /// the roles already on the field and of those added later.
        /// </summary>
        public static void AddRecord(SLGBattle battle)
        {
            Dictionary<BattleRole, RoleBattleRecord> records = new Dictionary<BattleRole, RoleBattleRecord>();
            battle.BattleRecord = records;
            Action<BattleRole> follow = role =>
            {
                GetRecord(records, role);
                role.AddEvent(EBattleRoleEvent.RoleDamaged, (object[] damageArgs) =>
                {
                    int damage = (int)damageArgs[1];
                    BattleRole caster = damageArgs[3] as BattleRole;
                    EAttackType attackType = (EAttackType)damageArgs[4];
                    GetRecord(records, role).affectedDamage += damage;
                    if (caster != null)
                    {
                        RoleBattleRecord casterRecord = GetRecord(records, caster);
                        casterRecord.attackDamage += damage;
                        if (attackType == EAttackType.Attack || attackType == EAttackType.AttackFar)
                        {
                            casterRecord.normalAttackDamage += damage;
                        }
                        else
                        {
                            casterRecord.skillAttackDamage += damage;
                        }
                    }
                });
                role.AddEvent(EBattleRoleEvent.RoleHealed, (object[] healArgs) =>
                {
                    BattleEffect effect = healArgs[1] as BattleEffect;
                    BattleRole healer = effect != null ? effect.Caster : role;
                    GetRecord(records, healer).recoverNum += (int)healArgs[2];
                });
            };
            battle.Attackers.ForEach(follow);
            battle.Defensers.ForEach(wave => wave.ForEach(follow));
            battle.Scene.AddEvent(EBattleEvent.AddRole, (object[] args) =>
            {
                BattleRole role = args[1] as BattleRole;
                if (role != null)
                {
                    follow(role);
                }
            });
        }

        private static RoleBattleRecord GetRecord(Dictionary<BattleRole, RoleBattleRecord> records, BattleRole role)
        {
            BattleRole chief = role.chiefRole ?? role;
            RoleBattleRecord record;
            if (!records.TryGetValue(chief, out record))
            {
                record = new RoleBattleRecord(chief);
                records[chief] = record;
            }
            return record;
        }

        /// <summary>
        /// Completes the records when the battle ends with each chief's fallen troops: wounded in
        /// a level (they come back), lost anywhere else.
        /// </summary>
        public static Dictionary<BattleRole, RoleBattleRecord> BattleRecord_Troop(SLGBattle battle, bool isLevel)
        {
            if (battle.BattleRecord == null)
            {
                battle.BattleRecord = new Dictionary<BattleRole, RoleBattleRecord>();
            }
            foreach (RoleBattleRecord record in battle.BattleRecord.Values)
            {
                int dead = 0;
                BattleRole[] troops = record.role.mTroops;
                for (int i = 0; troops != null && i < troops.Length; i++)
                {
                    if (troops[i] != null && troops[i].Data[ERoleProperty.Hp] <= 0)
                    {
                        dead++;
                    }
                }
                if (isLevel)
                {
                    record.injuredTroopNum = dead;
                }
                else
                {
                    record.lossTroopNum = dead;
                }
            }
            return battle.BattleRecord;
        }

        /// <summary>
        /// Plays a reported battle again (automatic fight, the same seed) to give its statistics.
        /// </summary>
        public static Dictionary<BattleRole, RoleBattleRecord> GenerateBattleRecord(BattleData data)
        {
            List<string> orders;
            return GenerateBattleRecordWithOrders(data, out orders);
        }

        /// <summary>
        /// As GenerateBattleRecord; orders gets the battle's commands as text.
        /// </summary>
        public static Dictionary<BattleRole, RoleBattleRecord> GenerateBattleRecordWithOrders(BattleData data, out List<string> orders)
        {
            SLGBattle battle = BattleAPI.Create(new BattleScene(), data) as SLGBattle;
            AddRecord(battle);
            battle.DoCmdAction(new AutoFightCmdAction(true));
            battle.Start();
            while (!battle.IsEnd && battle.Frame < MAX_REPLAY_FRAME)
            {
                battle.Update();
            }
            orders = battle.GetExternalActionCmds();
            return BattleRecord_Troop(battle, battle.battleType == EBattleType.BattleLevel);
        }
        #endregion
    }
}
