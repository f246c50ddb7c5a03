/*
 * Debug GUI button that calls the "gateway" API with null arguments.
 */
using Telreto.HttpUtil;
using UnityEngine;

namespace Telreto.HttpUtil
{
	public class HttpTest : MonoBehaviour
	{
		public ApiServerConnector ServerConnector;

		private void Update()
		{
		}

		private void OnGUI()
		{
			if (GUI.Button(new Rect(10, 10, 100, 100), "connect api"))
			{
				ServerConnector.CallApi("gateway", null, null, null);
			}
		}
	}
}
