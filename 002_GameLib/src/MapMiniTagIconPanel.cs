/*
 * Builds the mini-map legend by cloning the hidden "item" template, with one row per tag icon
 * config. Members of a sociaty get a row for every MapTagIconConfig, and others get only the row
 * for id 0. Each row shows the config's icon and description. Init never removes rows it made
 * before, so a second call duplicates the legend.
 */
using UnityEngine;
using HonorFore.App;
using UnityEngine.UI;
using HonorCore.Config;

namespace GameLib
{
    class MapMiniTagIconPanel : MonoSwitch
    {
        GameObject itemPrefab;
        Transform m_Tran;
        public override void OnAwake()
        {
            base.OnAwake();
            m_Tran = transform;
            itemPrefab = m_Tran.Find("item").gameObject;
        }

        public void Init()
        {
            if (SociatySystemModel.Inst.HasSociaty())
            {
                var ids = ConfigManager.Instance.GetConfigSidDic<MapTagIconConfig>();
                for (int i = 0; i < ids.Length; i++)
                {
                    MapTagIconConfig config = ConfigManager.Instance.GetConfigFromDic<MapTagIconConfig>(ids[i]);
                    GameObject item = UIUtils.AddChild(itemPrefab.gameObject);
                    item.transform.Find("Icon").GetComponent<AorImage>().LoadImage(config.atlasName, config.spriteName, null, config.materialName);
                    item.transform.Find("Writing").GetComponent<Text>().text = config.desc;
                    // With worldPositionStays set to false, each clone keeps its template's local
                    // position and scale under this panel.
                    item.transform.SetParent(m_Tran.gameObject.transform, false);
                    item.SetActive(true);
                }
            }
            else
            {
                MapTagIconConfig _Config = ConfigManager.Instance.GetConfigFromDic<MapTagIconConfig>(0);
                GameObject _SelfTagItem = UIUtils.AddChild(itemPrefab.gameObject);
                _SelfTagItem.transform.Find("Icon").GetComponent<AorImage>().LoadImage(_Config.atlasName, _Config.spriteName, null, _Config.materialName);
                _SelfTagItem.transform.Find("Writing").GetComponent<Text>().text = _Config.desc;
                _SelfTagItem.transform.SetParent(m_Tran.gameObject.transform, false);
                _SelfTagItem.SetActive(true);
            }

        }
    }
}
