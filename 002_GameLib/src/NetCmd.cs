/*
 * Collects the game's command strings as compile-time constants in one static class, with nothing
 * to create, store or call in order. The values take two shapes: slash-separated paths, all under
 * /game/ except two under /game_center/, and bare lowercase labels with no slash, the shape the
 * inline notes tag as broadcasts or listeners. Because every member is const, C# copies each value
 * into any assembly that references it when that assembly is built, so editing a value here
 * reaches no caller that is not rebuilt. Some names share an identical value, so a comparison by
 * value cannot tell those names apart.
 */
using UnityEngine;


namespace GameLib {
	/// <summary>
	/// Being static, the class cannot be instantiated or inherited, and members are read as
	/// NetCmd.NAME. A const string can serve as a switch case label, but two case labels whose
	/// constants are equal will not compile, which matters for the names below that share a value.
	/// </summary>
	public static class NetCmd {
		
		/// <summary>
		/// Most paths have a module segment and then an action segment after /game/, but these
		/// three have only an action segment, as do look_march, look_event, look_info,
		/// get_look_time and chat further down.
		/// </summary>
		public const string LOGIN  = "/game/user_login";
		public const string CREATE_ROLE = "/game/create_role";
		public const string TUOGUAN = "/game/trust";

		//获取城池称号
		public const string GET_GOOD_NAME = "/game/role/get_good_name";
		//获取城池影响值
		public const string GET_CASTLE_POINT = "/game/role/get_castle_point";
		 //获取增加建筑的内城等级， 战力，资源列表
		public const string TEST_COMMON_AWARD_FORMAT = "/game/building_port/up";
		/// <summary>
		/// These three reads differ only in their last segment under /game/role/. The role module
		/// also carries names, country, style, VIP display, level awards, castle points, the
		/// all-power refresh and the token read, so search by that prefix to find every role path.
		/// </summary>
		public const string USER_INFO_GETINFO = "/game/role/get_user";
		public const string USER_GET_EXTRA_INFO = "/game/role/get_extra_user";
		public const string USER_GET_AFTER_EXTRA_INFO = "/game/role/get_data";
		//角色升级奖励
		public const string GET_USER_LV_UP = "/game/role/get_level_award";
		/// <summary>
		/// The value box_award is separate from get_level_award just above, and from the star_award
		/// paths under duplicate_port and achieve, although the wording is alike.
		/// </summary>
		public const string GET_AWARD_BY_USERLV = "/game/role/box_award";
		//角色改名
		public const string ROLE_UPDATE_NAME = "/game/role/update_name";
		/// <summary>
		/// This is a role-level path. The corps has its own change_country under /game/corps/
		/// (SOCIATY_CHANGE_COUNTRY), so the two are not interchangeable.
		/// </summary>
		public const string ROLE_UPDATE_COUNTRY = "/game/role/update_country";
		
		//换肤相关
		public const string ROLE_UPDATE_STYLE = "/game/role/update_style";
		/// <summary>
		/// Verb order varies within this group: update_style and get_style begin with the verb,
		/// while style_unlock ends with it. Take values from these constants rather than building
		/// them by pattern. Skins use a separate /game/skin_port/ family near the end of the class.
		/// </summary>
		public const string ROLE_GET_STYLE = "/game/role/get_style";
		public const string ROLE_UNLOCK_STYLE = "/game/role/style_unlock";

		//通过角色获取详细信息：
		public const string GET_USER_INFO_BY_NAME = "/game/role/get_role_by_name";
		/// <summary>
		/// Lookup by name and lookup by id are two separate paths. The corps module has its own
		/// search_by_name and ally_search_by_name, which do not overlap with these role lookups.
		/// </summary>
		public const string GET_USER_INFO_BY_ID = "/game/role/get_role_by_id";

		//将领图鉴
		public const string GET_HERO_INFO_BY_ID = "/game/card_port/get_card_detail";
		//return data : level[int 等级],name[string 名字], quality[int 品质],star[int 星级],hp[int 当前兵力],skill[int 技能],avatar[int 将领形象]
		// attack[int 攻击],defence[int 防御],speed[int 速度],damage[int 破坏]
		//attack+defence+speed+damage = (hp*食物系数 + (hp-加血兵种兵力)*加血兵种系数)战力系数
		public const string GET_DRAGON_INFO_BY_ID = "/game/dragon_port/get_dragon_detail";


		//角色登录时戏服务器的主动推送配置
		public const string SEND_ROMOTE_PUSH_SETTING = "/game/drama/setting";
		//剧情数据
		public const string SEND_MYSELF_DATA = "/game/drama/set_data";
		
		/// <summary>
		/// Unlike its upper-case neighbours this name is in Pascal case, but its value has the same
		/// /game/role/ form. Renaming it means updating every reference, because the identifier,
		/// not the string, is what callers bind to.
		/// </summary>
		public const string ChangeShowVIP = "/game/role/update_vip_show";
		
		
		//角色名片《=+*将领收集数
		public const string HERO_COLLECT_GET_NUM = "card_record_num";

			     
		/// <summary>
		/// From here through the horn entry the values are bare labels, not paths. The label cash
		/// has no tie by value to the /game/cash/ paths in the recharge section, so a match on one
		/// never covers the other.
		/// </summary>
		public const string USER_RECHARGE = "cash";
		public const string USER_FIRST_RECHARGE_STATE_UPDATE = "first_cash_state";
		
		
		/// <summary>
		/// The label new_castle_point resembles /game/role/get_castle_point only in wording. The
		/// strings differ, so comparing one against the other never matches.
		/// </summary>
		public const string CleanNoOnline = "new_castle_point";
		
		//系统消息
		public const string SYSTEN_NOTICE = "system_notice";
		//新的系统消息
		public const string NEW_SYSTEN_NOTICE = "new_system_notice";
		//喇叭
		public const string BROADCAST_LISTEN = "broadcast";
		/// <summary>
		/// The label buy_tmp_queue is unrelated by value to the building queue paths such as
		/// queue_cancel and reduce_queue_time below.
		/// </summary>
		public const string TEMP_QUEUE_ADD_LISTEN = "buy_tmp_queue";
		/// <summary>
		/// The bare horn label differs from the path that sends a horn, HORN_SEND_INFO
		/// (/game/horn_port/send_horn), so each direction of this feature uses its own string.
		/// </summary>
		public const string HORN_INFO_LISTEN = "horn";
		
		
		
		//角色建筑：升级，建造，降级，拆除，资源收集，科技升级，政务与部署

		public const string BUILDING_UPGRADE            = "/game/building_port/up"; //建造(建筑升级);
		/// <summary>
		/// Each finish path pairs with its start path through an _over suffix: up/up_over,
		/// down/down_over, study/study_over, city_weapon_make/city_weapon_over and
		/// barracks/barracks_over. BUILDING_UPGRADE, just above, holds the same
		/// /game/building_port/up string as TEST_COMMON_AWARD_FORMAT near the top, so a match by
		/// value hits both names.
		/// </summary>
		public const string BUILDING_UPGRADE_FINISH     = "/game/building_port/up_over"; //建造(建筑升级)完成
		public const string BUILDING_DISMANTLE			= "/game/building_port/down"; //拆除（拆除建筑物)
		public const string BUILDING_DISMANTLE_FINISH	= "/game/building_port/down_over"; //拆除（拆除建筑物)完成
		/// <summary>
		/// Cancelling a dismantle has its own path, down_cancel. This is not the general
		/// queue_cancel held by BUILDING_QUEUE_CANCLE below.
		/// </summary>
		public const string BUIDLING_DISMANTLE_CANCLE =  "/game/building_port/down_cancel" ; 	//取消拆除
		/// <summary>
		/// The value gain belongs to the building module. Map resource collection uses its own
		/// point_port paths, such as get_resource_collect.
		/// </summary>
		public const string BUILDING_RESOURCE_GAIN      = "/game/building_port/gain";     //建筑表面收集 ;

		/// <summary>
		/// Research goes through building_port. Corps research is a different path,
		/// /game/corps/up_grade_corps_science, with its own bare label corps_science_up.
		/// </summary>
		public const string BUILDING_TECHNOLOGY_DEVELOPMENT    = "/game/building_port/study" ;//进行科技研发
		public const string BUILDING_TECHNOLOGY_FINISH         = "/game/building_port/study_over"; //进行科技研发完成

		public const string BUILDING_POLITICAL				  = "/game/building_port/political"; //政务
		/// <summary>
		/// A single queue_cancel action covers the queue in general, while dismantling and defence
		/// production each also have a cancel path of their own.
		/// </summary>
		public const string BUILDING_QUEUE_CANCLE			  = "/game/building_port/queue_cancel" ; //取消队列

