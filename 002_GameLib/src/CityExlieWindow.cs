/*
 * Shows a prompt with a name, a map position and a tip, all taken from the start arguments of the
 * CityExlieWindow window, plus two buttons. OnAwake caches the child Text and AorButton
 * components. OnStart then reads the five start arguments, fills the texts according to the
 * CityExlieType, and wires the buttons. Btn1 closes the window, passing along the CallBack it was
 * given. Btn2 calls CityExlieModel.Inst.MapRevenge, and that call's completion either closes the
 * window or, if the window is already gone, dispatches OnSpecialWindowFinish.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Misc;
using HonorFore.App;

namespace GameLib
{
    public class CityExlieWindow : AorWindowBase
    {
        Text nameText, posText,tipText;
        AorButton btn1, btn2;
        /// <summary>
        /// CallBack taken from the fifth start argument and handed to CloseUI on every close path.
        /// </summary>
        CallBack callBack;
        Vector2 pos;
        public override void OnAwake()
        {
            base.OnAwake();
            // The "pos" text is a child of the "name" text, and both sit under Panel/Tip. If a
            // child is renamed, Find returns null and the GetComponent call after it throws.
            Transform panelT = transform.Find("Panel");
            Transform tipT = panelT.Find("Tip");
            nameText = tipT.Find("name").GetComponent<Text>();
            posText = nameText.transform.Find("pos").GetComponent<Text>();
            tipText = tipT.Find("tip").GetComponent<Text>();

            btn1 = panelT.Find("Btn1").GetComponent<AorButton>();
            btn2 = panelT.Find("Btn2").GetComponent<AorButton>();
            

        }

        public void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.CityExlieWindow, callBack);
        }

        protected override void OnStart()
        {
            base.OnStart();

            // The arguments must arrive in this order: name string, position string for
            // MapUtils.StrToUV, attacker uid string, CityExlieType value, CallBack. The `as` casts
            // give null on a mismatch, but the enum unboxing at index 3 throws.
            object[] objs = ShowWindowManager.Instance.GetStartArgs(Def.eWindowType.CityExlieWindow);
            string name = objs[0] as string;
            pos = MapUtils.StrToUV(objs[1] as string);
            string atkUid = objs[2] as string;
            CityExlieModel.CityExlieType type = (CityExlieModel.CityExlieType)objs[3];
            callBack = objs[4] as CallBack;
            
            // The coordinates are truncated to int, so a position of (12.7, 30.2) is shown as 12
            // and 30 inside the Common_PositionShow format, wrapped in parentheses.
            posText.text = string.Format("({0})", Lang.Get("Common_PositionShow", (int)pos.x, (int)pos.y));
            // Only Role and Sociaty fill the texts; any other type leaves the prefab's texts as
            // they are.
            if (type == CityExlieModel.CityExlieType.Role)
            {
                nameText.text = name;
                tipText.text = Lang.Get("City_Exlie_Tip_1");
            }
            else if(type == CityExlieModel.CityExlieType.Sociaty)
            {
                nameText.text = Lang.Get("City_Exlie_Name_2");
                tipText.text = Lang.Get("City_Exlie_Tip_2", name);
            }
            btn1.onClick.AddListener(() =>
            {
                Close();
            });
            btn2.onClick.AddListener(() =>
            {
               // nameText.text is passed, not the raw name argument, so for Sociaty the model
               // receives the localized City_Exlie_Name_2 string.
               CityExlieModel.Inst.MapRevenge(pos, nameText.text, atkUid, type, ()=>
               {
                   CityExlieModel.Inst.SetInShowCityExlie = false;
                   // Unity's overloaded null check detects a window destroyed before MapRevenge
                   // completed. In that case CloseUI is skipped and the finish event is broadcast
                   // instead.
                   if(this!=null&&this.gameObject!=null)
                   {
                    Close();
                   }
                   else
                   {
                       Main.Inst.GlobalEvent.DispatchEvent(eName.OnSpecialWindowFinish);
                   }
               });
            });
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
