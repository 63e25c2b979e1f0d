/*
 * Holds the shared constant data of the game library as one partial Def class spread over three
 * declarations: resource paths (atlases, materials, textures, prefabs, scene models), award-type
 * and activity-script keys, activity ids, display colors, and the enums for GM actions, platforms,
 * shops, town buildings, window types and more. The path strings are relative resource paths
 * without file extensions, and the key strings are compared as plain strings. The class has no
 * methods and no state beyond its static fields. It is read wherever a window, loader or award
 * handler needs one of these names.
 */
using UnityEngine;

namespace GameLib
{
    public partial class Def
    {
        /// <summary>
        /// Each archer march animation comes as a pair of constants: an atlas texture path ending
        /// in _RGB and the material path in the same folder, so move and attack each need both
        /// entries.
        /// </summary>
        public const string Map_March_Archer_Move_RGB_Path = "Role/Role2D/Archer/Atlas/Move/Archer_Move1_RGB";
        public const string Map_March_Archer_Move_Mat_Path = "Role/Role2D/Archer/Atlas/Move/Archer_MoveMat";

        public const string Map_March_Archer_Attack_RGB_Path = "Role/Role2D/Archer/Atlas/Attack/Archer_Attack1_RGB";
        public const string Map_March_Archer_Attack_Mat_Path = "Role/Role2D/Archer/Atlas/Attack/Archer_AttackMat";

        #region Const value
        //救援奖励
        public const string PreAwardType_exp = "exp";
        /// <summary>
        /// PreAwardType_ keys are compared as raw strings, and many of them share a value with an
        /// AwardType_ key below (exp, money, wood, mineral, iron, forage, vip_exp, rmb, feats,
        /// corps_money, pvp). Either constant matches the same key in those cases.
        /// </summary>
        public const string PreAwardType_money = "money";
        public const string PreAwardType_wood = "wood";
        public const string PreAwardType_mineral = "mineral";
        public const string PreAwardType_iron = "iron";
        public const string PreAwardType_forage = "forage";
        public const string PreAwardType_vipExp = "vip_exp";
        public const string PreAwardType_rmb = "rmb";
        public const string PreAwardType_prop = "prop";
        public const string PreAwardType_feats = "feats";//功绩
		// 龙的水晶
        public const string PreAwardType_Crystal = "dragon_crystal";
        public const string PreAwardType_flareSoul = "flare_soul";//卡牌碎片
        public const string PreAwardType_cardExp = "card_exp";
        // 帝都银币
        public const string PreAwardType_imperialCapitalCoin = "ground_silver";
        public const string PreAwardType_SociatyNum = "sociaty_num";//军团成就
        public const string PreAwardType_PersonalNum = "personal_num";//成就
        public const string PreAwardType_Dragon = "dragon_exp_pool";//龙宠物经验池
        public const string PreAwardType_Card_ExpPool = "card_exp_pool";//卡牌经验池
        public const string PreAwardType_corps_money = "corps_money";//军团贡献
        public const string PreAwardType_PVP = "pvp";//勇士荣誉
        /// <summary>
        /// This constant is "magic_crystal", while AwardType_MagicCrystal below is
        /// "dragon_crystal", the same string as PreAwardType_Crystal. So the crystal keys of the
        /// two sets do not line up name for name.
        /// </summary>
        public const string PreAwardType_MagicCrystal = "magic_crystal";//魔龙晶石


