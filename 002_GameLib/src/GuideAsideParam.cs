/*
 * Turns a jagged string table into per-page data for an aside guide. Row 0 holds text keys that
 * are localized one by one; optional rows 1 to 3 give background image paths, background alphas
 * and a width/height pair. The getters clamp the page index, so a background row shorter than the
 * text row keeps reusing its last entry.
 */
namespace GameLib
{
    public class GuideAsideParam
    {
        public string[] Content;
        public string[] BgPath;
        public float[] BgAlpha;
        public int[] BgWH;

        /// <summary>
        /// Rows are read by position, so a table with only two rows fills Content and BgPath and
        /// leaves BgAlpha and BgWH null.
        /// </summary>
        public GuideAsideParam(string[][] param)
        {
            Content = new string[param[0].Length];
            for (int i = 0; i < param[0].Length; i++)
            {
                Content[i] = Lang.getLang(param[0][i]);
            }
            if (param.Length > 1)
            {
                BgPath = param[1];
            }
            if (param.Length > 2)
            {
                BgAlpha = new float[param[2].Length];
                for (int i = 0; i < BgAlpha.Length; i++)
                {
                    BgAlpha[i] = StringUtils.ToFloat(param[2][i]);
                }
            }
            if (param.Length > 3)
            {
                BgWH = new int[param[3].Length];
                for (int i = 0; i < BgWH.Length; i++)
                {
                    BgWH[i] = StringUtils.ToInt(param[3][i]);
                }
            }
        }
        public string GetBgPath(int index)
        {
            if (BgPath == null || BgPath.Length <= 0) return "";

            // With two paths, index 5 clamps to 1 and returns BgPath[1]; a missing row returns an
            // empty path, which GuideAsideWindow shows as a plain coloured background.
            index = UnityEngine.Mathf.Clamp(index, 0, BgPath.Length - 1);

            return BgPath[index];
        }
        public float GetBgAlpha(int index)
        {
            // Without an alpha row the background is drawn fully opaque.
            if (BgAlpha == null || BgAlpha.Length <= 0) return 1;

            index = UnityEngine.Mathf.Clamp(index, 0, BgAlpha.Length - 1);

            return BgAlpha[index];
        }
    }
}
