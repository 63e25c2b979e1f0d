/*
 * Drives the equipment panel of the hero window. Four slots show a role's worn gear, and a one-key
 * button plans and requests strengthening for every worn piece at once. The constructor binds one
 * EquipItem per slot, and OnShowRole fills each slot from RoleData.EquipList and toggles the
 * one-key glow. Clicking a slot goes through ItemClick into HeroEquipModel, whose callback calls
 * OnShowRole again. OneKeyStrengthEquip simulates spending coin across the pieces and stores the
 * planned gains in mAllStrengDic, then sends them to the server. On reply it applies the new
 * levels and calls OnShowRole, which reads mAllStrengDic to play per-slot effects before clearing
 * it.
 */
using HonorCore.Config;
using HonorCore.Misc;
using HonorCore.Net;
using HonorCore.Net.Erl;
using System;
using System.Collections.Generic;
using System.Linq;
using HonorCore;

using UnityEngine;
using UnityEngine.UI;
using HonorFore.Asset;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 英雄界面装备界面类
    /// </summary>
    public class HeroWindowEquip : HeroChildPanel
    {
        private AorButton mOneKeyStrengthEquip;//一键强化按钮
        private AorRawImage mRawImage;
        private GameObject m_objWgt;
        private HeroWindow m_parent;
        private RoleData m_RoleData;
        private Transform m_EquipListRoot;
        /// <summary>
        /// Both slot lists are filled in the same constructor loop, so index i in each refers to
        /// the same slot child.
        /// </summary>
        private List<ItemPref> m_ItemPrefList;
        private int m_oldFighting;
        private List<EquipItem> m_ItemList = new List<EquipItem>();

        private Transform mBtnEffect;               //一键强化图标的光效
        private GameObject mEffectObj;              //一键强化的光效
        /// <summary>
        /// Rebuilt on every OneKeyStrengthEquip call; the trailing comma is cut off before it is
        /// sent.
        /// </summary>
        private string mOneKeyStrengthEquipInfp = "";//(系统指定特供通讯格式：装备部位1,一键强化数量1,装备部位2,一键强化数量2)
        /// <summary>
        /// Keyed by equipment uid as a string. The value is the number of levels the current
        /// one-key plan adds to that piece, not a coin amount. It is kept from the plan until the
        /// next OnShowRole call clears it.
        /// </summary>
        private Dictionary<string, int> mAllStrengDic = new Dictionary<string, int>(); //一键强化所花费的金币数（用于服务器优化协议与一键提示）

        public HeroWindowEquip(GameObject obj, HeroWindow parent)
        {
            m_objWgt = obj;
            m_parent = parent;
            m_EquipListRoot = m_objWgt.transform.Find("Equip/EquipList");
            m_ItemPrefList = new List<ItemPref>();

            // Slot children are named 0 to 3 while equip parts are numbered 1 to 4, hence i + 1
            // when building each EquipItem; OnShowRole uses the same mapping.
            for (int i = 0; i < 4; i++)
            {
                var item = UIUtils.GetChild(m_objWgt, "Equip/EquipList/" + i, true);
                var itemPref = UIUtils.GetChild<ItemPref>(m_objWgt.transform, "Equip/EquipList/" + i, true);
                itemPref.transform.localScale = Vector3.one;
                m_ItemPrefList.Add(itemPref);

                EquipItem itemClass = new EquipItem(item, i + 1);
                m_ItemList.Add(itemClass);
            }

            mRawImage = UIUtils.GetChild<AorRawImage>(m_objWgt, "Equip/EquipBG");
            GameObject AnwserBtn = UIUtils.GetChild(m_objWgt, "Equip/Response");
            AorButton mAllStrength = UIUtils.GetChild<AorButton>(m_objWgt, "Equip/Resounance");//播放答谢的意思
            AorButton oneKey = UIUtils.GetChild<AorButton>(m_objWgt, "Equip/All");             //一键按钮
            mBtnEffect = UIUtils.GetChild(m_objWgt.transform, "Equip/All/Effect");

            // The Equip/Resounance button only plays a sound through OnBtnResposeClick; the
            // Equip/All button starts the one-key strengthen.
            mAllStrength.onClick.AddListener(OnBtnResposeClick);
            oneKey.onClick.AddListener(OneKeyStrengthEquip);

            mRawImage.LoadImage("Texture/Hero/EquipBG");
        }

        /// <summary>
        /// 装备点击事件
        /// </summary>
        /// <param name="type">跳转类型</param>
        /// <param name="equipPart">具体部位</param>
        private void ItemClick(int type/*跳转类型*/, int equipPart/*具体部位*/)
        {
            //检索背包
            List<ItemData> allItems = BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList;

            // Collects every bag equipment item whose configured part matches the clicked slot,
            // skipping null entries. HeroEquipModel receives this list, the piece currently worn
            // in that part and the jump type: 0 for no hint, 1 when a better piece is in the bag,
            // 2 when the worn piece can be strengthened, as set by EquipItem.RefreshItem.
            List<ItemData> items = allItems.FindAll(delegate (ItemData equ)
            {
                if (equ != null && ((EquipData)equ).GetBaseData<EquipConfig>().equipPart == equipPart)
                    return true;
                else
                    return false;
            });

            object[] objList = new object[] { type };

            var curEquip = m_RoleData.FindEquipmentWithPart((EquipPart)equipPart);

            // The callback redraws the whole panel when the opened panel reports an item, so the
            // slot hints and the one-key glow follow the change.
            HeroEquipModel.Inst.OpenPanel(items, m_RoleData, curEquip, (EquipPart)equipPart, delegate (EquipData item)
            {
                OnShowRole(m_RoleData, false);
            }, objList);
        }

        /// <summary>
        /// 更新英雄属性
        /// </summary>
        /// <param name="roleData"></param>
        public void OnShowRole(RoleData roleData, bool isShowEffect = false)
        {
            // m_RoleData is set here. ItemClick, isCanOnKeyStrength and OneKeyStrengthEquip all
            // read it, so OnShowRole has to run before any of them.
            m_RoleData = roleData;

            m_oldFighting = m_RoleData.Fighting;

            List<long[]> equips = roleData.EquipList;

            //l装备部位列表
            for (int i = 0; i < 4; i++)
            {
                // Each slot is first drawn as empty, which also assigns the candidate list that
                // the slot's click handler reads. It is drawn again with data only if a worn piece
                // of that part is found.
                EquipData equipData = null;
                m_ItemList[i].RefreshItem(equipData, m_RoleData, ItemClick);

                //找到属于该部位的装备，多装备的情况只会获取到第一件,依次查找直到找到有装备为止
                for (int t = 0; t < equips.Count; t++)
                {
                    // Each EquipList entry is a long[]. Element 0 is the config id, element 1 the
                    // uid, and element 2 is passed as the third EquipData argument.
                    EquipConfig equipConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<EquipConfig>(equips[t][0]);

                    if (equipConfig.equipPart.Equals(i + 1))
                    {
                        equipData = new EquipData(equips[t][0], equips[t][1].ToString(), (int)equips[t][2]);
                        // The slot plays its strengthen effect only when its uid is a key in
                        // mAllStrengDic, which holds keys right after a one-key reply.
                        m_ItemList[i].RefreshItem(equipData, m_RoleData, ItemClick,true,mAllStrengDic.ContainsKey(equips[t][1].ToString()));
                        break;
                    }
                }
            }

            // The glow holder is shown only while the current window's name is HeroWindow. The
            // effect prefab loads asynchronously and is parented under mBtnEffect when ready;
            // later calls just show the holder again.
            if (isCanOnKeyStrength())
            {
                if (mEffectObj == null)
                {
                    if (ShowWindowManager.Instance.CurrentWindow.ToString() == "HeroWindow" && mBtnEffect != null)
                    {
                        mBtnEffect.gameObject.SetActive(true);
                    }

                    ResourceTool.CreatObj("Effect/uiEffect/UI_qianghuachenggong01_effect/UI_qianghuachenggong01_effect", delegate (GameObject effect)
                    {
                        effect.transform.SetParent(mBtnEffect, false);
                        mEffectObj = effect;
                    });
                }
                else
                {
                    if (ShowWindowManager.Instance.CurrentWindow.ToString() == "HeroWindow" && mBtnEffect != null)
                    {
                        mBtnEffect.gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                if (mBtnEffect != null)
                    mBtnEffect.gameObject.SetActive(false);
            }

            // Cleared last, after the slot loop has used it to choose which slots play the effect;
            // clearing it earlier would suppress those effects.
            mAllStrengDic.Clear();
        }

        /// <summary>
        /// 是否能进行一键强化
        /// </summary>
        /// <returns></returns>
        private bool isCanOnKeyStrength()
        {
            // Returns true as soon as one worn piece reports CanStrength, and false for an empty
            // equip list. The sort mirrors OneKeyStrengthEquip's order, though only whether such a
            // piece exists matters here.
            bool onKeyStrength = false;
            var equips = BaseDataTypeExtends.clone(m_RoleData.EquipList);

            if (equips.Count <= 0)
            {
                return false;
            }

            equips = equips.OrderBy(o => o[2]).ToList(); //按照天赋装备位置排序
            for (int t = 0; t < equips.Count; t++)
            {
                long[] equip = equips[t];

                EquipData equipData = m_RoleData.FindEquipment(equip[1]); //查找装备

                if (equipData.CanStrength())
                {
                    onKeyStrength = true;
                    break;
                }
            }


            return onKeyStrength;
        }

        /// <summary>
        /// 一键强化
        /// </summary>
        public void OneKeyStrengthEquip()
        {
            // The plan is reset first, and the method returns with a tip when nothing is worn.
            mAllStrengDic.Clear();

            List<string> _showStringList = new List<string>();//一键提示栏
            _showStringList.Add(Lang.get("Tips_AllStrengthSucceed"));

            mOneKeyStrengthEquipInfp = ""; //清空数据缓存                       

            /*----------------------初始化部---------------------*/
            var equips = BaseDataTypeExtends.clone(m_RoleData.EquipList);

            if (equips.Count <= 0)
            {
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotEquipTips")); //没装备可一键强化提示
                return;
            }

            // Pieces are processed in ascending order of element 2 of each entry, and that order
            // decides which piece gets coin first when funds run short.
            equips = equips.OrderBy(o => o[2]).ToList(); //按照天赋装备位置排序
            
            int curCostMoney = 0;
            bool needCostMoney = true;

            // The pre-check finds the first piece, in that order, that is still below
            // CanStrengthMax, and stops with the coin tip if its next level is unaffordable. If
            // every piece is already at its cap, nothing returns here, and the plan below ends
            // with an empty dictionary and the max-level tip.
            for (int t = 0; t < equips.Count; t++)
            {
                long[] equip = equips[t];

                EquipData equipData = m_RoleData.FindEquipment(equip[1]); //查找装备

                int curIntersify = equipData.intersify;  //装备强化等级

                if (curIntersify < equipData.CanStrengthMax)
                {
                    EquipStrengthConfig _EquipStrengthConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(equipData.baseData.id);

                    // Money is indexed by the current strengthen level, so Money[n] is the price
                    // charged for one level up from level n.
                    if (!PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, _EquipStrengthConfig.Money[curIntersify]))
                    {
                        PopViewManager.Instance.ShowFloatView(Lang.get("Tips_CoinNotEnough")); //钱财不足以一键强化提示
                        return;//只检测玩家是否能继续强化	
                    }
                    else
                    {
                        break;
                    }
                }

            }



            /*------------------一键强化速算法------------------*/

            while (needCostMoney)//没钱强化跳出循环
            {
                // Each planning pass tries to buy one more level for every piece in order,
                // charging against the running total curCostMoney. curFull counts, within one
                // pass, the pieces that are at their cap or could not afford a level, and the loop
                // ends when it reaches the piece count. Example: piece A is at level 0 with max 2
                // and Money 100,200; piece B is at level 0 with max 1 and Money 50; the player
                // holds 300 coin. Pass 1 plans A+1 (total 100) and B+1 (total 150). In pass 2, A's
                // next level would need 350, so it gains 0; B is at its cap; curFull reaches 2 and
                // planning stops with A:1, B:1.
                int curFull = 0;                                      //已强化满计数和	

                for (int t = 0; t < equips.Count; t++)               //  按额顺序强化
                {
                    long[] equip = equips[t];

                    EquipData equipData = m_RoleData.FindEquipment(equip[1]); //查找装备

                    EquipStrengthConfig _EquipStrengthConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(equipData.baseData.id);//读取强化配置文件	

                    int curIntersify = equipData.intersify;               	//装备强化等级	

                    // Gains planned so far are added, so the simulation continues from the planned
                    // level rather than the stored one.
                    if (mAllStrengDic.ContainsKey(equipData.uid))
                        curIntersify += mAllStrengDic[equipData.uid];

                    if (curIntersify >= equipData.CanStrengthMax) //当前的等级到达强化上限
                    {
                        curFull++;
                        if (curFull >= equips.Count)
                        {
                            needCostMoney = false;
                            break;
                        }
                        continue;
                    }

                    // GetStrengthCost returns total_gain. The total is the new running cost and
                    // stays unchanged when the level is unaffordable; the gain is 1 or 0.
                    string[] strenghtCost = GetStrengthCost(curCostMoney, curIntersify, _EquipStrengthConfig).Split('_');//消耗个数和强度上升等级	

                    curCostMoney = StringUtils.ToInt(strenghtCost[0]);

                    int strengthUp = StringUtils.ToInt(strenghtCost[1]);//类型

                    // A piece's first planned gain adds its key, possibly with 0; later gains
                    // increase the stored count.
                    if (mAllStrengDic.ContainsKey(equipData.uid)) //更新缓存区字典	
                    {
                        if (equipData.intersify + mAllStrengDic[equipData.uid] <= equipData.CanStrengthMax)
                            mAllStrengDic[equipData.uid] += strengthUp;
                        else
                            strengthUp = 0;
                    }
                    else
                    {
                        if (equipData.intersify + strengthUp <= equipData.CanStrengthMax)
                            mAllStrengDic.Add(equipData.uid, strengthUp);
                        else
                            strengthUp = 0;
                    }

                    // A zero gain counts the piece as done only for this pass. The next pass tries
                    // it again at the same running cost.
                    if (strengthUp <= 0)//强化等级达到顶峰
                    {
                        curFull++;
                        if (curFull >= equips.Count)
                        {
                            needCostMoney = false;
                            break;
                        }
                    }
                }

            }

            /*-------------提示部-----------------------------*/

            if (mAllStrengDic.Count <= 0)
            {
                // Reached when every piece was already at its cap in the first pass.
                PopViewManager.Instance.ShowFloatView(Lang.get("Tips_LevelMax")); //一键强化到最高提示
                return;
            }

            // Builds the tip lines and the request string together. The request uses each piece's
            // configured equip part, not its uid; in the example above it becomes partA,1,partB,1
            // once the trailing comma is cut.
            foreach (string id in mAllStrengDic.Keys)
            {
                int curIntersify = mAllStrengDic[id];

                EquipData equipData = m_RoleData.FindEquipment(StringUtils.ToLong(id));//查找装备

                _showStringList.Add(EquipmentModel.Instance.GetIntensifyValueByLevel(equipData, curIntersify));

                if (curIntersify > 0)//优化服务器通讯协议
                    mOneKeyStrengthEquipInfp += equipData.baseConfig.equipPart + "," + curIntersify + ",";
            }

            mOneKeyStrengthEquipInfp = mOneKeyStrengthEquipInfp.Substring(0, mOneKeyStrengthEquipInfp.Length - 1); //优化服务器通讯协议                 

            // The reply's element 0 lists the updated pieces and element 1 carries the resource
            // changes. Each piece entry holds three values; element 1 is the uid and element 2 the
            // new strengthen level written into RoleData.
            GameNetBase.getNet<EquipmentNet>().AutoStrengthEquip(m_RoleData.uid, mOneKeyStrengthEquipInfp, delegate (object obj)
            {
                ErlArray data = obj as ErlArray;

                var erlArrayEquip = data.Value[0] as ErlArray;
                var erlArrayRes = data.Value[1] as ErlArray;

                ResourceUtils.RefreshResource(erlArrayRes);

                for (int j = 0; j < erlArrayEquip.Value.Length; j++) //装备更新数据
                {

                    long[] strengthInfo = new long[3];

                    ErlArray items = erlArrayEquip.Value[j] as ErlArray;

                    strengthInfo[0] = StringUtils.Str2Long(items.Value[0].GetValueString());
                    strengthInfo[1] = StringUtils.Str2Long(items.Value[1].GetValueString());
                    strengthInfo[2] = StringUtils.Str2Long(items.Value[2].GetValueString());

                    m_RoleData.SetEquipmentIntersify(strengthInfo[1], (int)strengthInfo[2]);
                }


                // Role stats are recomputed before OnShowRole. The redraw then shows the new
                // values and, with mAllStrengDic still filled, plays effects on the raised slots.
                m_RoleData.OnUpdateProp(RoleData.PropModelType.Equipment, true);

                OnShowRole(m_RoleData, true);

                //额外数据处理 
                AppMain.Instance.GlobalEvent.DispatchEvent(TaskChangeEvent.RefreshTaskModel);//刷新任务

                bool showResonance = ShowEquipResonace(_showStringList);

                //动态数据处理
                PopViewManager.Instance.ShowFloatView_Alone(_showStringList, showResonance);
            }
            );
        }

        private bool ShowEquipResonace(List<string> showStrings)
        {
            return false;
        }




        /// <summary>
        /// 获取强度消耗
        /// </summary>
        /// <param name="curCost">当前记录的总消耗</param>
        /// <param name="intersify">  强化等级</param>
        /// <param name="number">返回数组  强化次数   ，强化类型</param>
        /// <param name="_EquipStrengthConfig">强化配置文件</param>
        public string GetStrengthCost(int curCost, int intersify, EquipStrengthConfig _EquipStrengthConfig, int number = 1)
        {
            // Tries one level only. If the coin held covers the running total plus
            // Money[intersify], the total grows by that price and the gain is 1; otherwise both
            // stay as they were. Example: curCost 100, Money[0] 50 and 300 coin give 150_1.
            int needCost = curCost;

            int strengthUp = 0;                                    //强化等级的

            if (PlayerModel.Inst.CheckCoinEnough(ResType.Res_Money, _EquipStrengthConfig.Money[intersify] + needCost))
            {
                strengthUp++;
                needCost += _EquipStrengthConfig.Money[intersify];
            }

            return needCost + "_" + strengthUp;
        }

        public override void ShowWgt()
        {
            m_objWgt.SetActive(true);
        }

        public override void HideWgt()
        {
            m_objWgt.SetActive(false);
        }

        /// <summary>
        /// 点击了按钮
        /// </summary>
        public void OnBtnResposeClick()
        {
            GameAudioManager.Inst.PlayAudioByID(113);
        }
    }

    /// <summary>
    /// 装备数据类
    /// </summary>
    internal class EquipItem
    {
        private int mEquipPart;
        private ItemPref mItemPref;
        private Image canAdd;
        private Transform canReplace;
        private Transform canStrength;
        private EquipData mData;
        private RoleData mRoleData;
        /// <summary>
        /// Set on each refresh to 0 (no hint), 1 (better piece in the bag) or 2 (worn piece can be
        /// strengthened), and passed with mEquipPart to jumpBack on click.
        /// </summary>
        private int jumpType;//跳转类型
        private CallBack<int/*类型*/, int/*部位*/> jumpBack;//跳转参数
        /// <summary>
        /// Assigned only when the slot is refreshed as empty. The click handler reads it, so a slot
        /// must have been refreshed with null data before its first click, which OnShowRole does
        /// for every slot.
        /// </summary>
        private List<ItemData> needList;//可替换装备列表

        private Transform mEffect;       //强化结果光效
        private GameObject mEffectObj;
        private AorRawImage mIcon1;//背景图片
        public EquipItem(GameObject go, int equipPart)
        {
            mEquipPart = equipPart;
            mItemPref = go.GetComponent<ItemPref>();
            mIcon1 = go.transform.Find("icon1").GetComponent<AorRawImage>();
            canAdd = go.transform.Find("canAdd").GetComponent<Image>();
            canReplace = go.transform.Find("canReplace");
            canStrength = go.transform.Find("canStrength");

            canAdd.gameObject.SetActive(true);

            mEffect = go.transform.Find("Effect");
        }

        /// <summary>
        /// 刷新装备位置
        /// </summary>
        /// <param name="data"></param>
        /// <param name="role"></param>
        /// <param name="call"></param>
        public void RefreshItem(EquipData data, RoleData role = null, CallBack<int, int> call = null, bool isNeedClick = true, bool isShowEffect = false)
        {
            // Reset on each refresh so an old hint never carries over.
            jumpType = 0;
            mData = data;
            mRoleData = role;
            jumpBack = call;

            bool canChange = false;

            List<ItemData> allItems = BagManager.Inst.GetBag(ItemBagType.equipment).GetAllList;

            if (data != null)
            {
                //判断是否可以更换
                for (int i = 0; i < allItems.Count; i++)
                {
                    EquipData equip = allItems[i] as EquipData;

                    if (equip.baseConfig.equipPart == mEquipPart)
                    {
                        if (equip.quality > data.quality)
                        {
                            canChange = true;
                        }
                        else if (equip.quality == data.quality)
                        {
                            if (equip.intersify > data.intersify)
                                canChange = true;
                        }
                    }
                }

                if (isShowEffect)
                {
                    if (mEffectObj == null)
                    {
                        // The effect is loaded once and kept. Later refreshes deactivate and
                        // reactivate it to restart it.
                        ResourceTool.CreatObj("Effect/uiEffect/UI_qianghuazhuangbei01_effect/UI_qianghuazhuangbei01_effect", delegate (GameObject obj)
                        {
                            obj.transform.SetParent(mEffect, false);
                            mEffectObj = obj;
                        });
                    }
                    else
                    {
                        if (mEffectObj != null)
                        {
                            mEffectObj.gameObject.SetActive(false);
                            mEffectObj.gameObject.SetActive(true);
                        }
                    }
                  
                }
                else
                {
                    if (mEffectObj != null)
                    {
                        mEffectObj.gameObject.SetActive(false);
                    }
                }

                canReplace.gameObject.SetActive(canChange);
                if (canChange)
                    jumpType = 1;


                //显示是否可以强化
                canStrength.gameObject.SetActive(data.CanStrength() && !canChange);
                if (data.CanStrength() && !canChange)
                    jumpType = 2;

                canAdd.gameObject.SetActive(false);
            }
            else
            {

                if (mEffectObj != null)
                {
                    mEffectObj.gameObject.SetActive(false);
                }
                // For an empty slot the candidates are all bag equipment items of this part, and
                // the add hint shows only when there is at least one.
                needList = allItems.FindAll(delegate (ItemData equ)//显示可替换成可装备的图标
                {
                    if (((EquipData)equ).GetBaseData<EquipConfig>().equipPart == mEquipPart)
                        return true;
                    else
                        return false;
                });

                canAdd.gameObject.SetActive(needList.Count > 0);
                canReplace.gameObject.SetActive(false);
                canStrength.gameObject.SetActive(false);

                mIcon1.LoadImage("Texture/Hero/EquipIcon_" + mEquipPart, delegate (AorRawImage img)
                {
                    img.SetNativeSize();
                });
            }

            // The part placeholder image is visible only for an empty slot.
            mIcon1.gameObject.SetActive(data == null); //显示背景图片

            this.mItemPref.SetData(data);
            // Clicks are ignored when isNeedClick is false. An empty slot with no candidates shows
            // a tip instead of calling jumpBack.
            mItemPref.SetClick((GameObject go) =>
            {
                if (!isNeedClick)
                    return ;
                if (needList.Count <= 0 && mData == null)
                {

                    PopViewManager.Instance.ShowFloatView(Lang.get("Tips_NotAvailabeEquip"));                   
                    return;
                }

                    if (jumpBack != null)
                    {
                        jumpBack(jumpType, mEquipPart);
                    }

            }, true);
        }

    }
}