        //这次添加的，属于系统奖励
        public const string AwardType_exp = "exp";
        /// <summary>
        /// AwardType_ keys form a second set of raw string keys. Two constants of the same value
        /// are one key, so a branch written against either one catches both.
        /// </summary>
        public const string AwardType_money = "money";
        public const string AwardType_wood = "wood";
        public const string AwardType_mineral = "mineral";
        public const string AwardType_iron = "iron";
        public const string AwardType_forage = "forage";
        //这个奖励只能领一次,不能领两次
        public const string AwardType_wood_safe = "wood_safe";
        public const string AwardType_mineral_safe = "mineral_safe";
        public const string AwardType_iron_safe = "iron_safe";
        public const string AwardType_forage_safe = "forage_safe";
        public const string AwardType_vipExp = "vip_exp";
        public const string AwardType_feats = "feats";
        public const string AwardType_rmb = "rmb";
        public const string AwardType_goods = "goods";
        public const string AwardType_part = "part";
        public const string AwardType_ChangePart = "change_part";
        public const string AwardType_equipment = "equipment";
        public const string AwardType_card = "card";
        /// <summary>
        /// AwardType_Crystal is the bare string "crystal". It is different from the
        /// "dragon_crystal" used by AwardType_MagicCrystal and PreAwardType_Crystal.
        /// </summary>
        public const string AwardType_Crystal = "crystal";
        public const string AwardType_corps_exp = "corps_exp";
        public const string AwardType_contribute = "contribute";//个人贡献度
        public const string AwardType_corps_money = "corps_money";
        public const string AwardType_corps_TechPoint = "corps_science_point";
        public const string AwardType_material = "material";
        public const string AwardType_month_card = "month_card";
        public const string AwardType_super_card = "super_card";
        public const string AwardType_town_exp = "town_exp";
        /// <summary>
        /// The same "ground_silver" value is used by PreAwardType_imperialCapitalCoin, so both
        /// constants name one key.
        /// </summary>
        public const string AwardType_imperialCapitalCoin = "ground_silver";
        public const string AwardType_Dragon_ExpPool = "dragon_exp_pool";//龙宠物经验池
        public const string AwardType_Card_ExpPool = "card_exp_pool";//卡牌经验池
        public const string AwardType_PVP = "pvp";//勇士荣誉
        /// <summary>
        /// Same string as PreAwardType_Crystal, not as PreAwardType_MagicCrystal.
        /// </summary>
        public const string AwardType_MagicCrystal = "dragon_crystal"; //魔龙晶石
        #endregion

        #region 图集加载,用于在加载共用图集的时候直接调用本地的加载
        /// <summary>
        /// Most atlases come as an Atlas_Path_ texture and an AtlasMat_Path_ material in the same
        /// folder, usually under an RGB or RGBA subfolder. A loader that takes both needs both
        /// constants to point at the same atlas.
        /// </summary>
        public const string Atlas_Path_Common = "Atlas/Common/RGB/Common_RGB";
        public const string AtlasMat_Path_Common = "Atlas/Common/RGB/CommonRGBMat";

        /// <summary>
        /// The RGBA variant of the common atlas is a separate texture and material from the RGB one
        /// above. PlatfromInfoItem writes this same atlas path as a literal string, so editing the
        /// constant does not change that code.
        /// </summary>
        public const string Atlas_Path_Common_RGBA = "Atlas/Common/RGBA/Common_RGBA";
        public const string AtlasMat_Path_Common_RGBA = "Atlas/Common/RGBA/CommonRGBAMat";

        /// <summary>
        /// Both hero view atlases have only a texture path here. A caller that also needs a
        /// material cannot take one from this class.
        /// </summary>
        public const string Atlas_Path_HeroView = "Atlas/HeroWindowAtlas_New/RGB/HeroWindowAtlas_RGB";
        public const string Atlas_Path_HeroView_RGBA = "Atlas/HeroWindowAtlas_New/RGBA/HeroWindowAtlas_RGBA";

        public const string Atlas_Path_NewTagIcon = "Atlas/NewTagIcon/NewTagIconAtlas_RGB";
        public const string AtlasMat_Path_NewTagIcon = "Atlas/NewTagIcon/NewTagIconMat";

        public const string Atlas_Path_MapTileTownRgb = "Atlas/MapTownView/RGB/MapTownViewAtlas_RGB";
        public const string AtlasMat_Path_MapTileTownRgb = "Atlas/MapTownView/RGB/MapTownViewRGBMat";

        public const string Atlas_Path_MapTileTownRgba = "Atlas/MapTownView/RGBA/MapTownViewAtlas_RGBA";
        public const string AtlasMat_Path_MapTileTownRgba = "Atlas/MapTownView/RGBA/MapTownViewRGBAMat";

        /// <summary>
        /// Like several other entries below (sociaty system, quality, platform, war info, battle
        /// view, sociaty flag, mail), this atlas has a texture path with no matching material
        /// constant.
        /// </summary>
        public const string Atlas_Path_TownBuildingRGB = "Atlas/TownBuildingAtlas/RGB/TownBuildingAtlas_RGB";

        public const string Atlas_Path_MainPageRgb = "Atlas/MainPage/RGB/MainPageAtlas_RGB";
        public const string AtlasMat_Path_MainPageRgb = "Atlas/MainPage/RGB/MainPageRGBMat";

        public const string Atlas_Path_MainPageRgba = "Atlas/MainPage/RGBA/MainPageAtlas_RGBA";
        public const string AtlasMat_Path_MainPageRgba = "Atlas/MainPage/RGBA/MainPageRGBAMat";

        public const string Atlas_Path_MagicDragon = "Atlas/MagicDragonAtlas/RGB/MagicDragonAtlas_RGB";
        public const string AtlasMat_Path_MagicDragon = "Atlas/MagicDragonAtlas/RGB/MagicDragonAtlasRGBMat";

