using UnityEngine;

namespace GameLib
{
    /// <summary>
    /// One line of a story dialogue, read from a '|' separated table row by Parse.
    /// </summary>
    public abstract class DialogueSample
    {
        public long Sid;
        /// <summary>
        /// The speaker's name.
        /// </summary>
        public string name;
        /// <summary>
        /// Where the speaker stands: 0 left, otherwise right.
        /// </summary>
        public int loction;
        /// <summary>
        /// The line's text.
        /// </summary>
        public string dialogue;

        public abstract void Parse(long sid, string str);

        /// <summary>
        /// "x,y,z" to a vector; missing parts are 0.
        /// </summary>
        protected Vector3 parseVector3(string str)
        {
            string[] parts = str.Split(',');
            float[] v = new float[3];
            for (int i = 0; i < parts.Length && i < 3; i++)
            {
                v[i] = StringUtils.Str2Float(parts[i]);
            }
            return new Vector3(v[0], v[1], v[2]);
        }

        /// <summary>
        /// The line is a language key.
        /// </summary>
        protected void parseDialogue(string str)
        {
            dialogue = Lang.getLang(str);
        }
    }
}
