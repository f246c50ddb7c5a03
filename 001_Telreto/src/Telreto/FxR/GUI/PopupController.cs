/*
 * Drives a generic popup from a metadata dictionary. Init copies the optional title, message,
 * button texts and visibility, title icon, style and sound from string keys onto the PopupView and
 * keeps the okay and cancel callbacks. The button handlers close open entity popups, apart from
 * tooltips, and then run the matching callback if there is one. PopupEntityMetaData is the typed
 * writer for these keys; each property stores into the metadata indexer under a fixed key string,
 * which Init or another controller reads back.
 */
namespace Telreto.FxR.GUI {
    using UnityEngine;
    using System;
    using System.Collections;

    public class PopupController : ControllerBase {
        protected PopupView popupView;
        
        private System.Action _cancelAction;    // cancel callback
        private System.Action _okayAction;      // okay callback
		private Action  _closeAction; 	 		// 그냥 닫기 버튼을 눌렀을 경우의 콜백.
		/// <summary>
		/// A callback that takes a response table; only the Hashtable overload of OnOkayPressed
		/// runs it.
		/// </summary>
		private Action<System.Collections.Hashtable>  _okayActionTypeHashtable;
		
        public override void Init(EntityMetaData metaData) {
            base.Init(metaData);
			
			// Null metadata returns before popupView and the callbacks are set, so the button
			// handlers then find no callback to run.
			if(metaData == null) {
				return;
			}
            
            this.popupView = this.view as PopupView;
            
			if(metaData["title"] != null) {
				this.popupView.SetTitle(metaData["title"] as string);
			}
			
			if(metaData["msg"] != null) {
				this.popupView.SetMessage(metaData["msg"] as string);
			}

			if(metaData["okay_button_text"] != null) {
				this.popupView.SetOkayButtonText(metaData["okay_button_text"] as string);
			}

			if(metaData["okay_button_enabled"] != null) {
				// Unboxing cast: the value under this key must be a bool.
				this.popupView.SetOkayButtonVisibility((bool)metaData["okay_button_enabled"]);
			}

			if(metaData["cancel_button_text"] != null) {
				this.popupView.SetCancelButtonText(metaData["cancel_button_text"] as string);
			}

			if(metaData["cancel_button_enabled"] != null) {
				this.popupView.SetCancelButtonVisibility((bool)metaData["cancel_button_enabled"]);
			}

			if(metaData["title_icon_path"] != null) {
				this.popupView.SetTitleIconSprite(metaData["title_icon_path"] as string);
			}
			
			// A style string that does not parse falls back to SINGLE, as does a missing key, so
			// some style is always shown.
			if(metaData["style"] != null)
			{
				AlertPopupType alertPopupType = EnumParser.Parse
				<AlertPopupType>(
					metaData["style"] as string,
					AlertPopupType.SINGLE
				);
                
				this.popupView.ShowStyle(alertPopupType);
			}
			else {
				this.popupView.ShowStyle(AlertPopupType.SINGLE);
			}

			if (metaData["title_icon_path"] != null) {
				this.popupView.SetTitleIconSprite(metaData["title_icon_path"] as string);
			}

			if (metaData["sound_type"] != null) {
				// An unknown sound name parses to SoundType.NONE.
				SoundController.Instance.PlayEffect(EnumParser.Parse<SoundType>(metaData["sound_type"] as string, SoundType.NONE));
			}


			// response hashtable을 인자로 받을 경우에 대한.
			this._okayAction = metaData["okay_action"] as System.Action;
			// The as casts give null when the value is missing or is another delegate type, and
			// the handlers then skip the call.
			this._cancelAction = metaData["cancel_action"] as System.Action;
			this._okayActionTypeHashtable = metaData["okay_action_type_hashtable"] as System.Action<System.Collections.Hashtable>;
        }
		
		public virtual void OnOkayPressed()
		{
			// Closing comes before the callback, so a popup that the callback opens is not closed
			// by this call.
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			if (_okayAction != null) {
				this._okayAction();
			}
		}
		public virtual void OnOkayPressed(System.Collections.Hashtable response)
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			if (_okayActionTypeHashtable != null) {
				_okayActionTypeHashtable.Invoke(response);
			}
		}
		
