/*
 * Binds an AttributeEntity to a row of UI widgets found by child path: an icon image, or a
 * localized text label, for the attribute type; the current value; and an optional arrow and
 * new-value group. OnAwake must run before any Init overload, because every overload writes
 * through the widgets it caches. The overloads differ in what controls the new-value group: a
 * nonzero AddValue, a second entity, or a value comparison coloured through ColorTools. Only
 * Init(attr), Init(attr, bool) and InitForUpLv store the entity that ClickEvent later hands to the
 * callback registered with SetIConBtnClick.
 */
namespace GameLib {
    using DG.Tweening;
    using DG.Tweening.Core;
    using HonorFore.App;
    using UnityEngine;
    using UnityEngine.UI;
    using HonorCore.Misc;

    public class AttributeItem : MonoSwitch {
        /// <summary>
        /// Used when the shown value is larger than the compared value; green below is used in
        /// every other case, including equal values.
        /// </summary>
        private Color red = new Color(0.937254902f, 0.18039215689999999f, 0.270588235f, 1f);
        private Color green = new Color(0.20784313729999999f, 0.8274509804f, 0.5921568627f, 1f);
        private Color normal = new Color(0.705882353f, 0.721568627f, 0.854901961f, 1f);
        private AorImage m_Titil;
        private AorText m_Value;
        private AorText m_newValue;
        private AorImage m_newTitil;
        private AorImage m_Arow;
        private AorButton m_IconBtn;
        private AorText m_TitilText;
        private CallBack<AttributeEntity> m_IconBtnClick;
        private AttributeEntity m_Attribute;

        public override void OnAwake() {
            base.OnAwake();
            // The title, value, newValue/value and arow children are required, because Find
            // returns null and the chained GetComponent would then throw. newValue/title and
            // titleText are optional and leave their fields null when absent.
            m_Titil = transform.Find("title").GetComponent<AorImage>();
            m_Value = transform.Find("value").GetComponent<AorText>();
            m_newValue = transform.Find("newValue/value").GetComponent<AorText>();
            m_newTitil = transform.Find("newValue/title")?.GetComponent<AorImage>();
            m_Arow = transform.Find("arow").GetComponent<AorImage>();
            Transform textObj = transform.Find("titleText");
            if (textObj != null) {
                m_TitilText = textObj.GetComponent<AorText>();
            }
            // The button is looked up on the title image's own object, so clicking the icon is
            // what fires ClickEvent; it is null when that object has no AorButton.
            m_IconBtn = m_Titil.GetComponent<AorButton>();
        }

        /// <summary>
        /// 显示属性增量部分
        /// </summary>
        /// <param name="attr"></param>
        public void InitByAttributeEntity(AttributeEntity attr) {
            SetIcon(attr.AttributeType);
            m_Value.text = attr.GetValueDes();
            // A zero AddValue hides both the arrow and the whole newValue group (the parent of the
            // value text) and disables the value's LayoutElement; AddValue 5 shows them, with
            // GetAddValueDes as the text.
            bool hasAddValue = attr.AddValue != 0;
            m_Arow.gameObject.SetActive(hasAddValue);
            m_newValue.transform.parent.gameObject.SetActive(hasAddValue);
            m_newValue.text = hasAddValue ? attr.GetAddValueDes() : "";
            SetLayoutElement(hasAddValue);
        }

        /// <summary>
        /// 显示属性增量部分
        /// </summary>
        /// <param name="attr"></param>
        public void InitByAttributeEntity(AttributeEntity attr, AttributeEntity newAttr, bool layoutEnable) {
            SetIcon(attr.AttributeType);
            m_Value.text = attr.GetValueDes();
            // Here visibility depends on whether newAttr is null, not on its AddValue, and the
            // layout flag comes from the caller instead of following hasAddValue.
            bool hasAddValue = newAttr != null;
            m_Arow.gameObject.SetActive(hasAddValue);
            m_newValue.transform.parent.gameObject.SetActive(hasAddValue);
            m_newValue.text = hasAddValue ? newAttr.GetAddValueDes() : "";
            SetLayoutElement(layoutEnable);
        }

        public void Init(AttributeEntity attr, AttributeEntity newValue, bool isShowArrow = true) {
            SetIcon(attr.AttributeType);
            m_Value.text = attr.GetValueDes();
            // The new-value group is always shown, and isShowArrow switches between the arrow and
            // the optional m_newTitil icon, which SetIcon loaded with the same sprite.
            m_Arow.gameObject.SetActive(isShowArrow);
            m_newValue.transform.parent.gameObject.SetActive(true);
            m_newTitil?.gameObject.SetActive(!isShowArrow);
            Color c = normal;
            // Red when the old value is higher than the new one, green otherwise: 120 then 100
            // gives red, and 100 then 100 gives green.
            if (attr.Value > newValue.Value) {
                c = red;
            } else {
                c = green;
            }
            m_newValue.text = ColorTools.HandlerTextAddColor(c, newValue.GetValueDes());
        }

