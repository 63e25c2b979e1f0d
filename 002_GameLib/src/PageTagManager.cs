/*
 * Builds and drives a row or column of tab buttons cloned from a template child, keeping track of
 * which tab is selected and reporting changes through a callback. InitData, called directly or
 * through the Left/Top wrappers that only fix the spacing vector and clamp the index, creates or
 * reuses cached tag objects, fills their text and icons, wires their buttons to TagClick and hides
 * surplus cached tags. Each tag has mutually exclusive "Select" and "UnSelect" children that
 * SetTagShow toggles. TagClick moves nowselectIndex, swaps the visuals and, with equal spacing on,
 * ReSetTagPos lays every tag out again from the visible child's size.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using HonorFore.Loader;
using DG.Tweening;
using HonorFore.App;
using HonorCore;



namespace GameLib
{
    //用于页签的控制
    public class PageTagManager : MonoSwitch
    {
        #region 变量
        //页签的资源数组
        private List<GameObject> tagObjects = new List<GameObject>();
        #endregion

        //页签的间隔值 负值为往左挪 正值为往右
        private Vector2 offest;
        //是否是等间距的按钮 如果是 则按照按钮长宽间距
        public bool isNterval ;
        //如果是等间距的话。 这个是间距偏移值，
        private Vector2 ntervalOffest;
        /// <summary>
        /// 页签回调函数
        /// int为index
        /// GameObject 点击的那个物体
        /// GameObject 上一个被选中的物体 (是Select页签)
        /// </summary>
        private System.Action<int, GameObject, GameObject> callback;
        /// <summary>
        /// 初始化每个TagCell时回调
        /// </summary>
        public System.Action<int, GameObject> OnInitTagCallback;


        private HonorFore.Loader.AorLoader loader = new AorLoader();
        /// <summary>
        /// Index of the selected tag; a negative value passed straight to InitData is kept as is,
        /// so no tag starts selected and TagClick then gets a null previous object.
        /// </summary>
        public int nowselectIndex = 0;
        //是否需要第一个页签初始化时回调函数
        public bool needInitCallBack = false;
        private bool justOneShow = false;
        /// <summary>
        /// When true the Select child's button is also wired, and clicking the current tag switches
        /// it to its unselected look without changing nowselectIndex.
        /// </summary>
        public bool isCanRepetClick = false;
        /// <summary>
        /// Backing fields for IconAtlasPath and IconAtlasMatPath; empty or null means the
        /// property's built-in default path is used.
        /// </summary>
        private string iconAtlasPath;
        private string iconAtlasMatPath;
        #region 外部接口

        /// <summary>
        /// 初始化左侧页签
        /// </summary>
        /// <param name="_tagNameList">页签的名称数组</param>
        /// <param name="_callback">点击回调</param>
        /// <param name="_index">默认点击对象</param>
        /// <param name="_justOneShow">如果只有一个页签，是否隐藏页签</param>
        [System.Obsolete("旧版UI参数")]
        public void InitLeftPageTag(List<string> _tagNameList, System.Action<int, GameObject, GameObject> _callback, int index = 0, bool jestOneShow = false)
        {
            // Vertical step of 86 units downward per tag; the V2 variant uses 100, the top variant
            // 126 to the right.
            Vector2 o_offest = new Vector2(0, -86);
            if (index < 0)
            {
                index = 0;
            }

            InitData(_tagNameList, _callback, null, o_offest, index, jestOneShow, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
        }
        /// <summary>
        /// Shorter overload with no icon lists: icons are cleared and the material path falls back
        /// to IconAtlasMatPath.
        /// </summary>
        public void InitData(List<string> _tagNameList, System.Action<int, GameObject, GameObject> _callback, GameObject tagPref, Vector2 _offest, int selectIndex = 0, bool _justOneShow = false, string _AtlasPath = "Atlas/NewTagIcon/NewTagIconAtlas_RGB")
        {           
            InitData(_tagNameList, null, null, _callback, tagPref, _offest, selectIndex, _justOneShow, _AtlasPath, null);
        }
        public void InitData(List<string> _tagNameList, List<string> _tagNorIconList, List<string> _tagSelectIconList, System.Action<int, GameObject, GameObject> _callback, GameObject tagPref, Vector2 _offest, int selectIndex = 0, bool _justOneShow = false, string _AtlasPath = "Atlas/NewTagIcon/NewTagIconAtlas_RGB", string _AtlasMatPath = null)
        {
            // Without a supplied template, the hidden child "Pref" is used; it is deactivated so
            // the template itself never shows as a tab.
            if (tagPref == null)
            {
                if (transform != null)
                {
                    tagPref = transform.Find("Pref").gameObject; 
                    tagPref.SetActive(false);
                }
                else
                {
                    Log.Error("PageTagManager is null");
                    return;
                }
                
            }
            // A null or empty name list hides the whole bar and leaves the cache and callback
            // untouched.
            if (_tagNameList == null || _tagNameList.Count == 0)
            {
                this.gameObject.SetActive(false);
                return;
            }
            justOneShow = _justOneShow;
            // A single tag hides the bar unless _justOneShow is set; the initial callback then
            // gets index 0 with null objects, since no tag is built.
            if (justOneShow == false && _tagNameList != null && _tagNameList.Count == 1)
            {
                this.gameObject.SetActive(false);
                if (_callback != null && needInitCallBack)
                {
                    _callback(0, null, null);
                }
                return;
            }
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(true);
            }
            nowselectIndex = selectIndex;
            // Only non-negative indices are clamped, e.g. 7 with 3 names becomes 2; negatives mean
            // no selection.
            if (nowselectIndex >= 0)
            {
                nowselectIndex = Mathf.Clamp(selectIndex, 0, _tagNameList.Count - 1);
            }
            callback = _callback;
            offest = _offest;
            int i = 0;
            for (; i < _tagNameList.Count; i++)
            {
                // Cache slots are reused across calls, and a destroyed (null) slot is rebuilt in
                // place so indices stay aligned with the name list.
                if (i + 1 > tagObjects.Count || tagObjects[i] == null)//如果缓存里面的不存在
                {
                    GameObject _obj = UIUtils.AddChild(tagPref, null, true);
                    _obj.SetActive(true);
                    // The object's name carries its index; the click handlers parse it back with
                    // Str2Int, so renaming a tag breaks its click routing.
                    _obj.name = i.ToString();
                    _obj.transform.SetParent(this.transform);
                    _obj.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    if (i + 1 > tagObjects.Count)
                    {
                        tagObjects.Add(_obj);
                    }
                    else
                    {
                        tagObjects[i] = _obj;
                    }
                    

                }
                GameObject itemCell = tagObjects[i];
                if (!itemCell.activeSelf)
                {
                    itemCell.SetActive(true);
                }
                RectTransform back = itemCell.GetComponent<RectTransform>();
                RectTransform unSelectTr = back.Find("UnSelect").GetComponent<RectTransform>();
                RectTransform selectTr = back.Find("Select").GetComponent<RectTransform>();
                //添加点击背景按钮事件
                AorButton btnTransUnSelect = unSelectTr.GetComponent<AorButton>();
                // Assigning a fresh event drops listeners left from an earlier InitData on a
                // reused tag, so clicks never fire twice.
                btnTransUnSelect.onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
                btnTransUnSelect.onClick.AddListener(() =>
                {
                    GameAudioManager.Inst.PlayAudioByID(_ID: 103);
                    TagClick(StringUtils.Str2Int(itemCell.name));
                });
                if (isCanRepetClick)
                {
                    AorButton btnTransSelect = selectTr.GetComponent<AorButton>();
                    btnTransSelect.onClick = new UnityEngine.UI.Button.ButtonClickedEvent();
                    btnTransSelect.onClick.AddListener(() =>
                    {
                        TagClick(StringUtils.Str2Int(itemCell.name));
                    });

                }                
                //添加信息文本
                Transform unselectText = unSelectTr.Find("Text");
                Transform selectText = selectTr.Find("Text");
                if (unselectText != null)
                    unselectText.GetComponent<Text>().text = _tagNameList[i];
                if (selectText != null)
                    selectText.GetComponent<Text>().text = _tagNameList[i];

                // Visuals are set before positioning because ReSetTagPos measures whichever child
                // is visible.
                SetTagShow(itemCell, nowselectIndex == i);
                
                // Fixed spacing places tag i at offest * i, e.g. (0,-86) puts tag 2 at (0,-172);
                // equal spacing is left to ReSetTagPos after the loop.
                if (!isNterval)//如果不是等间隔的
                {
                    back.localScale = Vector3.one;
                    back.anchoredPosition = offest * i;
                }

                // Initial selection callback passes null as the previous object, telling receivers
                // this is not a user click.
                if (needInitCallBack == true && i == nowselectIndex&&callback!=null)
                {
                    callback(i, itemCell, null);
                }

                // Missing or short icon lists give null for that index, which clears the icon
                // instead of loading one.
                string _nolIcon = null;
                if (_tagNorIconList != null && _tagNorIconList.Count > i)
                {
                    _nolIcon = _tagNorIconList[i];
                }
                SetNorTagIcon(unSelectTr, _nolIcon, _AtlasPath, _AtlasMatPath);
                
                string _selectIcon = null;
                if (_tagSelectIconList != null && _tagSelectIconList.Count > i)
                {
                    _selectIcon = _tagSelectIconList[i];
                }
                SetNorTagIcon(selectTr, _selectIcon, _AtlasPath, _AtlasMatPath);


                if (OnInitTagCallback != null)
                {
                    OnInitTagCallback(i, itemCell);
                }
            }
            // Cached tags past the new count stay in tagObjects but are deactivated, ready for
            // reuse by a later, longer list.
            for (; i < tagObjects.Count; i++)//把没用的是设置成不激活
            {
                tagObjects[i].SetActive(false);
            }
            ReSetTagPos();
        }
        /// <summary>
        /// Prefers an AorImage child "Icon" loaded from an atlas, otherwise an AorRawImage child
        /// loaded by path; either resizes to the sprite's native size once loaded.
        /// </summary>
        private void SetNorTagIcon(RectTransform _Tran,string path, string _AtlasPath = null,string _AtlasMatPath = null)
        {
            AorImage _AorIm = UIUtils.GetChild<AorImage>(_Tran.gameObject, "Icon", false);
            if (_AorIm != null)
            {
                if (string.IsNullOrEmpty(path))
                {
                    // Empty path clears the image instead of loading a sprite.
                    _AorIm.LoadImage(null, null, null, "");
                }
                else
                {
                    // Null atlas or material paths fall back to the properties below, which
                    // themselves fall back to fixed defaults.
                    _AorIm.LoadImage(_AtlasPath ?? IconAtlasPath, path, (image) =>
                    {
                        image.SetNativeSize();
                    }, _AtlasMatPath ?? IconAtlasMatPath);
                }
                
                return;
            }
            // Raw images get the path as is, even null, with no empty-path check.
            AorRawImage _AorRawIm = UIUtils.GetChild<AorRawImage>(_Tran.gameObject, "Icon", false);
            if (_AorRawIm != null)
            {
                _AorRawIm.LoadImage(path, (image) =>
                {
                    image.SetNativeSize();
                });
            }
        }

        /// <summary>
        /// Default atlas used whenever InitData is given a null atlas path.
        /// </summary>
        public string IconAtlasPath
        {
            get {
                if (string.IsNullOrEmpty(iconAtlasPath))
                {
                    return "Atlas/NewTagIcon/NewTagIconAtlas_RGB";
                }
                return iconAtlasPath;
            }
            set
            {
                iconAtlasPath = value;
            }
        }
        public string IconAtlasMatPath
        {
            get
            {
                if (string.IsNullOrEmpty(iconAtlasMatPath))
                {
                    return "Atlas/NewTagIcon/NewTagIconMat";
                }
                return iconAtlasMatPath;
            }
            set
            {
                iconAtlasMatPath = value;
            }
        }
        /// <summary>
        /// 页签点击事件
        /// </summary>
        /// <param name="dex"></param>
        public void TagClick(int dex)
        {
            // Re-clicking the current tag never fires the callback unless isCanRepetClick is set;
            // when it is, the clicked and previous objects are the same tag.
            if (nowselectIndex == dex)//如果是当前选中的话。就直接返回
            {
                if (isCanRepetClick)
                {
                    GameObject unOnTag = tagObjects[nowselectIndex];
                    SetTagShow(unOnTag, false);

                    if (callback != null)
                    {
                        callback(nowselectIndex, unOnTag, unOnTag);
                    }                       
                }
                return;
            }
            int lastSelectIndex = nowselectIndex;//先保存上一个选中的对象
            // Previous tag is looked up with a range check because nowselectIndex may be negative;
            // dex itself must be a valid index into tagObjects.
            GameObject lastUnSelectObj = lastSelectIndex >= 0 && lastSelectIndex < tagObjects.Count ? tagObjects[lastSelectIndex] : null;
            SetTagShow(lastUnSelectObj, false);

            nowselectIndex = dex;
            GameObject _selectObj = tagObjects[nowselectIndex];
            SetTagShow(_selectObj, true);

            // Layout is refreshed before the callback so the receiver sees final positions.
            ReSetTagPos();

            if (callback != null)
            {
                callback(nowselectIndex, _selectObj, lastUnSelectObj);
            }
        }


        /// <summary>
        /// 设置页签的选中和不选中的表现
        /// </summary>
        /// <param name="_obj"></param>
        /// <param name="isSelect"></param>
        public void SetTagShow(GameObject _obj, bool isSelect)
        {
            if (_obj == null)
            {
                return;
            }
            var unselectImage = _obj.transform.Find("UnSelect");
            var selectImage = _obj.transform.Find("Select");
            unselectImage.gameObject.SetActive(!isSelect);
            selectImage.gameObject.SetActive(isSelect);
        }


        /// <summary>
        /// 是等间距的话。则需要在点击时重置一下按钮位置
        /// </summary>
        private void ReSetTagPos()
        {
            // Only equal-spacing bars move on click; fixed-spacing positions were set once in
            // InitData.
            if (!isNterval)
            {
                return;
            }
            // Running offset that sums the sizes of the tags already placed; reset so repeated
            // calls do not drift.
            ntervalOffest = Vector2.zero;

            for (int i = 0; i < tagObjects.Count; i++)
            {
                RectTransform _obj = tagObjects[i].GetComponent<RectTransform>();
                _obj.localScale = Vector3.one;
                RectTransform _tr;
                //获取Select 或者 UnSelect对象 一定是互斥的
                string _target = i == nowselectIndex ? "Select" : "UnSelect";
                _tr = _obj.Find(_target).GetComponent<RectTransform>();
                // Each tag sits at its step plus the sizes before it. With offest (10,0), UnSelect
                // width 100, Select width 150 and tag 1 selected: tag 0 at x 0, tag 1 at 10+100 =
                // 110, tag 2 at 20+250 = 270.
                _obj.anchoredPosition = offest * i + ntervalOffest;
                // A non-zero x step means a horizontal bar that sums widths; otherwise heights are
                // summed, added as positive values.
                if (offest.x != 0)
                {
                    ntervalOffest.x += _tr.sizeDelta.x;
                }
                else
                {
                    ntervalOffest.y += _tr.sizeDelta.y;
                }
            }
        }
        /// <summary>
        /// 初始化左侧页签
        /// </summary>
        /// <param name="_tagNameList">页签的名称数组</param>
        /// <param name="_callback">点击回调</param>
        /// <param name="_index">默认点击对象</param>
        /// <param name="_justOneShow">如果只有一个页签，是否隐藏页签</param>
        public void InitLeftPageTag_V2(List<string> _tagNameList, System.Action<int, GameObject, GameObject> _callback, int index = 0, bool jestOneShow = false)
        {
            // Same as the left bar but with a 100-unit step; negative indices become 0, so these
            // wrappers always select a tag.
            Vector2 o_offest = new Vector2(0, -100);
            if (index < 0)
            {
                index = 0;
            }
            InitData(_tagNameList, _callback, null, o_offest, index, jestOneShow, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
        }
        /// <summary>
        /// 初始化上侧页签
        /// </summary>
        /// <param name="_tagNameList">页签的名称数组</param>
        /// <param name="_callback">点击回调</param>
        /// <param name="_index">默认点击对象</param>
        /// <param name="_justOneShow">如果只有一个页签，是否隐藏页签</param>
        public void InitTopPageTag_V2(List<string> _tagNameList, System.Action<int, GameObject, GameObject> _callback, int index = 0, bool jestOneShow = false)
        {
            // Horizontal bar stepping 126 units right per tag.
            Vector2 o_offest = new Vector2(126, 0);
            if (index < 0)
            {
                index = 0;
            }
            InitData(_tagNameList, _callback, null, o_offest, index, jestOneShow, "Atlas/NewTagIcon/NewTagIconAtlas_RGB");
        }
        /// <summary>
        /// 获取所有签对象
        /// </summary>
        /// <returns></returns>
        public List<GameObject> GetTagObjects()
        {
            // Returns the live cache itself, including deactivated surplus tags beyond the current
            // name count.
            return tagObjects;
        }
        
        /// <summary>
        /// 设置页签的事件
        /// </summary>
        /// <param name="tagIndex"></param>
        /// <param name="action"></param>
        public void SetTagEvent(int tagIndex,System.Action action)
        {
            // Only the upper bound is checked; the index must not be negative.
            if(tagObjects.Count <= tagIndex)
                return;
            GameObject go = tagObjects[tagIndex];
            // Replaces every listener on the UnSelect button, including the TagClick routing, so
            // the tab no longer changes selection; a later InitData replaces this handler in turn.
            var btn = UIUtils.GetChild<AorButton>(go, "UnSelect", true);
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(()=>
            {
                action();
            });
        }

        #endregion
    }
}