        public const string Atlas_Path_SociatySystemAtlas = "Atlas/SociatySystemAtlas/RGB/SociatySystemAtlas_RGB";

        public const string Atlas_Path_FormationViewRgb = "Atlas/FormationView/RGB/FormationAtlas_RGB";
        public const string AtlasMat_Path_FormationViewRgb = "Atlas/FormationView/RGB/FormationAtlasRGBMat";
        public const string Atlas_Path_FormationViewRgba = "Atlas/FormationView/RGBA/FormationAtlas_RGBA";
        public const string AtlasMat_Path_FormationViewRgba = "Atlas/FormationView/RGBA/FormationAtlasRGBAMat";

        public const string Atlas_Path_NewQualityAtlas = "Atlas/NewQualityAtlas/RGB/NewQualityAtlas_RGB";

        /// <summary>
        /// PlatfromInfoItem loads platform icons from this exact path written as a literal string,
        /// so the two must be kept equal by hand.
        /// </summary>
        public const string Atlas_Path_PlatfromAtlas = "Atlas/Platfrom/RGB/Platfrom_RBG_RGB";

        public const string Atlas_Path_BuildingLinkRoleAtlas = "Atlas/BuildingLinkRoleAtlas/RGB/BuildingLinkRoleAtlas_RGB";
        public const string AtlasMat_Path_BuildingLinkRoleMat = "Atlas/BuildingLinkRoleAtlas/RGB/BuildingLinkRoleAtlasRGBMat";

        public const string Atlas_Path_MapMarchAtlas = "Atlas/MapMarch/RGB/MapMarch_RGB";
        public const string AtlasMat_Path_MapMarchMat = "Atlas/MapMarch/RGB/MapMarchRGBMat";

        public const string Atlas_Path_VIPAtlas = "Atlas/VIPAtlas/RGB/VipAtlas_RGB";
        public const string AtlasMat_Path_VIPMat = "Atlas/VIPAtlas/RGB/VipAtlasRGBMat";

        public const string Atlas_Path_LevelWindowAtlas = "Atlas/LevelWindow/RGBA/LevelWindowAtlas_RGBA";
        public const string AtlasMat_Path_LevelWindowMat = "Atlas/LevelWindow/RGBA/LevelWindowAtlasMat";

        public const string Atlas_Path_TaskAtlas = "Atlas/TaskSystemAtlas/RGB/TaskSystemAtlas_RGB";
        public const string AtlasMat_Path_TaskMat = "Atlas/TaskSystemAtlas/RGB/TaskSystemRGBMat";

        /// <summary>
        /// Despite its generic name, this constant points at the war info window atlas.
        /// </summary>
        public const string CONST_ICON_PATH = "Atlas/WarInfoWindowAtlas/RGB/WarInfoWindowAtlas_RGB";

        public const string Atlas_Path_BattleView = "Atlas/BattleView/RGBA/BattleView_RGBA";
        /// <summary>
        /// The technology tree atlas and material sit directly in their folder, with no RGB or RGBA
        /// subfolder, unlike most entries.
        /// </summary>
        public const string Atlas_Path_TechnologyTreeWindow = "Atlas/TechnologyTreeWindowAtlas/TechnologyTreeWindowAtlas_RGB";
        public const string AtlasMat_Path_TechnologyTreeWindow = "Atlas/TechnologyTreeWindowAtlas/TechnologyTreeWindowRGBMat";

        public const string Atlas_Path_HeroPalaceWindow = "Atlas/HeroPalaceAtlas/RGBA/HeroPalaceAtlas_RGBA";
        public const string AtlasMat_Path_HeroPalaceWindow = "Atlas/HeroPalaceAtlas/RGBA/HeroPalaceAtlasRGBAMat";

        /// <summary>
        /// The texture name ends in _Alpha rather than _RGBA, even though it lives in an RGBA
        /// folder.
        /// </summary>
        public const string Atlas_Path_TileMapUIIcon = "Atlas/TileMapUIIcon/RGBA/TileMapUIIcon_Alpha";
        public const string AtlasMat_Path_TileMapUIIcon = "Atlas/TileMapUIIcon/RGBA/TileMapUIIconMat";

        public const string Atlas_Path_MainBuildingBubbleIcon = "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconAtlas_RGBA";
        public const string AtlasMat_Path_MainBuildingBubbleIcon = "Atlas/MainBuildingBubbleIcon/RGBA/MainBuildingBubbleIconMat";