		public virtual void OnCancelPressed()
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			if (_cancelAction != null) {
				this._cancelAction();
			}
		}
		
		/// <summary>
		/// The close button runs the cancel callback, the same as the cancel button.
		/// </summary>
		public virtual void OnCloseButtonPressed()
		{
			GUIController.Instance.CloseEntityPopupExceptTooltip();
			if (_cancelAction != null) {
				this._cancelAction();
			}
		}
    }

    /// <summary>
    /// 팝업 컨트롤러가 사용하는 메타데이터 클래스
    /// </summary>
    public class PopupEntityMetaData : EntityMetaData {
        /// <summary>
        /// Both buttons default to enabled, so Init always finds these two keys and sets both
        /// visibilities.
        /// </summary>
        public PopupEntityMetaData() {
            OkayButtonEnabled = true;
            CancelButtonEnabled = true;
        }

        public string Title
        {
            set { this["title"] = value; }
            get { return this["title"] as string; }
        }
		/// <summary>
		/// A property despite its name; it stores under "reward_msg", which PopupController.Init
		/// does not read.
		/// </summary>
		public string SetRewardMessage
		{
			set { this["reward_msg"] = value; }
			get { return this["reward_msg"] as string; }
		}

        public string Message
        {
            set { this["msg"] = value; }
            get { return this["msg"] as string; }
        }

        /// <summary>
        /// Init does not read "sub_msg"; the same holds for "config_data", "image_url",
        /// "okay_action_type_string", "pressed_button_type" and the last three bool keys below.
        /// </summary>
        public string SubMessage
        {
            set { this["sub_msg"] = value; }
            get { return this["sub_msg"] as string; }
        }

        public string OkayButtonText
        {
            set { this["okay_button_text"] = value; }
            get { return this["okay_button_text"] as string; }
        }

        public bool OkayButtonEnabled
        {
            set { this["okay_button_enabled"] = value; }
            // The getter unboxes directly, so reading throws if the key holds no bool; the
            // constructor sets this one.
            get { return (bool)this["okay_button_enabled"]; }
        }

        public string CancelButtonText
        {
            set { this["cancel_button_text"] = value; }
            get { return this["cancel_button_text"] as string; }
        }

        public bool CancelButtonEnabled
        {
            set { this["cancel_button_enabled"] = value; }
            get { return (bool)this["cancel_button_enabled"]; }
        }

        public string TitleIconPath
        {
            set { this["title_icon_path"] = value; }
            get { return this["title_icon_path"] as string; }
        }

        /// <summary>
        /// 팝업 스타일 "SINGLE" 
        /// </summary>
        public string Style
        {
            set { this["style"] = value; }
            get { return this["style"] as string; }
        }

        public string ConfigData
        {
            set { this["config_data"] = value; }
            get { return this["config_data"] as string; }
        }

        /// <summary>
        /// 팝업 스타일이 DEFAULT2 인 경우 포스터 이미지 리소스 URL 경로
        /// </summary>
        public string ImageUrl
        {
            set { this["image_url"] = value; }
            get { return this["image_url"] as string; }
        }

        public System.Action OkayAction
        {
            set { this["okay_action"] = value; }
            get { return this["okay_action"] as System.Action; }
        }
        public System.Action<string> OkayActionTypeString
        {
            set { this["okay_action_type_string"] = value; }
            get { return this["okay_action_type_string"] as System.Action<string>; }
        }
		public System.Action<System.Collections.Hashtable> OkayActionTypeHashtable
		{
			set { this["okay_action_type_hashtable"] = value; }
			get { return this["okay_action_type_hashtable"] as System.Action<System.Collections.Hashtable>; }
		}
        public System.Action CancelAction
        {
            set { this["cancel_action"] = value; }
            get { return this["cancel_action"] as System.Action; }
        }
        
        public string PressedPlus
        {
            set { this["pressed_button_type"] = value; }
            get { return this["pressed_button_type"] as string; }
        }

		public string SoundType
		{
			set { this["sound_type"] = value; }
			get { return this["sound_type"] as string; }
		}
		
		/// <summary>
		/// These three bool getters unbox directly and nothing sets them by default, so each must
		/// be set before it is read.
		/// </summary>
		public bool isOverlayPanel
		{
			set { this["is_overlay_panel"] = value; }
			get { return (bool)this["is_overlay_panel"]; }
		}
		
		public bool HideAuraOnly
		{
			set { this["hide_aura_only"] = value; }
			get { return (bool)this["hide_aura_only"]; }
		}
		
		public bool StatusCheck
		{
			set { this["status_check"] = value; }
			get { return (bool)this["status_check"]; }
		}
	}
}
