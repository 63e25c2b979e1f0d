/*
 * Replaces #Pic…# and #Img…# tokens in a UI Text with full-width space placeholders, then lays
 * icon images over those gaps. ShowLabel stores the atlas paths in static fields and starts a
 * coroutine. The coroutine first runs HanldString, which rewrites the label text and fills the
 * static position and name lists, and copies them into locals. After one frame, ShowIcon places
 * one AorImage or AorRawImage child per token, measuring widths glyph by glyph with
 * CalcStingInLabelLength. The GetPicString and GetImgString helpers build the tokens the parser
 * reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using HonorFore.App;

namespace GameLib
{
    public class BriefTextPicHandler 
    {
        /// <summary>
        /// One entry per icon token: x is the measured width of the text up to and including its
        /// placeholder, y is its line index times fontSize, z is half of a measured width used for
        /// centring, and w is half the label's total newline count times fontSize.
        /// </summary>
        static List<Vector4> iconPosInfo;
        static List<string> iconNameInfo;
        /// <summary>
        /// Set by ShowLabel, but HanldString overwrites it, and AtlasMatPath, whenever it meets an
        /// Img token.
        /// </summary>
        static string AtlasPath;
        static string AtlasMatPath;
        /// <summary>
        /// size scales the icon edge, which is fontSize * 1.5 * size; null atlas paths let
        /// SetImageValue fall back to the common atlas.
        /// </summary>
        public static void ShowLabel(Text _label, float size = 1f,string _atlasPath=null,string _atlasMatPath=null)
        {
            AtlasPath = _atlasPath;
            AtlasMatPath = _atlasMatPath;
            NextTimeShowLabel(_label, size);
        }

        private static void NextTimeShowLabel(Text _label, float size = 1f)
        {
            // Unity runs a started coroutine up to its first yield at once, so HanldString has
            // already rewritten the label by the time this returns.
            Main.Inst.StartCoroutine(show(_label, size));
        }

        static IEnumerator show(Text _label,float size =1f)
        {
            HanldString(_label);
            // Copies the shared statics into locals before the yield, so a later ShowLabel call
            // during the wait cannot change what this label draws.
            List<Vector4> pos = iconPosInfo;
            List<string> name = iconNameInfo;
			var _atlasPath = AtlasPath;
			var _atlasMatPath = AtlasMatPath;

            // A label with no tokens keeps its text and never touches icon children, so old icons
            // from an earlier text stay as they were.
            if (pos.Count == 0 && name.Count == 0)
            {
                yield break;
            }

            // Waits one frame, and the label may be destroyed meanwhile, hence the null check.
            yield return null;

            if (_label != null)
            {
                ShowIcon(_label, pos, name, size,_atlasPath,_atlasMatPath);
            }
        }

        private static void HanldString(Text _label)
        {  
            iconPosInfo = new List<Vector4>();
            iconNameInfo = new List<string>();
            // Tokens are wrapped in '#', so "Gold #Pic/a/1# x10" splits into "Gold ", "Pic/a/1"
            // and " x10"; only segments starting with Pic or Img become icons.
            string[] strArray = _label.text.Split('#');
            string finalStr = "";
            int wordNum = 0;
            float iconLastWidth = 0;
            bool isPic = false;
            for (int i = 0; i < strArray.Length; i++)
            {
                string str = strArray[i];
                // Segments under 3 characters, including the empty ones left by a token's own '#',
                // cannot hold a Pic or Img prefix and are kept as text.
                if (str == "" || str.Length < 3)
                {
                    string[] array = str.Split('\n');
                    // wordNum counts newlines seen so far, i.e. the current line index.
                    wordNum += array.Length - 1;
                    if (array.Length > 1)
                    {
                        // At a line break, every icon still lacking a centring offset gets half
                        // the width measured at the most recent icon.
                        for (int j = 0; j < iconPosInfo.Count; j++)
                            if (iconPosInfo[j].z == 0)
                                iconPosInfo[j] += new Vector4(0, 0, iconLastWidth / 2, 0);
                    }
                    // Restores the '#' that Split removed, except at the start or straight after a
                    // token whose closing '#' should vanish; "a#b" stays "a#b".
                    finalStr += (isPic || i == 0 ? "" : "#") + str;
                    isPic = false;
                }
                else
                {

                    string GetStr = str.Substring(0, 3);
                    if (GetStr == "Pic")
                    {
                        // The two named fonts take two full-width spaces as the gap, other fonts
                        // take four.
                        if (_label.font.name == "MSYH" || _label.font.name == "FZCKJW")
                            finalStr += "　　";
                        else
                            finalStr += "　　　　";

                        iconLastWidth = CalcStingInLabelLength(finalStr, _label);
                        float iconPosX = iconLastWidth;
                        float iconPosY = wordNum * _label.fontSize;
                        // Vector2 converts to Vector4 with z and w zero; z == 0 later marks an
                        // icon whose centring offset is still unset.
                        iconPosInfo.Add(new Vector2(iconPosX, iconPosY));
                        iconNameInfo.Add(str.Substring(3, str.Length - 3));
                        isPic = true;
                    }
                    else if (GetStr == "Img")
                    {
                        if (_label.font.name == "MSYH" || _label.font.name == "FZCKJW")
                            finalStr += "　　";
                        else
                            finalStr += "　　　　";

                        iconLastWidth = CalcStingInLabelLength(finalStr, _label);
                        float iconPosX = iconLastWidth;
                        float iconPosY = wordNum * _label.fontSize;
                        iconPosInfo.Add(new Vector2(iconPosX, iconPosY));
                        // Img payload is atlas path + material path + sprite name, as GetImgString
                        // writes it; fewer than three '+' parts makes the indexing throw.
                        string[] modelArr = str.Substring(3, str.Length - 3).Split('+');
                        AtlasPath = modelArr[0];
                        AtlasMatPath = modelArr[1];
						iconNameInfo.Add(modelArr[2]);
                        isPic = true;
                    }
                    else
                    {
                        string[] array = str.Split('\n');

                        wordNum += array.Length - 1;

                        if (array.Length > 1)
                        {
                            for (int j = 0; j < iconPosInfo.Count; j++)
                                if (iconPosInfo[j].z == 0)
                                    iconPosInfo[j] += new Vector4(0, 0, iconLastWidth / 2, 0);
                        }
                        finalStr += (isPic || i == 0 ? "" : "#") + str;
                        isPic = false;
                    }
                }
            }

            // Icons on the last line, with no newline after them, take half the width of the whole
            // final string.
            for (int i = 0; i < iconPosInfo.Count; i++)
            {
                iconLastWidth = CalcStingInLabelLength(finalStr, _label);
                if (iconPosInfo[i].z == 0)
                    iconPosInfo[i] += new Vector4(0, 0, iconLastWidth / 2, 0);
            }


            for (int i = 0; i < iconPosInfo.Count; i++)
            {
                // w shifts every icon by half the text height; int * int / 2 truncates, e.g. 1
                // newline at fontSize 25 gives 12.
                iconPosInfo[i] += new Vector4(0, 0, 0, wordNum * _label.fontSize / 2);
            }

            _label.text = finalStr;
        }

        private static float CalcStingInLabelLength(string str, Text text)
        {
            char[] charArray = str.ToCharArray();
            float totleWidth = 0;
            CharacterInfo ch = new CharacterInfo();
            // Dynamic fonts only report glyph info for characters already requested into the
            // texture, so this precedes GetCharacterInfo.
            text.font.RequestCharactersInTexture(str, text.fontSize, text.fontStyle);
            bool isUnstandChar = false;
            for (int i = 0; i != charArray.Length; i++)
            {
                // Characters from '<' to '>' are skipped so rich-text tags add no width.
                if (charArray[i] == 60)//'<'
                {
                    isUnstandChar = true;
                    continue;
                }
                else if (charArray[i] == 62)//'>'
                {
                    isUnstandChar = false;
                    continue;
                }
                if (isUnstandChar == true)
                {
                    continue;
                }
                if (text.font.GetCharacterInfo(charArray[i], out ch, text.fontSize, text.fontStyle))
                {
                    totleWidth += ch.advance;
                }
                else
                {
                    // With no glyph info, CJK ideographs and the ideographic space count a full
                    // fontSize and other characters half, e.g. 10 at fontSize 20.
                    var checkChinese = new Regex("[\u4e00-\u9fa5\uf900-\ufa2d]");
                    var isMatch = checkChinese.IsMatch(charArray[i].ToString());
                    if (isMatch == true || charArray[i] == '　')
                    {
                        totleWidth += text.fontSize;
                    }
                    else
                    {
                        totleWidth += text.fontSize / 2f;
                    }
                }
            }
            return totleWidth;

        }

        private static void ShowIcon(Text _label, List<Vector4> _iconPosInfo, List<string> _iconNameInfo, float size, string AtlasPath = null, string AtlasMatPath = null)
        {
            float siz = _label.fontSize * 1.5f * size;
            int imageNum = 0;
            int rawimageNum = 0;
            // Existing image children are reused in order; without includeInactive,
            // GetComponentsInChildren returns only components on active objects.
            List<AorImage> imageList = new List<AorImage>(_label.transform.GetComponentsInChildren<AorImage>());
            List<AorRawImage> rawimageList = new List<AorRawImage>(_label.transform.GetComponentsInChildren<AorRawImage>());

            for (int i = 0; i < _iconPosInfo.Count; i++)
            {
                string ResSpriteName = IsResIcon(_iconNameInfo[i]);
                // An icon goes to AorImage when its name resolves to a ResType sprite or an atlas
                // path is set, else to AorRawImage with the name used as a load path.
                bool isImage = !string.IsNullOrEmpty(ResSpriteName) || !string.IsNullOrEmpty(AtlasPath);
                if (isImage && string.IsNullOrEmpty(ResSpriteName))
                    ResSpriteName = _iconNameInfo[i];

                int imageListCount =0;

                if (isImage)
                {
                    imageNum++;
                    imageListCount = imageList.Count;
                }
                else
                {
                    rawimageNum++;
                    imageListCount = rawimageList.Count;
                }

                // The nth image icon reuses the nth listed child if there is one, else a new child
                // is created and added to the list.
                if ((isImage ? imageNum : rawimageNum) > imageListCount)
                {
                    GameObject go = new GameObject();
                    go.name = ResSpriteName;
                    go.transform.SetParent(_label.transform);
                    go.transform.localScale = Vector3.one;

                    if (isImage)
                    {
                        var image = go.AddComponent<AorImage>();
                        imageList.Add(image);
                        SetIconInfo(_label, go.transform, _iconPosInfo[i], siz);
                        SetImageValue(go.transform, siz, ResSpriteName, AtlasPath, AtlasMatPath);
                    }
                    else
                    {
                        var rawimage = go.AddComponent<AorRawImage>();
                        rawimageList.Add(rawimage);
                        SetIconInfo(_label, go.transform, _iconPosInfo[i], siz);
                        SetRawImageValue(go.transform, _iconNameInfo[i]);
                    }
                }
                else
                {
                    Transform imageTrans;
                    if (isImage)
                    {
                        imageTrans = imageList[imageNum - 1].transform;
                        SetIconInfo(_label, imageTrans, _iconPosInfo[i], siz);
                        SetImageValue(imageTrans, siz, ResSpriteName, AtlasPath, AtlasMatPath);
                    }
                    else
                    {
                        imageTrans = rawimageList[rawimageNum - 1].transform;
                        SetIconInfo(_label, imageTrans, _iconPosInfo[i], siz);
                        SetRawImageValue(imageTrans, _iconNameInfo[i]);
                    }
                }
            }
            // Children beyond the number used this time are hidden, not destroyed, so a shorter
            // text leaves no stale icons visible.
            for (int i = imageNum; i < imageList.Count; i++)
            {
                imageList[i].gameObject.SetActive(false);
            }
            for (int i = rawimageNum; i < rawimageList.Count; i++)
            {
                rawimageList[i].gameObject.SetActive(false);
            }
        }

        private static void SetIconInfo(Text _label, Transform imageTrans, Vector4 _iconPosInfo, float _siz)
        {
            MaskableGraphic mask = imageTrans.GetComponent<MaskableGraphic>();
            mask.gameObject.SetActive(true);
            mask.rectTransform.pivot = new Vector2(0, 0);

            float x = 0;
            // Subtracting _siz puts the icon's left edge one icon width before the end of its
            // placeholder; z moves the origin from the line's left end to its centre. Example: x
            // 100, z 80, _siz 30 gives -10.
            x = _iconPosInfo.x - _iconPosInfo.z - _siz;
            float y = -_iconPosInfo.y + _iconPosInfo.w - _siz / 2;
            float totleWidth = 0;
            // For a non-centred label pivot, shifts by the offset between pivot and centre over
            // the whole text width; pivot.x 0 adds half the width.
            if (_label.rectTransform.pivot.x != 0.5f)
            {
                totleWidth = (0.5f - _label.rectTransform.pivot.x) * CalcStingInLabelLength(_label.text, _label);
            }
            mask.rectTransform.anchorMin = _label.rectTransform.pivot;
            mask.rectTransform.anchorMax = _label.rectTransform.pivot;
            mask.rectTransform.sizeDelta = new Vector2(_siz, _siz);

            Vector2 pos = new Vector2(x + totleWidth - 5, y);
            mask.rectTransform.localPosition = pos;
            // Moves the icon first among the label's children, so it is drawn before the other
            // children.
            mask.rectTransform.SetAsFirstSibling();
        }

        static void SetImageValue(Transform imageTrans, float _siz, string IconPath, string AtlasPath, string AtlasMatPath)
        {
            AorImage Image = imageTrans.GetComponent<AorImage>();
            Image.Alpha = 0;
            // Empty atlas or material paths fall back to the common RGB atlas.
            AtlasPath = string.IsNullOrEmpty(AtlasPath) ? "Atlas/Common/RGB/Common_RGB" : AtlasPath;
            AtlasMatPath = string.IsNullOrEmpty(AtlasMatPath) ? "Atlas/Common/RGB/CommonRGBMat" : AtlasMatPath;
            Image.LoadImage(AtlasPath, IconPath, x =>
            {
                Image.SetNativeSize();
                RectTransform rect = imageTrans.GetComponent<RectTransform>();
                // After native sizing, scales so the width equals _siz: native width 60 with _siz
                // 30 gives scale 0.5.
                imageTrans.localScale = Vector3.one * _siz / rect.sizeDelta.x;
            }, AtlasMatPath);
        }

        static void SetRawImageValue(Transform imageTrans, string IconPath)
        {
            AorRawImage RawImage = imageTrans.GetComponent<AorRawImage>();
            RawImage.Alpha = 0;
            RawImage.LoadImage(IconPath, null);
        }

        public static string IsResIcon(string path)
        {
            string[] stringArr = path.Split('/');
            int resId = -1;
            // On a failed parse int.TryParse writes 0, not -1, so a non-numeric segment is then
            // judged by whether 0 is a ResType id.
            int.TryParse(stringArr[stringArr.Length - 1], out resId);
            if (resId != -1 && GameUtils.IdInEnum<ResType>(resId))
                return GameUtils.GetResSpriteNameByType_2((ResType)resId);
            return string.Empty;
        }

        public static string GetPicString(ItemData _data)
        {
            return GetPicString(_data.baseData);
        }

        public static string GetPicString(ItemConfig _data, bool isAlpha=false)
        {
            string str = string.Empty;
            // isAlpha true picks icon and false picks alphaIcon, so the default and the ItemData
            // overload both use alphaIcon.
            if (isAlpha)
            {
                str = GetPicString(_data.icon);
            }
            else
            {
                str = GetPicString(_data.alphaIcon);
            }
            return str;
        }

        public static string GetPicString(string Path)
        {
            return string.Format("#Pic{0}#", Path);
        }

		public static string GetImgString(string Path, string MatPath, string SpriteName)
		{
			// The parts are split on '#' and '+' by HanldString, so they must not contain those
			// characters.
			return string.Format("#Img{0}+{1}+{2}#", Path,MatPath,SpriteName);
		}

        public static string GetPicString(ResType type)
        {
            // Reads the ItemConfig whose id is the ResType's integer value, then builds its Pic
            // token from alphaIcon.
            var _constConfig = HonorCore.Config.ConfigManager.Instance.GetConfigFromDic<ItemConfig>((int)type, null);
            return GetPicString(_constConfig);
        }
    }
}