        public const string Atlas_Path_Country = "Atlas/Country/RGB/CountryAtlas_RGB";
        public const string AtlasMat_Path_Country = "Atlas/Country/RGB/CounatyAtlasRGBMat";

        public const string Atlas_Path_SociatyFlag = "Atlas/SociatyFlagAtlas/SociatyFlagAtlas_RGBA";

        public const string Atlas_Path_FormationPanel_ItemRGBA = "Atlas/FormationPanel/RGBA/FormationPanelAtlas_RGBA";
        public const string AtlasMat_Path_FormationPanel_ItemRGBA = "Atlas/FormationPanel/RGBA/FormationAtlasRGBAMat";

        public const string Atlas_Path_LotteryRGBA = "Atlas/LotteryAtlas/RGBA/LotteryAtlas_RGBA";
        public const string AtlasMat_Path_LotteryRGBA = "Atlas/LotteryAtlas/RGBA/LotteryAtlasMat";

        public const string Atlas_Path_DetailMiniMapRgb = "Atlas/DetailMiniMapWindow/RGB/DetailMiniMapPng_RGB";
        public const string AtlasMat_Path_DetailMiniMapRgb = "Atlas/DetailMiniMapWindow/RGB/DetailMiniMapMat";

        public const string Atlas_Path_MapView = "Atlas/MapView/RGB/MapView_RGB";
        public const string AtlasMat_Path_MapView = "Atlas/MapView/RGB/MapViewMat";

        public const string Atlas_Path_Mail = "Atlas/MailView/RGBA/MailView_RGBA";

        public const string Atlas_Path_MapViewPage = "Atlas/MapViewPage/RGBA/MapViewPageRGBA";
        public const string AtlasMat_Path_MapViewPage = "Atlas/MapViewPage/RGBA/MapViewPageMat";

        public const string Atlas_Path_MiniMapWindow = "Atlas/MiniMapWindow/RGBA/MiniMapWindow_RGBA";
        public const string AtlasMat_Path_MiniMapWindow = "Atlas/MiniMapWindow/RGBA/MiniMapWindowMat";

        public const string Atlas_Path_MiniMapIcon = "Atlas/MiniMapIcon/RGBA/MiniMapIconPng_RGBA";
        public const string AtlasMat_Path_MiniMapIcon = "Atlas/MiniMapIcon/RGBA/MiniMapIconMat";

        public const string Atlas_Path_MagicDragonHole = "Atlas/MagicDragonHole/RGBA/MagicDragonHolePNG_Alpha";
        public const string AtlasMat_Path_MagicDragonHole = "Atlas/MagicDragonHole/RGBA/MagicDragonHoleMat";

        public const string Atlas_Path_Number = "Atlas/NumberAtlas/Number_RGBA";
        public const string AtlasMat_Path_Number = "Atlas/NumberAtlas/Number_RGBAMat";

        public const string Atlas_Path_CityTownIcon = "Atlas/CityTownIcon/RGBA/CityTownIcon_RGBA";
        /// <summary>
        /// The material sits in the CityTownIcon folder itself, one level above the RGBA folder
        /// that holds its texture.
        /// </summary>
        public const string AtlasMat_Path_CityTownIcon = "Atlas/CityTownIcon/CityTownIcon_Mat";
        #endregion

        /// <summary>
        /// These atlases live under the AtlasTest root instead of Atlas, so they are not covered by
        /// any path rule for the Atlas folder.
        /// </summary>
        public const string Atlas_Path_AR = "AtlasTest/AR/AR2_RGB";
        public const string Atlas_Path_Activity = "AtlasTest/Activity/Activity2_RGB";
        public const string Atlas_Path_FirstWeekActive = "AtlasTest/FirstWeekActive/FirstWeekAtlas_RGB";

        #region Common
        /// <summary>
        /// Common_BG and Common_MapBG hold the same path, so both load the same texture.
        /// </summary>
        public const string Common_BG = "Texture/CommonBg/bg_Common_1";
        public const string Common_MapBG = "Texture/CommonBg/bg_Common_1";
        /// <summary>
        /// These two backgrounds are under TextureTest, apart from the Texture folder used by the
        /// others.
        /// </summary>
        public const string Common_Activity_BG = "TextureTest/bg_Common";
        public const string Activity_FirstWeek_BG = "TextureTest/FirstWeekAvtive/BG";
        public const string CityWarning_BG = "Texture/Common/WarningBG";
        #endregion

        #region Model res
        /// <summary>
        /// ROLE_MODEL and RENDER_MODEL_VIEW name two different prefabs in the same model folder.
        /// </summary>
        public const string ROLE_MODEL = "CommRes/Common/Model/RoleModel";
        public const string RENDER_MODEL_VIEW = "CommRes/Common/Model/RoleModelPrefab";
        #endregion

