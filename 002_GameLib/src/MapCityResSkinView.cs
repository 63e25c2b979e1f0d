/*
 * Declares a map-city skin window type on AorWindowBase that adds no members.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorFore.GUI.AorUI.layout;
using HonorCore;
using DG.Tweening;

namespace GameLib
{
	public class MapCityResSkinView:AorWindowBase
	{
	}
}
