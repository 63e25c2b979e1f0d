/*
 * Fills one row of the ranking list from a rank entry each time the window's scroll list asks for
 * that row. OnAwake caches the child widgets once. InitView then writes the rank, name, level,
 * score and icon, and marks the row that belongs to the local player. Only the first-ranked row
 * offers a replay button, which asks RankNet for that replay of the current level.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorCore.Net;
using HonorFore.App;

namespace GameLib
{
    public class DuplicateRankItem : MonoSwitch
    {
        private Text _order;
        private Text _name;
        private Text _level;
        private Text _num;
        private AorRawImage _icon;
        private AorImage _bg;
        private AorImage _bg1;

        private AorButton _replayBtn;

        private DuplicateRankData _curData;
        private RankDuplicateReferType _type;

        public override void OnAwake()
        {
            base.OnAwake();

            _bg = transform.Find("BG").GetComponent<AorImage>();
            _bg1 = transform.Find("BG/bg").GetComponent<AorImage>();

            _order = transform.Find("order").GetComponent<Text>();
            _name = transform.Find("name").GetComponent<Text>();
            _level = transform.Find("level").GetComponent<Text>();
            _num = transform.Find("num").GetComponent<Text>();
            _icon = transform.Find("icon").GetComponent<AorRawImage>();
            _replayBtn = transform.Find("revertBtn").GetComponent<AorButton>();
        }

        public void InitView(RankData data, RankDuplicateReferType type)
        {
            _type = type;
            // The cast gives null for any other RankData subtype, and the reads below would then
            // throw, so callers must pass DuplicateRankData.
            _curData = data as DuplicateRankData;
            _order.gameObject.SetActive(true);            
            // An order of zero or below means the entry is not ranked, so a localized text
            // replaces the number.
            if (_curData.Order <= 0)
            {
                _order.text = Lang.get("RankList_NotInRank");
            }
            else
            {
                if (_curData.Order==1)
                {
                    _replayBtn.gameObject.SetActive(true);
                    UIUtils.JustAddOneButtonEvent(_replayBtn, ReplayBtnClick);
                }
                else
                {
                    _replayBtn.gameObject.SetActive(false);
                }
                _order.text = _curData.Order.ToString();
            }
            _name.text = _curData.name;
            _level.text = _curData.lv.ToString();
            _num.text = _NumText();
            _icon.LoadImage(UserIconModel.Inst.GetIcon(_curData.icon));
            // The two backgrounds are exclusive: the inner one shows only on the row whose UID, as
            // a string, equals the local player's Uid.
            _bg.enabled = _curData.UID.ToString() != PlayerModel.Inst.Uid;
            _bg1.enabled = _curData.UID.ToString() == PlayerModel.Inst.Uid;
        }

        private string _NumText()
        {
            if(_type== RankDuplicateReferType.BattleTime)
            {
                // For the BattleTime tab, timeNum is scaled down by a factor of 30 and truncated
                // to a whole long before formatting; any other tab shows powerNum as it is.
                return TimeUtils.GetTimeDesc((long)(_curData.timeNum * 0.03333333333333333),2);
            }
            return _curData.powerNum.ToString();
        }

        private void ReplayBtnClick()
        {
            long levelId = LevelModel.Instance.CurrentLevelItemData.config.id;
            // The request type is the enum's underlying value plus one, so an underlying value of
            // 0 is sent as 1.
            GameNetBase.getNet<RankNet>().GetDuplicateRankReplay((int)levelId, (int)_type + 1);
        }
    }
}