        /// <summary>
        /// Color32 is a struct, so these cannot be const. They are plain static fields without
        /// readonly, so any assignment to them changes the color for every later reader.
        /// </summary>
        public static UnityEngine.Color32 YellowColor = new UnityEngine.Color32(255, 181, 108, 255);
        public static UnityEngine.Color32 NeutralColor = new UnityEngine.Color32(228, 154, 89, 255);

        /// <summary>
        /// The channels are written as byte values divided by 255 to get the 0 to 1 range that
        /// Color uses. For example, 144f / 255f is about 0.565. The three-argument constructor sets
        /// alpha to 1.
        /// </summary>
        public static UnityEngine.Color PropertyUpColor = new Color(144f / 255f, 213f / 255f, 100f / 255f);
        public static UnityEngine.Color PropertyDownColor = new Color(255f / 255f, 92f / 255f, 60f / 255f);

        //货币表现通用
        public const string Common_CostItemPath = "CommRes/Common/Items/ResCostItem";

        #region Main

        /// <summary>
        /// Prefab paths for the main button bar and the role view.
        /// </summary>
        public const string Main_Ts_MainButton_View = "TSUprefabs/TS_MainButtomView/TS_MainButtomView";
        public const string Main_RoleView = "CommRes/Common/RoleView";
        #endregion

        #region BasePath
        /// <summary>
        /// Base prefabs for the generic item, bag item and role item widgets.
        /// </summary>
        public const string ITEMPREF_BASE = "CommRes/Common/Items/ItemPref";
        public const string ITEMPREF_BAGITEM_BASE = "CommRes/Common/Items/BagItem";
        public const string ROLEITEMPREF_BASE = "CommRes/Common/Items/RoleItemBase";
        #endregion
        /// <summary>
        /// Activity ids are longs numbered 1 to 4. The script names 1001 to 1004 below follow the
        /// same order.
        /// </summary>
        public const long Activity_Sid_SignIn = 1;
        public const long Activity_Sid_GiftCodeExchange = 2;
        public const long Activity_Sid_RewardTheTroops = 3;
        public const long Activity_Sid_VipGift = 4;

        #region Script Name
        /// <summary>
        /// Script names are matched as strings. The first four are numeric strings, and the rest
        /// are snake_case keys. Some constant names do not follow their values, so search by value
        /// when matching data: for example, active_palace_treasure is "active_seek_precious" and
        /// active_DarkSoul is "active_darkSoulAttack".
        /// </summary>
        public const string ActivityScriptName_SignIn = "1001";
        public const string ActivityScriptName_GiftCodeExchange = "1002";
        public const string ActivityScriptName_RewardTheTroops = "1003";
        public const string ActivityScriptName_VipGift = "1004";
        public const string ActivityScriptName_active_addition = "active_addition";
        public const string ActivityScriptName_active_consume_target = "active_consume_target";
        public const string ActivityScriptName_active_monster_score = "active_monster_score";
        public const string ActivityScriptName_active_plunder_score = "active_plunder_score";
        public const string ActivityScriptName_active_corps_town_rank = "active_corps_town_rank";
        public const string ActivityScriptName_active_feats = "active_feats";
        public const string ActivityScriptName_active_duplicate_star_rank = "active_duplicate_star_rank";
        public const string ActivityScriptName_active_castle_rank = "active_castle_rank";
        /// <summary>
        /// The constant name and its value "active_collect_resource_rank" do not share wording.
        /// </summary>
        public const string ActivityScriptName_active_corps_AnJuLeYe = "active_collect_resource_rank";
        public const string ActivityScriptName_active_corps_level = "active_corps_level";
        public const string ActivityScriptName_active_corps_town_score = "active_corps_town_score";
        public const string ActivityScriptName_active_monster_drop = "active_monster_drop";
        public const string ActivityScriptName_active_duplicate_drop = "active_duplicate_drop";
        public const string ActivityScriptName_active_exchange = "active_exchange";
        public const string ActivityScriptName_active_total_cash = "active_total_cash";
        public const string ActivityScriptName_active_one_cash = "active_one_cash";
        public const string ActivityScriptName_active_corps_boss = "active_corps_boss";
        public const string ActivityScriptName_active_DarkSoul = "active_darkSoulAttack";
        public const string ActivityScriptName_active_cash_award = "active_cash_award";
        public const string ActivityScriptName_active_everday_cash = "active_everday_cash";
        public const string ActivityScriptName_active_everday_cash_two = "active_everday_cash_two";
        public const string ActivityScriptName_active_sign_in = "active_sign_in";
        public const string ActivityScriptName_active_palace_treasure = "active_seek_precious";
        public const string ActivityScriptName_active_collect_target_rank = "active_collect_target_rank";

