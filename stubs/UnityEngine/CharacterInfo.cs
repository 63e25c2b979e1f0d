// Stand-in for Unity's CharacterInfo (UnityEngine): the metrics of a font character.
namespace UnityEngine
{
    public partial struct CharacterInfo
    {
        /// <summary>How far the pen moves past this character.</summary>
        public int advance;
    }
}
