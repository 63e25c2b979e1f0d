/*
 * Shows the barracks info window: the level, total soldiers against capacity, wounded against
 * infirmary capacity, idle soldiers, and a soldier count for each formation. OnStart finds the
 * child widgets under "Window#", wires the close button and two shortcut buttons, then subscribes
 * to five global events before the first _RefreshView. Each of those events calls _RefreshView,
 * which rebuilds every label from DrillGroundModel, InvalidesModel and FormationManager data and
 * recreates the formation rows. OnDestroy removes the same five handlers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;
namespace GameLib
{
    public class DrillGroundWindow : AorWindowBase
    {
        private AorRawImage _imgIcon;
        private Transform _infoPanel;
        private Transform _infoGrid;
        private List<Text> _infoTrans;
        private AorButton _closeBtn;
        private GameObject _textItem;
        private AorText _lvText;

        private Dictionary<int, FormationData> _formationDic;
        /// <summary>
        /// Highlight color for current counts in the soldier, wounded and formation labels.
        /// </summary>
        private readonly Color _color = new Color(56 / 255f, 199 / 255f, 139 / 255f, 255 / 255f);
        // Use this for initialization
        protected override void OnStart()
        {
            base.OnStart();
            Transform trans = transform.Find("Window#");

            _closeBtn = trans.Find("Background/closeBtn/close").GetComponent<AorButton>();
            _closeBtn.onClick.AddListener(Close);


            _lvText = trans.Find("Lv/Txt_Level").GetComponent<AorText>();
            _infoPanel = trans.Find("infoPanel/InfoGrid");
            _infoTrans = new List<Text>();
            // Caches Text1 to Text3 under the info grid; _RefreshView writes the soldier, wounded
            // and idle rows to indexes 0, 1 and 2 in that order.
            for (int i = 1; i <= 3; i++)
            {
                Text txt = UIUtils.GetChild<Text>(_infoPanel, string.Format("Text{0}", i), true);
                _infoTrans.Add(txt);
            }
            AorButton DrillGroundBtn = UIUtils.GetChild<AorButton>(trans, "infoPanel/InfoGrid/Text1/Text/Btn_GoToBarrack", true);
            // When surplus capacity is zero or less, the barracks is full, so a tip is shown
            // instead of guiding the player to the barrack.
            DrillGroundBtn.onClick.AddListener(() =>
            { if (DrillGroundModel.Inst.Data.BarracksSurplusCapacity <= 0)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("DrillGround_Tip1"), 0.5f);
                }
                else
                {
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.Barrack);
                }
            });

            AorButton InvalidesBtn = UIUtils.GetChild<AorButton>(trans, "infoPanel/InfoGrid/Text2/Text/Btn_GoToInvalides", true);
            InvalidesBtn.onClick.AddListener(() =>
            {
                // Guides to the infirmary only when there are wounded soldiers; otherwise a tip is
                // shown.
                if (InvalidesModel.Inst.Data.NowWoundedCount <= 0)
                {
                    PopViewManager.Instance.ShowFloatView(Lang.get("Invalides_Tip3"), 0.5f);
                }
                else
                {
                    FunctionGuide.Instance.GuideBuildingFunction(BuildingSID.Invalides);
                }
            }
            );



            _infoGrid = trans.Find("formatPanel/InfoGrid");
            _textItem = trans.Find("formatPanel/Text").gameObject;
            // Keeps a reference to the manager's dictionary, which _RefreshView reads on every
            // refresh.
            _formationDic = FormationManager.Instance.FormationDic;

            // Every subscription here must be matched by a removal in OnDestroy, which lists the
            // same five events and the same handler.
            SetEvent();
            _RefreshView();
        }

        /// <summary>
        /// objs is ignored; the params signature lets this method serve as the handler for every
        /// subscribed global event.
        /// </summary>
        private void _RefreshView(params object[] objs)
        {
            _lvText.text = Lang.get("Common_Level_4", DrillGroundModel.Inst.Data.LV);
            // Passing a max formats the row as current/max with DrillGround_Num; the idle row
            // passes no max and shows the bare number.
            RefrsehInfoLabel(_infoTrans[0], Lang.get("DrillGround_Solder"), ColorTools.HandlerTextAddColor(_color, DrillGroundModel.Inst.Data.TotalSoldierCount.ToString()), DrillGroundModel.Inst.Data.CurrentSolderMaxStorage);
            RefrsehInfoLabel(_infoTrans[1], Lang.get("DrillGround_Injured"), ColorTools.HandlerTextAddColor(_color, InvalidesModel.Inst.Data.NowWoundedCount.ToString()), InvalidesModel.Inst.Data.GetStorageSoldierMaxNum(true));
            RefrsehInfoLabel(_infoTrans[2], Lang.get("DrillGround_CanUse"), ColorTools.HandlerTextAddColor(Color.white, DrillGroundModel.Inst.Data.IdleSoldierCount.ToString()));
            // Old formation rows are cleared before rebuilding, so repeated refreshes do not stack
            // entries.
            UIUtils.ClearChildren(_infoGrid);
            // Reads keys 1 through Count - 1 of the formation dictionary; a formation still in the
            // NotEdited state gets no row.
            for (int i = 1; i < _formationDic.Count; i++)
            {
                int num = 0;
                int maxNum = 0;
                List<RoleData> _RoleList = _formationDic[i].GetRoleList();
                if (_formationDic[i].CurrentState != FormationState.NotEdited)
                {
                    for (int j = 0; j < _RoleList.Count; j++)
                    {
                        // Sums current and max soldiers across the formation's roles, e.g. roles
                        // at 300/500 and 200/500 give 500/1000.
                        num += _RoleList[j].CurrentSoldierCount;
                        maxNum += _RoleList[j].MaxSoldierCount;
                    }
                    GameObject instText = UIUtils.AddChild(_textItem, _infoGrid);
                    instText.GetComponent<AorText>().text = Lang.get("DrillGround_Format", ColorTools.HandlerTextAddColor(ColorTools.Color_NewGreen_1, i.ToString()));
                    instText.transform.Find("TextNum").GetComponent<AorText>().text = Lang.get("DrillGround_Num", ColorTools.HandlerTextAddColor(_color, num.ToString()), maxNum);
                }
            }
        }

        private void RefrsehInfoLabel(Text _txt, string _name, string _current, int _max = -1)
        {
            _txt.text = _name + " :";
            // A _max of -1 means no maximum, so the child Text shows the current value alone.
            if (_max != -1) { _txt.transform.Find("Text").GetComponent<AorText>().text = Lang.get("DrillGround_Num", _current, _max); }
            else                 { _txt.transform.Find("Text").GetComponent<AorText>().text = _current; }
        }
        private void SetEvent()
        {
            AppMain.Instance.GlobalEvent.AddEvent( eNameUI.Barracks_Update, _RefreshView);
            AppMain.Instance.GlobalEvent.AddEvent( eNameUI.Invalides_Update, _RefreshView);
            AppMain.Instance.GlobalEvent.AddEvent(eName.AddAttrUpdate, _RefreshView);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnFormationUpdate, _RefreshView);
            AppMain.Instance.GlobalEvent.AddEvent(eName.OnSoilderUpdate, _RefreshView);
        }
        private void Close()
        {
            ShowWindowManager.Instance.CloseUI(Def.eWindowType.DrillGroundWindow);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AppMain.Instance.GlobalEvent.RemoveEvent( eNameUI.Barracks_Update, _RefreshView);
            AppMain.Instance.GlobalEvent.RemoveEvent( eNameUI.Invalides_Update, _RefreshView);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.AddAttrUpdate, _RefreshView);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnFormationUpdate, _RefreshView);
            AppMain.Instance.GlobalEvent.RemoveEvent(eName.OnSoilderUpdate, _RefreshView);
        }
    }
}
