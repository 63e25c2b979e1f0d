using UnityEngine;
using HonorFore.App;
using UnityEngine.UI;
using HonorCore.Misc;
using System.Collections.Generic;
using HonorCore.MiniJson;
using HonorCore.Enent;

namespace GameLib
{
    public class LoginNoticeView : MonoSwitch
    {

        Transform context;
        Button btn;


        public override void OnAwake()
        {
            base.OnAwake();
            context = transform.Find("Bg");
            btn = context.GetComponent<Button>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            btn.onClick.AddListener(OnClickNotice);
            AppMain.Instance.GlobalEvent.AddEvent(eSDKEvent.GetMaintainNoticeSuccess, OnSDKBeforeNotice);
        }

        /// <summary>
        /// The payload is a JSON string decoded as an array of notice objects; null or empty
        /// payloads are ignored.
        /// </summary>
        private void OnSDKBeforeNotice(params object[] args)
        {
            string result = args[0] as string;
            if (!string.IsNullOrEmpty(result))
            {
                List<object> list = Json.Decode(result) as List<object>;            
                InitNoticeList(list);
            }
        }


        /// <summary>
        /// 初始化
        /// </summary>
        private void InitNoticeList(List<object> list)
        {

            // The shared notice list is rebuilt from each payload rather than appended to.
            LoginModel.Inst.NoticeList.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                LoginModel.Inst.NoticeList.Add(new LoginNotice(list[i] as Dictionary<string, object>));
            }
            // isBirthday is always true, so the auto-open below depends only on the two window
            // flags.
            bool isBirthday = true;


            LoginModel.Inst.NoticeList.Sort((a, b) =>
            {
                // Descending by sortIndex (x10 weight), then descending by id for ties.
                return a.sortIndex.CompareTo(b.sortIndex) * -10 + a.id.CompareTo(b.id) * -1;
            });

            // The notice button hides itself when no notices arrive.
            if (LoginModel.Inst.NoticeList.Count > 0)
            {
                gameObject.SetActive(true);
                // isThisOpen is set before opening so later calls, including OnClickNotice, do not
                // open the window twice.
                if (isBirthday && !ServerNoticeWindow.isThisOpen && LoginController.isThisOpen)
                {
                    ServerNoticeWindow.isThisOpen = true;
                    ShowWindowManager.Instance.OpenUI(Def.eWindowType.ServerNoticeWindow, ELoadType.Sync);

                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        private void OnClickNotice()
        {
            if (!ServerNoticeWindow.isThisOpen)
            {
                ServerNoticeWindow.isThisOpen = true;
                ShowWindowManager.Instance.OpenUI(Def.eWindowType.ServerNoticeWindow, ELoadType.Sync);
            }
        }

        /// <summary>
        /// Removes the global listener so the event does not call into a destroyed view.
        /// </summary>
        protected override void OnDestroy()
        {
            AppMain.Instance.GlobalEvent.RemoveEvent(eSDKEvent.GetMaintainNoticeSuccess, OnSDKBeforeNotice);
            base.OnDestroy();
        }
    }
}
