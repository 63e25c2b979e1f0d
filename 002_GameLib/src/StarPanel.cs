/*
 * Draws a row of star slots from two lists of images, the backgrounds under StarBg and the stars
 * under Star, matched by index.
 */
using HonorCore;
using HonorFore.App;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class StarPanel : MonoSwitch
    {
        private List<Image> m_Starbg;
        private List<Image> m_Star;
        public override void OnAwake()
        {
            base.OnAwake();
            m_Starbg = transform.Find("StarBg").FindAllComponentsInChildrenInOrder<Image>();
            m_Star = transform.Find("Star").FindAllComponentsInChildrenInOrder<Image>();
        }

        /// <summary>
        /// Each index below max shows its slot and background, and the star image is enabled only
        /// for indices below star: max 5 and star 3 give five slots with three filled. Indices
        /// beyond the Star count are ignored, StarBg must hold at least as many images, and the
        /// panel is activated at the end.
        /// </summary>
        public void InitStar(int max,int star)
        {
            for(int i = 0; i < m_Star.Count; i++)
            {
                if(i >= max)
                {
                    m_Star[i].gameObject.SetActive(false);
                    m_Starbg[i].gameObject.SetActive(false);
                }
                else
                {
                    m_Star[i].gameObject.SetActive(true);
                    m_Starbg[i].gameObject.SetActive(true);
                }
                // Disabling only the Image keeps the slot's background visible as an empty star.
                m_Star[i].enabled = (i < star);
            }

            ShowStar();
        }

        public void HideStar()
        {
            gameObject.SetActive(false);
        }

        public void ShowStar()
        {
            gameObject.SetActive(true);
        }
    }
}