        /// <summary>
        /// active_collect_target and active_collect_target_rank are distinct keys, even though one
        /// is a prefix of the other.
        /// </summary>
        public const string ActivityScriptName_active_collect_target = "active_collect_target";
        public const string ActivityScriptName_active_old_role = "active_old_role";
        #endregion

        /// <summary>
        /// World-map prefab and material paths for NPCs and for three march army types. Each
        /// material sits beside its army's prefab folder.
        /// </summary>
        public const string NPC_WORLD_PREFAB = "Role/Role2D/NPC_world/NpcWorld/NPC_world_prefab";//NPC
        public const string ARMY_MARCH_ROOT = "Role/Role2D/army_March/armyMarch/army_March_prefab";//箭兵
        public const string ARCHER_WORLD_MATERIAL = "Role/Role2D/army_March/Army/army_mat";
        public const string AIREN_WORLD_MATERIAL = "Role/Role2D/army_March/Airen/army_airen";
        public const string QIBING_WORLD_MATERIAL = "Role/Role2D/army_March/Qibing/army_qibing";//骑兵
    }

    //建筑解锁等建筑建模加载路径
    public partial class Def
    {
        /// <summary>
        /// These are mutable static strings, not const. Day and night base paths hold the same
        /// folder, ending in a slash so that a model name can be appended directly.
        /// </summary>
        public static string BuildingModelLoadBasePath_Day = "Scenes/zhucheng/prefab/";
        public static string BuildingModelLoadBasePath_Night = "Scenes/zhucheng/prefab/";
        /// <summary>
        /// The unopened-building marker also has equal day and night paths.
        /// </summary>
        public static string BuildingUnOpenEffectPath_Day = "Scenes/zhucheng/prefab/ZC_biaozhipai";
        public static string BuildingUnOpenEffectPath_Night = "Scenes/zhucheng/prefab/ZC_biaozhipai";
        public static string NoBuildingEffectPath = "Scenes/zhucheng/prefab/ZC_weilan";
        /// <summary>
        /// The unlock effect is under Effect rather than the Scenes folder used by the entries
        /// above.
        /// </summary>
        public static string BuildingUnlockEffectPath = "Effect/scenesEffect/kexiujian_effect/ziyuanjiesuo_effect";

        /// <summary>
        /// Path of the combined scene used for unit placement.
        /// </summary>
        public static string BuZhenSceneCombinedPath = "Scenes/buzhen/buzhen_scene_Combined";
    }

    #region WindowTypeDef

    public partial class Def
    {
        /// <summary>
        /// GM action ids are explicit and leave gaps (1, 2, 5). Casting any other integer gives an
        /// unnamed value.
        /// </summary>
        public enum GMType
        {
            Recharge = 1,//充值
            Libao = 2,//礼包码
            DayAndNight = 5,//昼夜切换
        }

        /// <summary>
        /// Only these two platform ids have names. The values are explicit, so they must equal the
        /// numbers the code compares against.
        /// </summary>
        public enum PlatFormType
        {
            Yingyongbao_Android = 19,
            Yingyongbao_Android_2 = 317,
        };

        /// <summary>
        /// Shop values skip 2 and 6. The member named end is 9, one above the largest shop, so a
        /// loop running below end also reaches the unnamed gap values.
        /// </summary>
        public enum ShopType
        {
            Mall = 1,
            ArmyGroup = 3,
            HalfPrice = 4,
            VIP = 5,
            TownSpecialty = 7,
            MagicDragonHole = 8,
            end = 9,
        }

        /// <summary>
        /// None is -1, so that "no building" cannot be mistaken for CityDefence, which is 0.
        /// </summary>
        public enum TownBuildingType
        {
            None = -1,
            CityDefence = 0,
            BowTower = 1,
            Storage = 2,
        }

        /// <summary>
        /// The values are implicit: NotUse is 0, UseComm is 1 and UseOwned is 2.
        /// </summary>
        public enum UseBackType
        {
            NotUse,
            UseComm,
            UseOwned
        }

        /// <summary>
        /// Marks of a shop goods row (ShopConfig.showType); Special3 marks a buff.
        /// </summary>
        public enum ShopMallItemShowType
        {
            /// <summary>
            /// The value 3 is explicit so that it equals the stored showType number. Other showType
            /// values have no member and stay plain numbers.
            /// </summary>
            Special3 = 3,
        }

