/*
 * Fills a formation info panel of seven slots from either the player's FormationData or another
 * player's OtherFormationData. OnAwake caches the text fields, two strategy nodes and seven
 * ItemPref slots named 0 through 6. Both RefreshPanel overloads set power, soldier count and load
 * text, then walk the slots. Slot 6 always shows a fixed localised label; slots 0 to 5 show the
 * role placed at that position, or an empty placeholder. The overloads differ in how a role is
 * found, a search over a list versus a dictionary lookup, and only the second writes the role
 * level.
 */
using System.Collections.Generic;
using HonorFore.App;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class MapBuildingFormationInfoPanel : MonoSwitch
    {
        private Text powerText;
        private Text soliderNumText;
        private Text weaponText;
        private Text bearText;

        private List<Transform> strategyItems;
        private List<ItemPref> formationItems;

        public override void OnAwake()
        {
            base.OnAwake();
            Transform infoPanel = transform.Find("Info");
            powerText = infoPanel.Find("PowerValue").GetComponent<Text>();
            soliderNumText = infoPanel.Find("SoldierCount").GetComponent<Text>();
            weaponText = infoPanel.Find("WeaponCount").GetComponent<Text>();
            bearText = infoPanel.Find("Bear").GetComponent<Text>();

            strategyItems = new List<Transform>();
            Transform spanel = transform.Find("StrategyPanel");
            // Strategy nodes are children of StrategyPanel named 0 and 1.
            for (int i = 0; i < 2; i++)
            {
                strategyItems.Add(spanel.Find(i.ToString()));
            }

            formationItems = new List<ItemPref>();
            // Slots are children named 0 to 6; RefreshPanel relies on this order and treats index
            // 6 specially.
            for (int i = 0; i < 7; i++)
            {
                formationItems.Add(transform.Find(i.ToString()).GetComponent<ItemPref>());
            }
        }
        public void RefreshPanel(FormationData _data)
        {
            // Each Lang.get call formats its localised template with the given value.
            powerText.text = Lang.get("MapFormationInfoWindow_Info3", _data.GetFighting());
            soliderNumText.text = Lang.get("MapFormationInfoWindow_Info4", _data.GetCurrentSoilderCount());
            bearText.text = Lang.get("MapFormationInfoWindow_Info6", _data.GetBearLoad());
            List<RoleData> heroList = _data.GetRoleList();
            for (int i = 0; i < formationItems.Count; i++)
            {
                // Copied into a local so the lambda below captures this iteration's slot number.
                int tempIndex = i;
                ItemPref launch = formationItems[i];
                // Slot 6 never shows a role, only the QuickFormationQueuezEmptyArmant text with
                // star, level, soldier type and slider hidden.
                if (tempIndex == 6)
                {
                    launch.SetData(null);
                    launch.ShowName(true, false, Lang.get("QuickFormationQueuezEmptyArmant"));
                    launch.ShowStar(false, 0, false, 6);
                    launch.ShowLevel(false);
                    launch.ShowSoldierType(false);
                    launch.ShowSlider(0, false, 0);
                    continue;
                }
                // Takes the first role whose CurrentPositionIndex equals the slot; with no match
                // it is null and the empty-slot branch runs.
                RoleData roleInfo = heroList.Find((_value) =>
                {
                    return _value.CurrentPositionIndex == tempIndex;
                });
                if (roleInfo != null)
                {
                    launch.SetData(roleInfo, false);
                    // Sets the frame from the role's quality and its icon name with _Link
                    // appended.
                    launch.transform.GetComponentInChildren<ItemPrefBase>().SetData(roleInfo.baseConfig.quality, roleInfo.baseConfig.icon + "_Link");
                    launch.ShowStar(true, 0, false, 6);
                    launch.ShowSoldierType(true);
                    launch.ShowLevel(true);
                    launch.ShowTroops(false);

                    int tempStarNum = roleInfo.Star;
                    launch.ShowStar(true, tempStarNum, true, 7);

                    launch.transform.Find("HPSlider/Text").GetComponent<Text>().text = roleInfo.CurrentSoldierCount + "/" + roleInfo.MaxSoldierCount;
                    // Slider fraction is current over max soldiers, so 300 of 600 gives 0.5.
                    launch.ShowSlider((float)roleInfo.CurrentSoldierCount / (float)roleInfo.MaxSoldierCount, true, 0);

                    launch.ShowName(true, true, roleInfo.name);

                    // Stage 0 shows nothing and stage 2 shows +2, coloured by the role's quality.
                    string value = roleInfo.Stage == 0 ? "" : "+" + roleInfo.Stage;
                    Text nameText = launch.transform.Find("nameBG/Text/Text").GetComponent<Text>();
                    nameText.color = GameUtils.GetColorByQuality(roleInfo.Quality);
                    nameText.text = value;
                    // Skips the empty-slot code below.
                    continue;
                }
                // Empty slot: hides role details and shows placeholder texts.
                launch.SetData(null);
                launch.ShowStar(false, 0, false, 6);
                launch.ShowLevel(false);
                launch.ShowTroops(false);
                launch.ShowSoldierType(false);
                launch.ShowSlider(0, true, 0);
                launch.ShowName(true, true, Lang.get("QuickFormationQueuezEmpty3"));
                // Slots are reused across calls, so texts left from a previous role are cleared.
                launch.transform.Find("nameBG/Text/Text").GetComponent<Text>().text = "";
                launch.transform.Find("WeaponSlider/Text").GetComponent<Text>().text = "";
                launch.transform.Find("HPSlider/Text").GetComponent<Text>().text = Lang.get("QuickFormationQueuezEmpty1");
            }
        }

        /// <summary>
        /// Same layout as the FormationData overload, but fed from another player's summary values.
        /// </summary>
        public void RefreshPanel(OtherFormationData _data)
        {
            powerText.text = Lang.get("MapFormationInfoWindow_Info3", _data.FightValue);
            soliderNumText.text = Lang.get("MapFormationInfoWindow_Info4", _data.AllSoliderCount);
            bearText.text = Lang.get("MapFormationInfoWindow_Info6", _data.GetBearLoad());
            for (int i = 0; i < formationItems.Count; i++)
            {
                int tempIndex = i;
                ItemPref launch = formationItems[i];
                // Slot 6 gets the same fixed label as in the other overload.
                if (tempIndex == 6)
                {
                    launch.SetData(null);
                    launch.ShowName(true, false, Lang.get("QuickFormationQueuezEmptyArmant"));
                    launch.ShowStar(false, 0, false, 6);
                    launch.ShowLevel(false);
                    launch.ShowSoldierType(false);
                    launch.ShowSlider(0, false, 0);
                    continue;
                }

                RoleSimpleData roleInfo = null;
                // RoleList is keyed by slot index; a missing key leaves roleInfo null, which leads
                // to the empty path.
                if (_data.RoleList.ContainsKey(tempIndex))
                {
                    roleInfo = _data.RoleList[tempIndex];
                }
                if (roleInfo != null)
                {
                    launch.SetData(roleInfo, false);
                    launch.transform.GetComponentInChildren<ItemPrefBase>().SetData(roleInfo.baseConfig.quality, roleInfo.baseConfig.icon + "_Link");
                    launch.ShowStar(true, 0, false, 6);
                    launch.ShowSoldierType(true);
                    launch.ShowLevel(true);
                    launch.ShowTroops(false);

                    int tempStarNum = roleInfo.Star;
                    launch.ShowStar(true, tempStarNum, true, 7);

                    launch.transform.Find("HPSlider/Text").GetComponent<Text>().text = roleInfo.CurrentSoldierCount + "/" + roleInfo.MaxSoldierCount;
                    // Only this overload writes the level into quality/Text.
                    launch.transform.Find("quality/Text").GetComponent<Text>().text = roleInfo.Lv.ToString();
                    launch.ShowSlider((float)roleInfo.CurrentSoldierCount / (float)roleInfo.MaxSoldierCount, true, 0);

                    launch.ShowName(true, true, roleInfo.name);

                    // Stage suffix: 0 gives an empty string, otherwise +stage.
                    string value = roleInfo.Stage == 0 ? "" : "+" + roleInfo.Stage;
                    Text nameText = launch.transform.Find("nameBG/Text/Text").GetComponent<Text>();
                    nameText.color = GameUtils.GetColorByQuality(roleInfo.Quality);
                    nameText.text = value;
                    continue;
                }
                launch.SetData(null);
                launch.ShowStar(false, 0, false, 6);
                launch.ShowLevel(false);
                launch.ShowTroops(false);
                launch.ShowSoldierType(false);
                launch.ShowSlider(0, true, 0);
                launch.ShowName(true, true, Lang.get("QuickFormationQueuezEmpty3"));
                // Clears texts a previous role may have left in this reused slot.
                launch.transform.Find("nameBG/Text/Text").GetComponent<Text>().text = "";
                launch.transform.Find("WeaponSlider/Text").GetComponent<Text>().text = "";
                launch.transform.Find("HPSlider/Text").GetComponent<Text>().text = Lang.get("QuickFormationQueuezEmpty1");
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
