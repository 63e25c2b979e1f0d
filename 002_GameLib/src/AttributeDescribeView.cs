/*
 * Wraps an existing UI object as a popup for a description text: the constructor looks up the text
 * component once, and each Show call replaces the text and activates the object.
 */
using HonorFore.GUI.AorUI.layout;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;
namespace GameLib
{
    public class AttributeDescribeView
    {
        #region Data
        /// <summary>
        /// 描述文本
        /// </summary>
        AorText m_Describe;
        /// <summary>
        /// 界面对象
        /// </summary>
        GameObject m_Obj;
        #endregion

        #region OverFlow
        public AttributeDescribeView(GameObject obj)
        {
            m_Obj = obj;
            // The "Background/Des" child must exist under the passed object; otherwise Find
            // returns null and GetComponent throws here.
            m_Describe = m_Obj.transform.Find("Background/Des").GetComponent<AorText>();
        }
        #endregion

        #region Method
        /// <summary>
        /// 打开属性界面
        /// </summary>
        /// <param name="str"></param>
        public void Show(string str)
        {
            m_Describe.text = str;
            m_Obj.SetActive(true);
        }
        #endregion
    }
}
