/*
 * Shows a post-battle statistics window that lists each combatant's damage dealt, healing and
 * damage taken side by side for two camps. OnStart reads an object array of start arguments,
 * holding a list of BattleStatisticsData and two language keys for the side titles, and then calls
 * Init. Init splits the entries by camp and role type and feeds the chief rows to a MyScrollList
 * through the RefreshHero callback. Three sort buttons change sortType and rerun Init, while a
 * switch button toggles to an other panel whose scroll list is started on first view with
 * RefreshMyOther. Both row callbacks fill a left cell for camp 0 and a right cell per row, then
 * shape the row background through SetTransBg.
 */
using BattleSystem;
using HonorCore;
using HonorCore.Config;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
	public class BattleReportStatisticsWindow : AorWindowBase
	{
		/// <summary>
		/// One combatant's totals as handed in through the start arguments; the window only reads
		/// these fields and never assigns them after construction.
		/// </summary>
		public class BattleStatisticsData
		{
			public EBattleRoleType roleType;

			public string TeamName;

			/// <summary>
			/// Damage dealt: shown in the shanghai text and used as the key for the demage sort.
			/// </summary>
			public int allHurt;

			/// <summary>
			/// Healing done: shown in the zhiliao text and used as the key for the cure sort.
			/// </summary>
			public int health;

			/// <summary>
			/// Damage taken: shown in the chenshoushanghai text and used as the key for the
			/// takeDamage sort.
			/// </summary>
			public int hitHurt;

			/// <summary>
			/// Shown only on the hero panel; on the other panel SetBaseMsg blanks this and
			/// deadSoldierCount.
			/// </summary>
			public int hurtSoldierCount;

			public int deadSoldierCount;

			/// <summary>
			/// Init puts camp 0 in the left column; every other value goes to the right column.
			/// </summary>
			public int camp;

			public int level;

			/// <summary>
			/// Number of star prefab copies added under the stars node, for rows that draw stars.
			/// </summary>
			public int star;

			public int stage;

			/// <summary>
			/// Config key: RoleConfig for Chief entries, MagicDragonConfig for left other entries
			/// and right Loong entries; right Juma and Wall rows ignore it.
			/// </summary>
			public long sid;

			public BattleStatisticsData(long sid, string name, int allHurt, int health, int hitHurt, int hurtSoldierCount, int deadSoldierCount, int camp, EBattleRoleType roleType, int level, int star, int stage)
			{
				this.sid = sid;
				this.TeamName = name;
				this.allHurt = allHurt;
				this.health = health;
				this.hitHurt = hitHurt;
				this.hurtSoldierCount = hurtSoldierCount;
				this.deadSoldierCount = deadSoldierCount;
				this.camp = camp;
				this.roleType = roleType;
				this.level = level;
				this.star = star;
				this.stage = stage;
			}
		}


		/// <summary>
		/// Chooses which field Init sorts the chief lists by, in descending order; the other lists
		/// are never sorted.
		/// </summary>
		public enum BattleSortType
		{
			demage,
			cure,
			takeDamage
		}

		/// <summary>
		/// Starts at demage, so the first Init sorts by damage dealt; the button handlers change it
		/// only when a different type is picked.
		/// </summary>
		private BattleReportStatisticsWindow.BattleSortType sortType = BattleReportStatisticsWindow.BattleSortType.demage;

		private AorWindowBase m_AorWindowBase;

		/// <summary>
		/// Full input list from StartArgs; Init re-partitions it into the four lists below on every
		/// call.
		/// </summary>
		private List<BattleReportStatisticsWindow.BattleStatisticsData> m_BattleStatisticsDataList;

		private List<BattleReportStatisticsWindow.BattleStatisticsData> m_MyBattleStatisticsDataList;

		private List<BattleReportStatisticsWindow.BattleStatisticsData> m_EnemyBattleStatisticsDataList;

		/// <summary>
		/// Non-chief entries per side, shown on the other panel in input order.
		/// </summary>
		private List<BattleReportStatisticsWindow.BattleStatisticsData> myOtherList;

		private List<BattleReportStatisticsWindow.BattleStatisticsData> enemyOtherList;

		private Transform m_Transform;

		private GameObject star;

		private Transform heroPanel;

		private Transform heroParent_my;

		private Transform otherPanel;

		private Transform otherParent_my;

		private AorButton btn1;

		private AorButton btn2;

		private AorButton btn3;

		/// <summary>
		/// 0 while the hero panel is shown, 1 while the other panel is shown; the switch handler
		/// reads it to decide which way to toggle.
		/// </summary>
		private int nowIndex;

		/// <summary>
		/// Row background height passed to SetTransBg for both cells.
		/// </summary>
		private float high = 93f;

		/// <summary>
		/// Left background width per row index, mirrored around the middle: rows 0 and 7 get 672,
		/// rows 3 and 4 get 602.3. widthsRight narrows where this widens, with 608.4 at the ends
		/// and 677.1 in the middle.
		/// </summary>
		private float[] widthsLeft = new float[]
		{
			672f,
			647.7f,
			623.7f,
			602.3f,
			602.3f,
			623.7f,
			647.7f,
			672f
		};

		private float[] widthsRight = new float[]
		{
			608.4f,
			630.3f,
			653.8f,
			677.1f,
			677.1f,
			653.8f,
			630.3f,
			608.4f
		};

		/// <summary>
		/// Set once the other panel's scroll list has been started, so later switches only toggle
		/// visibility.
		/// </summary>
		private bool otherInit;

		/// <summary>
		/// Caches the panel, scroll list and button transforms by path and wires the button events;
		/// the paths must match the window's hierarchy, since Transform.Find returns null for a
		/// missing path.
		/// </summary>
		public override void OnAwake()
		{
			base.OnAwake();
			this.m_Transform = base.transform;
			this.heroPanel = this.m_Transform.Find("Window#/HeroPanel");
			this.heroParent_my = this.m_Transform.Find("Window#/HeroPanel/ScrollList_my");
			this.otherPanel = this.m_Transform.Find("Window#/OtherPanel");
			this.otherParent_my = this.m_Transform.Find("Window#/OtherPanel/ScrollList_my");
			this.star = this.m_Transform.Find("Window#/star").gameObject;
			this.btn1 = this.m_Transform.Find("Window#/rankBtn/Btn1").GetComponent<AorButton>();
			this.btn2 = this.m_Transform.Find("Window#/rankBtn/Btn2").GetComponent<AorButton>();
			this.btn3 = this.m_Transform.Find("Window#/rankBtn/Btn3").GetComponent<AorButton>();
			UIUtils.JustAddOneButtonEvent(this.btn1, delegate
			{
				GameAudioManager.Inst.PlayAudioByID(113L, false, default(float?));
				// Clicking the sort that is already active only plays the click sound; a new
				// choice updates the on/off art and then rebuilds and re-sorts the lists through
				// Init.
				if (this.sortType != BattleReportStatisticsWindow.BattleSortType.demage)
				{
					this.sortType = BattleReportStatisticsWindow.BattleSortType.demage;
					this.SetSortBtn(this.sortType);
					this.Init();
				}
			});
			UIUtils.JustAddOneButtonEvent(this.btn2, delegate
			{
				GameAudioManager.Inst.PlayAudioByID(113L, false, default(float?));
				if (this.sortType != BattleReportStatisticsWindow.BattleSortType.cure)
				{
					this.sortType = BattleReportStatisticsWindow.BattleSortType.cure;
					this.SetSortBtn(this.sortType);
					this.Init();
				}
			});
			UIUtils.JustAddOneButtonEvent(this.btn3, delegate
			{
				GameAudioManager.Inst.PlayAudioByID(113L, false, default(float?));
				if (this.sortType != BattleReportStatisticsWindow.BattleSortType.takeDamage)
				{
					this.sortType = BattleReportStatisticsWindow.BattleSortType.takeDamage;
					this.SetSortBtn(this.sortType);
					this.Init();
				}
			});
			UIUtils.JustAddOneButtonEvent(this.m_Transform.Find("Window#/closeBtn").GetComponent<AorButton>(), new UnityAction(this.Close));
			UIUtils.JustAddOneButtonEvent(this.m_Transform.Find("Window#/swicth").GetComponent<AorButton>(), delegate
			{
				GameAudioManager.Inst.PlayAudioByID(113L, false, default(float?));
				// Going back to the hero panel shows the sort buttons again; they are hidden on
				// the other panel since sorting affects only the chief lists.
				if (this.nowIndex == 1)
				{
					this.otherPanel.gameObject.SetActive(false);
					this.heroPanel.gameObject.SetActive(true);
					this.btn1.gameObject.SetActive(true);
					this.btn2.gameObject.SetActive(true);
					this.btn3.gameObject.SetActive(true);
					this.m_Transform.Find("Window#/swicth/hero").gameObject.SetActive(true);
					this.m_Transform.Find("Window#/swicth/other").gameObject.SetActive(false);
					this.nowIndex = 0;
					return;
				}
				this.heroPanel.gameObject.SetActive(false);
				this.otherPanel.gameObject.SetActive(true);
				this.btn1.gameObject.SetActive(false);
				this.btn2.gameObject.SetActive(false);
				this.btn3.gameObject.SetActive(false);
				// The other scroll list is started on the first switch only, and its row count is
				// taken at that point. Later Init calls rebuild myOtherList and enemyOtherList
				// from the same unchanged input with the same unsorted entries, so that count
				// still holds.
				if (!this.otherInit)
				{
					int rowCount = Mathf.Max(this.myOtherList.Count, this.enemyOtherList.Count);
					this.otherParent_my.GetComponent<MyScrollList>().StartUpdataDragInfo(rowCount, new Action<Transform, int>(this.RefreshMyOther), null, 0, null, null, true);
					this.otherInit = true;
				}
				this.m_Transform.Find("Window#/swicth/hero").gameObject.SetActive(false);
				this.m_Transform.Find("Window#/swicth/other").gameObject.SetActive(true);
				this.nowIndex = 1;
			});
		}

		/// <summary>
		/// Shows the on art of the button matching type and the off art of the other two, so
		/// exactly one sort button reads as selected.
		/// </summary>
		private void SetSortBtn(BattleReportStatisticsWindow.BattleSortType type)
		{
			this.btn1.transform.Find("on").gameObject.SetActive(type == BattleReportStatisticsWindow.BattleSortType.demage);
			this.btn1.transform.Find("off").gameObject.SetActive(type != BattleReportStatisticsWindow.BattleSortType.demage);
			this.btn2.transform.Find("on").gameObject.SetActive(type == BattleReportStatisticsWindow.BattleSortType.cure);
			this.btn2.transform.Find("off").gameObject.SetActive(type != BattleReportStatisticsWindow.BattleSortType.cure);
			this.btn3.transform.Find("on").gameObject.SetActive(type == BattleReportStatisticsWindow.BattleSortType.takeDamage);
			this.btn3.transform.Find("off").gameObject.SetActive(type != BattleReportStatisticsWindow.BattleSortType.takeDamage);
		}

		/// <summary>
		/// Requires StartArgs to be an object array holding the data list at index 0 and two
		/// language keys at 1 and 2; the keys are resolved through Lang.GetInBattle for the two
		/// side titles. Init must run after the list is stored, because it reads
		/// m_BattleStatisticsDataList.
		/// </summary>
		protected override void OnStart()
		{
			base.OnStart();
			this.m_AorWindowBase = this.m_Transform.GetComponent<AorWindowBase>();
			this.m_BattleStatisticsDataList = ((this.m_AorWindowBase.StartArgs as object[])[0] as List<BattleReportStatisticsWindow.BattleStatisticsData>);
			string firstSideKey = (string)(this.m_AorWindowBase.StartArgs as object[])[1];
			string secondSideKey = (string)(this.m_AorWindowBase.StartArgs as object[])[2];
			this.m_Transform.Find("Window#/Background/bg_name1/Name").GetComponent<AorText>().text = Lang.GetInBattle(firstSideKey);
			this.m_Transform.Find("Window#/Background/bg_name2/Name").GetComponent<AorText>().text = Lang.GetInBattle(secondSideKey);
			this.Init();
		}

		/// <summary>
		/// Rebuilds all four lists from scratch on each call, so changing the sort never leaves
		/// duplicates: camp picks the side and the Chief role picks hero versus other list. Only
		/// the chief lists are then sorted, and the hero scroll list is restarted with enough rows
		/// for the longer side. For 3 left and 5 right chiefs it gets 5 rows, and rows 3 and 4 hide
		/// their left cell.
		/// </summary>
		private void Init()
		{
			this.m_MyBattleStatisticsDataList = new List<BattleReportStatisticsWindow.BattleStatisticsData>();
			this.m_EnemyBattleStatisticsDataList = new List<BattleReportStatisticsWindow.BattleStatisticsData>();
			this.myOtherList = new List<BattleReportStatisticsWindow.BattleStatisticsData>();
			this.enemyOtherList = new List<BattleReportStatisticsWindow.BattleStatisticsData>();
			for (int i = 0; i < this.m_BattleStatisticsDataList.Count; i++)
			{
				if (this.m_BattleStatisticsDataList[i].camp == 0)
				{
					if (this.m_BattleStatisticsDataList[i].roleType == EBattleRoleType.Chief)
					{
						this.m_MyBattleStatisticsDataList.Add(this.m_BattleStatisticsDataList[i]);
					}
					else
					{
						this.myOtherList.Add(this.m_BattleStatisticsDataList[i]);
					}
				}
				else if (this.m_BattleStatisticsDataList[i].roleType == EBattleRoleType.Chief)
				{
					this.m_EnemyBattleStatisticsDataList.Add(this.m_BattleStatisticsDataList[i]);
				}
				else
				{
					this.enemyOtherList.Add(this.m_BattleStatisticsDataList[i]);
				}
			}
			switch (this.sortType)
			{
			case BattleReportStatisticsWindow.BattleSortType.demage:
				// Each comparer returns data2 minus data1, which gives descending order: with
				// allHurt values 500 and 300, comparing 300 against 500 yields 200, so 500 sorts
				// first.
				this.m_MyBattleStatisticsDataList.Sort((BattleReportStatisticsWindow.BattleStatisticsData data1, BattleReportStatisticsWindow.BattleStatisticsData data2) => data2.allHurt - data1.allHurt);
				this.m_EnemyBattleStatisticsDataList.Sort((BattleReportStatisticsWindow.BattleStatisticsData data1, BattleReportStatisticsWindow.BattleStatisticsData data2) => data2.allHurt - data1.allHurt);
				break;
			case BattleReportStatisticsWindow.BattleSortType.cure:
				this.m_MyBattleStatisticsDataList.Sort((BattleReportStatisticsWindow.BattleStatisticsData data1, BattleReportStatisticsWindow.BattleStatisticsData data2) => data2.health - data1.health);
				this.m_EnemyBattleStatisticsDataList.Sort((BattleReportStatisticsWindow.BattleStatisticsData data1, BattleReportStatisticsWindow.BattleStatisticsData data2) => data2.health - data1.health);
				break;
			case BattleReportStatisticsWindow.BattleSortType.takeDamage:
				this.m_MyBattleStatisticsDataList.Sort((BattleReportStatisticsWindow.BattleStatisticsData data1, BattleReportStatisticsWindow.BattleStatisticsData data2) => data2.hitHurt - data1.hitHurt);
				this.m_EnemyBattleStatisticsDataList.Sort((BattleReportStatisticsWindow.BattleStatisticsData data1, BattleReportStatisticsWindow.BattleStatisticsData data2) => data2.hitHurt - data1.hitHurt);
				break;
			}
			int rowCount = Mathf.Max(this.m_MyBattleStatisticsDataList.Count, this.m_EnemyBattleStatisticsDataList.Count);
			this.heroParent_my.GetComponent<MyScrollList>().StartUpdataDragInfo(rowCount, new Action<Transform, int>(this.RefreshHero), null, 0, null, null, true);
		}

		/// <summary>
		/// Row callback for the hero scroll list: index selects the same position in both chief
		/// lists, and a side whose list has no entry at that index hides its cell.
		/// </summary>
		private void RefreshHero(Transform trans, int index)
		{
			Transform leftTrans = trans.Find("left");
			Transform rightTrans = trans.Find("right");
			BattleReportStatisticsWindow.BattleStatisticsData myData = (index >= this.m_MyBattleStatisticsDataList.Count) ? null : this.m_MyBattleStatisticsDataList[index];
			if (myData != null)
			{
				leftTrans.gameObject.SetActive(true);
				this.SetBaseMsg(leftTrans, myData, true);
				// Chief icons come from RoleConfig by sid, with _big appended to the icon name.
				leftTrans.GetComponentInChildren<RoleItem>().SetData(myData.stage, ConfigManager.Instance.GetConfigFromDic<RoleConfig>(myData.sid, null).icon + "_big");
				leftTrans.Find("icon/lvandStar/lv").GetComponent<Text>().text = Lang.get("Common_Level_4", new object[]
				{
					myData.level
				});
				Transform leftStars = leftTrans.Find("icon/lvandStar/stars");
				// Clears the stars first so a refilled row ends up holding exactly star copies
				// instead of adding to copies from an earlier fill.
				UIUtils.ClearChildren(leftStars);
				for (int i = 0; i < myData.star; i++)
				{
					UIUtils.AddChild(this.star, leftStars, true);
				}
			}
			else
			{
				leftTrans.gameObject.SetActive(false);
			}
			BattleReportStatisticsWindow.BattleStatisticsData enemyData = (index >= this.m_EnemyBattleStatisticsDataList.Count) ? null : this.m_EnemyBattleStatisticsDataList[index];
			if (enemyData != null)
			{
				rightTrans.gameObject.SetActive(true);
				this.SetBaseMsg(rightTrans, enemyData, true);
				rightTrans.GetComponentInChildren<RoleItem>().SetData(enemyData.stage, ConfigManager.Instance.GetConfigFromDic<RoleConfig>(enemyData.sid, null).icon + "_big");
				rightTrans.Find("icon/lvandStar/lv").GetComponent<Text>().text = Lang.get("Common_Level_4", new object[]
				{
					enemyData.level
				});
				Transform rightStars = rightTrans.Find("icon/lvandStar/stars");
				UIUtils.ClearChildren(rightStars);
				for (int j = 0; j < enemyData.star; j++)
				{
					UIUtils.AddChild(this.star, rightStars, true);
				}
			}
			else
			{
				rightTrans.gameObject.SetActive(false);
			}
			// Pins the list's Panel at x -315 on every row refresh while keeping its y and z.
			Vector3 anchoredPosition3D = this.heroParent_my.Find("Panel").GetComponent<RectTransform>().anchoredPosition3D;
			this.heroParent_my.Find("Panel").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-315f, anchoredPosition3D.y, anchoredPosition3D.z);
			this.SetTransBg(trans, index);
		}

		/// <summary>
		/// Row callback for the other panel. Soldier counts are blanked by SetBaseMsg and then
		/// hidden here. Left cells always take their icon from MagicDragonConfig. Right cells
		/// choose by role type: Loong uses MagicDragonConfig and draws stars; Juma and Wall use
		/// CityDefenceConfig keys 1 and 2, move the level text to (0, -32) and draw no stars; any
		/// other role gets only the base numbers.
		/// </summary>
		private void RefreshMyOther(Transform trans, int index)
		{
			Transform leftTrans = trans.Find("left");
			Transform rightTrans = trans.Find("right");
			BattleReportStatisticsWindow.BattleStatisticsData myData = (index >= this.myOtherList.Count) ? null : this.myOtherList[index];
			if (myData != null)
			{
				leftTrans.gameObject.SetActive(true);
				this.SetBaseMsg(leftTrans, myData, false);
				RoleItem leftRoleItem = leftTrans.GetComponentInChildren<RoleItem>();
				leftTrans.Find("icon/lvandStar/lv").GetComponent<Text>().text = Lang.get("Common_Level_4", new object[]
				{
					myData.level
				});
				leftTrans.Find("text/bing").gameObject.SetActive(false);
				leftTrans.Find("text/bingDeath").gameObject.SetActive(false);
				leftRoleItem.SetData(myData.stage, ConfigManager.Instance.GetConfigFromDic<MagicDragonConfig>(myData.sid, null).icon);
				Transform leftStars = leftTrans.Find("icon/lvandStar/stars");
				UIUtils.ClearChildren(leftStars);
				for (int i = 0; i < myData.star; i++)
				{
					UIUtils.AddChild(this.star, leftStars, true);
				}
			}
			else
			{
				leftTrans.gameObject.SetActive(false);
			}
			BattleReportStatisticsWindow.BattleStatisticsData enemyData = (index >= this.enemyOtherList.Count) ? null : this.enemyOtherList[index];
			if (enemyData != null)
			{
				rightTrans.gameObject.SetActive(true);
				this.SetBaseMsg(rightTrans, enemyData, false);
				RoleItem rightRoleItem = rightTrans.GetComponentInChildren<RoleItem>();
				if (enemyData.roleType == EBattleRoleType.Loong)
				{
					rightTrans.Find("icon/lvandStar/lv").GetComponent<Text>().text = Lang.get("Common_Level_4", new object[]
					{
						enemyData.level
					});
					rightRoleItem.SetData(enemyData.stage, ConfigManager.Instance.GetConfigFromDic<MagicDragonConfig>(enemyData.sid, null).icon);
					Transform rightStars = rightTrans.Find("icon/lvandStar/stars");
					UIUtils.ClearChildren(rightStars);
					for (int j = 0; j < enemyData.star; j++)
					{
						UIUtils.AddChild(this.star, rightStars, true);
					}
				}
				else if (enemyData.roleType == EBattleRoleType.Juma)
				{
					rightRoleItem.SetData(enemyData.stage, ConfigManager.Instance.GetConfigFromDic<CityDefenceConfig>(1L, null).icon);
					AorText levelText = rightTrans.Find("icon/lvandStar/lv").GetComponent<AorText>();
					levelText.text = Lang.get("Common_Level_4", new object[]
					{
						enemyData.level
					});
					levelText.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -32f, 0f);
				}
				else if (enemyData.roleType == EBattleRoleType.Wall)
				{
					rightRoleItem.SetData(enemyData.stage, ConfigManager.Instance.GetConfigFromDic<CityDefenceConfig>(2L, null).icon);
					AorText levelText = rightTrans.Find("icon/lvandStar/lv").GetComponent<AorText>();
					levelText.text = Lang.get("Common_Level_4", new object[]
					{
						enemyData.level
					});
					levelText.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(0f, -32f, 0f);
				}
			}
			else
			{
				rightTrans.gameObject.SetActive(false);
			}
			Vector3 anchoredPosition3D = this.otherParent_my.Find("Panel").GetComponent<RectTransform>().anchoredPosition3D;
			this.otherParent_my.Find("Panel").GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-315f, anchoredPosition3D.y, anchoredPosition3D.z);
			this.SetTransBg(trans, index);
		}

		/// <summary>
		/// Fills the three numbers every row shows; isAll decides whether the soldier counts are
		/// written or set to empty text.
		/// </summary>
		private void SetBaseMsg(Transform trans, BattleReportStatisticsWindow.BattleStatisticsData data, bool isAll)
		{
			trans.Find("text/shanghai/text").GetComponent<Text>().text = data.allHurt.ToString();
			trans.Find("text/zhiliao/text").GetComponent<Text>().text = data.health.ToString();
			trans.Find("text/chenshoushanghai/text").GetComponent<Text>().text = data.hitHurt.ToString();
			if (isAll)
			{
				trans.Find("text/bing/text").GetComponent<Text>().text = data.hurtSoldierCount.ToString();
				trans.Find("text/bingDeath/text").GetComponent<Text>().text = data.deadSoldierCount.ToString();
				return;
			}
			trans.Find("text/bing/text").GetComponent<Text>().text = "";
			trans.Find("text/bingDeath/text").GetComponent<Text>().text = "";
		}

		/// <summary>
		/// Sizes and places both cell backgrounds by row index using the width tables. Rows 0 to 3
		/// sit at y -15.3 with uv height 1, and rows 4 and up sit at y -9 with uv height -1, which
		/// flips the texture vertically. The left uv x of -0.005 and the right one of 0.005 shift
		/// the two images in opposite directions.
		/// </summary>
		private void SetTransBg(Transform trans, int index)
		{
			trans.Find("left/bg").GetComponent<RectTransform>().sizeDelta = new Vector2(this.widthsLeft[index], this.high);
			trans.Find("right/bg").GetComponent<RectTransform>().sizeDelta = new Vector2(this.widthsRight[index], this.high);
			RectTransform leftBg = trans.Find("left/bg").GetComponent<RectTransform>();
			leftBg.anchoredPosition3D = new Vector3(leftBg.anchoredPosition3D.x, (index <= 3) ? -15.3f : -9f, leftBg.anchoredPosition3D.z);
			leftBg.transform.GetComponent<AorRawImage>().uvRect = new Rect(-0.005f, 0f, 1f, (float)((index > 3) ? -1 : 1));
			RectTransform rightBg = trans.Find("right/bg").GetComponent<RectTransform>();
			rightBg.anchoredPosition3D = new Vector3(rightBg.anchoredPosition3D.x, (index <= 3) ? -15.3f : -9f, rightBg.anchoredPosition3D.z);
			rightBg.transform.GetComponent<AorRawImage>().uvRect = new Rect(0.005f, 0f, 1f, (float)((index > 3) ? -1 : 1));
		}

		/// <summary>
		/// Closes the window through ShowWindowManager by its window type; the closeBtn handler
		/// calls this too.
		/// </summary>
		private void Close()
		{
			ShowWindowManager.Instance.CloseUI(Def.eWindowType.BattleReportStatisticsWindow, null);
		}
	}
}
