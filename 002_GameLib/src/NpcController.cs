/*
 * Creates animated NPCs for unlocked buildings and, when a garrison exists, for the garrison.
 * Awake makes an "NPC" child root, subscribes to message-queue changes and loads the current set.
 * Each BuildingUpgrade change reruns the same filtering and loads only NPCs not yet created or
 * loading. Loading goes through ResourceTool with a callback that names, parents and layers the
 * object, starts its NpcAnimSprite and records it by id. This class only adds entries to npcs.
 */
using System;
using System.Collections.Generic;
using HonorCore;
using HonorCore.Config;
using HonorCore.Enent;
using HonorFore.App;
using HonorFore.Asset;
using UnityEngine;

namespace GameLib
{
    public class NpcController : MonoBehaviour
    {
        private Dictionary<int, NpcAnimSprite> npcs = new Dictionary<int, NpcAnimSprite>();
        private HashSet<int> loadingIds = new HashSet<int>();
        private GameObject npcRoot;
        private void Awake()
        {
            npcRoot = new GameObject("NPC");
            npcRoot.transform.SetParent(transform, false);
            AppMain.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshNPCEvent);
            RefreshNPC();
        }

        private void RefreshNPCEvent(params object[] args)
        {
            // args[0] must be an MSGQueueType; queue changes of other types are ignored.
            MSGQueueType type = (MSGQueueType)args[0];
            if (type == MSGQueueType.BuildingUpgrade)
                RefreshNPC();
        }

        private void RefreshNPC()
        {
            List<NpcConfig> list = FiltrateNeedShowNPC();
            for (int i = 0; i < list.Count; i++)
            {
                LoadNPC(list[i]);
            }
        }

        /// <summary>
        /// 筛选需要显示的NPC  只显示已解锁 守护军除外
        /// </summary>
        private List<NpcConfig> FiltrateNeedShowNPC()
        {
            List<NpcConfig> list = new List<NpcConfig>();
            // Every BuildingSID value is tried as a building id.
            foreach (BuildingSID npcId in Enum.GetValues(typeof(BuildingSID)))
            {
                BuildingItemData building = BuildingManager.Inst.GetMatchBuildingModel((long)npcId);
                if (building != null && building.IsUnLock())
                {
                    // An unlocked building can supply several NPC ids.
                    long[] npcIds = building.GetNPCID();
                    for (int i = 0; i < npcIds.Length; i++)
                    {
                        NpcConfig conf = ConfigManager.Instance.GetConfigFromDic<NpcConfig>(npcIds[i]);
                        list.Add(conf);
                    }
                }
            }
            if (FormationManager.Instance.IsHasGarrison())
            {
                string strNpcIds = GameUtils.GetGlobalDef(GlobalDef.GarrisonNPCID);
                // The setting is a '+'-separated id list, so "101+102" yields two configs;
                // long.Parse throws on a non-numeric entry.
                string[] NpcIds = strNpcIds.Split('+');
                for (int i = 0; i < NpcIds.Length; i++)
                {
                    NpcConfig conf = ConfigManager.Instance.GetConfigFromDic<NpcConfig>(long.Parse(NpcIds[i]));
                    list.Add(conf);
                }
            }
            return list;
        }

        private void LoadNPC(NpcConfig conf)
        {
            // Ids already created are skipped so refreshing after each upgrade only adds new NPCs.
            // Ids still loading are also skipped, so two refreshes before loading finishes load
            // the NPC once.
            if (npcs.ContainsKey((int)conf.id) || loadingIds.Contains((int)conf.id))
                return;
            if (npcRoot == null)
                return;
            // Marked before the load starts so refreshes during loading skip this id.
            loadingIds.Add((int)conf.id);
            ResourceTool.CreatObj("Role/Role2D/NPC/" + conf.models, (GameObject obj) =>
            {
                // Cleared in the callback once the object exists.
                loadingIds.Remove((int)conf.id);
                obj.name = conf.id.ToString();
                obj.transform.SetParent(npcRoot.transform);
                // The NPC takes the root's layer.
                obj.transform.SetLayer(npcRoot.layer);
                NpcAnimSprite anim = obj.AddComponent<NpcAnimSprite>();
                anim.Initialization(conf);
                npcs.Add((int)conf.id, anim);
            }, ELoadType.Default);
        }

        private void OnDestroy()
        {
            // Removes the subscription made in Awake.
            AppMain.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange, RefreshNPCEvent);
        }
    }
}