        /// <summary>
        /// Window ids take implicit values from 0 in declaration order, and ShowWindowManager takes
        /// them as keys (CloseUI, GetStartArgs). Inserting or removing a member shifts every later
        /// value, so anything that stores or compares these as numbers changes meaning. New windows
        /// are safest appended at the end.
        /// </summary>
        public enum eWindowType
        {
            TS_LoginPage,
            TS_MainPage,
            LoadingWindow,
            HeroView,
            HeroWindow,
            HeroSummonWindow,
            ActiveStageCellWindow,
            RiseStageWindow,
            EquipmentStrengthWindow,
            FormationWindow,
            LevelFormationView,
            FormationSelectArmamentWindow,
            MailView,
            ReadMailWindow,
            ReadMail_DarkSoulAtkWindow,
            WriteMailWindow,
            BattleReportWindow,
            BattleReportStatisticsWindow,
            SociatySystemView,
            JoinSociatyWindow,
            SociatyInfoHelpWindow,
            SociatyRankWindow,
            SociatyLogWindow,
            SociatyEditWindow,
            SociatyEditFlagWindow,
            SociatyEditCountryWindow,
            SociatyRecruitWindow,
            SociatyEditorWindow,
            ChangeNickNameWindow,
            ChangePlayerCountryWindow,
            ChangePlayerInfoWindow,
            OtherUserInfoView,
            SearchUserWindow,
            ArmyGroupInfoWindow,
            FlourishWindow,
            ChatView,
            MarqueeView,
            BattleReportShareWindow,
            DropSourceWindow,
            CommonAwardCheckWindow,
            LevelWindow,//系统关卡
            Official2rdWindow,
            LevelDetailWindow,//精英关卡详情
            LevelSweepWindow,
            GrowUpFundsView,
            PalaceTreasureActivityWindow,//宝藏挖掘活动
            PalaceTreasureIntegralShopWindow,//宝藏挖掘活动积分商店
            VIPLVUPWindow,
            LotteryAwardWindow,
            CheckFormationWindow,
            UserLvUpWindow,
            ActivityWindow,
            SignInWindow,
            TimeSignInActivityWindow,
            TotalRechargeActivityWindow,
            OneRechargeActivityWindow,
            EveryDayRechargeActivityWindow,
            EveryDayRechargeActivityChooseAwardWindow,//chose
            BuffActivityWindow,
            GiftCodeActivityWindow,
            PersonRankActivityWindow,
            SociatyRankActivityWindow,
            VipGiftView,
            ExchangeActivityWindow,
            MapBossRankActivityWindow,
            CityLevelRankActivityWindow,
            LevelStarRankActivityWindow,
            EveryDayRechargeActivityTwoWindow,
            SociatyAlly,
            SociatyContributionInfo,
            ActivityHelpWindow,
            ActivityTipWindow,
            ActivityPreviewAwardWindow,
            ActivityGetPowerWindow,
            DetailMiniMapWindow,
            MonthCardView,
            FirstRechargeView,
            MapArmyFuncWindow,
            CityExlieWindow,
            MapMonsterInfoWindow,
            MapLookBridInfoWindow,
            MapResouresInfoWindow,
            CityQuickQueueWindow,
            MilitaryQuickQueueWindow,
            HelpWindow,
            RankListWindow,
            MainViewSettingWindow,
            BagWindow,
            QueueSpeedWindow,
            TradeDockWindow,
            DrillGroundWindow,
            BarracksWindow,
            TS_BattlePage,
            CityDefenceWindow,
            ResBuyUseView,
            PlayerInfoWindow,
            VIPView,
            VIPAutoAddExpWindow,
            BuildingUpgradeWindow,
            InvalidesWindow,
            NearMapWindow,
            WarehouseWindow,
            LotteryWindow,
            LockBoxUseWindow,
            MapViewPage,
            WorshipWindow,
            MysteriousShopView,
            BuildingInfoSView,
            BuildingLinkRoleWindow,
            BuildingLinkSelectRoleWindow,
            TechnologyTreeWindow,
            ShopMallWindow,
			RoleSelectPage,
            ServerListWindow,
            ServerNoticeWindow,
            FirstWeekWindow,
            LimitTimeGiftView,
            LimitTimeHelpGiftView,
            TaskSystemWindow,       //任务系统界面
            MapTownView,
            MapTownTaskWindow,
            MapTownTaskInfoWindow,
            SociatyShopWindow,
            SociatyContributeAwardWindow,
            CommonPopTipWindow,
            FavoriteWindow,
            GameBackWindow,
            GameWinWindow,
            GameLoseWindow,
            DuplicateRankWindow,
            ItemInfoWindow,
            BoxItemInfoWindow,
            CollectWindow,
            MapCityMoveWin,
            MaskWindow,
            GetAwardWindow,
            FloatTipWindow,
            PopIntroductionWindow,
            PopWindow,
            PopIconWindow,
            PopTimeWindow,
            MapLoadingView,
            AdjuCountWindow,
            HeroEquipWindow,
            TechnologyQueueWindow,
            ResTitleView,
            GameNetTips,
            SociatyContributeWindow,
            SociatySupportWindow,
            UIMaskView,
            HornWindow,
            NanManRuQinView,
            MapMonsterBossInfoWindow,
            MapMonsterBossRankAwardWindow,
            ChatSkinView,
            MapCitySkinView,
            TownChangeEffectWindow,
            UISortView,
            MapBuildAndMoveView,
            MapTownBuildingInfoWindow,//城内建筑信息查看面板
            MapSociatyBuildingSelectBuildWindow,//联盟领地建筑建造面板
            CheckBuildingInfoWindow,//查看建筑信息
            AREnterWindow,
            ARSingleWindow,
            ArmPropertyWindow,
            MapWorldWindow,
            SoldierUpShowWindow,
            MagicDragonView,
            MagicDragonChatWidgets,
            MagicDragonDevelopWindow,
            MagicDragonCrestPreview,
            AttributePreview,
            SoldierHelpWindow,
            SoldierDetailAttributeWindow,
            MagicDragonExchangeWindow,
            SelectLangWindow,
            SystemOptionWindow,
            MessageNotifyWindow,
            GiftExchangeWindow,
            TS_SwitchLangPage,  //手机端语言切换
            AccountManageWindow, //账号管理
            AccountBindWindow, // 账号绑定
            BBSWindow, // 论坛
            MagicDragonInfoView,
            MagicDragonSkillWindow,
            MapTownTeamWindow,
            StoryPlayWindow,
            StoryPlayWindow_Scene,
            HeroUpStarSuccessWindow,//武将升星之后展示层
            CommonHeroPreView,
            MagicDragonInfoShowWindow,
            SociatyUpStageWindow,//军团升级
            MagicDragonHoleRankView,
            ChallengeMagicDragonHoleView,
            MagicDragonShopView,
            MagicDragonTierInfoView,
            MagicDragonHoleAwardView,
            SociatyTeamCreatWindow,
            SociatySendFight, //军团组队请求
            TeamCreatWindow,
            TeamRoomWindow,
            TeamHallWindow,
            HeroWindowSkill,
            SociatyActivityWindow,//军团活动列表
            DarkSoulAttackWindow,
            SociatyActivityDescriptionWindow,//军团活动说明界面
            SoldierComparisonWindow,//兵种对比界面（查看自己和别人的兵种差别）
            SoldierSuccessShowWindow,//购买兵种
            HeroUpStageSuccessShowWindow,//升阶
            ModifSociatyColorWindow,//修改军团旗帜颜色
            HeroUpLevelWindow,