		/// <summary>
		/// Speed-ups are split by module: reduce_queue_time here, speed_up under fight and under
		/// offline_task, and reduce_cd under map_build_port. Choose the constant for the module
		/// that owns the timer.
		/// </summary>
		public const string REDUCE_QUEUE_TIME 				= "/game/building_port/reduce_queue_time"; //减少内政队列时间

		/// <summary>
		/// The action segment dispatch also appears under /game/garrison_port/ in
		/// GARRISON_DISPATCH. Only the module segment tells the two apart, so compare the whole
		/// string.
		/// </summary>
		public const string BUILDING_LINK_ROLE					= "/game/castle_port/dispatch"; //部队及管城部署
		
		
		//防御设施
		public const string BUILDING_DEFENCE_MAKE 			= "/game/building_port/city_weapon_make"; //防御设施生产
		/// <summary>
		/// Together with city_weapon_make above and the cancel path below, this forms a start,
		/// finish and cancel trio under building_port.
		/// </summary>
		public const string BUILDING_DEFENCE_MAKE_OVER		    = "/game/building_port/city_weapon_over"; //防御设施生产完成
		/// <summary>
		/// The last segment of this value is city_weapon_cancle, not the down_cancel form used for
		/// dismantling. Keep the value exactly as written when comparing it.
		/// </summary>
		public const string BUILDING_DEFENCE_CANCLE_MAKE		= "/game/building_port/city_weapon_cancle"; //防御设施取消生产
		
		/// <summary>
		/// This is a bare label, unlike the three city_weapon_ paths just above, which share its
		/// prefix but are paths.
		/// </summary>
		public const string CITY_WEAPON_UPDATE			= "city_weapon_update" ; //防御系统攻守的数值返回
	    

		//角色士兵：征兵，直升级，炼制解锁，兵种升级，兵种炼制， 兵种保存

		//兵营
		public const string BARRACK_RECRUIT   					= "/game/building_port/barracks";//士兵征召
		/// <summary>
		/// The finish path here is barracks_over, while the one below adds a get_ prefix,
		/// get_barracks_over. The two values differ only by that prefix.
		/// </summary>
		public const string BARRACK_RECRUIT_OVER     			= "/game/building_port/barracks_over";//士兵征召完成
		public const string BARRACK_RECRUIT_GETOVER				= "/game/building_port/get_barracks_over";//获取士兵征召完成

		//战争大厅
		public const string WARHALL_RECIEVE_SOLDER				= "/game/building_port/war_hill_receive";//接受玩家的士兵
		/// <summary>
		/// All three names start with WARHALL_RECIEVE, but each value is a distinct bare label.
		/// Only war_hill_receive, just above, is a path.
		/// </summary>
		public const string WARHALL_RECIEVE_SOLDERBACK_NUM		= "send_transport_num" ;	//msg_.Add("label", "send_transport_num"); 派出去的部队数量
		public const string WARHALL_RECIEVE_TRANSPORT_NUM		= "map_transport_num";//msg_.Add("label", "map_transport_num"); 收到的部队数量
		public const string WARHALL_RECIEVE_WARHALL_NUM			= "map_war_hill_num";//msg_.Add("label", "map_war_hill_num"); 联盟城池中的部队数	

		//暗魂入侵
		public const string CMD_CallDarkSoulArmy 			= "/game/corps/start_dark_army";//玩家开启大厅
		/// <summary>
		/// The rank read sits under /game/corps/ with the start path above and the run-away path
		/// below.
		/// </summary>
		public const string CMD_GetDarkSoulRankData		    = "/game/corps/get_dark_army_rank";//打开玩家根据Rank或者自己当前rank的前5名
		/// <summary>
		/// The dark-army start, rank and end actions all live under /game/corps/. The info read for
		/// the same feature is SOCIATY_ACTIVITY_DARKSOULATTACK further down, with the value
		/// get_dark_info.
		/// </summary>
		public const string CMD_NotifyDarkSoulArmyRunAway	= "/game/corps/over_dark_army";//暗魂跑掉
		
		
		
		//角色副本：升级，科技研发

		public const string GET_DUPLICATE_INFO              = "/game/duplicate_port/get_duplicate_info";                                                           //获取副本信息
        public const string GET_DUPLICATE_TYPE_INFO         = "/game/duplicate_port/get_duplicate_type_info";                                                     //获取一个类型所有副本的数量信息
        public const string GET_STAR_AWARD                  = "/game/duplicate_port/get_star_award";                                                               //获取一星，二星，三星奖励的领取状态
        public const string GET_DUPLICATE_AWARD_BOX         = "/game/duplicate_port/get_duplicate_award_box";                                                     //获取角色通关副本宝箱的领取状态
        public const string PVE_FIGHT                       = "/game/duplicate_port/fight";                                                                        //PVE战斗
		/// <summary>
		/// This fight path belongs to /game/corps/, not duplicate_port, and its last segment is
		/// dupicate_fight. Match it verbatim, because it is not PVE_FIGHT's
		/// /game/duplicate_port/fight.
		/// </summary>
		public const string SOCIATY_FIGHT					= "/game/corps/dupicate_fight";															//联盟战斗
        public const string RESET_NUM                       = "/game/duplicate_port/reset_num";                                                                     //重置次数
        /// <summary>
        /// This path is the plain form of GET_STAR_AWARD's get_star_award, and the two differ only
        /// by the get_ prefix. The same pairing links get_duplicate_award_box with
        /// duplicate_award_box.
        /// </summary>
        public const string STAR_AWARD                      = "/game/duplicate_port/star_award"; //一星二星三星奖励
        public const string SWEEP                           = "/game/duplicate_port/sweep";  //扫话副本
        /// <summary>
        /// The name differs from GET_DUPLICATE_AWARD_BOX only by the transposed letters AWRAD. The
        /// values also differ, since this one lacks get_, so check which name a call site uses.
        /// </summary>
        public const string GET_DUPLICATE_AWRAD_BOX         = "/game/duplicate_port/duplicate_award_box";  //获取副本宝箱奖励
		
		//获取战斗结果数据（包括双方的战力对比)
		public const string GET_DUMMY_BATTLE_INFO	= "/game/drama/get_fight_info";

		//背包+物品
		public const string GET_ONE_BAG_INFO		= "/game/storage/get_storage";
		/// <summary>
		/// The value /game/storage/get reads all storage, while GET_ONE_BAG_INFO uses get_storage.
		/// Both sit in the same module and differ only in the action segment.
		/// </summary>
		public const string GET_ALL_BAG_INFO		= "/game/storage/get";
		public const string USE_BAG_PROP			= "/game/storage/use";
		public const string SELL_BAG_PROP			= "/game/storage/sell";
		/// <summary>
		/// This is a bare label with no path counterpart among the storage entries.
		/// </summary>
		public const string UPDATA_BAG				= "add_storage";

		//礼坛
		public const string WORSHIP_EXECUTE			= "/game/fete/execute";
		/// <summary>
		/// The worship entries use the fete module, with execute and get_info actions. The lottery
		/// entries further down use the same action pair under lucky_draw.
		/// </summary>
		public const string WORSHIP_GET_INFO		= "/game/fete/get_info";

		//装备
		public const string PUT_EQUIPMENT                      = "/game/equipment/put_equipment";  //装备装备
		public const string OFF_EQUIPMENT                      = "/game/equipment/off_equipment"; //卸下装备
		public const string EXCHANGE_EQUIPMENT                 = "/game/equipment/exchange_equipment";  //装备替换

		/// <summary>
		/// The strengthen paths share the stem streng: up_streng here and auto_streng below.
		/// Neither spells out strengthen, so a text search for that word will miss them.
		/// </summary>
		public const string EQUIP_STRENGTH                     = "/game/equipment/up_streng";  // 装备强化

		public const string RESOLVE_EQUIP                      = "/game/equipment/resolve_equip";  ///分解装备

		public const string AUTO_EQUIP_STRENG                  = "/game/equipment/auto_streng";    //自动强化
		
		//攻城战相关
		public const string  town_owner_info				=	"town_owner_info"; //城主发生改变 广播协议	value
		/// <summary>
		/// The value is town_onwer_change, so it is distinct from town_owner_info above and from
		/// MAPCITY_OWNER_CHANGE's town_owner. These are three separate owner labels.
		/// </summary>
		public const string town_onwer_change					= "town_onwer_change"; //改变城主状态广播消息
		
		
		//联盟
		//获取联盟基本消息
		public const string SOCIATY_GET_BASE				= "/game/corps/get_base";
		//获取联盟详细信息
		public const string SOCIATY_GET_OTHER				= "/game/corps/get_other";
		//联盟推荐列表
		public const string SOCIATY_GET_RECOMMENDS			= "/game/corps/get_recommends";
		
