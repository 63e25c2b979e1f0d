/*
 * Shows a help popup built from one text string passed as start argument 0, with an optional
 * second argument that positions the panel at the mouse. Two prefabs load in parallel, each
 * holding an AsyncCombiner handle, and RefreshUI runs through the combiner's completion call once
 * both handles have finished. RefreshUI splits the text into a title and numbered entries and
 * clones one entry row for each.
 */
using HonorFore.GUI.AorUI.layout;
using HonorFore.Asset;
using HonorCore.Misc;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class SoldierHelpWindow : AorWindowBase
    {
        public const string TITLE_PATH = "TSUprefabs/SoldierHelpWindow/titleContent";
        public const string MIN_CONTENT_PATH = "TSUprefabs/SoldierHelpWindow/minContent";

        private AorButton m_CloseBtn;

        private Transform m_Content;

        private OpenPanelFollowMousePosition m_FollowPanel;

        private string m_Info;
        private GameObject m_TitleObj;
        private GameObject m_MinContentObj;
        public override void OnAwake()
        {
            base.OnAwake();
            m_CloseBtn = transform.Find("mask").GetComponent<AorButton>();
            m_Content = transform.Find("Army/ScrollList/Viewport/Content");
            m_FollowPanel = transform.Find("Army").GetComponent<OpenPanelFollowMousePosition>();
            m_CloseBtn.onClick.AddListener(CloseWindow);
        }

        protected override void OnStart()
        {
            base.OnStart();

            object[] args = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.SoldierHelpWindow);
            m_Info = args[0].ToString();
            // A second argument is optional; when present it is unboxed as a Vector3, so it must
            // be exactly that type.
            if (args.Length > 1)
            {
                m_FollowPanel.MousePosition = (Vector3)args[1];
            }
            AsyncCombiner asyncCombiner = new AsyncCombiner();
            asyncCombiner.AddCompletionCall(() => 
            {
                RefreshUI();
            });
            Init(asyncCombiner);
        }

        private void Init(AsyncCombiner asyncCombiner)
        {
            // Every path in the callback calls Finish, including a failed load, so the completion
            // call is not left waiting on this handle.
            AsyncCombiner.AsyncHandle titleContentHandle = asyncCombiner.CreateAsyncHandle();
            ResourceTool.CreatObj(TITLE_PATH, (obj) =>
            {
                if (obj == null || gameObject == null)
                {
                    titleContentHandle.Finish();
                    if (obj != null)
                    {
                        Destroy(obj);
                    }
                    return;
                }
                obj.transform.SetParent(m_Content,false);
                // The title is hidden until RefreshUI has filled in its text.
                obj.SetActive(false);
                this.m_TitleObj = obj;
                titleContentHandle.Finish();
            }, ELoadType.Default);

            AsyncCombiner.AsyncHandle minContentHandle = asyncCombiner.CreateAsyncHandle();
            // The entry prefab is kept only as a template and is not placed in the scene;
            // RefreshUI clones it once per entry.
            AorLoadObj(MIN_CONTENT_PATH, (Object obj) =>
            {
                if (obj == null || this.gameObject == null)
                {
                    minContentHandle.Finish();
                    return;
                }
                this.m_MinContentObj = obj as GameObject;
                minContentHandle.Finish();
            }, ELoadType.Default);
        }

        private void RefreshUI()
        {
            // Text before '#' is the title and text after it is split on '$'; "Tips#Move$Attack"
            // gives the title "Tips" and the rows "1.Move" and "2.Attack". The string must contain
            // a '#'.
            string[] info = m_Info.Split(new char[] { '#'});
            m_TitleObj.GetComponentInChildren<AorText>().text = info[0];
            m_TitleObj.SetActive(true);
            info =info[1].Split(new char[] { '$'});
            GameObject item;
            for (int i = 0; i < info.Length; i++)
            { 
                item = UIUtils.AddChild(m_MinContentObj);
                item.transform.SetParent(m_Content, false);
                item.SetActive(true);
                // The count label on each row is blanked, since the number is put into the text
                // itself.
                item.transform.Find("count").GetComponent<AorText>().text = "";
                item.transform.Find("Text").GetComponent<AorText>().text = (i + 1) + "." + info[i];
            }
        }
        void CloseWindow()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.SoldierHelpWindow);
        }
    }
}
