/*
 * Holds an icon's look as two RGB colours stored as 0-255 ints, plus a background picture index
 * and a logo picture index. A value is built either with every field set to one number or by
 * unpacking a 64-bit value, one byte per field. The colour properties and helper methods convert
 * between these ints and Unity floats in the 0-1 range. flagRandom picks colours from two palette
 * lists read from SociatySystemModel.Inst, and the equality operators and IsNull compare all eight
 * fields.
 */
using UnityEngine;

using System.Collections.Generic;

namespace GameLib
{
    public struct IconInfo
    {
        // 背景色RGB
        public int r1;
        public int g1;
        public int b1;
        // 图标色RGB
        public int r2;
        public int g2;
        public int b2;
        // 背景图编号
        public int bg;
        // 图标图编号
        public int logo;
        /// <summary>
        /// Both palette lists are read once, when the type is first initialized.
        /// </summary>
        static List<Color> bgColorList = SociatySystemModel.Inst.bgColorList;
        static List<Color> logoColorList = SociatySystemModel.Inst.logoColorList;

        /// <summary>
        /// The getter divides by 255 and the setter multiplies by 255 and truncates, so a channel
        /// of 0.5 is stored as 127 and read back as about 0.498.
        /// </summary>
        public Color bgColor { get { return new Color(r1 * 1.0f / 255, g1 * 1.0f / 255, b1 * 1.0f / 255); } set { r1 = (int)(value.r * 255); g1 = (int)(value.g * 255); b1 = (int)(value.b * 255); } }
        public Color logoColor { get { return new Color(r2 * 1.0f / 255, g2 * 1.0f / 255, b2 * 1.0f / 255); } set { r2 = (int)(value.r * 255); g2 = (int)(value.g * 255); b2 = (int)(value.b * 255); } }

		public IconInfo(int zero)
		{
			this.bg = zero;
			this.logo = zero;

			this.r1 = zero;
			this.g1 = zero;
			this.b1 = zero;
			
			this.r2 = zero;
			this.g2 = zero;
			this.b2 = zero;
		}
		
        public IconInfo(long num)
        {
            // The long is read high byte first: bg is the top byte and b2 the lowest, so
            // 0x0102000000000000 gives bg 1, logo 2 and zero elsewhere; each byte cast keeps every
            // field in 0-255.
            bg = (byte)(num >> 56);
            logo = (byte)(num >> 48);

            r1 = (byte)(num >> 40);
            g1 = (byte)(num >> 32);
            b1 = (byte)(num >> 24);

            r2 = (byte)(num >> 16);
            g2 = (byte)(num >> 8);
            b2 = (byte)(num);
        }

        public void flagRandom()
        {
            // The integer overload of Random.Range excludes its maximum, so the index runs from 0
            // to Count-1; an empty palette makes the lookup throw.
            bgColor = bgColorList[UnityEngine.Random.Range(0, bgColorList.Count)];
            logoColor = logoColorList[UnityEngine.Random.Range(0, logoColorList.Count)];

            // Picture indices fall in 0-9.
            bg = UnityEngine.Random.Range(0, 10);
            logo = UnityEngine.Random.Range(0, 10);
        }

        public string InfoToString()
        {
            // Uses the same field order as the packed long.
            return bg + "," + logo + "," + r1 + "," + g1 + "," + b1 + "," + r2 + "," + g2 + "," + b2;
        }

        public float RToHub(bool isBg)
        {
            // Returns the chosen colour's red channel scaled to 0-1.
            return (float)(isBg ? r1 : r2) / 255;
        }

        public float GToSat(bool isBg)
        {
            return (float)(isBg ? g1 : g2) / 255;
        }

        public float BToVal(bool isBg)
        {
            return (float)(isBg ? b1 : b2) / 255;
        }

        public Color RgbToColor(bool isBg)
        {
            Color color = new Color();
            // Alpha is set by hand because a default Color has alpha 0.
            color.a = 1;
            if (isBg)
            {
                color.r = (float)r1 / 255;
                color.g = (float)g1 / 255;
                color.b = (float)b1 / 255;
            }
            else 
            {
                color.r = (float)r2 / 255;
                color.g = (float)g2 / 255;
                color.b = (float)b2 / 255;
            }
            return color;
        }

        public static bool operator ==(IconInfo a, IconInfo b)
		{
			// Equal only when all eight fields match.
			if(a.bg == b.bg && a.logo == b.logo
			   && a.r1 == b.r1 && a.g1 == b.g1 && a.b1 == b.b1
			   && a.r2 == b.r2 && a.g2 == b.g2 && a.b2 == b.b2)
			{
				return true;
			}
			return false;
		}

        public static bool operator !=(IconInfo a, IconInfo b)
        {
            if (a.bg != b.bg || a.logo != b.logo
               || a.r1 != b.r1 || a.g1 != b.g1 || a.b1 != b.b1
               || a.r2 != b.r2 || a.g2 != b.g2 || a.b2 != b.b2)
            {
                return true;
            }
            return false;
        }

        public bool IsNull()
        {
            // The all-zero value, as built by IconInfo(0), counts as empty.
            if (this.bg == 0 &&
               this.logo == 0 &&
               this.r1 == 0 &&
               this.g1 == 0 &&
               this.b1 == 0 &&
               this.r2 == 0 &&
               this.g2 == 0 &&
               this.b2 == 0)
            {
                return true;
            }

            return false;
        }
    }
} 