		//请求联盟
		public const string SOCIATY_ASK_SOCIATYHELP			= "/game/corps/request_help";
		//获取联盟帮助信息
		public const string SOCIATY_GET_SOCIATYHELP_INFO	= "/game/corps/get_help";
		//联盟帮助
		public const string SOCIATY_SET_SOCIATYHELP			= "/game/corps/help_other";
		//获取联盟邀请
		public const string SOCIATY_GET_INVITATION			= "/game/corps/get_role_invite_list";
		
		//获取加盟条件
		public const string SOCIATY_GET_CONDITION	=	"/game/corps/get_condition";
		//设置加盟条件
		public const string SOCIATY_SET_CONDITION	=	"/game/corps/set_condition";
		//应答邀请协议
		public const string SOCIATY_CHECK_INVITE		= "/game/corps/check_invite";
		//申请加入联盟
		public const string SOCIATY_APPLY			= "/game/corps/request";
		//撤销联盟邀请
		public const string SOCIATY_CANCEL_APPLY		= "/game/corps/cancel_request";
		
		//查询联盟或者角色的信息
		public const string SOCIATY_SEARCH			= "/game/corps/search_by_name";
		
		//创建联盟
		public const string SOCIATY_CREATE			= "/game/corps/create";
		
		//修改军团旗帜
		public const string SOCIATY_CHANGE_FLAG		= "/game/corps/change_banner";
		
		//修改联盟势力
		public const string SOCIATY_CHANGE_COUNTRY	= "/game/corps/change_country";
		
		//联盟城市信息
		public const string SOCIATY_CITY_INFO			= "/game/town_port/get_town_storage_info";
		//退出联盟
		public const string SOCIATY_QUIT				= "/game/corps/quit";
		//联盟成员
		public const string SOCIATY_GET_MEMBER		= "/game/corps/get_corps_member";
		//联盟请求加入列表
		public const string SOCIATY_GET_APPLY       =   "/game/corps/get_corps_requests";
		
		//回复联盟请求
		public const string SOCIATY_CHECK_APPLY		=	"/game/corps/check_request";
		
		//转让盟主
		public const string SOCIATY_TRAN_POSITION   =   "/game/corps/trans_position";
		
		//设定职位名称
		public const string SOCIATY_SET_POSITION	=			"/game/corps/set_position";
		
		//踢出联盟
		public const string SOCIATY_KICK_OUT		=			"/game/corps/kickout";
		
		//推荐邀请名称
		public const string SOCIATY_GET_RECOMENED_INVITATION =				"/game/corps/get_invite_role_list";
		
		//设定联盟权限
		public const string SOCIATY_SETPOWER		=			"set_power";
		
		//邀请加入联盟
		public const string SOCIATY_INVITE			=				"/game/corps/invite";
		
		//获取联盟日志

		public const string SOCIATY_LOG				=			"/game/corps/get_corps_log";
		
		//设定联盟宣言
		public const string SOCIATY_SET_NOTICE		=			"/game/corps/set_notice";
		
		//更换盟主
		public const string SOCIATY_REPLACE_PRESIDENT		=			"/game/corps/replace_owner";
		//联盟贡献
		public const string SOCIATY_CONTRIBUTION	=				"/game/corps/donate";
		/// <summary>
		/// This begins a gift flow, get_corps_gift_info, corps_gift and get_corps_donate_award,
		/// that is separate from the plain donate path of SOCIATY_CONTRIBUTION just above.
		/// </summary>
		public const string SOCIATY_GET_DONATE_INFO = "/game/corps/get_corps_gift_info";
		public const string SOCIATY_DONATE = "/game/corps/corps_gift";
		public const string GET_SOCIATY_DONATE_LIMIT = "/game/corps/get_corps_donate_award";
		//获取联盟城池列表 
		public const string SOCIATY_GET_CITY     = "/game/corps/get_corps_town";
		//联盟丢弃城池
		public const string SOCIATY_ABANDON_CITY     = "/game/corps/abandon_town";
		//联盟新人拿取城池
		public const string SOCIATY_FIRST_JOIN_AWARD_GET     = "/game/corps/award_first_enter_corps";
		/// <summary>
		/// Town state for the corps is read under /game/point_port/, not /game/corps/, unlike most
		/// corps entries around it.
		/// </summary>
		public const string GET_SOCIATY_CITY_STATE = "/game/point_port/get_town_state";
		public const string GET_SOCIATY_CONTRIBUTE_AWARD = "/game/corps/position_award";
		public const string GET_SOCIATY_MEMBER_INFO = "/game/corps/get_corps_show";
		//取消丢弃城池
		public const string CANCEL_ABANDON_TOWN = "/game/corps/cancel_abandon_town";
		/// <summary>
		/// Three names are easy to confuse here. CHANGE_SOCIATY_NAME holds /game/corps/change_name.
		/// SOCIATY_CHANGE_NAME, with the words swapped, holds /game/corps/change_group_name.
		/// SOCIATY_NAME_CHANGE holds the bare corps_change_name.
		/// </summary>
		public const string CHANGE_SOCIATY_NAME = "/game/corps/change_name";
		public const string SET_SOCIATY_CITYER = "/game/corps/set_town_owner";
		/// <summary>
		/// The removal counterpart of set_town_owner is backout_town_owner, not a cancel_ or
		/// remove_ form.
		/// </summary>
		public const string CANCLE_SOCIATY_CITYER = "/game/corps/backout_town_owner";
		/// <summary>
		/// The value is corps_declare_war and has no cancel segment. Go by the string, not the
		/// CANCLE prefix in the name.
		/// </summary>
		public const string CANCLE_SOCIATY_DECLARE = "/game/corps/corps_declare_war";
		/// <summary>
		/// Three strings relate to corps power: this path /game/corps/set_power, the bare set_power
		/// held by SOCIATY_SETPOWER, and the bare corps_set_power further down. Only this one is a
		/// path.
		/// </summary>
		public const string CANCLE_SOCIATY_SETPOWER = "/game/corps/set_power";
		/// <summary>
		/// The value set_position_name differs from SOCIATY_SET_POSITION's set_position by the
		/// _name suffix. The bare label corps_set_position_name mirrors it.
		/// </summary>
		public const string CANCLE_SOCIATY_CHANGEPOSNAME = "/game/corps/set_position_name";
		
		public const string SOCIATY_TECHUPLEVLE = "/game/corps/up_grade_corps_science";
		
		//军团部队
		public const string SOCIATY_CREAT_GROUP = "/game/corps/create_group";
		/// <summary>
		/// Most group actions here end in group, as in create_group, change_group_name,
		/// add_group_member, kick_group_member and dismiss_group. The exceptions are
		/// appoint_commander and on_group_statue.
		/// </summary>
		public const string SOCIATY_CHANGE_NAME = "/game/corps/change_group_name";
		public const string SOCIATY_APPOINT_COMMANDER = "/game/corps/appoint_commander";
		public const string SOCIATY_ADD_MEMBER = "/game/corps/add_group_member";
		/// <summary>
		/// The value on_group_statue is paired by wording with the bare label group_statue, held by
		/// group_changeTotem further down.
		/// </summary>
		public const string SOCIATY_ADD_TETOM = "/game/corps/on_group_statue";
		public const string SOCIATY_KICK_MEMBER = "/game/corps/kick_group_member";
		public const string SOCIATY_DISMISS_ARMY = "/game/corps/dismiss_group";
	
		//阵型 气场进阶
		public const string SOCIATY_START_UP_STAGE = "/game/corps/start_up_grade";
		/// <summary>
		/// The grade flow has two paths, start_up_grade and set_grade, and three bare labels below
		/// that repeat the wording of both paths with a send_corps_ prefix.
		/// </summary>
		public const string SOCIATY_DOWN_STAGE = "/game/corps/set_grade";
		//send_corps_grade_time  send_corps_set_grade   send_corps_start_grade_up
		public const string SEND_CORPS_GRADE_TIME = "send_corps_grade_time";
		public const string SEND_CORPS_SET_GRADE = "send_corps_set_grade";
		public const string SEND_CORPS_START_GRADE_UP = "send_corps_start_grade_up";
		
		//获取联盟名片信息
		public const string SEND_CORPS_INFO = "/game/corps/get_group_info";

		//新地图添加的领取地块的经验和建造的信息，

		public const string GET_TOWN_AWARD = "/game/corps/get_town_award";
		
		/// <summary>
		/// The value set_town_star belongs to the corps module, not point_port or town_port, even
		/// though it acts on a town.
		/// </summary>
		public const string SET_TOWN_STAR = "/game/corps/set_town_star";
		
		public const string GET_TOWN_INFO = "/game/corps/format_town_award";

		/// <summary>
		/// The same up_exp action appears under /game/dragon_port/ as MAGICDRAGON_UP_LEVEL. Only
		/// the module segment separates the two.
		/// </summary>
		public const string UP_EXP 								="/game/card_port/up_exp"; //将领经验提升

		public const string RISE_STAGE_CELL                     = "/game/card_port/active_quality_grid";   //激活小格子
		
