/*
 * Data holder for one horn message: server, player, text and a shown flag.
 */
using UnityEngine;
using HonorCore.Net;
using HonorCore.Net.Erl;

namespace GameLib
{
	public class HornInfo
	{
		public string m_strServer;
		public string m_strPlayer;
		public string m_Content;
		public bool m_bIsShow;
	}
}
