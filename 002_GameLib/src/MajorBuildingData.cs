/*
 * Plain data holders with public fields and no logic: MajorBuildAreaItemData describes a building
 * area together with the ids of the buildings in it, and MajorCityBuildingItemData gathers one
 * building's data with the scene objects used to show its states and effects.
 */
using System.Collections.Generic;
using UnityEngine;
namespace GameLib
{
    public class MajorBuildAreaItemData
    {
        public int areaType;
        public Transform BuildAreaPosTran;
        public GameObject BuildingShowUnlockEffect;
        public MainGameBildingAreaShowItem BuildingShowItem;
        public HonorFore.GUI.AorUI.Components.FloatingItemHandler ShowFloatingItem;
        public bool isShowLock;
        /// <summary>
        /// Initialized at construction, so a new instance starts with an empty list rather than
        /// null; as a List it also accepts duplicate ids.
        /// </summary>
        public List<long> BuildingAreaSIDList = new List<long>();
    }

    public class MajorCityBuildingItemData
    {
        public long BuildingAreaSID;
        public BuildingAreaItemData BuildingAreaItemData;
        public Transform BuildingPosReferCollider;
        public HonorFore.GUI.AorUI.Components.FloatingItemHandler ShowFloatingItem;
        public MainGameBuildingShowItem BuildingShowItem;
        public Transform BuildingParentShowModel;
        public Transform BuildingResourceShowModel;

        public string BuildingOnLoadingPath;

        public GameObject BuildingShowUnlockEffect;
        public GameObject BuildingShowLockEffect;
        public GameObject NoBuildingEffect;
        public GameObject ResourceBuildingNormalState;
        public GameObject ResourceBuildingHalfState;
        public GameObject ResourceBuildingFullState;
        public GameObject UpgradeAnimationModel;
        public GameObject SelfEffect;
    }
}
