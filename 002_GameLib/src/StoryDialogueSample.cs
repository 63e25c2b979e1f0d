/*
 * Parses one pipe-delimited dialogue row into a speaker entry: a localized name, model path,
 * facing type, transform vectors, instance id, animation clips, location, dialogue text and
 * optional voice ids. Parse fills the fields in a fixed order, so the row layout and the read
 * order must change together. GetAnimaClip and getVoice only read the arrays Parse builds.
 */
namespace GameLib
{
    using System;
    using UnityEngine;

    public class StoryDialogueSample : DialogueSample
    {
        public string Path;//文件路径
        public int RType;//朝向
        public Vector3 Euler;
        public Vector3 Scale;
        public Vector3 AnchorPos; 
        public string InstId;
        protected string AnimaClips;//动作集合      
        protected int[] voiceIds;
        string[] m_AnimaClips;
        /// <summary>
        /// Reads ten fields with one shared cursor, so a row with fewer than ten '|' fields throws
        /// IndexOutOfRangeException.
        /// </summary>
        public override void Parse(long sid, string str)
        {
            string[] strs = str.Split('|');
            Sid = sid;
            int index = 0;  
            name = Lang.getLang(strs[index++]);
            Path = strs[index++];
            RType = StringUtils.Str2Int(strs[index++]);
            Euler = parseVector3(strs[index++]);
            Scale = parseVector3(strs[index++]);
            AnchorPos = parseVector3(strs[index++]);
            InstId = strs[index++];
            AnimaClips = strs[index++];
            m_AnimaClips = AnimaClips.Split('#');
            loction = StringUtils.Str2Int(strs[index++]);
            parseDialogue(strs[index++]);
            // A row without the trailing voice field leaves voiceIds unchanged, which is null on a
            // fresh instance.
            if (strs.Length > index)
            {
                parseVoiceIds(strs[index++]);
            }
        }
        public string Key
        {
            get
            {
                return "Talk_" + Path;
            }
        }
        public int[] getVoice()
        {
            return voiceIds;
        }
        public string GetAnimaClip(int index)
        {
            // Split never returns an empty array, so "idle" is returned only while m_AnimaClips is
            // still unset.
            if (m_AnimaClips == null || m_AnimaClips.Length < 1)
                return "idle";
            // Out-of-range indexes stick to the ends: with clips "idle#wave", index 5 gives "wave"
            // and -2 gives "idle".
            index = Mathf.Clamp(index, 0, m_AnimaClips.Length - 1);
            return m_AnimaClips[index];
        }
        protected void parseVoiceIds(string str)
        {
            string[] strs = str.Split('#');
            // The literal "0" means no voices and gives null; "12#34" gives {12, 34}.
            if (str == "0" || strs == null)
            {
                voiceIds = null;
                return;
            }
            voiceIds = new int[strs.Length];
            for (int i = 0; i < strs.Length; i++)
            {
                voiceIds[i] = StringUtils.Str2Int(strs[i]);
            }
        }

        public string GetName
        {
            get
            {
                // RType 7 replaces the parsed name with the localized "destinyChild_01" text, in
                // editor mode or not; other types return the name set by Parse.
                if (StoryPlayWindow.Instance.IsEidtor && RType == 7)
                {
                    return Lang.get("destinyChild_01");//此处用户输入名字
                }
                else if (RType == 7)
                {
                    return Lang.get("destinyChild_01");//此处用户输入名字
                }
                else
                {
                    return name;
                }
            }
        }
    }

}
