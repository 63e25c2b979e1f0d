/*
 * Declares a map-city skin item type on MonoSwitch with no members.
 */
using UnityEngine;
using UnityEngine.UI;
using HonorCore;
using HonorFore.App;
using HonorFore.GUI.AorUI.layout;

namespace GameLib
{
	public class MapCityResSkinItem:MonoSwitch
	{
	}
}
