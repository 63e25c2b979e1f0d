/*
 * Lists every SelectLangConfig entry and marks the language saved on this device. OnAwake hides
 * the row template and wires the close button. OnStart clones one row per config. Picking the
 * current language only closes the window. Picking another one switches the font, saves the
 * choice, closes the window and reloads the game tables, then opens TS_SwitchLangPage once the
 * reload finishes.
 */
using System;
using HonorCore.Config;
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using HonorFore.App;

namespace GameLib
{
    /// <summary>
    /// 选择语言: one entry per SelectLangConfig. Choosing another language saves it, swaps the
    /// fonts, reloads the game tables in that language and reopens the current scene.
    /// </summary>
    public class SelectLangWindow : AorWindowBase
    {
        private Transform m_ItemRoot;
        private GameObject m_ItemTemp;

        public override void OnAwake()
        {
            base.OnAwake();
            m_ItemRoot = transform.Find("Window#/ScrollList/Grid");
            m_ItemTemp = transform.Find("Window#/ScrollList/Grid/Item").gameObject;
            // The template stays hidden so that only clones appear; each clone is switched on in
            // OnStart.
            m_ItemTemp.SetActive(false);
            transform.Find("Window#/closeBtn").GetComponent<AorButton>().onClick.AddListener(CloseWindow);
        }

        protected override void OnStart()
        {
            base.OnStart();
            // The current id is read once, so every row compares against the language that was
            // saved when the window opened.
            long curId = SelectLangConfig.GetIdByLangType(PlayerPrefsManager.Instance.GetPlayerPrefSystemLang());
            long[] ids = ConfigManager.Instance.GetConfigSidDic<SelectLangConfig>();
            for (int i = 0; i < ids.Length; i++)
            {
                SelectLangConfig config = ConfigManager.Instance.GetConfigFromDic<SelectLangConfig>(ids[i]);
                GameObject item = UIUtils.AddChild(m_ItemTemp, m_ItemRoot);
                item.SetActive(true);
                item.GetComponentInChildren<AorText>().text = config.LangName;
                UIUtils.GetChild(item, "select").SetActive(config.id == curId);
                // config is declared inside the loop, so each row's closure keeps its own entry.
                item.GetComponent<AorButton>().onClick.AddListener(() => SelectLang(config, curId));
            }
        }

        private void SelectLang(SelectLangConfig config, long curId)
        {
            if (config.id == curId)
            {
                CloseWindow();
                return;
            }
            // LangType must be the name of an ISOLanguage member for the parse to give a language.
            ISOLanguage lang = (ISOLanguage)Enum.Parse(typeof(ISOLanguage), config.LangType);
            // The LangConfig row is looked up by the enum's integer value.
            Main.Inst.SwitchLanguageFont(ConfigManager.Instance.GetConfigFromDic<LangConfig>((long)(int)lang));
            // The choice is saved before the tables are reloaded, and it persists for later
            // launches.
            PlayerPrefsManager.Instance.SetPlayerPrefSystemLang(lang);
            CloseWindow();
            // TS_SwitchLangPage opens only after RefreshConfig reports that it has finished.
            Main.Inst.RefreshConfig(() => ShowWindowManager.Instance.OpenUI(Def.eWindowType.TS_SwitchLangPage));
        }

        private void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SelectLangWindow);
        }
    }
}