            //玩家神器系统
            HeroPalaceWindow,
            HeroPalaceInfoWindow,
            HeroPalaceGroupWindow,
            HeroPalaceGroupChangeNameWindow,
            HeroPalaceUpLevelWindow,
            //玩家神器系统 结束

            //魔龙计划:啊啊，程序写倒了，其实是魔龙晶石...
            MagicDragonCrystalWindow,

            // 战报分享回放
            ReadMailForTeamReportWindow,
            /// <summary>
            /// Chat settings page.
            /// </summary>
            ChatSettingWindow,//聊天设置页面.

            TeamInfoWindow,

            //阿瓦隆界面查看
            AvalongLookWindow,
            //阿瓦隆说明界面
            AvalongExplanWindow,
            //骑士荣耀界面
            KnightGloryWindow,
            // 骑士荣耀界面 任务列表界面 大部分数据同上 不需要同一个界面
            KnightGloryTaskWindow,
			  //战情查看
            WarInfoWindow,
            //联盟领资源界面
            SociatyCityAwardWindow,
            //平台信息
            PlatfromInfoWindow,
            //账号管理界面
            AccountManagementWindow,
            //城池升级界面
            MapBuildingUpgradeView,
            //聊天窗口
            ChatWindow,
            //抽卡卡池
            LotteryAwardPoolPreviewView,
            //新手引导窗口
            TriggerGuideWindow,
            /// <summary>
            /// The last three members are the guide windows and take the highest values in the
            /// enum.
            /// </summary>
            TriggerGuideTalkWindow,
            GuideAsideWindow,
        }
        #endregion
    }
}