		/// <summary>
		/// Quality and star each have an active_ path and an up_ path under /game/card_port/.
		/// MAGICDRAGON_UP_STAR reuses the up_star action under dragon_port.
		/// </summary>
		public const string RISE_UP_STAGE_CELL 					= "/game/card_port/up_quality";             //将领升阶

		public const string RISE_STAR_CELL                      = "/game/card_port/active_star";            //将领激活星格

		public const string RISE_STAR                           = "/game/card_port/up_star";                 //将领进星

		/// <summary>
		/// This path belongs to exchange_port, not card_port, although it sits among the card
		/// entries.
		/// </summary>
		public const string HERO_SUM 							="/game/exchange_port/exchange";			//技能召唤技能

		/// <summary>
		/// Hero skills use up_skill, while dragon skills use the reversed skill_up.
		/// </summary>
		public const string HERO_SKILLUP 						="/game/card_port/up_skill";				//将领技能提升

		public const string SHOP_GET                          = "/game/shop/get";                //主角商店

		public const string SHOP_BUY                          = "/game/shop/buy";                //主角购买

		public const string SHOP_REFRESH                      = "/game/shop/refresh";             //主角刷新

		public const string SHOP_BUYUSE                       = "/game/shop/buy_use";              //主角购买当前使用	

		/// <summary>
		/// This is a bare label. Unlike the four shop paths above, it has no /game/shop/ form.
		/// </summary>
		public const string SHOP_CHANGE                       = "shop_hot_dis_change"; //打折活动改变

		//军衔
		public const string OFFICIAL_GET_FIRST_AWARD                = "/game/official/get_first_award";//玩家升到某一军衔领取一次性奖励
		/// <summary>
		/// The plain get_award and the get_first_award above differ only by first_, and both belong
		/// to /game/official/.
		/// </summary>
		public const string OFFICIAL_GET_AWARD                      = "/game/official/get_award";   //领取军衔的战功

		public const string OFFICIAL_FEATS_CHANGE_LISTEN            = "feats_change";   /////玩家战功改变updateFeat(0)
		public const string OFFICIAL_CHANGE_LISTEN                  = "official_change";   ////玩家军衔改变 name

		//自动补充士兵协议
		public const string GARRAY_AUTOSUPPLY		               =	"/game/garray_port/set_auto_add_soldier";

		//布阵调整
		public const string GET_GARRAY      				      = "/game/garray_port/get_garray_by_gid";//获取阵型，阵位
		public const string EXCHANGE_GARRAY_POS 			      = "/game/garray_port/exchange_garray_pos";//两个阵位交换
		public const string CHANGE_CARD     				      = "/game/garray_port/change_card";//更换将领
		public const string SET_SOLDIER     				      = "/game/garray_port/set_soldiers";
		public const string SET_SOLDIER_ONE_KEY 			      = "/game/garray_port/set_soldiers_one_key";//设置兵种
		/// <summary>
		/// The value ends in set_skill36. Take it from this constant as written, because it follows
		/// no other garray_port naming.
		/// </summary>
		public const string SET_SKILL_36     				      = "/game/garray_port/set_skill36";//自动更换兵种



		/// <summary>
		/// This is a bare label. The path just below lives under /game/role/, not garray_port, even
		/// though it sits in the formation group.
		/// </summary>
		public const string LISTEN_GARRAY_STATUS                   = "garray_status";
		public const string REFRESH_FORMATION_ALL_FIGHT		       = "/game/role/refresh_all_power";
		public const string GET_OTHER_GARRAY                       = "/game/garray_port/get_other_garray";

		//驻防
		public const string GARRISON_GET_GARRISON			    = "/game/garrison_port/get_garrison";		 //进入城池详情
		public const string GARRISON_UP_TEAM 				   = "/game/garrison_port/up_garray";//驻守布阵
		/// <summary>
		/// The down path mirrors up_garray above, and both belong to /game/garrison_port/.
		/// </summary>
		public const string GARRISON_DOWN_TEAM 				   = "/game/garrison_port/down_garray";//驻守布阵
		public const string GARRISON_REPATRIATE				   = "/game/garrison_port/repatriate";
		public const string GARRISON_ADD_FRIEND_GARRAY		   = "garrison_add_friend_garray";	//驻守布阵
		public const string GARRISON_REMOVE_FREIND_GARRAY	   = "garrison_remove_friend_garray";//撤除驻守布阵
		public const string GARRISON_DOWN_ARRAY				   = "garrison_down_garray";//撤除驻守布阵
		/// <summary>
		/// The bare label garray_auto_add_soldiers differs from the path GARRAY_AUTOSUPPLY,
		/// set_auto_add_soldier, by prefix and by plural. They do not match as strings.
		/// </summary>
		public const string GARRISON_AUTO_ADD_SOLDIERS			= "garray_auto_add_soldiers";
		public const string GARRISON_CHANGE					   = "garray_change";
		/// <summary>
		/// This is the only path in the block after the five bare labels above it.
		/// </summary>
		public const string GARRISON_CHANGE_POS				   = "/game/garrison_port/change_pos";

		//地图
		public const string GET_MAP_ALLFIGHTING_CITY           = "/game/point_port/get_fight_town";                        //获取全部正在交战的玩家哦
		public const string GET_MAP_AREAINFO_WITH_POINT        = "/game/point_port/point_around";                  //view (point 0,0 查看0，0 周围33格）
		public const string GET_MAP_AREAINFO_WITH_MOVELINE     = "/game/point_port/point_move";                        //viewmove欣赏走动路线

		public const string GET_MAP_AREAINFO_EXTRA		       = "/game/point_port/get_map_radar";  //获取额外地块
			
		public const string LEAVE_MAP                          = "/game/point_port/leave";                                //离开地图io型或者退出游戏的时候发送
		/// <summary>
		/// Castle moves go through /game/scene/, not point_port. The bare label random_move_castle
		/// further down shares only the move_castle wording.
		/// </summary>
		public const string MAP_MOVE_CITY                     ="/game/scene/move_castle" ;
		
		
		/// <summary>
		/// This is a bare label, while its neighbours above and below are point_port paths.
		/// </summary>
		public const string LISTEN_MAP_CHANGE					= "mapinfo_change";//收到广播消息后 游戏客户端刷新地图信息
		
		
		
		public const string GET_MAP_RES_COLLECT				= "/game/point_port/get_resource_collect";//获取侦察的资源采集点信息	
		public const string MAP_RES_GET_INFO					= "/game/point_port/get_resource_info";//侦察资源信息
		public const string MAP_GET_POINT_TO_ROLE_INFO		= "/game/point_port/get_point_role_info";//查看某块地块上的玩家信息
		
		/// <summary>
		/// The action segment assault_info also appears as the bare label
		/// LISTEN_MAPDATA_OTHER_CHANGE. The path and the label are different strings.
		/// </summary>
		public const string CITY_WARNING_GET_PLAERINFO		= "/game/fight/assault_info";//城市被侦测 显示战力，兵力
		public const string FIRST_FIGHT_MONSTER				= "/game/point_port/first_fight_monster" ; //领取首杀奖励
		
		//world城市改变广播信息
		public const string CITY_BE_PLUNDER					= "plunder"  ;
		/// <summary>
		/// The bare label award overlaps by wording with many path actions, but as a full string it
		/// equals none of them.
		/// </summary>
		public const string CITY_GET_AWARD					=	"award" ;  //updateMap2Point 广播消息更新 只有打到资源采集点的时候会更新这个
		
		//gm提示关键字
		public const string GM_KEY				            =	"func_not_open"; //gm不开启
		
