/*
 * Fills an item detail panel for equipment. It shows the name tinted by quality, the enhancement
 * level against its cap, the base attributes with the current enhancement bonus added, and the
 * item's set bonuses, which turn green once every set piece is counted as equipped. OnAwake must
 * run first to cache the child nodes. RefreshPanel then either blanks the panel through UpdateNull
 * or runs UpdateTopPanel followed by UpdateEquipAttr. Attribute rows are pooled in two lists that
 * only grow; rows beyond the current count are hidden, not destroyed, and an equipment list handed
 * in once keeps overriding the role's own list on later refreshes.
 */
using System.Collections.Generic;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace GameLib {
	public class EquipInfoPanel : MonoSwitch {
		private GameObject m_objItem;
		private AorText m_txtLv; 			//装备强化等级
		private AorText m_txtName;			//装备名称
		private GameObject m_objTitle1; 	//第一个标题----当前
		private GameObject m_objTitle2;   
		private AorText mTittle2;			//第二个标题----原始  
		private GameObject m_objAttrTemp;	//属性模板
		private GameObject m_objSuitAttrTemp;	//属性模板
		private GameObject m_objGridParent;
		private GridLayoutGroup mCurGrid;
		private GridLayoutGroup mOriginGrid;

		/// <summary>
		/// Pooled set-bonus rows cloned from m_objSuitAttrTemp; row i shows suitAttribute[i].
		/// </summary>
		private List<GameObject> m_kAttrList = new List<GameObject>();	//属性列表

		/// <summary>
		/// Pooled base-attribute rows; row i matches the i-th entry of the original attribute list.
		/// </summary>
		private List<SpecAttrItem> m_OriginkAttrList = new List<SpecAttrItem>(); //属性集合

		private List<EquipData> equipDatas;
		/// <summary>
		/// Set by RefreshPanel only when a list is passed, so a later call without a list leaves
		/// the previous one in place.
		/// </summary>
		private List<EquipData> mTempEquipDatas;

		public override void OnAwake() {
			base.OnAwake();
			m_objItem = UIUtils.GetChild(gameObject, "Item", true);
			m_txtName = UIUtils.GetChild<AorText>(m_objItem, "itemPos/nameBG/Text", true);
			m_txtLv = UIUtils.GetChild<AorText>(m_objItem, "itemPos/Level", true);
			m_objGridParent = UIUtils.GetChild(m_objItem, "Sv/Panel", true);
			mCurGrid = UIUtils.GetChild<GridLayoutGroup>(m_objItem, "Sv/Panel/Grid/CurGrid", true);
			mOriginGrid = UIUtils.GetChild<GridLayoutGroup>(m_objItem, "Sv/Panel/Grid/OriginGrid", true);
			m_objTitle1 = UIUtils.GetChild(m_objItem, "Sv/Panel/Grid/Title1", true);
			m_objTitle2 = UIUtils.GetChild(m_objItem, "Sv/Panel/Grid/Title2", true);
			mTittle2 = UIUtils.GetChild<AorText>(m_objItem, "Sv/Panel/Grid/Title2/Txt_Name", true);
			m_objAttrTemp = UIUtils.GetChild(m_objItem, "Sv/Panel/Prefab/Attr", true);
			m_objSuitAttrTemp = UIUtils.GetChild(m_objItem, "Sv/Panel/Prefab/AttName", true);
		}

		/// <summary>
		/// 更新界面
		/// </summary>
		/// <param name="_data">道具数据</param>
		/// <param name="_owner">拥有者</param>
		public void RefreshPanel(ItemData _data, RoleData _owner, bool bConfig = false, List<EquipData> mEquipDatas=null) {
			// A null item clears the panel, while other non-equipment types fall through and leave
			// it unchanged.
			if (_data == null) {
				UpdateNull();
				return;
			}

			if(_data.GetBagType == ItemBagType.equipment) {
				if (mEquipDatas != null)
				{
					mTempEquipDatas=mEquipDatas;
				}
				UpdateTopPanel(_data, _owner);
				UpdateEquipAttr(_data);
			}			
		}

		/// <summary>
		/// Hides rows instead of removing them so the next refresh can reuse them.
		/// </summary>
		private void UpdateNull() {
			m_txtName.text = "";
			m_txtLv.text = "";
			for(int _nIndex = 0; _nIndex < m_kAttrList.Count; _nIndex++) {
				m_kAttrList[_nIndex].SetActive(false);
			}

			for(int _nIndex = 0; _nIndex < m_OriginkAttrList.Count; _nIndex++) {
				m_OriginkAttrList[_nIndex].Hide();
			}
			m_objTitle1.SetActive(false);
			m_objTitle2.SetActive(false);
		}

		/// <summary>
		/// 顶部描述信息更新
		/// </summary>
		private void UpdateTopPanel(ItemData _data, ItemData _owner) {
			//道具信息
			if(_data is EquipData) {
				EquipData _equip = _data as EquipData;
				m_txtName.text = _equip.baseConfig.name;
				m_txtName.color = GameUtils.GetColorByQuality(_equip.baseConfig.quality);
				// The current level goes through the localized format key and is joined to the cap
				// with "/", so level 5 with a cap of 15 gives the formatted 5 followed by "/15".
				string curIntensiryLv = Lang.get("SociatyColor_Green",_equip.intersify) + "/" + _equip.baseConfig.StrengthenMax;
				m_txtLv.text = Lang.get("Common_Level_4",curIntensiryLv);  
			} else {
				m_txtName.text = _data.baseData.name;
			}
		}

		/// <summary>
		/// 更新装备属性
		/// </summary>
		private void UpdateEquipAttr(ItemData _data) {
			//当前
			EquipData _equip = _data as EquipData;
			// Assumes an equipment-type item is an EquipData.
			EquipConfig _config = _equip.baseConfig;

			m_txtName.text = _data.baseData.name;
			
			m_objTitle1.SetActive(true);
			m_objTitle2.SetActive(true);
		
			//装备强化属性
			List<KeyValuePair<string, string>> _curAttrList = EquipmentModel.Instance.GetIntensifyAttrByLv(_equip, _equip.intersify);
			//原始
			List<KeyValuePair<string, string>> _originAttrList = EquipmentModel.Instance.GetOriginAttr(_equip, false);

			//更新原生属性
			for(int _nIndex = 0; _nIndex < m_OriginkAttrList.Count; _nIndex++) {
				m_OriginkAttrList[_nIndex].Hide();
			}

			// A row is created only when the pool is shorter than the list, so after showing six
			// attributes a five-attribute item reuses five rows and the sixth stays hidden by the
			// loop above.
			for(int _nIndex = 0; _nIndex < _originAttrList.Count; _nIndex++) {
				if(m_OriginkAttrList.Count <= _nIndex) {
					GameObject _obj = UIUtils.AddChild(m_objAttrTemp, mCurGrid.transform);
					SpecAttrItem _attrItem = new SpecAttrItem(_obj);
					m_OriginkAttrList.Add(_attrItem);
				}

				string _addValue = "";
				// The bonus is looked up only for enhanced items, taking the first enhancement
				// entry with the same key; for example base "100" with a matching "20" displays
				// 120.
				if(_equip.intersify > 0) {
					for(int _curIndex = 0; _curIndex < _curAttrList.Count; _curIndex++) {
						if(_curAttrList[_curIndex].Key == _originAttrList[_nIndex].Key) {
							_addValue = _curAttrList[_curIndex].Value;
							break;
						}
					}
				}
				m_OriginkAttrList[_nIndex].UpdateData(_originAttrList[_nIndex].Key, _originAttrList[_nIndex].Value, _addValue);
			}

			//激活的套装
			int _activationNum = 0;
			// 另一个装备
			RoleData _roleData= HeroInfoModel.Instance.CurRoleData;
			if(_roleData!=null){
				 equipDatas = _roleData.GetEquipmentDataList();
			}
			// A list passed to RefreshPanel takes precedence over the current role's equipment.
			if (mTempEquipDatas != null)
			{
				equipDatas = mTempEquipDatas;
			}
			long[] _suits = _config.suitID;
			// All set rows are hidden first, and only as many as the item's suitAttribute entries
			// are shown again below.
			for(int _index = 0; _index < m_kAttrList.Count; _index++) {
				m_kAttrList[_index].SetActive(false);
			}

			// Counts equipped entries whose config id is in the set, so with four set ids and
			// three of them worn the title reads 3 of 4; two entries with the same id both count.
			for(int e = 0; e < equipDatas.Count; e++) {
				if(_suits.Contains(equipDatas[e].baseConfig.id)) {
					_activationNum += 1;
				}
			}

			mTittle2.text = Lang.get("BagItemInfoPanel_7",_activationNum, _suits.Length);

			for(int _nIndex = 0; _nIndex < _config.suitAttribute.Length; _nIndex++) {
				// Each entry holds a language key at [0] and a value string at [1].
				string[] equipAtt = _config.suitAttribute[_nIndex];
				//特殊属性
				if(m_kAttrList.Count <= _nIndex) {
					GameObject _obj = UIUtils.AddChild(m_objSuitAttrTemp, mOriginGrid.transform);
					m_kAttrList.Add(_obj);
				}
				m_kAttrList[_nIndex].SetActive(true);
				AorText _txtName = m_kAttrList[_nIndex].GetComponent<AorText>();
				AorText _txtValue = m_kAttrList[_nIndex].transform.Find("Value").GetComponent<AorText>();
				_txtName.text = Lang.get(equipAtt[0]);
				_txtValue.text = "+" + GameUtils.GetValueDes(equipAtt[1]);
				// Rows turn green only when the count equals the number of set ids, for example 4
				// of 4 but not 3 of 4.
				if(_activationNum == _config.suitID.Length) {
					_txtName.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, _txtName.text);
					_txtValue.text = ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen, _txtValue.text);
				}
			}
		}
		/// <summary>
		/// Wraps one pooled base-attribute row. UpdateData shows it with an icon named "icon_" plus
		/// the key from the common atlas, and with the base value plus the bonus, both parsed as
		/// doubles.
		/// </summary>
		private class SpecAttrItem {
			private GameObject m_objItem;
			private Text m_txtAttrValue;
			private AorImage mIcon;
			public SpecAttrItem(GameObject obj) {
				m_objItem = obj;
				mIcon = UIUtils.GetChild<AorImage>(m_objItem, "icon", true);
				m_txtAttrValue = UIUtils.GetChild<Text>(m_objItem, "Lv", true);
			}
			public void UpdateData(string key, string value, string addValue) {
				m_objItem.SetActive(true);
				mIcon.LoadImage("Atlas/Common/RGB/Common_RGB", "icon_" + key, null);
				double tempValue = StringUtils.ToDouble(value);
				if(!string.IsNullOrEmpty(addValue)) {
					tempValue += StringUtils.ToDouble(addValue);
				}
				m_txtAttrValue.text = tempValue.ToString();
			}
			public void Hide() {
				m_objItem.SetActive(false);
			}
		}
	}
}
