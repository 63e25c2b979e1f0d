// Stand-in for Unity's Font (UnityEngine): a font asset; characters are measured as TextGenerator
// measures them, nothing is drawn.
namespace UnityEngine
{
    public sealed partial class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            info = new CharacterInfo { advance = Mathf.RoundToInt(TextGenerator.Advance(ch, size)) };
            return true;
        }
    }
}