		//城市繁荣度信息
		public const string GET_CITY_FLOURISH					= "/game/point_port/flourish_info";//用红色地块来展示城市繁荣度
		/// <summary>
		/// This is a bare label. MAP_MOVE_CITY above is the path with a similar wording.
		/// </summary>
		public const string LISTEN_MINECITY_POINT_CHANGE		= "random_move_castle" ; //我方城市被打手 城池会迁移 这样地图上就需要更新城池
		public const string LISTEN_MINECITY_POINT_ARMYNUM_CHANGE= "town_occ_change_num";//收到服务器繁荣度更新消息 然后更新界面
		
		
		//回城
		public const string MAP_REVENGE				=	"/game/report/revenge";	
		//收藏
		public const string GET_FAVORITE_INFO		= "/game/point_port/get_collect_point";//获取收藏信息
		/// <summary>
		/// The collect_point family covers get, set, delete and change_collect_name. The rename
		/// does not follow the verb_collect_point order of the other three.
		/// </summary>
		public const string SET_FAVORITE_INFO		= "/game/point_port/set_collect_point"; //收藏坐标
		public const string DEL_FAVORITE_INFO		=	"/game/point_port/delete_collect_point";//sc
		public const string RESET_FAVORITE_NAME		=	"/game/point_port/change_collect_name";//cs 修改收藏的名称
		
		
		//行军相关
		public const string ARMY_TO_MONSTER_RES	=	"/game/fight/marching"; //攻击资源点，野怪
		/// <summary>
		/// Player marches use marching_role, while monster and resource marches use plain marching.
		/// Town and team marches have their own variants, marching_town and concentrate/marching.
		/// </summary>
		public const string ARMY_TO_PLAYER        =  "/game/fight/marching_role";
		public const string ARMY_RECAll			= "/game/fight/recall"; //召回部队
		public const string ARMY_SPEED_UP         = "/game/fight/speed_up";//加快部队行进速度
		/// <summary>
		/// Arrival is a path in the fight module. The bare map_state label further down is a
		/// separate string.
		/// </summary>
		public const string ARMY_ARRIVE			= "/game/fight/arrive";//s->c 通知部队到达
		public const string LOOKBRID_ARRIVE		= "/game/report/spy_arrive"; //通知部队到达
		/// <summary>
		/// The path goback and the bare label map_goback below differ by the map_ prefix, so they
		/// never compare equal.
		/// </summary>
		public const string ARMY_GOBACK			= "/game/fight/goback";	//通知部队返回信息

		//收到通知
		public const string LISTEN_MAP_ARMY_STATE			= "map_state";//部队到达目的地
		/// <summary>
		/// This bare label equals the last segment of CITY_WARNING_GET_PLAERINFO's path, but not
		/// the full path.
		/// </summary>
		public const string LISTEN_MAPDATA_OTHER_CHANGE		= "assault_info";//地图上一些改变的信息，需要重新获取消息
		public const string LISTEN_MAP_ARMY_FIGHT_RESULT		= "map_result";//部队返回战斗结果信息 轮流个攻击 对方一半的血量              
		public const string LISTEN_MAP_ARMY_GOBACK			= "map_goback";//返回信息
		
		
		//部署调度
		public const string TRANSPORT_DISPATCH    =   "/game/building_port/war_hill_transport";//部队调度
		public const string GARRISON_DISPATCH     =   "/game/garrison_port/dispatch";//驻守
		public const string GARRISON_RECALL     =   "/game/garrison_port/recall_dispatch";//驻守召回
		/// <summary>
		/// Recall paths are spread across modules: fight/recall, garrison_port/recall_dispatch,
		/// fight/collect_recall, fight/town_recall and fight/occ_recall. Choose the one for the
		/// kind of unit being recalled.
		/// </summary>
		public const string COLLECT_RECALL     =   "/game/fight/collect_recall";//采集点召回
		//侦查
		public const string CITY_SPY    =   "/game/report/spy_report";//侦查
		
		//野怪相关
		public const string GET_MONSTER_POINT =	"/game/point_port/refresh_point_around_monster";//刷新野怪的位置、
		
		//地图城池
		public const string GET_MAPCITY_INFO			 = "/game/point_port/get_town_info";//获取地图城池
		public const string ARMY_TO_MAPCITY				 = "/game/fight/marching_town";//部队行军到城池  兵力，部队编号，目标坐标
		public const string ARMY_IN_FIGHT_OUT 			 = "/game/fight/town_fight";//返回战斗情况
		public const string MAPCITY_FIGHTING_OVER		 = "/game/fight/town_refresh_over" ;//根据广播恢复血量状态
		/// <summary>
		/// This recall targets the town variant, town_recall. It is separate from ARMY_RECAll's
		/// plain recall.
		/// </summary>
		public const string MAPCITY_ARMY_RECALL		 	 = "/game/fight/town_recall";//召回我方部队到自己的城市
		
		//攻城战我方公告
		public const string GET_TOWN_EVENTS				 = "/game/town_port/get_events";//地图上的时间
		/// <summary>
		/// Both town-event paths belong to /game/town_port/.
		/// </summary>
		public const string GET_TOWN_REDPOINT_STATE		 = "/game/town_port/get_event_red";//是否被占领州主，是否存在翻译事件
		
		//攻城战世界广播
		public const string MAPCITY_OWNER_CHANGE	     = "town_owner";//城市占有者改变
		/// <summary>
		/// This is a bare label, and its wording names the corps, not the town.
		/// </summary>
		public const string MAPCITY_STATE_CHANGE	     = "corps_fight";//城市占有者状态改变
		public const string MAPTOWN_EXP_CHANGE		     = "town_exp";//城市当前占领者经验变化
		public const string MAPTOWN_HP_CHANGE		     = "map_town_hp";//城市维修度改变
		
		//活动城操作
		public const string MAPTOWN_DONATE               = "/game/town_port/contribute";//城市捐献经验
		public const string MAPTOWN_UPGRADE			     = "/game/town_port/up_town_level";//城市升级
		/// <summary>
		/// Town donations use town_port, while map building donations below use map_build_port. The
		/// two families do not share paths.
		/// </summary>
		public const string MAPTOWN_DONATE_All_NUM       = "/game/town_port/get_town_donate_num";//获取城池总共捐献经验
		
		//地图探险
		public const string ARMY_TO_CITYEXPLORE	=	"/game/look_march";//部队出征
		public const string CITYEXPLORE_EVENT_HAPPEN=	"/game/look_event";//发展事件
		/// <summary>
		/// These three look_ paths have no module segment, like get_look_time further down.
		/// </summary>
		public const string CITYEXPLORE_CHECK	=	"/game/look_info";//获取miss信息
		
		//地图建筑
		public const string MAP_BUILDING_CREATE = "/game/map_build_port/create";//地图建筑建造
		public const string MAP_BUILDING_DONATE	=	"/game/map_build_port/donate";//地图建筑捐赠
		public const string MAP_BUILDING_LVUP_DONATE	=	"/game/map_build_port/uplevel_donate";//地图建筑捐赠升级
		/// <summary>
		/// The town build upgrade uses uplevel_town_build, while the watchtower upgrade below uses
		/// uplevel_building. Both belong to map_build_port.
		/// </summary>
		public const string MAP_TWONBUILDING_UPGRADE	= 	"/game/map_build_port/uplevel_town_build";//城建操作升级
		
		public const string MAP_BUILDING_DESTROY = "/game/map_build_port/destroy";//地图建筑拆除
		public const string MAP_BUILDING_DESTROY_CANCEL 	= "/game/map_build_port/cancel_destroy";//城建操作取消拆除
		
		public const string MAP_BUILDING_GETINFO = "/game/map_build_port/view";//地图建筑信息查看
		public const string MAP_CHECK_BOWTOWERINFO = "/game/map_build_port/get_map_build_tower";//查询箭塔协议
		/// <summary>
		/// Although it sits among the map building entries, this path belongs to the fight module.
		/// </summary>
		public const string MAP_OCC_RECALL		= "/game/fight/occ_recall";//驻扎召回
		
		public const string MAP_BUILDING_GETLIST = "/game/map_build_port/get_map_build";//地图建筑信息查看
		/// <summary>
		/// This is town_port/get_town_info. GET_MAPCITY_INFO holds point_port/get_town_info, so the
		/// same action segment lives under two modules.
		/// </summary>
		public const string MAP_TOWNBUILDING_INFO = "/game/town_port/get_town_info";//地图城市信息(金矿)
		public const string MAP_BUILDING_REQUIRE_OPERATE = "/game/map_build_port/handle_town_build";//攻城操作界面 查看攻城建筑
		
		public const string MAP_BUILDING_OPERATE_WATCHTOWER = "/game/map_build_port/uplevel_building";//箭塔升级
		
		public const string MAP_BUILDING_OPERATE_CITYDEFENCE = "/game/map_build_port/product_goods";//地图上的装备生产城建信息
		
		/// <summary>
		/// This is the finish path for product_goods above, and follows the same _finish suffix
		/// pattern.
		/// </summary>
		public const string TOWN_CITYDEFENCE_NOTICE_PRODUCTCOMPLETE = "/game/map_build_port/product_goods_finish";//城建操作生产完成通知
		
		public const string Town_BUILDING_OPERATESPEEDUP	= "/game/map_build_port/reduce_cd";//城建箭塔/装备生产加速
		
		public const string MAP_BUILDING_GET_DONATEHISTORT	= "/game/map_build_port/donate_log";//查看地图建筑捐献记录

		public const string MAP_BUILDING_ATK_FLY = "/game/map_build_port/fly";//箭塔攻击
		/// <summary>
		/// This bare label closes the map building block. Every other entry in that block is a
		/// path.
		/// </summary>
		public const string MAP_BUILDING_FIGHTINT_STATE_UPDATE = "map_build_fight";//地图建筑战斗状态监听



		//任务包含2大类 主线 支线  主线主要用于养成 支线主要用于获取资源bool

