/*
 * Builds attribute lists and values for equipment from two config tables, both looked up by the
 * item's base id. EquipConfig holds an item's base attributes and EquipStrengthConfig holds its
 * enhancement attributes. Each attribute is stored as a name/value pair of strings and read
 * through GameUtils.GetValue. Most results come back as lists of name/value string pairs for
 * display, and enhancement growth is the per-level value multiplied by the requested level. The
 * class is a lazily created singleton that Dispose clears.
 */
using HonorCore.Config;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameLib
{
    public class EquipmentModel : ModelBase
    {
        /// <summary>
        /// Created on the first Instance read and cleared by Dispose, so the next read after
        /// Dispose builds a new model.
        /// </summary>
        static EquipmentModel _instance = null;
        public static EquipmentModel Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new EquipmentModel();
                }
                return _instance;
            }
        }



        //英雄模块刷新装备对应数据
        #region

        /// <summary>
        /// 获取装备基本属性列表
        /// </summary>
        public List<KeyValuePair<string, string>> GetOriginAttr(EquipData data, bool showColor = true, bool _IsRangeAttr = false)
        {
            // A null item returns this empty list instead of throwing; the other methods here
            // dereference data directly.
            List<KeyValuePair<string, string>> temp = new List<KeyValuePair<string, string>>();
            if (data == null)
            {
                return temp;
            }
            // Never reassigned, so the skip below only drops entries whose name equals this
            // initial value.
            string equalAttribute = "";
            string attributeName;
            EquipConfig config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(data.baseData.id);
            for (int i = 0; i < config.Attribute.Length; i++)
            {
                if (config.Attribute[i][0] == equalAttribute)
                {
                    continue;
                }
                attributeName = config.Attribute[i][0];
                double value = GameUtils.GetValue(config.Attribute[i][1]);
                // With showColor the value becomes colored rich text with a plus sign, for example
                // 12 becomes "+12" inside a color tag; otherwise it is the plain number.
                temp.Add(new KeyValuePair<string, string>(attributeName, showColor ? string.Format("<color=#7fb05e>+{0}</color>", value) : value.ToString()));
            }
            return temp;
        }
        /// <summary>
        /// 获取强化属性列表
        /// </summary>
        public List<KeyValuePair<string, string>> GetIntensifyAttrByLv(EquipData data, int lv)
        {
            List<KeyValuePair<string, string>> kpv = new List<KeyValuePair<string, string>>();
            EquipStrengthConfig config = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(data.baseData.id);
            // Only the first enhancement attribute is used; any others in the row are ignored.
            string attributeName = config.Attribute[0][0];
            // Per-level value times level, for example 5 per level at lv 3 gives 15.
            double attr = GameUtils.GetValue(config.Attribute[0][1]) * lv;
            kpv.Add(new KeyValuePair<string, string>(attributeName, attr.ToString()));
            return kpv;
        }

        public List<KeyValuePair<string, string>> GetIntensifyInitializeAttr(EquipData data)
        {
            List<KeyValuePair<string, string>> kpv = new List<KeyValuePair<string, string>>();
            EquipStrengthConfig config = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(data.baseData.id);
            double attr = 0;
            EquipConfig configEquipment = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(data.baseData.id);
            // For each enhancement attribute, adds the item's base value for every EquipConfig
            // entry with the same name, so enhancement attributes the item has no base value for
            // add nothing.
            for (int i = 0; i < config.Attribute.Length; i++)
            {
                string attributeName = config.Attribute[i][0];

                for (int j = 0; j < configEquipment.Attribute.Length; j++)
                {
                    if (configEquipment.Attribute[j][0] == attributeName)
                    {
                        attr = GameUtils.GetValue(configEquipment.Attribute[j][1]);
                        kpv.Add(new KeyValuePair<string, string>(attributeName, attr.ToString()));
                    }
                }
            }
            return kpv;
        }

        public List<KeyValuePair<string, string>> GetNotIntensifyInitializeAttr(EquipData data)
        {
            List<KeyValuePair<string, string>> kpv = new List<KeyValuePair<string, string>>();
            EquipStrengthConfig config = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(data.baseData.id);
            double attr = 0;
            EquipConfig configEquipment = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(data.baseData.id);
            for (int i = 0; i < config.Attribute.Length; i++)
            {
                string attributeName = config.Attribute[i][0];
                bool inBaseTable = false;
                for (int j = 0; j < configEquipment.Attribute.Length; j++)
                {
                    if (configEquipment.Attribute[j][0] == attributeName)
                    {
                        inBaseTable = true;
                        attr = GameUtils.GetValue(configEquipment.Attribute[j][1]);
                    }
                }
                // Only enhancement attributes that have no base entry in EquipConfig are added
                // here, which is the complement of GetIntensifyInitializeAttr.
                if (!inBaseTable)
                {
                    kpv.Add(new KeyValuePair<string, string>(attributeName, attr.ToString()));
                }
            }
            return kpv;
        }

        public List<KeyValuePair<string, string>> GetIntensifyAttr(EquipData data, int lv)
        {
            List<KeyValuePair<string, string>> kpv = new List<KeyValuePair<string, string>>();
            EquipStrengthConfig config = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(data.baseData.id);
            string attributeName = config.Attribute[0][0];
            double attr = GameUtils.GetValue(config.Attribute[0][1]) * lv;
            double theattr = 0;
            EquipConfig configEquipment = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(data.baseData.id);
            // If several base entries share the name, the last one wins; if none match, the base
            // stays 0.
            for (int i = 0; i < configEquipment.Attribute.Length; i++)
            {
                if (configEquipment.Attribute[i][0] == attributeName)
                {
                    theattr = GameUtils.GetValue(configEquipment.Attribute[i][1]);
                }

            }
           
            // Total is base plus growth, for example base 100 with 5 per level at lv 3 gives
            // "115".
            kpv.Add(new KeyValuePair<string, string>(attributeName, (theattr + attr).ToString()));
            return kpv;
        }


        /// <summary>
        /// 根据等级获得强化属性值
        /// </summary>
        public string GetIntensifyValueByLevel(EquipData data, int lv)
        {
            EquipStrengthConfig config = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(data.baseData.id);
            string attributeName = config.Attribute[0][0];
            double attr = GameUtils.GetValue(config.Attribute[0][1]) * lv;
            // Concatenates the localized attribute name with the growth text produced by the
            // "SociatyColor_Green" entry.
            string itemName = Lang.get(attributeName) + Lang.get("SociatyColor_Green", " +" + attr);
            return itemName;
        }

        /// <summary>
        /// 根据等级和属性名获得强化属性值
        /// </summary>
        public int GetIntensifyGrpValueByName(EquipData data, int lv, string attributeName)
        {
            int attr = 0;
            
            EquipConfig config = ConfigManager.Instance.GetConfigFromDic<EquipConfig>(data.baseData.id);
            bool isHave = false;

            // Returns 0 unless the item's base attributes contain the requested name.
            for (int i = 0; i < config.Attribute.Length; i++)
            {
                if (config.Attribute[i][0] == attributeName)
                {
                    isHave = true;
                }
            }

            if (!isHave)
            {
                return attr;
            }

            EquipStrengthConfig strengthConfig = ConfigManager.Instance.GetConfigFromDic<EquipStrengthConfig>(data.baseData.id);
            for (int i = 0; i < config.Attribute.Length; i++)
            {
                if (config.Attribute[i][0] == attributeName)
                {
                    // The growth always comes from the first enhancement attribute whatever name
                    // was asked for, and the cast truncates, for example 2.5 per level at lv 3
                    // gives 7.
                    attr = (int)(GameUtils.GetValue(strengthConfig.Attribute[0][1]) * lv);
                }
            }


            return attr;
        }

        #endregion

        public void Dispose()
        {
            // Drops the shared instance only; a caller that already holds the old reference can
            // keep using it.
            _instance = null;
        }
    }
}
