/*
 * Sets up a popup-style list view from the metadata passed to Init and routes its button presses
 * to callbacks supplied in that metadata. Init applies each optional text, visibility, icon, style
 * and sound entry only when it is present, then stores the okay callback, the cancel callback and
 * the okay callback that takes a Hashtable. Every press handler first closes the open entity
 * popups except the tooltip, then runs its callback if one was given. The close button reuses the
 * cancel callback.
 */
using System;
using System.Collections;

namespace Telreto.FxR.GUI
{
    using UnityEngine;
    using System.Collections;

    /// <summary>初期値にPopupModelを使用するリストコントローラ.</summary>
    public class ListPopupControllerBase2 : ListControllerBase2
    {
        /// <summary>ポップアップビュー.</summary>
        protected PopupView popupView;

        /// <summary>キャンセルアクション.</summary>
        private System.Action _cancelAction;

        /// <summary>OKアクション.</summary>
        private System.Action _okayAction;

        /// <summary>Closeアクション.</summary>
        private System.Action _closeAction;

        /// <summary>Hashtableを受け取るOKアクション.</summary>
        private System.Action<Hashtable> _okayActionTypeHashtable;

        /// <summary>初期化.</summary>
        /// <param name="metaData">メタデータ.</param>
        public override void Init(EntityMetaData metaData)
        {
            base.Init(metaData);

            // With no metadata, the view is not cast and no callbacks are captured, so later
            // presses only close popups.
            if (metaData == null)
            {
                return;
            }

            // The view must be a PopupView, because the as-cast yields null otherwise and the
            // setters below would then be called on null.
            this.popupView = this.view as PopupView;

            if (metaData["title"] != null)
            {
                this.popupView.SetTitle(metaData["title"] as string);
            }

            if (metaData["msg"] != null)
            {
                this.popupView.SetMessage(metaData["msg"] as string);
            }

            if (metaData["okay_button_text"] != null)
            {
                this.popupView.SetOkayButtonText(metaData["okay_button_text"] as string);
            }

            if (metaData["okay_button_enabled"] != null)
            {
                // The entry must hold a boxed bool, since the cast throws for any other type; the
                // same holds for cancel_button_enabled.
                this.popupView.SetOkayButtonVisibility((bool)metaData["okay_button_enabled"]);
            }

            if (metaData["cancel_button_text"] != null)
            {
                this.popupView.SetCancelButtonText(metaData["cancel_button_text"] as string);
            }

            if (metaData["cancel_button_enabled"] != null)
            {
                this.popupView.SetCancelButtonVisibility((bool)metaData["cancel_button_enabled"]);
            }

            if (metaData["title_icon_path"] != null)
            {
                this.popupView.SetTitleIconSprite(metaData["title_icon_path"] as string);
            }

            if (metaData["style"] != null)
            {
                AlertPopupType alertPopupType = EnumParser.Parse(metaData["style"] as string, AlertPopupType.SINGLE);
                this.popupView.ShowStyle(alertPopupType);
            }
            else
            {
                // 指定がない場合はOKのみ
                this.popupView.ShowStyle(AlertPopupType.SINGLE);
            }

            if (metaData["title_icon_path"] != null)
            {
                this.popupView.SetTitleIconSprite(metaData["title_icon_path"] as string);
            }

            if (metaData["sound_type"] != null)
            {
                SoundController.Instance.PlayEffect(EnumParser.Parse(metaData["sound_type"] as string, SoundType.NONE));
            }

            // The callbacks are read with as, so a missing entry or one holding another delegate
            // type leaves the callback null, and the matching press handler then only closes
            // popups.
            this._okayAction = metaData["okay_action"] as System.Action;
            this._cancelAction = metaData["cancel_action"] as System.Action;
            this._okayActionTypeHashtable = metaData["okay_action_type_hashtable"] as System.Action<Hashtable>;
        }

        /// <summary>OKボタンが押されたとき.</summary>
        public virtual void OnOkayPressed()
        {
            // ツールチップに出した適したのアイテムリストを消す（他も消してもよい）
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            if (this._okayAction != null)
            {
                this._okayAction();
            }
        }

        /// <summary>OKボタンが押されたとき.</summary>
        /// <param name="response">レスポンス.</param>
        public virtual void OnOkayPressed(Hashtable response)
        {
            // ツールチップに出した適したのアイテムリストを消す（他も消してもよい）
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            // This overload runs only the Hashtable callback and passes the response straight to
            // it; the parameterless okay callback is not invoked here.
            if (this._okayActionTypeHashtable != null)
            {
                this._okayActionTypeHashtable(response);
            }
        }

        /// <summary>キャンセルボタンを押されたとき.</summary>
        public virtual void OnCancelPressed()
        {
            // ツールチップに出した適したのアイテムリストを消す（他も消してもよい）
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            if (this._cancelAction != null)
            {
                this._cancelAction();
            }
        }

        /// <summary>リストを閉じるボタンが押されたとき.</summary>
        public virtual void OnCloseButtonPressed()
        {
            // ツールチップに出した適したのアイテムリストを消す（他も消してもよい）
            GUIController.Instance.CloseEntityPopupExceptTooltip();

            // The close button has no callback of its own and runs the cancel callback, so closing
            // and cancelling have the same effect.
            if (this._cancelAction != null)
            {
                this._cancelAction();
            }
        }
    } //  class ListPopupControllerBase2
}