		//任务养成系统
		public const string TASK_SYSTEM_GET_TASKLIST = "/game/achieve/get_achieves";//获取任务列表
		/// <summary>
		/// The bare label achieve equals the module segment of the paths around it, but it is not a
		/// path itself.
		/// </summary>
		public const string TASK_SYSTEM_UPDATE_TASKINFO		= "achieve";//广播信息 更新任务进度
		public const string TASK_SYSTEM_GET_REWARD			=	"/game/achieve/complete_achieve";//获取任务的成就奖励
		/// <summary>
		/// The value star_award also appears under duplicate_port. Only the achieve module segment
		/// sets this one apart.
		/// </summary>
		public const string TASK_SYSTEM_GET_BOX_REWARD		= "/game/achieve/star_award"; //获取一定数量后 宝箱的奖励
		
		//离线任务系统
		public const string TASK_SYSTEM_GET_OFFLINETASK 	= "/game/offline_task/get_info";//获取离线任务信息
		public const string TASK_SYSTEM_START_OFFLINETASK 	= "/game/offline_task/start";//开启离线任务
		/// <summary>
		/// All offline task actions share /game/offline_task/, and their action segments are short
		/// verbs.
		/// </summary>
		public const string TASK_SYSTEM_REFRESH_OFFLINETASK 	= "/game/offline_task/refresh";//刷新离线任务
		public const string TASK_SYSTEM_SPEEDUP_OFFLINETASK 	= "/game/offline_task/speed_up";//离线任务加速
		public const string TASK_SYSTEM_OFFLINETASK_GETAWARD 	= "/game/offline_task/award";//获取离线任务奖励
		
		//据点任务
		public const string GET_TOWN_TOWNTASKLIST			=	"/game/achieve/town_achieve";//获取据点任务列表
		/// <summary>
		/// Town tasks reuse the achieve module, with accept and give_up actions.
		/// </summary>
		public const string ACCEPT_TOWNTASK	=	"/game/achieve/accept";//接受任务
		public const string ABANDON_TOWNTASK	=	"/game/achieve/give_up";//放弃任务
		/// <summary>
		/// The count read adds _num to give_up, following the same suffix style as reset_num.
		/// </summary>
		public const string ABANDON_TOWNTASK_COUNT	=	"/game/achieve/give_up_num";//指导放弃任务的数量
		
		public const string FIGHT_RESULT = "/game/match_port/result";
		/// <summary>
		/// This bare label has no path counterpart. FIGHT_RESULT above is a match_port path.
		/// </summary>
		public const string AUTO_FIGHT = "auto_fight";
		
		//新的活动系统
		//抽奖系统
		public const string LOTTERY_EXECUSE				= "/game/lucky_draw/execute";
		public const string LOTTERY_GET_INFO            = "/game/lucky_draw/get_info";
		/// <summary>
		/// The bare label mail equals the module segment of the mail paths below but is not a path.
		/// </summary>
		public const string MAIL_BROADCAST = "mail";
		public const string MAIL_GET                          = "/game/mail/get_mails";                                                       
			public const string MAIL_READ                         = "/game/mail/read";                                                            
				public const string MAIL_SEND                         = "/game/mail/send_mail";                                                       
				public const string MAIL_TAKE                         = "/game/mail/take";                                                            
				public const string MAIL_SET_FLAG                     = "/game/mail/set_flag";                                                        
				/// <summary>
				/// The value reads differs from MAIL_READ's read by one letter, so exact matching
				/// keeps them apart. Battle reports use mark_reads instead.
				/// </summary>
				public const string MAIL_SET_READED                   = "/game/mail/reads";                                                           
				public const string MAIL_DELET                        = "/game/mail/del_mails";                  
				
		public const string CORPS_HELP_CHANGE	=	"complete_help";
		/// <summary>
		/// The bare label request_help equals the last segment of SOCIATY_ASK_SOCIATYHELP's
		/// /game/corps/request_help, but the full strings differ.
		/// </summary>
		public const string ASK_CORPS_HELP	=	"request_help";
		public const string corps_request = "corps_request";
		public const string corps_cancel_request = "corps_cancel_request";
		public const string corps_refuse_request = "corps_refuse_request";
		public const string corps_agree_request = "corps_agree_request";
		public const string corps_agree_request_member = "corps_agree_request_member";
		public const string corps_agree_invite = "corps_agree_invite";
		public const string corps_request_enter  = "corps_request_enter";
		/// <summary>
		/// The name says corps, but the value is group_kick. The group labels here pair by wording
		/// with the group paths in the corps section.
		/// </summary>
		public const string corps_kick  = "group_kick"; 
		public const string group_add  = "group_add"; 
		public const string group_dismiss  = "group_dismiss"; 	
		public const string group_changeTotem = "group_statue";
		public const string corps_kickout  = "corps_kickout"; 
		public const string corps_science_up  = "corps_science_up"; 
		public const string corps_quit = "corps_quit";
		public const string corps_invite = "corps_invite";
		public const string corps_set_position	= "corps_set_position";
		public const string corps_set_power	= "corps_set_power";
		public const string corps_set_position_name	= "corps_set_position_name";
		public const string corps_trans_position	= "corps_trans_position";
		public const string corps_replace_owner	= "corps_replace_owner";
		/// <summary>
		/// This dissolve label has no matching path in this class.
		/// </summary>
		public const string corps_dissolve	= "corps_dissolve";
		
		
		public const string corps_exp		= "corps_exp";
		public const string corps_science_point		= "corps_science_point";
		public const string corps_change_banner		= "corps_change_banner";
		public const string corps_abandon_town		= "corps_abandon_town";
		public const string corps_abandoning_town		= "corps_abandoning_town";
		/// <summary>
		/// Despite the lower-case name, this value is a /game/corps/ path, unlike the bare labels
		/// around it.
		/// </summary>
		public const string abandon_town_assist		= "/game/corps/abandon_town_assist";
		public const string SOCIATY_ACTIVITY_DARKSOULATTACK	= "/game/corps/get_dark_info";
		
		
		public const string corps_skill_up		= "corps_skill_up";
		
		public const string SOCIATY_NOTICE_TIME_PUBLIC = "corps_public_notice_time";
		public const string SOCIATY_NOTICE_TIME_PRIVATE = "corps_private_notice_time";
		/// <summary>
		/// This is the bare label that corresponds to CHANGE_SOCIATY_NAME's change_name path.
		/// </summary>
		public const string SOCIATY_NAME_CHANGE = "corps_change_name";
		
		
		
		//联盟结盟
		public const string ALLY_GET_CORPS_INFO		= "/game/corps/ally_get_corps_info";
		/// <summary>
		/// Ally paths put ally first in the action segment: ally_delete, ally_get_request,
		/// ally_request, ally_reply and ally_search_by_name.
		/// </summary>
		public const string RELIEVE_SOCIATY_ALLY	=	"/game/corps/ally_delete";
		public const string GET_SOCIATY_ALLY_INVITE	=	"/game/corps/ally_get_request";
		public const string SEED_SOCIATY_ALLY_INVITE	=	"/game/corps/ally_request";
		public const string AGREE_SOCIATY_ALLY_INVITE	=	"/game/corps/ally_reply";
		//广播信息
		public const string BROADCAST_INVITE_SOCIATY_ALLY	=	"ally_request";
		/// <summary>
		/// The ally bare labels ally_request, ally_reply and ally_delete equal the last segments of
		/// the ally paths above. Only the /game/corps/ prefix separates each path from its label.
		/// </summary>
		public const string BROADCAST_AGREE_INVITE_SOCIATY_ALLY	=	"ally_reply";
		public const string BROADCAST_AGREE_DISSOLUTION_SOCIATY_ALLY	=	"ally_delete";
		public const string BROADCAST_AGREE_ALLY_ADD_MEMBER	=	"ally_add_member";
		public const string BROADCAST_AGREE_ALLY_DELETE_MEMBER	=	"ally_delete_member";
		
		/// <summary>
		/// This ally search is separate from SOCIATY_SEARCH's search_by_name, and both belong to
		/// /game/corps/.
		/// </summary>
		public const string ALLY_SEARCH_SOCIATY	=	"/game/corps/ally_search_by_name";
		
		//角色vip
		//vip次数
		public const string VIP_COUNT	=						 "/game/vip/get_vip_count";
		
		//战报相关
		public const string REPORT_BROADCAST  = "report_new" ;
		public const string GET_REPORTS       = "/game/report/get_reports" ;    //获取战报列表
		public const string GET_REPORT_DETAIL = "/game/report/get_report_detail" ; //获取战报详细信息
		
		public const string BATTLE_REPORT_SET_FLAG  = "/game/report/set_flag" ;  //设置战报的flag
		public const string BATTLE_REPORT_SET_READED= "/game/report/mark_reads" ;      //将某些战报设置为已读
		/// <summary>
		/// Report deletion uses del_reports, which matches mail's del_mails in form.
		/// </summary>
		public const string BATTLE_REPORT_DELET     = "/game/report/del_reports" ;        //删除符合条件的战报
		
		
		
