using System.Collections;
using UnityEngine;

namespace Telreto.FxR.Api
{
	/// <summary>
	/// Carries out the "command" table that the server may put in the "common" part of an answer:
	/// each entry is sent as a message named by its key, with its value, to the components on this
	/// object (the ApiManager's).
	/// </summary>
	public class CommandHandler : MonoBehaviour
	{
		public void HandleCommand(Hashtable command)
		{
			foreach (DictionaryEntry entry in command)
			{
				Debug.Log("CommandHandler => " + entry.Key);
				gameObject.SendMessage(entry.Key as string, entry.Value);
			}
		}
	}
}