        public void Init(AttributeEntity attr) {
            m_Attribute = attr;
            SetIcon(attr.AttributeType);
            m_Value.text = attr.GetValueDes();
            m_Arow.gameObject.SetActive(false);
            m_newValue.transform.parent.gameObject.SetActive(false);
            SetLayoutElement(false);
        }

        public void InitForUpLv(AttributeEntity attr) {
            m_Attribute = attr;
            m_Titil.gameObject.SetActive(false);
            // Always uses the text label instead of the icon and does not call SetIcon. Attack and
            // defence names are passed as the argument of the AdditionType_1 language entry.
            m_TitilText.gameObject.SetActive(true);
            string title = Lang.get(attr.AttributeType);
            if (attr.AttributeType == PropType.attack.ToString() || attr.AttributeType == PropType.defence.ToString()) {
                title = Lang.get("AdditionType_1", title);
            }
            m_TitilText.text = title;
            m_Value.text = attr.GetValueDes();
            m_Arow.gameObject.SetActive(false);
            m_newValue.transform.parent.gameObject.SetActive(false);
            SetLayoutElement(false);
        }

        public void Init(AttributeEntity attr, bool layoutEnable) {
            m_Attribute = attr;
            SetIcon(attr.AttributeType);
            m_Value.text = attr.GetValueDes();
            m_Arow.gameObject.SetActive(false);
            m_newValue.transform.parent.gameObject.SetActive(true);
            SetLayoutElement(layoutEnable);
            Color c = normal;
            // Compares this entity's own Value with its AddValue, not two entities; the coloured
            // text is the AddValue description.
            if (attr.Value > attr.AddValue) {
                c = red;
            } else {
                c = green;
            }
            m_newValue.text = ColorTools.HandlerTextAddColor(c, attr.GetAddValueDes());
        }

        public void SetLayoutElement(bool IsEnabled) {
            // Needs a LayoutElement on the value object, or the access throws.
            m_Value.GetComponent<LayoutElement>().enabled = IsEnabled;
        }

        public void GunDongXianShi(string[] attr, string[] Start, float time) {
            SetIcon(attr[0]);
            // Both arrays hold a type at index 0 and a numeric string at index 1. The icon comes
            // from attr[0], and the tween counts the value text in whole numbers from Start[1] to
            // attr[1] over time seconds, for example 10 up to 40 over 1 second.
            int start = StringUtils.Str2Int(Start[1]);
            int end = StringUtils.Str2Int(attr[1]);
            DOTween.To(delegate {
                return start;
            }, delegate (int p) {
                m_Value.text = p.ToString();
            }, end, time);
            m_Arow.gameObject.SetActive(false);
        }

        public void SetIConBtnClick(CallBack<AttributeEntity> call) {
            if (m_IconBtn != null) {
                m_IconBtnClick = call;
                // Clearing listeners first stops repeated calls from stacking ClickEvent handlers,
                // so the latest callback replaces the earlier one; with no button, the callback is
                // not stored at all.
                m_IconBtn.onClick.RemoveAllListeners();
                m_IconBtn.onClick.AddListener(ClickEvent);
            }
        }

        public void ClickEvent() {
            if (m_IconBtnClick != null) {
                // m_Attribute holds whatever the last storing overload set, or null if none has
                // run.
                m_IconBtnClick(m_Attribute);
            }
        }

        private void SetIcon(string type) {
            // A null or empty icon name falls back to the localized type text, which is shown only
            // when the titleText child exists; a found icon is also loaded into m_newTitil when
            // that child is present.
            string icon = UIUtils.GetAttributeIcon(type);
            if (!string.IsNullOrEmpty(icon)) {
                m_Titil.gameObject.SetActive(true);
                m_Titil.LoadImage("Atlas/Common/RGB/Common_RGB", icon);
                m_newTitil?.LoadImage("Atlas/Common/RGB/Common_RGB", icon);
                if (m_TitilText != null) {
                    m_TitilText.gameObject.SetActive(false);
                }
            } else {
                m_Titil.gameObject.SetActive(false);
                if (m_TitilText != null) {
                    m_TitilText.gameObject.SetActive(true);
                    m_TitilText.text = Lang.get(type);
                }
            }
        }
    }
}