	//聊天
		public const string CHAT_GET_INFO = "/game/chat/get_chat_info";    //更新聊天信息
        /// <summary>
        /// The send path is /game/chat, with no action segment. The bare receive label chat equals
        /// its last segment.
        /// </summary>
        public const string CHAT_SEND = "/game/chat";
		public const string CHAT_RECEIVE_INFO =	"chat";	      //接收到聊天信息
     	/// <summary>
     	/// The blacklist paths use chat_blanck in their segments. Match them exactly as written.
     	/// </summary>
     	public const string CHAT_GET_BLACKLIST ="/game/chat/get_chat_blanck";	//获取黑名单
		public const string CHAT_BLACKLIST_ADD =	"/game/chat/add_chat_blanck";	//加入黑名单
		public const string CHAT_BLACKLIST_REMOVE =	"/game/chat/delete_chat_blanck";//移除黑名单
		
		/// <summary>
		/// The two audio paths are the only values under /game_center/, and they differ only in the
		/// chat_by_android and chat_by_ios suffix.
		/// </summary>
		public const string CHAT_AUDIO_SERVER_ANDROID = "/game_center/center_chat/chat_by_android";   //发送语聊信息
		
		public const string CHAT_AUDIO_SERVER_IOS = "/game_center/center_chat/chat_by_ios";   //发送语聊信息
		
		
		/// <summary>
		/// This bare label for a chat limit has no path form here.
		/// </summary>
		public const string CHAT_LIMIT_ALONG = "chat_alone";  //禁言戳过时间
		
		
		public const string PURCHASE = "/game/restore/buy";
		
		public const string GET_RANKLIST_DATA = "/game/rank/get_rank";                      //获取排行榜数据
		
		/// <summary>
		/// Rank search belongs to /game/corps/, not /game/rank/.
		/// </summary>
		public const string RANK_SEARCH = "/game/corps/search_rank";

		public const string GET_DUPLICATE_RANK = "/game/duplicate_port/get_duplicate_rank";
		
		/// <summary>
		/// This replay path adds _replay to get_duplicate_rank above.
		/// </summary>
		public const string GET_DUPLICATE_RANK_REPLAY = "/game/duplicate_port/get_duplicate_rank_replay"; 
		
		
		public const string GAMESTORY_GET = "/game/drama/get_drama";
		public const string GAMESTORY_SET = "/game/drama/set_drama";
		//引导相关
		//launch package
		public const string GUIDE_GET_STEP = "/game/drama/get_newbie_guide";
		public const string GUIDE_SET_STEP   = "/game/drama/set_newbie_guide";
		/// <summary>
		/// This award path sits under /game/drama/ with the story and guide steps.
		/// </summary>
		public const string GUIDE_GET_AWARD   = "/game/drama/get_award";//新手包
		//根据触发条件获得的物资礼包
		public const string TRIGGER_GUIDE_SET_STEP = "/game/drama/set_guide";
		
		
		public const string SHARE_DAILY =        "/game/share_port/share";
		
		//活动系统
		//活动开始结束通知
		public const string send_active       =         "send_active";
		/// <summary>
		/// This end label pairs with the start label send_active above. Both are bare.
		/// </summary>
		public const string active_delete     =         "active_delete";//活动结束通知
		
		//充值有礼活动
		public const string active_score_award = "active_score_award";
		public const string active_total_cash =  "active_total_cash";
		public const string active_one_cash   =  "active_one_cash";
		public const string active_everday_cash = "active_everday_cash";
		/// <summary>
		/// The name ends in everday_two, but the value ends in everday_cash_two. Go by the value
		/// when matching.
		/// </summary>
		public const string active_everday_two_cash = "active_everday_cash_two";
		public const string ACTIVE_CASH_AWARD = "active_cash_award";
		
		//推送好礼
		public const string GET_PUSH_GIFT_ACTIVE_AWARD        = "/game/push_gift_active_port/get_push_gift_active_award";
		/// <summary>
		/// This bare label equals the path's last segment without its get_ prefix.
		/// </summary>
		public const string PUSH_GIFT_ACTIVE_AWARD            = "push_gift_active_award";                                                      
		
		
		//宝殿寻宝
		public const string ACTIVE_PALACE_TREASURE_DRAW         = "/game/active_port/seek_precious";                                              
		public const string ACTIVE_PALACE_TREASURE_SHOP_BUY     = "/game/active_port/score_shop";          
		public const string ACTIVE_PALACE_TREASURE_EXCHANGE_BUY = "/game/active_port/buy_seek_token";
		
		/// <summary>
		/// The value equals GET_ACTIVITY_EXTRA further down, so a match by value cannot tell the
		/// two names apart.
		/// </summary>
		public const string ACTIVE_PALACE_TREASURE_SHOP_GET_DATA = "/game/active_port/get_active_extra"; 
		
		
		//月签到
		public const string ACTIVITY_GET_SIGNIN_INFO = "/game/sign_in/get_info";
		public const string ACTIVITY_SIGNIN = "/game/sign_in/sign_in";
		
		//基金
		public const string ACTIVITY_GET_FUNDS_INFO = "/game/funds/get";
		public const string ACTIVITY_BUY_FUNDS = "/game/funds/buy";
		/// <summary>
		/// Claiming a fund uses funds_award, while get and buy are the plain verbs.
		/// </summary>
		public const string ACTIVITY_GET_FUNDS = "/game/funds/funds_award";
		
		//通用短活动协议
		public const string ACTIVITY_GET_SHORT_ACTIVES = "/game/active_port/get_short_actives";
		public const string ACTIVITY_GET_ACTIVIVTY_BY_MOD = "/game/active_port/get_active_by_mod";
		public const string ACTIVITY_GET_ACTIVIVTY_BY_SID = "/game/active_port/get_active_by_sid";
		/// <summary>
		/// The corps rank read for activities is get_active_ct_rank under active_port.
		/// </summary>
		public const string ACTIVITY_GET_ACTIVIVE_SOCIATY_RANK = "/game/active_port/get_active_ct_rank";
		//礼包兑换码
		public const string ACTIVITY_GET_GIFT_PACK = "/game/role_gift_port/code_exchange_gift";
		//积分兑换
		public const string ACTIVITY_EXCHANGE = "/game/active_port/exchange";
		//集字有礼兑换
		public const string ACTIVITY_GET = "/game/active_port/get";

		public const string getpve_port_info = "/game/getpve_port/info";
		/// <summary>
		/// Both getpve_port paths sit under their own module, which no other name here uses.
		/// </summary>
		public const string getpve_port_get_pve = "/game/getpve_port/get_pve";  

		
		/// <summary>
		/// This holds the same value as ACTIVE_PALACE_TREASURE_SHOP_GET_DATA.
		/// </summary>
		public const string GET_ACTIVITY_EXTRA = "/game/active_port/get_active_extra";
		
		//7天任务
		public const string FIRSTWEEK_GET_DATA			= "/game/task/get_tasks";
		public const string FIRSTWEEK_GET_AWARD			= "/game/task/complete";//领取
		public const string FIRSTWEEK_UPDATE_DATA		= "/game/task/update";
		public const string FIRSTWEEK_UPDATE_TASKROGRESS= "/game/task/set_step";
		/// <summary>
		/// This bare task label differs from the /game/task/ paths above.
		/// </summary>
		public const string FIRSTWEEK_TASKPROGRESS_LISTENING = "task";//更新任务进度监听
		
		
		
		//在线领取奖励
		public const string ONLINE_GIFT_GET_AWARD                   = "/game/online_award/award";
		public const string ONLINE_GIFT_GET_INFO                    = "/game/online_award/get";                                                     
		
		/// <summary>
		/// This holds the same value as ONLINE_GIFT_GET_AWARD above. ONLINE_AWARDBOX_GETINFO
		/// likewise equals ONLINE_GIFT_GET_INFO, so each of these pairs is one string under two
		/// names.
		/// </summary>
		public const string ONLINE_AWARDBOX_GET = "/game/online_award/award";
		/// <summary>
		/// This refresh path, online_refresh, is the only online_award entry with no earlier twin.
		/// </summary>
		public const string ONLINE_AWARDBOX_REFRESH = "/game/online_award/online_refresh";
		public const string ONLINE_AWARDBOX_GETINFO = "/game/online_award/get";
		
		
		/// <summary>
		/// The last segment is exchange_resouce, so match it exactly as written.
		/// </summary>
		public const string TRADEDOCK_CONVERT = "/game/building_port/exchange_resouce";
		
		
		//充值
		public const string GET_MONTH_STATE = "/game/monthcard/get_month_state";
		public const string GET_MONTH_AWARD = "/game/monthcard/get_daily_award";
		public const string GET_CASH_AWARD  = "/game/cash/cash_award";
		public const string GET_FIRST_AWARD = "/game/cash/get_cash_list";
		/// <summary>
		/// All cash paths share /game/cash/, and this one ends in http_incr_cash.
		/// </summary>
		public const string SEND_RECHAGR_INNER = "/game/cash/http_incr_cash";

		
		//发布公告
		
