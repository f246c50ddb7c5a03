/*
 * Typed accessors over the popup metadata's keyed store for the key/code pair texts and a flag for
 * the code part.
 */
namespace Telreto.FxR.GUI
{
	public class KeyCodePairePopupEntityMetaData : PopupEntityMetaData 
	{
		//------------------------------ Public Properties --------------------------//
		public string KeyTitle
		{
			get { return this["key_title"] as string; }
			set { this["key_title"] = value; }	
		}


		public string KeyValue
		{
			get { return this["key_value"] as string; }
			set { this["key_value"] = value; }	
		}


		public string CodeTitle
		{
			get { return this["code_title"] as string; }
			set { this["code_title"] = value; }	
		}


		public string CodeValue
		{
			get { return this["code_value"] as string; }
			set { this["code_value"] = value; }	
		}
		

		public bool HideCode
		{
			get 
			{ 
				// The key check lets an absent hide_code read as false; a stored value that is not
				// a bool makes the unboxing cast throw.
				if(Dictionary.ContainsKey("hide_code"))
				{
					return (bool)this["hide_code"];
				}
				return false;
			}
			set { this["hide_code"] = value; }	
		}
	}
}
