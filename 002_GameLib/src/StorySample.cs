/*
 * Each story action is one row. Parse reads the delay and camera state that every action shares,
 * then passes the remaining '|' fields to the subclass's SurplusParse, which reads them in a fixed
 * order. Serialize writes the same layout back, prefixed by the sid and the GetActionType code
 * separated by tabs. A subclass's SurplusParse order, its Serialize order and its type code must
 * therefore stay in step. Vectors are written with Vector3.ToString and read with parseVector3,
 * and '*' joins list elements inside one field. The Move-based samples first read a shared
 * instance id list, model type, path list and NPC type.
 */
using Game;
using System.Linq;
using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// 剧情配置类
    /// </summary>
    public class StorySample
    {
        /// <summary>
        /// 序列号
        /// </summary>
        public long Sid;
        /// <summary>
        /// 延迟时间
        /// </summary>
        public float Delay;

        /// <summary>
        /// Second header field of every row, read by Parse and written right after the delay by
        /// Serialize.
        /// </summary>
        public int StoryCameraState;

        /// <summary>
        /// Sid comes from the caller, not from the row. For "0.5|1|a|b", Delay is 0.5,
        /// StoryCameraState is 1 and SurplusParse receives {"a","b"}. A row with fewer than two
        /// fields throws IndexOutOfRangeException.
        /// </summary>
        public virtual void Parse(long sid, string str)
        {
            Sid = sid;
            string[] strs = str.Split('|');
            Delay = StringUtils.Str2Float(strs[0]);
            StoryCameraState = StringUtils.Str2Int(strs[1]);
            // With exactly two fields SurplusParse is not called, so subclass fields keep their
            // defaults, such as null arrays and lists.
            if (strs.Length > 2)
            {
                // Take asks for more items than remain after Skip(2), which simply yields every
                // field from index 2 onward.
                string[] _str = strs.Skip(2).Take(strs.Length - 1).ToArray();
                SurplusParse(_str);
            }
        }
        /// <summary>
        /// 解析剩余数据
        /// </summary>
        /// <param name="strs"> 剩余数据集合</param>
        protected virtual void SurplusParse(string[] strs)
        {}

        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public virtual string Serialize()
        {
            // The sid and type code come before the pipe body that Parse reads. Sid 1001, type 5,
            // Delay 0.5 and state 0 give 1001, tab, 5, tab, then "0.5|0".
            return Sid + "\t" + GetActionType() + "\t" + Delay + "|" + StoryCameraState;
        }
        #region Parse Method
        public Vector3 parseVector3(string str)
        {
            // Brackets are stripped so the "(x, y, z)" text that Vector3.ToString writes can be
            // parsed back; "(1, 2, 3)" gives (1, 2, 3). Fewer than three comma-separated parts
            // throw IndexOutOfRangeException.
            str = str.Replace("(", "").Replace(")", "");
            string[] strs = str.Split(',');
            Vector3 ret = Vector3.zero;
            ret.x = StringUtils.Str2Float(strs[0]);
            ret.y = StringUtils.Str2Float(strs[1]);
            ret.z = StringUtils.Str2Float(strs[2]);
            return ret;
        }

        public System.Collections.Generic.List<Vector3> parseVector3List(string str)
        {
            System.Collections.Generic.List<Vector3> list = new System.Collections.Generic.List<Vector3>();
            // '*' separates vectors, so "(0,0,0)*(1,2,3)" gives two entries. An empty string still
            // splits into one element, which parseVector3 cannot read.
            string[] strs = str.Split('*');
            for (int i = 0,count = strs.Length; i < count; i++)
            {
                list.Add(parseVector3(strs[i]));
            }
            return list;
        }

        public Color parseColor(string str)
        {
            // Channels are given as 0-255 values: "RGBA(255,128,0,1)" gives r 1, g about 0.5 and b
            // 0. A fourth value is not read, so alpha stays at 1 from Color.white. Fewer than
            // three parts return plain white.
            str = str.Replace("RGBA(", "").Replace(")", "");
            string[] strs = str.Split(',');

            if (strs.Length < 3)
            {
                return Color.white;
            }
            Color ret = Color.white;
            ret.r = StringUtils.Str2Float(strs[0]) / 255.0f;
            ret.g = StringUtils.Str2Float(strs[1]) / 255.0f;
            ret.b = StringUtils.Str2Float(strs[2]) / 255.0f;
            return ret;
        }

        /// <summary>
        /// Expects "sid,insId"; a string without a comma throws IndexOutOfRangeException.
        /// </summary>
        protected void parseNpc(string str, out int npcSid, out int npcInsId)
        {
            string[] strs = str.Split(',');
            npcSid = StringUtils.Str2Int(strs[0]);
            npcInsId = StringUtils.Str2Int(strs[1]);

        }
        #endregion

        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public virtual int GetActionType()
        {
            // Serialize writes this code after the sid. Each subclass overrides it with its own
            // code, and CreateModelSample also returns 1.
            return 1;
        }

    }
    /// <summary>
    /// 移动坐标配置类
    /// </summary>
    public class MoveStorySample:StorySample
    {
        /// <summary>
        /// 关卡中的对象InstId对象
        /// </summary>
        public string[] InstId;
        /// <summary>
        /// 模型类型
        /// </summary> 
        public int ModelType;
        /// <summary>
        /// 资源路径
        /// </summary>
        public string[] Path;

        public int NpcType;

        /// <summary>
        /// Joins ids with '*', the separator that SurplusParse splits on, so {"a","b"} becomes
        /// "a*b". InstId must already be set, because a null array throws NullReferenceException on
        /// Length.
        /// </summary>
        public string InstIdToString
        {
            get
            {
                string str = "";
                if (InstId.Length != 0)
                {
                    for(int i = 0, count = InstId.Length; i < count; i++)
                    {
                        if(i == 0)
                        {
                            str = InstId[i].ToString();
                        }
                        else
                        {
                            str = str + "*" + InstId[i].ToString();
                        }
                    }
                }
                return str;
            }
        }
        /// <summary>
        /// Same joining as InstIdToString, applied to Path.
        /// </summary>
        public string PathToString
        {
            get
            {
                string str = "";
                if (Path.Length != 0)
                {
                    for (int i = 0, count = Path.Length; i < count; i++)
                    {
                        if (i == 0)
                        {
                            str = Path[i].ToString();
                        }
                        else
                        {
                            str = str + "*" + Path[i].ToString();
                        }
                    }
                }
                return str;
            }
        }
        /// <summary>
        ///  获取路径
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns>路径</returns>
        public string GetPath(int index)
        {
            // Clamps the index to the nearest end of Path. After a parse Path has at least one
            // element, because Split never returns an empty array.
            index = Mathf.Clamp(index, 0, Path.Length - 1);
            return Path[index];
        }
        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            // Appends the four shared fields in the order that every Move-based SurplusParse reads
            // first.
            return base.Serialize() + "|" + InstIdToString + "|" + ModelType + "|" + PathToString + "|" + NpcType;
        }

    }
    /// <summary>
    /// Creates models. After the four shared fields it reads a mount point and '*'-separated
    /// position, rotation and scale lists, eight fields in all; a shorter row throws
    /// IndexOutOfRangeException.
    /// </summary>
    public class CreateModelSample : MoveStorySample
    {
        public string MountPoint;
        public System.Collections.Generic.List<Vector3> Pos;//创建的坐标
        public System.Collections.Generic.List<Vector3> Rot;//创建的旋转
        public System.Collections.Generic.List<Vector3> Scale;//创建的大小
        protected override void SurplusParse(string[] strs)
        {
            int index = 0;
            InstId = strs[index++].Split('*');
            ModelType = StringUtils.Str2Int(strs[index++]);
            Path = strs[index++].Split('*');
            NpcType = StringUtils.Str2Int(strs[index++]);
            MountPoint = strs[index++];
            Pos = parseVector3List(strs[index++]);
            Rot = parseVector3List(strs[index++]);
            Scale = parseVector3List(strs[index++]);
        }

        /// <summary>
        /// Each list property joins its Vector3.ToString texts with '*', the form parseVector3List
        /// reads back.
        /// </summary>
        public string PosTostring
        {
            get
            {
                string str = "";
                for (int i = 0, count = Pos.Count; i < count; i++)
                {
                    if (i == 0)
                    {
                        str = Pos[i].ToString();
                    }
                    else
                    {
                        str = str + "*" + Pos[i].ToString();
                    }
                }
                return str;
            }
        }
        public string RotTostring
        {
            get
            {
                string str = "";
                for (int i = 0, count = Rot.Count; i < count; i++)
                {
                    if (i == 0)
                    {
                        str = Rot[i].ToString();
                    }
                    else
                    {
                        str = str + "*" + Rot[i].ToString();
                    }
                }
                return str;
            }
        }
        public string ScaleTostring
        {
            get
            {
                string str = "";
                for (int i = 0, count = Scale.Count; i < count; i++)
                {
                    if (i == 0)
                    {
                        str = Scale[i].ToString();
                    }
                    else
                    {
                        str = str + "*" + Scale[i].ToString();
                    }
                }
                return str;
            }
        }

        /// <summary>
        /// 获取坐标
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns>坐标</returns>
        public Vector3 GetPos(int index)
        {
            // Indexes past the end repeat the last entry: with two positions, index 4 returns the
            // second. Lists built by parseVector3List always hold at least one entry, so the upper
            // bound is never -1 after a parse.
            index = Mathf.Clamp(index, 0, Pos.Count - 1);
            return Pos[index];
        }
        /// <summary>
        /// 获取旋转坐标
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns>旋转坐标</returns>
        public Vector3 GetRot(int index)
        {
            index = Mathf.Clamp(index, 0, Rot.Count - 1);
            return Rot[index];
        }
        /// <summary>
        /// 获取大小
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns>大小</returns>
        public Vector3 GetScale(int index)
        {
            index = Mathf.Clamp(index, 0, Scale.Count - 1);
            return Scale[index];
        }
        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 1;
        }
        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            // Adds the four model fields after MoveStorySample's, matching the order SurplusParse
            // reads.
            return base.Serialize() + "|" + MountPoint + "|" + PosTostring + "|" + RotTostring + "|" + ScaleTostring;
        }
    }
    /// <summary>
    /// Reads only the four shared fields and inherits MoveStorySample.Serialize unchanged; it uses
    /// type code 2.
    /// </summary>
    public class GameObjDisappearStorySample : MoveStorySample
    {
        protected override void SurplusParse(string[] strs)
        {
            int index = 0;
            InstId = strs[index++].Split('*');
            ModelType = StringUtils.Str2Int(strs[index++]);
            Path = strs[index++].Split('*');
            NpcType = StringUtils.Str2Int(strs[index++]);
        }

        /// <summary>
        ///获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 2;
        }
    }
    public class ObjMoveStorySample:MoveStorySample
    {
        public string AnimaClip;
        public Vector3 From;
        public System.Collections.Generic.List<Vector3> To;
        public bool IsLook;
        public float[] Time;


        /// <summary>
        /// Reads nine fields: the shared four, then a clip name, a start vector, a '*'-list of
        /// targets, a look flag and '*'-separated times.
        /// </summary>
        protected override void SurplusParse(string[] strs)
        {
            int index = 0;
            InstId = strs[index++].Split('*');
            ModelType = StringUtils.Str2Int(strs[index++]);
            Path = strs[index++].Split('*');
            NpcType = StringUtils.Str2Int(strs[index++]);
            AnimaClip = strs[index++];
            From = parseVector3(strs[index++]);
            To = parseVector3List(strs[index++]);
            // Only the exact text "1" sets IsLook, and Serialize writes it back as 1 or 0.
            IsLook = strs[index++] == "1";
            // Uses the '*' separator that TimeTostring writes, so the times round-trip.
            Time = StringUtils.Str2FloatArray(strs[index++], '*');
        }
        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 3;
        }

        /// <summary>
        /// Joins To in the '*' form that parseVector3List expects; an empty list gives an empty
        /// string.
        /// </summary>
        public string ToTostring()
        {
            string str = "";
            for (int i = 0, count = To.Count; i < count; i++)
            {
                if (i == 0)
                {
                    str = To[i].ToString();
                }
                else
                {
                    str = str + "*" + To[i].ToString();
                }
            }
            return str;
        }
        public string TimeTostring()
        {
            string str = "";
            for (int i = 0; i < Time.Length; i++)
            {
                if (i == 0)
                {
                    str = Time[i].ToString();
                }
                else
                {
                    str = str + "*" + Time[i].ToString();
                }
            }
            return str;
        }
        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            // After the shared fields, the field order matches SurplusParse exactly.
            return base.Serialize() + "|" + AnimaClip + "|" + From.ToString() + "|"
                                    + ToTostring() + "|" + (IsLook?1:0).ToString() + "|"
                                    + TimeTostring();
        }
    }

    /// <summary>
    /// 移动坐标配置类
    /// </summary>
    /// <remarks>转身</remarks>
    public class TurnBodyStorySample : MoveStorySample
    {
        public Vector3 Euler;

        /// <summary>
        /// Five fields: the shared four, then the target euler angles.
        /// </summary>
        protected override void SurplusParse(string[] strs)
        {
            int index = 0;
            InstId = strs[index++].Split('*');
            ModelType = StringUtils.Str2Int(strs[index++]);
            Path = strs[index++].Split('*');
            NpcType = StringUtils.Str2Int(strs[index++]);
            Euler = parseVector3(strs[index++]);
        }
        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 4;
        }
        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            return base.Serialize() + "|" + Euler.ToString();
        }
    }

    public class PlayAnimStorySample:MoveStorySample
    {
        public string AnimaClip;
        public float Time;
        /// <summary>
        /// Stays Loop when the row ends before the optional wrap field.
        /// </summary>
        public WrapMode Wrap = WrapMode.Loop;
        protected override void SurplusParse(string[] strs)
        {
            int index = 0;
            InstId = strs[index++].Split('*');
            ModelType = StringUtils.Str2Int(strs[index++]);
            Path = strs[index++].Split('*');
            NpcType = StringUtils.Str2Int(strs[index++]);
            AnimaClip =strs[index++];
            Time =StringUtils.Str2Float(strs[index++]);
            if (index < strs.Length)
            {
				// The integer is cast straight to WrapMode, and C# accepts a number that is not a
				// defined member without error.
				Wrap = (WrapMode)StringUtils.Str2Int(strs[index++]);
            }
        }
        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 5;
        }
        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            // Wrap is written last, matching the optional field SurplusParse reads.
            return base.Serialize() + "|" + AnimaClip + "|" + Time + "|" + (int)Wrap;
        }

    }

    public class TalkStorySample : StorySample
    {
        /// <summary>
        /// Kept as raw text so Serialize can write it back unchanged. DialogSids parses it again
        /// and builds a new array on every access.
        /// </summary>
        public string dialogSids = "";
        protected override void SurplusParse(string[] strs)
        {
            // Only the first remaining field is read; any later fields are ignored.
            dialogSids = strs[0];
        }

        public int[] DialogSids
        {
            get
            {
                return StringUtils.Str2IntArray(dialogSids);
            }
        }

        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            // Type code 32 marks dialogue rows in serialized output.
            return 32;
        }

        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            return base.Serialize() + "|" + dialogSids;
        }
    }

    public class CamShakeStorySample : StorySample
    {
        public float Time;
        public float Level;

        /// <summary>
        /// Time, then Level; Serialize writes them back in the same order.
        /// </summary>
        protected override void SurplusParse(string[] strs)
        {
            Time = StringUtils.Str2Float(strs[0]);
            Level = StringUtils.Str2Float(strs[1]);
        }

        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 21;
        }
        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            return base.Serialize() + "|" + Time + "|" + Level;
        }

    }

    public class CamFieldViewSample : StorySample
    {
        public float From;
        public float To;
        public float Time;
        /// <summary>
        /// Start value, end value and duration, read and written in that order.
        /// </summary>
        protected override void SurplusParse(string[] strs)
        {
            int index = 0;
            From = StringUtils.Str2Float(strs[index++]);
            To = StringUtils.Str2Float(strs[index++]);
            Time = StringUtils.Str2Float(strs[index++]);
        }
        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 22;
        }
        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            return base.Serialize() + "|" + From.ToString() + "|" + To + "|" + Time;
        }
    }

    public class CamRotateSample:StorySample
    {
        public float From;
        public float To;
        public float Time;
        public Vector3 Target;
        /// <summary>
        /// Target comes first, before From, To and Time, and Serialize keeps that order.
        /// </summary>
        protected override void SurplusParse(string[] strs)
        {
            int index = 0;
            Target = parseVector3(strs[index++]);
            From = StringUtils.Str2Float(strs[index++]);
            To = StringUtils.Str2Float(strs[index++]);
            Time = StringUtils.Str2Float(strs[index++]);
        }
        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 23;
        }
        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            return base.Serialize() + "|" + Target.ToString() + "|" + From + "|" + To + "|"+ Time;
        }
    }

    public class CamMoveStorySample : StorySample
    {
        public Vector3 From;
        public Vector3 To;
        public float Time;
        /// <summary>
        /// Start vector, end vector, then duration; Serialize writes To through Vector3.ToString so
        /// parseVector3 can read it.
        /// </summary>
        protected override void SurplusParse(string[] strs)
        {
            int index = 0;
            From =parseVector3(strs[index++]);
            To = parseVector3(strs[index++]);
            Time =StringUtils.Str2Float(strs[index++]);
        }
        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 24;
        }
        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            return base.Serialize() + "|" + From.ToString() + "|" + To + "|" + Time;
        }
    }

    public class CamCCMStroySample : StorySample
    {
        public string layers;
        protected override void SurplusParse(string[] strs)
        {
            // Raw layer list; Layers parses it on each access and getCullingMask builds a bitmask
            // from it.
            layers = strs[0];
        }

        public int[] Layers
        {
            get
            {
                return StringUtils.Str2IntArray(layers);
            }
        }

        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 26;
        }
        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            return base.Serialize() + "|" + layers;
        }

        /// <summary>
        /// Sets one bit per listed layer: layers {0, 5} give 1 | 32 = 33. C# masks int shift counts
        /// to five bits, so a layer of 32 would set bit 0.
        /// </summary>
        public int getCullingMask()
        {
            int cullingMask = 0;
            int[] layers = Layers;
            for (int i = 0; i < layers.Length; i++)
            {
                cullingMask |= 1 << layers[i];
            }
            return cullingMask;
        }
    }

    public class CamAppearStorySample : StorySample
    {
        public Vector3 Pos;
        public Vector3 Rot;
        public float FieldView;

        /// <summary>
        /// Position, rotation and field of view, in that order; each vector needs three components.
        /// </summary>
        protected override void SurplusParse(string[] strs)
        {
            int index = 0;
            Pos = parseVector3(strs[index++]);
            Rot = parseVector3(strs[index++]);
            FieldView = StringUtils.Str2Float(strs[index++]);
        }
        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 25;
        }
        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            return base.Serialize() + "|" + Pos + "|" + Rot + "|" + FieldView;
        }
    }
    /// <summary>
    /// 字幕播放
    /// </summary>
    public class CamptionShowStorySample : StorySample
    {
        //剧情配置
        public string camptions = "";//野怪1号#野怪2号
        public string showTimes = "0";//10,10 字幕停留时间
        public string fontSizes = "";//26,26字体大小
        public string effectStyles = "";// 1,4字体描边
        public string effectColors = "";//RGLA(255,255,255,1)字体颜色
        public string withs = "";//0,0 字幕宽度
        public string textAnchors = "";//3,3 字幕文字排列对其
        public string displayTypes = "";//0,0  文字蓝色或者白色效果
        public string isPaging = "";//0,0 文字是否滚屏播放
        public string Path = "";//目标对象

        public Vector3 Pos;//位置
        public float stayTime;//停留时间
        public string BgColors = "";//RGLA(255,255,255,1)背景颜色
        /// <summary>
        /// 解析剩余数据
        /// </summary>
        /// <param name="strs"> 剩余数据集合</param>
        protected override void SurplusParse(string[] strs)
        {
            // Thirteen fields are required; a fourteenth, if present, is the voice id.
            int index = 0;
            Pos = parseVector3(strs[index++]);//位置
            stayTime = StringUtils.Str2Float(strs[index++]);//时间
            Path = strs[index++];
            BgColors = strs[index++];
            camptions = strs[index++];
            showTimes = strs[index++];
            fontSizes = strs[index++];
            effectStyles = strs[index++];
            effectColors = strs[index++];
            withs = strs[index++];
            textAnchors = strs[index++];
            displayTypes = strs[index++];
            isPaging = strs[index++];
            // Rows without the voice field get voiceId 0. Serialize always writes the field, so a
            // re-serialized row carries fourteen fields.
            if (strs.Length > index)
            {
                voiceId = StringUtils.Str2Int(strs[index++]);
            }
            else
            {
                voiceId = 0;
            }
        }

        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 31;
        }

        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            // Writes Pos and stayTime ahead of the text fields, the same order SurplusParse reads
            // them.
            return base.Serialize() + "|" + Pos + "|" + stayTime + "|" + 
                Path + "|" + BgColors + "|" +
                camptions + "|" + showTimes + "|" + fontSizes + "|" + 
                effectStyles + "|" + effectColors + "|" + withs + "|" + 
                textAnchors + "|" + displayTypes + "|" + isPaging +  "|"+ voiceId;
        }

        /// <summary>
        /// Built on first access and then cached; changing the raw strings afterwards does not
        /// rebuild the list.
        /// </summary>
        private System.Collections.Generic.List<CamptionConfig> m_CamptionList;
        public System.Collections.Generic.List<CamptionConfig> CamptionList
        {
            get
            {
                if (m_CamptionList == null)
                {
                    m_CamptionList = new System.Collections.Generic.List<CamptionConfig>();
                    // Each '#'-separated caption is a language key that is replaced by its
                    // localized text.
                    string[] CamptionStr = camptions.Split('#');
                    for (int i = 0; i < CamptionStr.Length; i++)
                    {
                        CamptionStr[i] = Lang.getLang(CamptionStr[i]);
                    }
                    float[] ShowTimes = StringUtils.Str2FloatArray(showTimes);
                    int[] FontSizes = StringUtils.Str2IntArray(fontSizes);
                    int[] EffectStyles = StringUtils.Str2IntArray(effectStyles);
                    // Colors are split on '#' and not by Str2IntArray, because each entry contains
                    // commas inside its RGBA text.
                    string[] EffectColors = effectColors.Split('#');
                    float[] Withs = StringUtils.Str2FloatArray(withs);
                    int[] TextAnchors = StringUtils.Str2IntArray(textAnchors);
                    int[] DisplayTypes = StringUtils.Str2IntArray(displayTypes);
                    int[] IsPaging = StringUtils.Str2IntArray(isPaging);
                    // Each per-caption attribute is taken at the caption's index, clamped to the
                    // length of its own array, so a shorter array repeats its last value. Captions
                    // "a#b#c" with a single font size of 26 all get size 26.
                    for (int i = 0; i < CamptionStr.Length; i++)
                    {
                        m_CamptionList.Add(new CamptionConfig(
                            CamptionStr[i],//描述
                            Withs[Mathf.Clamp(i, 0, Withs.Length - 1)],//宽
                            (TextAnchor)TextAnchors[Mathf.Clamp(i, 0, TextAnchors.Length - 1)],//排列对齐
                            DisplayTypes[Mathf.Clamp(i, 0, DisplayTypes.Length - 1)],//对其方式
                            ShowTimes[Mathf.Clamp(i, 0, ShowTimes.Length - 1)],//停留时间
                            (LabelEffect)EffectStyles[Mathf.Clamp(i, 0, EffectStyles.Length - 1)],//效果样式
                            parseColor(EffectColors[Mathf.Clamp(i, 0, EffectColors.Length - 1)]),//字体颜色
                            IsPaging[Mathf.Clamp(i, 0, IsPaging.Length - 1)],//是否滚动播放
                            FontSizes[Mathf.Clamp(i, 0, FontSizes.Length - 1)]
                            ));
                    }

                }
                return m_CamptionList;
            }
        }
        /// <summary>
        /// Parsed again on every read, with parseColor's 0-255 rule and alpha fixed at 1.
        /// </summary>
        public Color BgColor
        {
            get
            {
                return parseColor(BgColors);
            }
        }

        public int voiceId;
    }

    public class ScreenChangeAlphaStorySample : StorySample
    {
        public Color Color;
        public float From;
        public float To;
        public float Time;
        /// <summary>
        /// Opaque near-black, with each channel at 2/255, returned by getColor in place of pure
        /// black.
        /// </summary>
        private readonly Color BlackR = new Color(0x02 / 255f, 0x02 / 255f, 0x02 / 255f);
        /// <summary>
        /// Reads color, From, To and Time in that order; the color text follows parseColor's 0-255
        /// rule.
        /// </summary>
        protected override void SurplusParse(string[] strs)
        {
            int index = 0;
            Color = parseColor(strs[index++]);
            From = StringUtils.Str2Float(strs[index++]);
            To = StringUtils.Str2Float(strs[index++]);
            Time = StringUtils.Str2Float(strs[index++]);

        }

        /// <summary>
        /// A parsed color equal to Color.black is replaced by BlackR. "RGBA(0,0,0,1)" parses to
        /// opaque black, so it returns BlackR; any other color is returned as parsed.
        /// </summary>
        public Color getColor()
        {
            if (Color == Color.black)
            {
                return BlackR;
            }

            return Color;
        }

        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 33;
        }

        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            return base.Serialize() + "|" + Color + "|" + From + "|" + To + "|" + Time;
        }
    }

    public class PlayBgMusicStorySample : StorySample
    {
        public int AudioId;

        protected override void SurplusParse(string[] strs)
        {
            // Reads the audio id from the first remaining field only.
            AudioId = StringUtils.Str2Int(strs[0]);
        }

        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 34;
        }

        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            return base.Serialize() + "|" + AudioId;
        }
    }

    public class PlayAudioStorySample : StorySample
    {
        public int AudioId;
        /// <summary>
        /// Defaults to 1 and keeps that value when the second field is absent or empty.
        /// </summary>
        public int StopOrPlay = 1;

        protected override void SurplusParse(string[] strs)
        {
            AudioId = StringUtils.Str2Int(strs[0]);
            if (strs.Length > 1 && !string.IsNullOrEmpty(strs[1]))
                StopOrPlay = StringUtils.Str2Int(strs[1]);
        }

        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 35;
        }

        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            return base.Serialize() + "|" + AudioId + "|" + StopOrPlay;
        }
    }

    /// <summary>
    /// 镜头帧动画表演
    /// </summary>
    public class PlayCameraAnimatorActionSample : StorySample
    {
        public string AnimatorPath;
        public string AnimatName;

        /// <summary>
        /// Needs two fields, the animator path and then the animation name; fewer throw
        /// IndexOutOfRangeException.
        /// </summary>
        protected override void SurplusParse(string[] strs)
        {
            AnimatorPath = strs[0];
            AnimatName = strs[1];
        }

        /// <summary>
        /// 获得Action的类型
        /// </summary>
        /// <returns>动作类型</returns>
        public override int GetActionType()
        {
            return 37;
        }

        /// <summary>
        /// 序列化 成为字符串文件
        /// </summary>
        /// <returns></returns>
        public override string Serialize()
        {
            return base.Serialize() + "|" + AnimatorPath + "|" + AnimatName;
        }
    }
}