		public const string HORN_SEND_INFO = "/game/horn_port/send_horn";
		
		public const string SKIN_GET_INFO = "/game/skin_port/get";
		public const string SKIN_SET_USE = "/game/skin_port/set" ;
		/// <summary>
		/// Skins unlock with deblocking, which OPENLOCK_DRAGON also uses, while role styles unlock
		/// with style_unlock.
		/// </summary>
		public const string SKIN_UNLOCK = "/game/skin_port/deblocking";


		
		public const string GET_USER_ALL_RES_VALUE = "/game/role/get_token";
		
		public const string CHANGE_PVE_FORMATION   = "/game/garray_port/change_pve_card";
		/// <summary>
		/// The PVE swap adds _pve to exchange_garray_pos, with the word at the end rather than the
		/// front.
		/// </summary>
		public const string EXCHAGE_PVE_FORMATION  = "/game/garray_port/exchange_garray_pve_pos";
		
		/// <summary>
		/// The PVE enemy read is get_duplicate_queue, not a name containing pve.
		/// </summary>
		public const string GET_PVE_ENEMY_INFO     = "/game/duplicate_port/get_duplicate_queue";
		
		//练兵场
		public const string SOLDIER_UPSTAR         = "/game/soldiers/levelup";
		
		public const string SOLDIER_AWAKEN         = "/game/soldiers/awaken";  //兵种觉醒
		
		/// <summary>
		/// Soldier paths sit under /game/soldiers/ with levelup, awaken and change.
		/// </summary>
		public const string SOLDIER_CHANGE    = "/game/soldiers/change";
		
		
		//神龙相关
		public const string MAGICDRAGON_UP_LEVEL       = "/game/dragon_port/up_exp" ;//神龙升级
		public const string MAGICDRAGON_SKILL_UP_LEVEL = "/game/dragon_port/skill_up";//神龙技能升级
		public const string MAGICDRAGON_UP_STAR       = "/game/dragon_port/up_star";//升星
		public const string OPENLOCK_DRAGON           = "/game/dragon_port/deblocking_dragon";//解锁
		
		public const string REFORM_BADGE              = "/game/dragon_port/reform_badge";//炼化徽章
		
		/// <summary>
		/// The value replace differs from REFORM_BADGE's reform_badge, although both sit under
		/// dragon_port.
		/// </summary>
		public const string REFORM_REPLACE              = "/game/dragon_port/replace";//炼化徽章
		
		/// <summary>
		/// The value debris_change belongs to dragon_port. SOLDIER_CHANGE uses plain change under
		/// soldiers.
		/// </summary>
		public const string MAGICDRAGON_CHANGE    = "/game/dragon_port/debris_change";
		
		
		public const string CHANGE_FORMATION_MAGICDRAGON = "/game/garray_port/change_dragon"; //阵型中神龙的更换
		
		/// <summary>
		/// The PVE dragon swap is change_pve_dragon, which follows change_pve_card above.
		/// </summary>
		public const string CHANGE_FORMATION_MAGICDRAGON_PVE = "/game/garray_port/change_pve_dragon";
		
		public const string GET_LOOK_TIME = "/game/get_look_time";  //获取探险时间
		
		//组队相关
		public const string TEAM_SEARCH    = "/game/concentrate/get_search_info";    //搜索队伍
		public const string TEAM_GET_TEAM_INFO = "/game/concentrate/get_team_info";  //获取队伍
		public const string TEAM_CREATE    = "/game/concentrate/create";              //建造队伍
		public const string TEAM_JOIN      = "/game/concentrate/join";                //申请加入
		public const string TEAM_SEND_INVITE = "/game/concentrate/send_invite";       //邀请加入
		public const string TEAM_LEVEL_LIMIT = "/game/concentrate/set_level_limit";   //设置等级限制
		public const string TEAM_EXIT = "/game/concentrate/exit";                     //退出
		public const string TEAM_KICK = "/game/concentrate/kick";                     //踢除
		public const string TEAM_MARCHING = "/game/concentrate/marching";             //出征
		public const string TEAM_AUTO_MARCH = "/game/concentrate/set_auto_marching";  //设置自动出征
		
		/// <summary>
		/// The team bare labels all begin with concentrate_team_, while the team paths use
		/// /game/concentrate/.
		/// </summary>
		public const string TEAM_INFO_LISTENING = "concentrate_team_info";    //监听队伍信息广播
		public const string TEAM_KICK_LISTENING = "concentrate_team_kick";    //监听队伍信息踢人广播
		public const string TEMA_AUTO_MARCH_LISTENING = "concentrate_team_auto";//监听自动出征广播
		public const string TEMA_LV_LIMIT_LISTENING = "concentrate_team_level";  //监听等级限制
		/// <summary>
		/// This path for reading one's own team differs from TEAM_GET_TEAM_INFO's get_team_info by
		/// the _info suffix.
		/// </summary>
		public const string TEAM_GET_TEAM  = "/game/concentrate/get_team";             //获取自己的队伍
		public const string TEAM_STATE     = "concentrate_team_state";                  //监听队伍jiezhi
		
		
		
		//获取联盟标志颜色
		public const string GET_SOCIATY_INFLUENCE_COLOR = "/game/point_port/get_map_info";
		/// <summary>
		/// The colour read belongs to point_port/get_map_info, while the change belongs to
		/// corps/change_map_color, so the two sides use different modules.
		/// </summary>
		public const string CHANGE_SOCIATY_INFLUENCE_COLOR = "/game/corps/change_map_color";
		
		
		//激活神龙相关
		public const string GET_CRYSTAL = "/game/dragon_port/get_dragon_crystal";
		public const string SET_CRYSTAL = "/game/dragon_port/set_dragon_crystal";
		/// <summary>
		/// The crystal paths share get_, set_ and award wording under dragon_port.
		/// </summary>
		public const string GET_CRYSTAL_AWARD = "/game/dragon_port/get_crystal_award";
		//主将殿相关
		
		public const string HEROPALACE_UP = "/game/card_hall_port/up_level";
		public const string HEROPALACE_SETHERO = "/game/card_hall_port/change_group_card";
		public const string HEROPALACE_UNLOCKHEROPOS = "/game/card_hall_port/unlock_pos";
		public const string HEROPALACE_UNLOCKGROUP = "/game/card_hall_port/unlock_group";
		public const string HEROPALACE_CHANGEGROUPNAME = "/game/card_hall_port/update_group_name";
		public const string HEROPALACE_AUTO = "/game/card_hall_port/auto_up";
		/// <summary>
		/// Group choice goes through garray_port, not card_hall_port, although it is listed with
		/// the hall entries.
		/// </summary>
		public const string HEROPALACE_CHOOSEGROUP  = "/game/garray_port/choose_hall_group";
		public const string HEROPALACE_CHOOSE_PVE_GROUP  = "/game/garray_port/choose_pve_hall_group";
		//龙洞
		public const string DRAGONHOLE_SET_CAVE_AUTO = "/game/cave/set_auto_use";
		public const string DRAGONHOLE_GET_AWARD_PASE = "/game/cave/get_pass_award";
		public const string DRAGONHOLE_GET_AWARD_STATE = "cave_pass";//广播
		public const string DRAGONHOLE_CREATE_TEAM = "/game/cave_port/create";
		public const string DRAGONHOLE_JOIN_TEAM = "/game/cave_port/join";
		public const string DRAGONHOLE_QUIT_TEAM = "/game/cave_port/quit";
		public const string DRAGONHOLE_KICK_TEAM = "/game/cave_port/kick";
		public const string DRAGONHOLE_FIGHT_TEAM = "/game/cave_port/fight";
		public const string DRAGONHOLE_SEND_INVITE_TEAM = "/game/cave_port/send_invite";
		public const string DRAGONHOLE_GET_ALL_CAVE_TEAM= "/game/cave_port/get_cave_teams";
		public const string DRAGONHOLE_GET_ONE_CAVE_TEAM= "/game/cave_port/get_cave_team";
		/// <summary>
		/// This bare team label closes the cave block. The label cave_pass above is the only other
		/// bare value in it.
		/// </summary>
		public const string DRAGONHOLE_TEAM_LISITON ="cave_team_info";




		//查看回放
		public const string GET_BATTLE_DATA = "/game/report/get_playback_detail";
		
		
		//推广
		public const string SEND_COMPLETE_CONDITION = "/game/achieve/complete_condition";
		
		
		
		
		
		
	}
}
